// Part of the engine's stand-in (UnityEngine): AudioClip, AudioSource and AudioListener; no sound is
// made, the play state and settings are kept.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        bool m_Playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        // A clip plays (without a clip nothing does) until stopped: there is no audio clock.
        public bool isPlaying { get { return m_Playing; } }

        public void Play() { m_Playing = m_Clip != null; }
        public void Stop() { m_Playing = false; }

        // One-shots are fire-and-forget: nothing to keep.
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
        static float s_Volume = 1f;

        public static bool pause { get; set; }
        public static float volume { get { return s_Volume; } set { s_Volume = value; } }
    }
}
