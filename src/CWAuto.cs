/*
 * Drives an auto-move toggle button whose on/off state lives in the shared GameValues.g_bAutoMove
 * flag, with a background sprite and label colour mirroring it. A click flips the flag only when
 * the native side reports a booster for the player's ship, and Init greys the button when it
 * reports none. m_bActive caches the flag so Run can notice changes made elsewhere.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using CyraLio;

public class CWAuto : CWBehaviour 
{
    public UISprite m_BkImage;
    public UILabel m_Label;


    bool m_bActive = false;

    [DllImport("CWExport")]
    static extern int CBISCtrlBuster(int nEntity);	

    /// <summary>
    /// Label colour while auto-move is on; components are 0–1, so 101/255 is about 0.40.
    /// </summary>
    Color m_kTextColor = new Color(101f / 255f, 91f/255f , 233f/255f , 255f / 255f);

    public void ActiveAutoStop()
    {
        CWDisable();
        m_bActive = GameValues.g_bAutoMove;
    }

    public void ActiveAuto()
    {
        CWActive();
        m_bActive = GameValues.g_bAutoMove;
    }

    public void CWClick()
    {
        if (CWGame.m_ShipManager == null) return;

        // A zero result means no booster, so the toggle is refused with a message.
        if (CBISCtrlBuster(CWGame.m_ShipManager.m_nShipNumber) == 0)
        {
            CWGame.MessageText("cannot find the booster.");
            return;
        }

        if (GameValues.g_bAutoMove == false)
        {        
            CWActive();
        }
       else
       {
           CWDisable();
       }
       m_bActive = GameValues.g_bAutoMove;
        
    }

    void CWDisable()
    {
        GameValues.g_bAutoMove = false;
        m_BkImage.enabled = false;
        m_Label.color = Color.gray;
    }
    void CWActive()
    {
        GameValues.g_bAutoMove = true;
        m_BkImage.enabled = true;
        m_Label.color = m_kTextColor;
    }


    /// <summary>
    /// Greys the visuals without touching the global flag.
    /// </summary>
    void CWClose()
    {
        m_BkImage.enabled = false;
        m_Label.color = Color.gray;
    }

    public override void Run()
    {
        // When the global flag was changed outside this button, the new value is recorded and
        // auto-move is then switched off.
        if (m_bActive != GameValues.g_bAutoMove)
        {
            m_bActive = GameValues.g_bAutoMove;
            CWDisable();
        }

        base.Run();
    }

    protected override void Close()
    {
        GameValues.g_bAutoMove = false;
        base.Close();
    }

    protected override void Init()
    {
        if (CBISCtrlBuster(CWGame.m_ShipManager.m_nShipNumber) == 0)
        {
            CWClose();
        }
        else CWDisable(); 
      
        base.Init();
    }
}
