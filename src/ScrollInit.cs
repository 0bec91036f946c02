/*
 * Sets the attached Scrollbar's value to 1 at start, when one is present.
 */
using UnityEngine;

public class ScrollInit : MonoBehaviour {

	public ScrollInit()
	{
	
	}

	void Start () 
    {
        UnityEngine.UI.Scrollbar sr = this.GetComponent<UnityEngine.UI.Scrollbar>();
        if(sr != null)
        {
            sr.value = 1.0f;
        }
	}
	
	void Update () 
    {
	}
}
