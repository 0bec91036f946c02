/*
 * Pools explosion effects. On Start, every GameObject under Resources/BombEffect is instantiated
 * three times, parked below the world under m_ExplosionDir with a ParticleStart added, and stored
 * by prefab name. The static Show forwards to the instance saved in Awake and hands out the copies
 * of the named effect in turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class BombEffectList : MonoBehaviour
{
    const int m_nParticleMaxCount = 3;

    public GameObject m_ExplosionDir;     //폭팔오브젝트들을 묶기위한 디렉토리

    static BombEffectList m_kThis;
    private Dictionary<string, EffectData> mkData
        = new Dictionary<string, EffectData>();

    class EffectData
    {
        int m_nNumber;
        GameObject[] m_Data
            = new GameObject[m_nParticleMaxCount];

        public void Create(GameObject gPreb, GameObject gParent)
        {
            Vector3 vPos = new Vector3(0f, -100f, 0f);
            Quaternion qua = new Quaternion();

            for (int i = 0; i < m_nParticleMaxCount; ++i)
            {
                m_Data[i] = GameObject.Instantiate(gPreb, vPos, qua);

                if (m_Data[i] == null)
                    return;

                m_Data[i].AddComponent<ParticleStart>();

                if (gParent == null)
                    continue;

                m_Data[i].transform.parent = gParent.transform;
            }
        }

        public void Show(Vector3 vPos, Transform tParent)
        {
            int nBack = m_nNumber;
            m_nNumber++;
            // Round robin: slots 0, 1 and 2 are used in order, and the fourth call reuses slot 0.
            m_nNumber %= m_nParticleMaxCount;

            ParticleStart Start = m_Data[nBack].GetComponent<ParticleStart>();
            if (Start != null)
                Start.BeginTimer(vPos, 2f, tParent);
        }
    }

    void Awake()
    {
        m_kThis = this;

    }

    void Start()
    {
        LoadBombEffect();
    }

    void LoadBombEffect()
    {
        object[] data;
        data = Resources.LoadAll("BombEffect");

        for (int i = 0; i < data.Length; ++i)
        {
            GameObject gPreb = data[i] as GameObject;
            EffectData kData = new EffectData();

            kData.Create(gPreb, m_ExplosionDir);
            // Two assets with the same name make Dictionary.Add throw, which stops the loading of
            // the rest.
            mkData.Add(gPreb.name, kData);
        }
    }

    public void ShowThis(string szName, Vector3 vPos, Transform tParent)
    {
        // Unknown names, and any call made before Start has loaded the pool, do nothing.
        if (mkData.ContainsKey(szName))
        {
            mkData[szName].Show(vPos, tParent);
        }
    }

    //null checker
    public static void Show(string szName, Vector3 vPos, Transform tParent = null)
    {
        // Returns quietly when no instance has run Awake.
        if (m_kThis == null)
            return;

        m_kThis.ShowThis(szName, vPos, tParent);
    }
}
