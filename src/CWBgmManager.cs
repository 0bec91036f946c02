/*
 * Background music: one looping clip for the lobby, the stage, the war and the editor, played on
 * this object's AudioSource while sound is on.
 */
using UnityEngine;

public class CWBgmManager : CWSingleton<CWBgmManager>
{
    public AudioClip m_kLobby;
    public AudioClip m_kStage;
    public AudioClip m_kWar;
    public AudioClip m_kEdit;

    void Play(AudioClip kClip)
    {
        AudioSource kSource = GetComponent<AudioSource>();
        if (kSource == null)
            kSource = gameObject.AddComponent<AudioSource>();
        if (kClip == null || !GameValues.g_bSoundOn)
        {
            kSource.Stop();
            return;
        }
        if (kSource.clip == kClip && kSource.isPlaying)
            return;
        kSource.clip = kClip;
        kSource.loop = true;
        kSource.Play();
    }

    public void PlayLobby()
    {
        Play(m_kLobby);
    }

    public void PlayStage()
    {
        Play(m_kStage);
    }

    public void PlayWar()
    {
        Play(m_kWar);
    }

    public void PlayEdit()
    {
        Play(m_kEdit);
    }

    public void PlayStop()
    {
        Play(null);
    }
}
