using UnityEngine;

public class CWAniObject : MonoBehaviour {
    
    string szClipname = "start";
    public AnimationClip m_Clip;
    public float m_fLifetime = 2f;

    // Use this for initialization
    void Start () {
        Animation aniTemp = this.gameObject.AddComponent<Animation>();
        aniTemp.AddClip(m_Clip, szClipname);
        aniTemp.CrossFade(szClipname);
        Destroy(this, m_fLifetime);
        Destroy(aniTemp, m_fLifetime);
    }

    // Update is called once per frame
    void Update () {

	}
}
