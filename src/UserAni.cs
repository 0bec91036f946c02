/*
 * Plays this object's Animation clips and sounds to match the animation index that the native
 * engine reports for entity m_nCWEntity. Clip names are gathered once into a 1-based array in the
 * order the Animation component lists them, so index n plays the nth clip. Each frame the index is
 * polled, and a clip starts only when the index changes to a nonzero value in range. Speed and
 * sound are set for the move-start, die and attack cases.
 */
using UnityEngine;
using System.Runtime.InteropServices;

using CyraLio;

public class UserAni : MonoBehaviour
{
    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern int CBGetHitDamage(int nEntity);

    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern int CBGetUserAnimation( int nEntity);

    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern int CBISHero(int nEntity);

    [DllImport("CWExport", CallingConvention = CallingConvention.Cdecl)]
    static extern float CBGetMoveAniSpeed(int nEntity);

    string[] szAni;

    int m_nAniCount;
    /// <summary>
    /// Last played index; repeating the same index does not restart the clip.
    /// </summary>
    int m_nAni;
    Animation g_Ani;

    public AudioClip g_DieSound;
    public AudioClip g_WalkSound;
    public AudioClip g_AttackSound;
    public AudioClip g_HitSound;


    public int m_nCWEntity;

    bool bcheck = false;

    void AniCheck()
    {
        if (bcheck)
            return;

        bcheck = true;

        // Slot 0 is left empty because index 0 is never played.
        int i = 1;
        foreach (AnimationState state in g_Ani)
        {
            szAni[i] = state.name;
            i++;
            Debug.Log(state.name);
        }
    }

    void Start()
    {
        g_Ani = GetComponent<Animation>();
        m_nAni = 0;
        m_nAniCount = g_Ani.GetClipCount();

        // Example: three clips give length 4, so indices 1 to 3 are valid and 4 or more is ignored
        // in Update.
        szAni = new string[m_nAniCount + 1];
    }

    void HitCollider()
    {
        
    }

    void DelCollider()
    {
        
    }

    void AddCollider()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        AniCheck();
        

        int animation = CBGetUserAnimation(m_nCWEntity);
        if (animation >= szAni.Length)
            return;        

        if (animation > 0 && m_nAni != animation)
        {
            m_nAni = animation;
            g_Ani.Play(szAni[m_nAni]);

            if(m_nAni == (int)UserAniEnum.MOVESTART)
            {
                g_Ani[szAni[m_nAni]].speed = CBGetMoveAniSpeed(m_nCWEntity);
            }
            if (m_nAni == (int)UserAniEnum.DIE)
            {
                GetComponent<AudioSource>().PlayOneShot(g_DieSound);  
            }
            if (m_nAni == (int)UserAniEnum.ATTACK)
            {
                g_Ani[szAni[m_nAni]].speed = 2.0f;
                GetComponent<AudioSource>().PlayOneShot(g_AttackSound);
            }
            if (m_nAni == (int)UserAniEnum.UPDAMAGE)
            {
            }
        }
    }
}
