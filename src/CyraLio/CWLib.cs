/*
 * Helpers used all over the scripts: entity names through the native library, child search,
 * layers, parents, colours and materials, sounds, block-coordinate keys, text conversion, files and
 * folders under persistentDataPath, ship thumbnails, picking (screen point -> block or mesh) and
 * one-shot timers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CyraLio
{
    public static class CWLib
    {
        [DllImport("CWExport")]
        static extern IntPtr CBGetEntityName(int nID);

        [DllImport("CWExport")]
        static extern int CBFindNameEx([In, MarshalAs(UnmanagedType.LPStr)] string szClass, [In, MarshalAs(UnmanagedType.LPStr)] string szname);

        [DllImport("CWExport")]
        static extern int CBGetBlock(int x, int y, int z);

        [DllImport("CWExport")]
        static extern void CBGetHeroPos(ref Vector3 vPos);

        [DllImport("CWExport")]
        static extern void CBSetBoxLine(int x, int y, int z);

        // Block world: heights scanned by GetHeight, steps of the picking ray.
        const int MAXHEIGHT = 128;
        const float PICKDIST = 128f;
        const float PICKSTEP = 0.25f;

        // Packing of a block coordinate into one key: 21 bits per axis, offset so negatives fit.
        const int NUMBERBITS = 21;
        const long NUMBERMASK = (1L << NUMBERBITS) - 1;
        const long NUMBEROFFSET = 1L << (NUMBERBITS - 1);

        static GameObject m_gSound;

        //-------------------------------------------
        // native entity names
        //-------------------------------------------
        public static string GetEntityName(int nID)
        {
            IntPtr ptr = CBGetEntityName(nID);
            if (ptr == IntPtr.Zero)
                return string.Empty;
            return Marshal.PtrToStringAnsi(ptr);
        }

        public static int FndEntityName(string szClass, string szName)
        {
            return CBFindNameEx(szClass, szName);
        }

        public static void DebugLog(string str)
        {
            Debug.Log(str);
        }

        //-------------------------------------------
        // hierarchy
        //-------------------------------------------
        // Depth-first search of tt's descendants (tt itself included) by name.
        public static Transform Search(Transform tt, string szName)
        {
            if (tt == null)
                return null;
            if (tt.name == szName)
                return tt;
            for (int i = 0; i < tt.childCount; i++)
            {
                Transform tFind = Search(tt.GetChild(i), szName);
                if (tFind != null)
                    return tFind;
            }
            return null;
        }

        public static GameObject FindChild(GameObject gg, string szName)
        {
            if (gg == null)
                return null;
            Transform tt = Search(gg.transform, szName);
            if (tt == null)
                return null;
            return tt.gameObject;
        }

        // gChild when it is gRoot or lies under it, else null.
        public static GameObject FindChildbyObject(GameObject gRoot, GameObject gChild)
        {
            if (gRoot == null || gChild == null)
                return null;
            for (Transform tt = gChild.transform; tt != null; tt = tt.parent)
            {
                if (tt == gRoot.transform)
                    return gChild;
            }
            return null;
        }

        // The object with tag szTag nearest to vPos.
        public static GameObject FindObject(string szTag, Vector3 vPos)
        {
            GameObject[] list = GameObject.FindGameObjectsWithTag(szTag);
            GameObject gFind = null;
            float fMin = 0f;
            foreach (GameObject gg in list)
            {
                float fDist = (gg.transform.position - vPos).sqrMagnitude;
                if (gFind == null || fDist < fMin)
                {
                    gFind = gg;
                    fMin = fDist;
                }
            }
            return gFind;
        }

        public static void SetGameObjectLayer(GameObject gg, int nLayer)
        {
            if (gg == null)
                return;
            gg.layer = nLayer;
            Transform tt = gg.transform;
            for (int i = 0; i < tt.childCount; i++)
            {
                SetGameObjectLayer(tt.GetChild(i).gameObject, nLayer);
            }
        }

        // Puts gChild at the origin of gParent, in its layer.
        public static void SetParent(GameObject gChild, GameObject gParent)
        {
            Transform tt = gChild.transform;
            tt.parent = gParent.transform;
            tt.localPosition = Vector3.zero;
            tt.localRotation = Quaternion.identity;
            tt.localScale = Vector3.one;
            SetGameObjectLayer(gChild, gParent.layer);
        }

        // A copy of gPrefab under gParent, at its origin.
        public static GameObject AddChild(GameObject gParent, GameObject gPrefab)
        {
            GameObject gg = Object.Instantiate(gPrefab) as GameObject;
            if (gg != null && gParent != null)
                SetParent(gg, gParent);
            return gg;
        }

        //-------------------------------------------
        // renderers
        //-------------------------------------------
        public static void SetColorChild(Transform tt, Color nColor)
        {
            Renderer rr = tt.GetComponent<Renderer>();
            if (rr != null)
            {
                rr.material.color = nColor;
            }
            for (int i = 0; i < tt.childCount; i++)
            {
                SetColorChild(tt.GetChild(i), nColor);
            }
        }

        public static void SetMaterialChild(Transform tt, Color nColor, Texture kTexture)
        {
            Renderer rr = tt.GetComponent<Renderer>();
            if (rr != null)
            {
                rr.material.color = nColor;
                if (kTexture != null)
                    rr.material.mainTexture = kTexture;
            }
            for (int i = 0; i < tt.childCount; i++)
            {
                SetMaterialChild(tt.GetChild(i), nColor, kTexture);
            }
        }

        //-------------------------------------------
        // sound and effects
        //-------------------------------------------
        // Plays the clip once on gActor's AudioSource (added when missing), or on a shared sound object.
        public static void PlaySound(AudioClip kClip, GameObject gActor = null)
        {
            if (kClip == null || !GameValues.g_bSoundOn)
                return;
            if (gActor == null)
            {
                if (m_gSound == null)
                    m_gSound = new GameObject("CWSound");
                gActor = m_gSound;
            }
            AudioSource kSource = gActor.GetComponent<AudioSource>();
            if (kSource == null)
                kSource = gActor.AddComponent<AudioSource>();
            kSource.PlayOneShot(kClip);
        }

        // An explosion where gActor stands: it lasts fDelay + fLifetime seconds, then fuc(gActor) is called.
        public static void AddBombExplosionbyDestory(GameObject gActor, CWExplosion.DgCloseEvent fuc, float fDelay, float fLifetime)
        {
            GameObject gg = new GameObject("Explosion");
            gg.transform.position = gActor.transform.position;
            gg.AddComponent<CWExplosion>().Begin(gActor, fDelay + fLifetime, fuc);
        }

        // Calls fuc with the timer's object after nSecond seconds.
        public static void TimerFuc(int nSecond, CWExplosion.DgCloseEvent fuc)
        {
            GameObject gg = new GameObject("TimerFuc");
            gg.AddComponent<CWExplosion>().Begin(gg, nSecond, fuc);
        }

        //-------------------------------------------
        // block coordinate keys
        //-------------------------------------------
        public static long GetNumber(int x, int y, int z)
        {
            return (((x + NUMBEROFFSET) & NUMBERMASK) << (NUMBERBITS * 2))
                 | (((y + NUMBEROFFSET) & NUMBERMASK) << NUMBERBITS)
                 | ((z + NUMBEROFFSET) & NUMBERMASK);
        }

        public static int GetNumberX(long nNumber)
        {
            return (int)(((nNumber >> (NUMBERBITS * 2)) & NUMBERMASK) - NUMBEROFFSET);
        }

        public static int GetNumberY(long nNumber)
        {
            return (int)(((nNumber >> NUMBERBITS) & NUMBERMASK) - NUMBEROFFSET);
        }

        public static int GetNumberZ(long nNumber)
        {
            return (int)((nNumber & NUMBERMASK) - NUMBEROFFSET);
        }

        //-------------------------------------------
        // text (0 when the text is not a number)
        //-------------------------------------------
        public static int ConvertInt(string str)
        {
            int n;
            if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                return n;
            return 0;
        }

        public static long ConvertLong(string str)
        {
            long n;
            if (long.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                return n;
            return 0;
        }

        public static float ConvertFloat(string str)
        {
            float f;
            if (float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                return f;
            return 0f;
        }

        //-------------------------------------------
        // files under persistentDataPath
        //-------------------------------------------
        public static string pathForDocumentsPath()
        {
            return Application.persistentDataPath;
        }

        public static void MakeDir(string szDir)
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, szDir));
        }

        public static void DelDir(string szDir)
        {
            string path = Path.Combine(Application.persistentDataPath, szDir);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public static void DeleteFile(string szDir, string szFile)
        {
            string path = Path.Combine(szDir, szFile);
            if (File.Exists(path))
                File.Delete(path);
        }

        // The image file szFile under persistentDataPath as a texture, or null when there is none.
        public static Texture2D LoadImage(string szFile, int nWidth, int nHeight)
        {
            string path = Path.Combine(Application.persistentDataPath, szFile);
            if (!File.Exists(path))
                return null;
            Texture2D tex = new Texture2D(nWidth, nHeight);
            if (!tex.LoadImage(File.ReadAllBytes(path)))
                return null;
            return tex;
        }

        // Writes what kCamera (already placed fDist from gTarget) shows, nSize x nSize, to szFile
        // under persistentDataPath.
        public static void CaptureImage(int nSize, Camera kCamera, GameObject gTarget, float fDist, string szFile)
        {
            Texture2D tex = new Texture2D(nSize, nSize);
            RenderTexture.active = kCamera.targetTexture;
            tex.ReadPixels(new Rect(0, 0, nSize, nSize), 0, 0);
            RenderTexture.active = null;
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, szFile), tex.EncodeToPNG());
        }

        //-------------------------------------------
        // world and picking
        //-------------------------------------------
        // Height of the top of the ground (the highest block) under vPos; 0 over empty ground.
        public static float GetHeight(Vector3 vPos)
        {
            int x = Mathf.FloorToInt(vPos.x + 0.5f);
            int z = Mathf.FloorToInt(vPos.z + 0.5f);
            for (int y = MAXHEIGHT - 1; y >= 0; y--)
            {
                if (CBGetBlock(x, y, z) > 0)
                    return y + 1;
            }
            return 0f;
        }

        // Walks the main camera's ray through screen point vScreen to the first block; its
        // coordinate goes to vBlock.
        public static bool SelectBlockFromPos(Vector3 vScreen, ref Vector3 vBlock)
        {
            Camera kCamera = CWMainCamera.g_Main;
            if (kCamera == null)
                return false;
            Ray ray = kCamera.ScreenPointToRay(vScreen);
            for (float f = 0f; f < PICKDIST; f += PICKSTEP)
            {
                Vector3 v = ray.origin + ray.direction * f;
                int x = Mathf.FloorToInt(v.x + 0.5f);
                int y = Mathf.FloorToInt(v.y + 0.5f);
                int z = Mathf.FloorToInt(v.z + 0.5f);
                if (CBGetBlock(x, y, z) > 0)
                {
                    vBlock = new Vector3(x, y, z);
                    return true;
                }
            }
            return false;
        }

        // The object of layer nLayer hit by the main camera's ray through screen point vScreen.
        public static GameObject CheckMeshbyPos(Vector3 vScreen, float fDist, int nLayer)
        {
            Camera kCamera = CWMainCamera.g_Main;
            if (kCamera == null)
                return null;
            RaycastHit hit;
            if (!Physics.Raycast(kCamera.ScreenPointToRay(vScreen), out hit, fDist))
                return null;
            if (hit.collider == null || hit.collider.gameObject.layer != nLayer)
                return null;
            return hit.collider.gameObject;
        }

        // Block editor: the block under the mouse (over empty space, the cell there at the hero's
        // height) becomes the box-line cursor position, here and in the native editor.
        public static void PickingBlock()
        {
            Vector3 vBlock = Vector3.zero;
            if (!SelectBlockFromPos(Input.mousePosition, ref vBlock) && !SelectHeightFromPos(Input.mousePosition, ref vBlock))
                return;
            BoxLine.g_pos = vBlock;
            CBSetBoxLine((int)vBlock.x, (int)vBlock.y, (int)vBlock.z);
        }

        // The cell where the main camera's ray through screen point vScreen crosses the hero's height.
        static bool SelectHeightFromPos(Vector3 vScreen, ref Vector3 vBlock)
        {
            Camera kCamera = CWMainCamera.g_Main;
            if (kCamera == null)
                return false;
            Vector3 vHero = Vector3.zero;
            CBGetHeroPos(ref vHero);
            Ray ray = kCamera.ScreenPointToRay(vScreen);
            float y = Mathf.FloorToInt(vHero.y + 0.5f);
            float f = ray.direction.y == 0f ? -1f : (y - ray.origin.y) / ray.direction.y;
            if (f < 0f)
                return false;
            Vector3 v = ray.origin + ray.direction * f;
            vBlock = new Vector3(Mathf.FloorToInt(v.x + 0.5f), y, Mathf.FloorToInt(v.z + 0.5f));
            return true;
        }
    }
}
