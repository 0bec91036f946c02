/*
 * A prefab entry of the prefab lists: the prefab (its name is the lookup key) and how many copies
 * to pool.
 */
using UnityEngine;

[System.Serializable]
public class GameData
{
    public GameObject m_gGameObject;
    public int m_nCount;
}
