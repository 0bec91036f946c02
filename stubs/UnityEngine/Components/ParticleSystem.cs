// Part of the engine's stand-in (UnityEngine): ParticleSystem (Unity 5 properties) with its play
// state; no particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] float m_StartSpeed = 5f;
        [SerializeField] float m_StartSize = 1f;
        bool m_Playing;

        public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
        public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }
        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
        public bool isPlaying { get { return m_Playing; } }

        // Like the engine's, these act on the child particle systems as well.
        public void Play()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false;
        }

        // No particles are alive, so there is nothing to remove.
        public void Clear() { }
    }
}
