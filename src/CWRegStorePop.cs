/*
 * Runs the popup that registers a captured picture of the player's ship in the user store. Init
 * shows help and starts the capture component with the register button disabled; RegStoreCapture
 * takes the picture, shows the price and enables the button; RegStoreOK checks cash against the
 * save-slot cost and asks for confirmation; OkEvent then writes the picture and registers it.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;

public class CWRegStorePop : CWPopupBehaviour {
	public GameObject m_gCapture;
	public UIButton m_RegButton;
	public GameObject m_gHelp;
	public GameObject m_gResult;

	public UILabel m_kCashcost;
	public UILabel m_gCost;

	bool m_bCaptured=false;

	public UITexture m_kTexture;

	string m_szName;
	
	[DllImport("CWExport")]
	private static extern int CBMyShipPrice(int nEntity);

	void OkEvent()
	{
		SaveTexture();
		CWUserShipStore.AddUserShip(m_szName);
		gameObject.SetActive(false);
	}

	public void RegStoreOK()
	{
		if(CWGame.GetCash()<CWSystem.g_kSystemInfo.m_nSaveslotcash)
		{
			CWGame.MessageText("Not enough cash!",Color.red,60.0f);
			return;
		}

		string szButtonMessage="Regstore-2";
		string szMessage="Would you like to register?";

		Texture2D kTexture=m_kTexture.mainTexture as Texture2D;
		ShipMainUI.MessageBox(szMessage, OkEvent, null, CWSystem.g_kSystemInfo.m_nSaveslotcash, szButtonMessage, kTexture);
		
	}

	void SaveTexture()
	{
		// The name comes from game time in milliseconds, e.g. Time.time 12.345 gives User_12345,
		// and m_szName must be set here before OkEvent hands it to CWUserShipStore.
		int nMake=(int)(Time.time*1000f);
		string szName=string.Format("User_{0}",nMake);
		m_szName=szName;
		
		string szRealName=Application.persistentDataPath+"/Store/"+szName+".png";
		
		Texture2D _image=m_kTexture.mainTexture as Texture2D;
		
		byte[] pngData=_image.EncodeToPNG();
		File.WriteAllBytes(szRealName, pngData);
	}

	public void RegStoreCapture()
	{
		m_gHelp.SetActive(false);
		m_gResult.SetActive(true);
		m_bCaptured=true;

		// SaveTexture here is the capture component type, not this class's method of the same
		// name.
		SaveTexture kSaver=m_gCapture.GetComponent<SaveTexture>();

		if(kSaver!=null)
		{
			m_kTexture.mainTexture=kSaver.CaptureImage();
		}

		m_RegButton.SetState(UIButtonColor.State.Normal,true);
		m_RegButton.isEnabled=true;

		int nCost=CBMyShipPrice(CWGame.m_ShipManager.m_nShipNumber);
		// With the "#,#" format 12345 shows as 12,345, while 0 shows as an empty string.
		m_gCost.text=nCost.ToString("#,#",CultureInfo.InvariantCulture);
	}

	void CaptureBefore()
	{
		m_RegButton.isEnabled=false;
		SaveTexture kSaver=m_gCapture.GetComponent<SaveTexture>();

		if(kSaver!=null)
		{
			kSaver.Begin();
		}
	}

	protected override void Init()
	{
		m_kCashcost.text=CWSystem.g_kSystemInfo.m_nSaveslotcash.ToString();
		m_gResult.SetActive(false);
		m_gHelp.SetActive(true);
		CaptureBefore();
		base.Init();
	}
}
