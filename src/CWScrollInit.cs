/*
 * Resets the UIScrollBar on this object to 0 after a 1.5-second delay when Runfuction runs as a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class CWScrollInit : MonoBehaviour 
{
	bool SetScrollbar()
	{
		UIScrollBar kBar = gameObject.GetComponent<UIScrollBar>();
		if(kBar)
		{
			kBar.value = 0;
		}
		return true;
	}

    IEnumerator Runfuction()
    {
        yield return new WaitForSeconds(1.5f);
        SetScrollbar();
        yield return null;
    }

	void OnEnable()
	{
	}

}
