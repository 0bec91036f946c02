/*
 * Records player inputs as timestamped events into Recordfile.txt under persistentDataPath and
 * replays them. Record Start clears the buffer, opens the file and starts SaveFuction, which every
 * 0.3 s writes buffered events as comma-separated lines and empties the buffer. Other components
 * report inputs through the static RecordAddData, which ignores them unless recording. Record Play
 * loads the whole file into m_kList and starts playback. Run then calls Play each frame, which
 * dispatches due events to the joystick, war game, ship UI and ship transform.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyraLio;

public class CWRecordPlay : CWBehaviour
{
    /// <summary>
    /// Saved to file as its integer value, so the member order fixes the numbers in existing
    /// recordings; reordering would misread them.
    /// </summary>
    public enum FUCTIONTYPE
    {
        WAR_ONCLIC,
        WAR_ONDRAG,
        UISHOOT,
        JOYONDRAG,
        JOYONPRESS,
        KEYMOVE,
        KEYROTATE
    }

    struct RECORDDATA
    {
        /// <summary>
        /// Seconds since Record_Begin during recording, compared against seconds since Play_Begin
        /// during playback.
        /// </summary>
        public float m_fTime;
        public FUCTIONTYPE m_nFucType;
        /// <summary>
        /// Meaning depends on the type: full vector for WAR_ONCLIC, x and y for JOYONDRAG and
        /// KEYMOVE, x only for KEYROTATE, ignored for UISHOOT and JOYONPRESS.
        /// </summary>
        public Vector3 m_vParam;
    }

    /// <summary>
    /// While recording this holds only events not yet written by SaveFuction; during playback it
    /// holds the whole loaded recording.
    /// </summary>
    List<RECORDDATA> m_kList = new List<RECORDDATA>();

    public CWUIJoystick m_Joy;
    public CWWarGame m_WarGame;
    public ShipMainUI m_ShipMainUI;
    public CWShipTrasnform m_ShipTransform;
    bool m_bRecording;
    bool m_bPlaying;
    float m_fStartTime;
    /// <summary>
    /// Index of the next event to replay; Play_Begin does not reset it, and Play sets it back to 0
    /// when the end is reached.
    /// </summary>
    int m_nCursor;

    static CWRecordPlay m_kThis;

    void Awake()
    {
        m_kThis = this;
    }

    public static bool IsRecordPlay()
    {
        if(m_kThis.m_bPlaying)
        {
            return true;
        }
        return false;
    }

    public static void RecordAddData(FUCTIONTYPE nType, Vector3 vParam)
    {
        if(m_kThis == null)
        {
            return;
        }
        if (!m_kThis.m_bRecording)
        {
            return;
        }
        m_kThis.AddData(nType, vParam);
    }

    /// <summary>
    /// StopCoroutine with a string only matches because the coroutine was started with the same
    /// string; events buffered since the last 0.3 s tick stay in m_kList and are not written.
    /// </summary>
    private void RecordEnd()
    {
        m_bRecording = false;
        StopCoroutine("SaveFuction");
        if (m_sw != null)
        {
            m_sw.Flush();
            m_sw.Close();
            m_sw = null;
        }
 
    }


    public void Play_Begin()
    {
        m_bPlaying = true;
        // Clearing the recording flag means any replayed inputs that report through RecordAddData
        // are not recorded again.
        m_bRecording = false;
        m_fStartTime = Time.time;
    }

    void Record_Begin()
    {
        m_bPlaying = false;
        m_bRecording = true;
        m_fStartTime = Time.time;
        m_kList.Clear();

        string filePath = Application.persistentDataPath;
        filePath += "/Recordfile.txt";
        // Opening the path with StreamWriter replaces any earlier recording in that file.
        m_sw = new StreamWriter(filePath);
    }

    void AddData(FUCTIONTYPE nType, Vector3 vParam)
    {
        RECORDDATA data = new RECORDDATA();
        data.m_fTime = Time.time - m_fStartTime;
        data.m_nFucType = nType;
        data.m_vParam = vParam;
        m_kList.Add(data);
    }


    /// <summary>
    /// Each line must have exactly five comma-separated fields (time, type, x, y, z), and other
    /// lines are skipped; for example "1.5,2,0,0,0" becomes a UISHOOT event at 1.5 s.
    /// </summary>
    void Load()
    {
        m_kList.Clear();
        string path = Application.persistentDataPath;
        path += "/Recordfile.txt";

        StreamReader sr = new StreamReader(path);
        string line;
        while ((line = sr.ReadLine()) != null)
        {
            string[] szstring = line.Split(',');
            if(szstring.Length != 5)
            {
                continue;
            }
            RECORDDATA kData = new RECORDDATA();

            kData.m_fTime = CWLib.ConvertFloat(szstring[0]);
            kData.m_nFucType = (FUCTIONTYPE)CWLib.ConvertInt(szstring[1]);
            kData.m_vParam = new Vector3();
            kData.m_vParam.x = CWLib.ConvertFloat(szstring[2]);
            kData.m_vParam.y = CWLib.ConvertFloat(szstring[3]);
            kData.m_vParam.z = CWLib.ConvertFloat(szstring[4]);

            m_kList.Add(kData);
        }
        sr.Close();
    }

    void Play()
    {
        if(m_kList.Count <= m_nCursor )
        {
            return;
        }
        float ftime = Time.time - m_fStartTime;

        // At most one event fires per call, so events due in the same frame spread over
        // consecutive frames; the strict comparison means an event at time 0 waits until time has
        // advanced.
        if (m_kList[m_nCursor].m_fTime < ftime)
        {
            if (m_kList[m_nCursor].m_nFucType == FUCTIONTYPE.WAR_ONCLIC)
            {
                m_WarGame.OnClickFuction(m_kList[m_nCursor].m_vParam);
            }
            // WAR_ONDRAG entries are consumed without any action.
            if (m_kList[m_nCursor].m_nFucType == FUCTIONTYPE.WAR_ONDRAG)
            {
            }
            if (m_kList[m_nCursor].m_nFucType == FUCTIONTYPE.UISHOOT)
            {
                m_ShipMainUI.Shoot();
            }
            if (m_kList[m_nCursor].m_nFucType == FUCTIONTYPE.JOYONDRAG)
            {
                m_Joy.OnDragFuction(new Vector2(m_kList[m_nCursor].m_vParam.x, m_kList[m_nCursor].m_vParam.y));
            }
            if (m_kList[m_nCursor].m_nFucType == FUCTIONTYPE.JOYONPRESS)
            {
                m_Joy.OnPress(true);
            }
            if (m_kList[m_nCursor].m_nFucType == FUCTIONTYPE.KEYMOVE)
            {
                m_ShipTransform.MoveVector(m_kList[m_nCursor].m_vParam.x, m_kList[m_nCursor].m_vParam.y);
            }
            if(m_kList[m_nCursor].m_nFucType == FUCTIONTYPE.KEYROTATE)
            {
                m_ShipTransform.RotateVector(m_kList[m_nCursor].m_vParam.x);
            }


            m_nCursor++;

            // After the last event the cursor wraps to 0 and playback stops, but the loaded list
            // is kept.
            if (m_kList.Count <= m_nCursor)
            {
                m_nCursor = 0;
                m_bPlaying = false;
            }

        }
    }

    StreamWriter m_sw;

    /// <summary>
    /// Invariant culture keeps '.' as the decimal mark, so commas stay usable as field separators
    /// and Load can parse the values back. The loop ends only through StopCoroutine.
    /// </summary>
    IEnumerator SaveFuction()
    {
        while (true)
        {
            foreach (RECORDDATA kData in m_kList)
            {
                string szstr = kData.m_fTime.ToString(CultureInfo.InvariantCulture);
                szstr += ",";
                int nType = (int)kData.m_nFucType;
                szstr += nType.ToString();
                szstr += ",";
                szstr += kData.m_vParam.x.ToString(CultureInfo.InvariantCulture);
                szstr += ",";
                szstr += kData.m_vParam.y.ToString(CultureInfo.InvariantCulture);
                szstr += ",";
                szstr += kData.m_vParam.z.ToString(CultureInfo.InvariantCulture);
                m_sw.WriteLine(szstr);
            }
            m_kList.Clear();
            yield return new WaitForSeconds(0.3f);
        }
    }

    protected override void Init()
    {
        base.Init();
    }

    public override void Run()
    {
        // Playback dispatch happens before the base per-frame work.
        if(m_bPlaying)
        {
            Play();
        }
        base.Run();
    }

    void OnGUI()
    {
        // Record_Begin must run before StartCoroutine because SaveFuction writes through the m_sw
        // it opens.
        if (GUI.Button(new Rect(150, 0, 100, 30), "Record Start"))
        {
            Record_Begin();
            StartCoroutine("SaveFuction");
        }

        if (GUI.Button(new Rect(150, 30, 100, 30), "Record Stop"))
        {
            RecordEnd(); 
        }

        if (GUI.Button(new Rect(150, 60, 100, 30), "Record Play"))
        {
            // Load reads the whole file before Play_Begin stamps the start time, so event times
            // count from the button press.
            Load();
            Play_Begin();
        }
    }
}
