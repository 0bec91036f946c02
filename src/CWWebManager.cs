using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using System.Runtime.InteropServices;


public class CWWebManager : CWSingleton<CWWebManager>
{
	public string m_szHttURL;
	public string m_szUploadURL;

	[DllImport("CWExport")]
	private static extern int	CBFtpEndtaskFileload( [ In, MarshalAs ( UnmanagedType.LPStr ) ] string szstr);

	public delegate void		CallBack_Upload( [ In, MarshalAs ( UnmanagedType.LPStr ) ] string szFile, [ In, MarshalAs ( UnmanagedType.LPStr ) ] string szmmtype);
	private static CallBack_Upload	cbfuc_Upload;
	private static System.IntPtr	cbfucPtrUpload;

	[DllImport("CWExport")]
	private static extern void	CBUploadPtr(System.IntPtr pCallBack);

	private void Start()
	{
		cbfuc_Upload	= UpLoadFuc;
		cbfucPtrUpload	= Marshal.GetFunctionPointerForDelegate(cbfuc_Upload);
		CBUploadPtr (cbfucPtrUpload);
	}

	public void FtpDownload(string szFile)
	{
		Debug.Log ("Ftp end " + szFile);
	}

	public void FtpUpload(string szFile)
	{
	}

	public void UpLoadFuc(string szFile, string szmmtype)
	{
		string	szPathFile = Application.persistentDataPath + "/" + szFile;

		if (File.Exists(szPathFile) == false)
		{
#if UNITY_EDITOR
			Debug.Log("File is not exists :"+szPathFile);
#endif
			return;
		}
		byte[] results	= File.ReadAllBytes(szPathFile);
		WWWForm form	= new WWWForm();
		form.AddField("somefield", "somefield");
		form.AddBinaryData("file", results, szFile, szmmtype);

		WWW www = new WWW(m_szUploadURL, form);
		StartCoroutine(UpLoadFuc_Cor(www));
	}

	IEnumerator UpLoadFuc_Cor(WWW	www)
	{
		yield	return www;
		if (www.error == null)
		{
			Debug.Log("upload done :" + www.text);
		} else
		{
			Debug.Log("Error during upload: " + www.error);
		}
	}

	public IEnumerator WaitForRequest(string url)
	{
		UnityWebRequest www	= UnityWebRequest.Get(url);
		www.SetRequestHeader("Cache-Control", "max-age=0, no-cache, no-store");
		www.SetRequestHeader("Pragma", "no-cache");
		yield	return www.Send();
		if (www.isError)
		{
			Debug.Log(www.error);
		} else
		{
				Debug.Log("Received " + www.downloadHandler.text);
		}

	}

	public string URLAntiCacheRandomizer(string url)
	{
		string	ret	= string.Empty;
		ret += Random.Range(1000000, 8000000).ToString();
		ret += Random.Range(1000000, 8000000).ToString();

		string finalURL	= url + "?t=" + ret;
		return finalURL;
	}

	public IEnumerator DownLoadFuc_Cor(string szDownload)
	{
		if (CBFtpEndtaskFileload (szDownload) == 0)
		{
			WWWForm form	= new WWWForm();
			form.AddField("Cache-Control", "no-cache");
			
			string szPathURL	= m_szHttURL + "/" + szDownload;
			WWW www	= new WWW(URLAntiCacheRandomizer(szPathURL), form);

			yield	return www;

			if (www.error == null)
			{
				string	szFile	= Application.persistentDataPath + "/" + szDownload;
				byte[] bytes	= www.bytes;
				File.WriteAllBytes(szFile, bytes);
				CBFtpEndtaskFileload (szDownload);
				Debug.Log ("WWWW Success " + szDownload);
			} else
			{
				Debug.Log ("WWWW error!! "+www.error);
			}
		}

	}


}
