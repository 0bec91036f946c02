/*
 * Holds for three seconds, then fades a black overlay's alpha from 1 to 0 over m_fLifetime seconds
 * and destroys the splash object; Start also raises CWGame.g_bSpashStart.
 */
using UnityEngine;
using CyraLio;

 
public class CWSplashWindow : MonoBehaviour {

    public UISprite m_bkTexture;
    float m_fStartTime;

    public UILabel m_Label;
    public UILabel m_Label2;

    float m_fLifetime = 3;

    public int m_Count = 4;


    string m_szKey = "help1-1";
    string m_szKey2 = "help1-2";
    // Use this for initialization
    void Start()
    {
        m_fStartTime = Time.time;
        CWGame.g_bSpashStart = true;
    }
    
    // Update is called once per frame
    void Update () {
        float ftime = Time.time - m_fStartTime;
        float fAlpha = ftime - 3.0f;
        if(fAlpha < 0)
        {
            return;
        }
        if(fAlpha > m_fLifetime)
        {
            Destroy(this.gameObject);
            return;
        }

        // Example: at 4.5 s, fAlpha is 1.5, giving alpha 1 − 1.5/3 = 0.5.
        float fp = 1.0f - (fAlpha / m_fLifetime);

        m_bkTexture.color = new Color(0, 0, 0, fp);
    }
}
