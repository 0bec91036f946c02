/*
 * Samples the keyboard and mouse once per frame and passes the result to the native core as a flat
 * struct of 0/1 flags. It works only on Windows platforms. It sends nothing while CWGame.g_bInput
 * is set. Each frame the native side first resets a fresh struct, then the pressed keys are set to
 * 1 and the struct is sent by value.
 */
using CyraLio;
using System.Runtime.InteropServices;
using UnityEngine;

public class CWInput : MonoBehaviour
{
    [DllImport("CWExport")]
    private static extern void CBInputData(CWKEYDATA kData);

    [DllImport("CWExport")]
    private static extern void CBInputDataClear(ref CWKEYDATA kData);

    /// <summary>
    /// This is a plain C# struct, so it marshals with sequential layout. The field order and the
    /// int size must match what the native functions expect.
    /// </summary>
    private struct CWKEYDATA
    {
        public int g_nForward;
        public int g_nBackward;
        public int g_nLeftward;
        public int g_nRightward;
        public int g_nSpace;
        public int g_nInvenKey;
        public int g_nQInvenKey;
        public int g_nLShipft;
        public int g_nMouseRbutton;
        public int g_nMouseLbutton;
        public int g_nCtrlKey;
        public int g_nBackSpace;
    }

    private void Start()
    {


    }

    void ClearKey()
    {
    }

    void Update()
    {
        // While this flag is true, the native core gets no input at all, not even an all-zero
        // frame.
        if (CWGame.g_bInput)
            return;

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
        {
            CWKEYDATA kData = new CWKEYDATA();

            // The native side fills the struct passed by ref before any key is marked, so keys not
            // pressed keep whatever value it sets.
            CBInputDataClear(ref kData);

            // Backspace uses GetKeyDown, so it is 1 only on the frame it is pressed. The movement
            // and modifier keys below use GetKey and stay 1 while held.
            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                kData.g_nBackSpace = 1;
                Debug.Log("BackSpace!!");
            }

            if (Input.GetKey(KeyCode.LeftControl))
            {
                kData.g_nCtrlKey = 1;
            }

            if (Input.GetKey(KeyCode.Space))
            {
                kData.g_nSpace = 1;
            }

            if (Input.GetKey(KeyCode.W))
            {
                kData.g_nForward = 1;
            }

            if (Input.GetKey(KeyCode.S))
            {
                kData.g_nBackward = 1;
            }

            if (Input.GetKey(KeyCode.A))
            {
                kData.g_nLeftward = 1;
            }

            if (Input.GetKey(KeyCode.D))
            {
                kData.g_nRightward = 1;
            }

            if (Input.GetKey(KeyCode.I))
            {
                kData.g_nInvenKey = 1;
            }

            if (Input.GetKey(KeyCode.Q))
            {
                kData.g_nQInvenKey = 1;
            }

            if (Input.GetKey(KeyCode.LeftShift))
            {
                kData.g_nLShipft = 1;
            }

            // Mouse buttons also use GetMouseButtonDown. Holding the button reports 1 for a single
            // frame only.
            if (Input.GetMouseButtonDown(0))
            {
                kData.g_nMouseLbutton = 1;
            }

            if (Input.GetMouseButtonDown(1))
            {
                kData.g_nMouseRbutton = 1;
            }


            CBInputData(kData);

        }
    }
}
