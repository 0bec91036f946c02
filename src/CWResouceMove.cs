using UnityEngine;

public class CWResouceMove : MonoBehaviour {
    public void Play(GameObject gTarget, GameObject gActor)
    {
        //임시로 보는 관점을 3D에서 2D로 변경..
        Vector3 vPos = CWMainCamera.g_Main.WorldToScreenPoint(gActor.transform.position);
        CyraLio.CWLib.SetGameObjectLayer(gActor, this.gameObject.layer);
        gActor.transform.position = vPos;

        TweenPosition tw = this.gameObject.GetComponent<TweenPosition>();
        if (tw != null)
        {
            tw.enabled = true;
            tw.from = vPos;
            tw.to = gTarget.transform.localPosition;
            tw.PlayForward();
        }
    }
	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
