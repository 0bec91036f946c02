/*
 * Provides a shared build-table record and a MonoBehaviour base class for per-frame game logic.
 * CWBehaviour waits until CWGame.g_bGameStart is set. It then calls OnceRun every frame until that
 * returns true. Run is called every frame as well, whatever OnceRun returned. Enabling and
 * disabling the component calls Init and Close again.
 */
using UnityEngine;


namespace CyraLio
{
    using System.Runtime.InteropServices;
    using UnityEngine.UI;

    //
    // 빌드 테이블
    //
    public class BUILDATA
    {
        public string name;        //오브젝트 명
        public int GNumber;        //그리드넘버
    }



    //
    // 자주 사용되는 모노비비어 클래스
    //
    public class CWBehaviour : MonoBehaviour
    {
        [DllImport("CWExport")]
        private static extern int CBIsHeroDB();

        /// <summary>
        /// Makes sure the default OnceRun calls Init only once per enable cycle. OnDisable clears
        /// it.
        /// </summary>
        private bool m_bInit;
        /// <summary>
        /// Set from OnceRun's return value. OnEnable re-inits only after it is true, so Init never
        /// runs before the first OnceRun has finished.
        /// </summary>
        protected bool g_bOnce;
        private bool m_bHeroOnce;

        //-------------------------------------------
        // 초기화처리
        //-------------------------------------------

        virtual protected void Init()
        {
        }

        virtual protected void Close()
        {
        }


        virtual public bool HeroOnceRun()
        {
            return true;
        }
        //-------------------------------------------
        // 1번실행
        //-------------------------------------------
        virtual public bool OnceRun()
        {
            if (!m_bInit)
            {
                m_bInit = true;
                Init();
            }
            return true;
        }

        //-------------------------------------------
        // 오브젝트 Enble  Disable
        //-------------------------------------------
        void OnEnable()
        {
            // On re-enable, Init is skipped after game over or before the game has started.
            if (GameValues.g_bGameOver)
                return;

            if (!CWGame.g_bGameStart)
                return;
            if (g_bOnce == false)
                return;

            m_bInit = true;
            Init();
        }

        void OnDisable()
        {
            m_bInit = false;
            Close();
        }

        //-------------------------------------------
        // 실행
        //-------------------------------------------
        public virtual void Run()
        {
        }

        //-------------------------------------------
        // 업데이트
        //-------------------------------------------
        void Update()
        {
            if (DebugTest.g_StopCWBehaviour)
                return;

            if (!CWGame.g_bGameStart)
                return;


            // Until an OnceRun override returns true, it is called again on every frame.
            if (!g_bOnce)
                g_bOnce = OnceRun();
            // Likewise HeroOnceRun, until it returns true.
            if (!m_bHeroOnce)
                m_bHeroOnce = HeroOnceRun();

            // This runs even on frames where OnceRun returned false, so a Run override must cope
            // with setup that isn't finished.
            Run();
        }
    }
}
