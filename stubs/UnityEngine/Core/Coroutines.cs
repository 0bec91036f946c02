// Stand-in for the engine's yield instructions: YieldInstruction, Coroutine (what StartCoroutine
// returns; yielding it waits for it to finish), WaitForSeconds (simulated clock) and
// CustomYieldInstruction (waits while keepWaiting). The scheduler is in SceneState.cs.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal IEnumerator m_Routine;                        // the outermost routine
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>(); // nested IEnumerators, innermost last
        internal object m_Wait;                                // what the innermost step yielded
        internal int m_WaitFrame;                              // frame of that yield
        internal float m_WaitUntil;                            // for WaitForSeconds
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }
}
