/*
 * Base of the single-instance components. GetInstance is the instance in the scene: the one that
 * woke first, else one found among the active objects, else a new object named after the type
 * carrying it. An instance of the scene that wakes later (its object was inactive) takes the place
 * of such a made one.
 */
using UnityEngine;

public class CWSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T m_kInstance;
    static bool m_bMade;

    public static T GetInstance
    {
        get
        {
            if (m_kInstance == null)
            {
                Object[] list = FindObjectsOfType(typeof(T));
                if (list.Length > 0)
                {
                    m_kInstance = (T)list[0];
                    m_bMade = false;
                }
                else
                {
                    m_kInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                    m_bMade = true;
                }
            }
            return m_kInstance;
        }
    }

    protected virtual void Awake()
    {
        if (m_kInstance == null)
        {
            m_kInstance = this as T;
            m_bMade = false;
        }
        else if (m_bMade && m_kInstance != this)
        {
            Destroy(m_kInstance.gameObject);
            m_kInstance = this as T;
            m_bMade = false;
        }
    }
}
