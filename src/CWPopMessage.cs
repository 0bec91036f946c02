/*
 * Shows short-lived text labels from a prefab, keyed by their text so the same message is not
 * shown twice at once. Each label fades out and is destroyed after three seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CWPopMessage : MonoBehaviour {
	public GameObject m_kPrefabInfo;
	Dictionary<string,GameObject> m_klistObjInfo=new Dictionary<string, GameObject>();

	private bool FindMessage(string str)
	{
		return false;
	}

	private void DelPlay()
	{
		float fYpos=0.0f;
		List<string> kList=new List<string>();

		// Destroyed labels compare equal to null through Unity's overload; their keys are removed
		// after the loop because changing a dictionary while enumerating it throws. Live labels
		// restack 25 units apart: 0, 25, 50.
		foreach(KeyValuePair<string,GameObject> kObj in m_klistObjInfo)
		{
			if(kObj.Value == null)
			{
				kList.Add(kObj.Key);
				continue;
			}
			kObj.Value.transform.localPosition=new Vector3(0.0f,fYpos,0.0f);
			fYpos += 25.0f;
		}
		
		foreach(string kKey in kList)
		{
			m_klistObjInfo.Remove(kKey);
		}
	}

	public void MessageText(string strmessage,Color kColor,float fTimer=60.0f,Transform tParent=null)
	{
		DelPlay();
		if(m_klistObjInfo.ContainsKey(strmessage) == true)
			return;

		GameObject gPrefab=(GameObject)Instantiate(m_kPrefabInfo);
		gPrefab.transform.parent=tParent;
		gPrefab.transform.localScale=Vector3.one;
		gPrefab.transform.localPosition=Vector3.zero;

		m_klistObjInfo.Add(strmessage,gPrefab);

		UILabel kText=gPrefab.GetComponent<UILabel>();

		kText.text=strmessage;
		kText.color=kColor;

		TweenAlpha.Begin(gPrefab,3.0f,0.0f);
		Destroy(gPrefab,3.0f);
	}
}
