/*
 * Records of the native tables, filled by the CWExport functions through ref (and CBSetMapData by
 * value). The layout is the native one: same fields, same order,
 * 4-byte int and float only. Name fields (m_nTitle, m_nFilename ...) are entity ids, resolved with
 * CWLib.GetEntityName.
 */
using System.Runtime.InteropServices;

namespace CWStruct
{
    // Weapon type (STRUCTCCWWeapon.m_nType).
    public enum WEAPON_TYPE
    {
        /// <summary>
        /// A new STRUCTCCWWeapon has m_nType 0, so it reads as WEAPON1 until the native side fills
        /// it.
        /// </summary>
        WEAPON1 = 0, // normal
    }

    // Game item (native table CCWGItem).
    [StructLayout(LayoutKind.Sequential)]
    public struct STRUCTCCWGItem
    {
        /// <summary>
        /// Fields map to native memory by position, so moving, adding or removing one shifts every
        /// later field. Here 15 ints make 60 bytes, with m_nUsefacetype at offset 56.
        /// </summary>
        public int m_dwId;
        public int m_nNumber;
        public int m_nType;
        public int m_nTitle;
        public int m_nLevel;
        public int m_nPrice;
        public int m_nPrice_sell;
        public int m_nCash;
        public int m_nDontbuy;
        public int m_nEnergy;
        public int m_nHp;
        public int m_nMappingitem;
        public int m_nWeapon;
        public int m_nBlockitem;
        public int m_nUsefacetype;
    }

    /// <summary>
    /// 16 fields of 4 bytes each make 64 bytes. The floats sit between ints, so m_fCooltime starts
    /// at offset 20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STRUCTCCWWeapon
    {
        public int m_dwId;
        /// <summary>
        /// Holds a WEAPON_TYPE value stored as a plain int.
        /// </summary>
        public int m_nType;
        public int m_nDamage;
        public int m_nRange;
        public int m_nColrange;
        public float m_fCooltime;
        public float m_fSpeed;
        public int m_nUseenergy;
        public int m_nIsdrone;
        public int m_nModelname;
        public int m_nSubweapon;
        public int m_nDuration;
        public int m_nHp;
        public float m_fAccuracy;
        public float m_fCorrectangle;
        public int m_nGuide;
    }

    /// <summary>
    /// Six fields make 24 bytes; unlike the other records, it has no m_dwId.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STRUCTCCWTurret
    {
        public int m_nWeapon;
        public int m_nNocheck;
        public int m_nSight;
        public int m_nNearsight;
        public int m_nLimitangle;
        public float m_fThinktime;
    }

    /// <summary>
    /// 14 fields make 56 bytes, with m_fLighttime at offset 48 and m_fTimer at 52.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STRUCTCCWDungeon
    {
        public int m_dwId;
        public int m_nSlot;
        public int m_nLevel;
        public int m_nBlock_1;
        public int m_nBlock_2;
        public int m_nBlock_3;
        public int m_nInblock;
        public int m_nInblockcount;
        public int m_nIncash;
        public int m_nRewarditem;
        public int m_nStarttalk;
        public int m_nWatertype;
        public float m_fLighttime;
        public float m_fTimer;
    }

    /// <summary>
    /// Five ints make 20 bytes. CWRankerAreamanager.Begin passes a fresh one by ref for each ranked
    /// entry and then reads only the name and score.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STRUCTCCWShipItem
    {
        public int m_dwId;
        public int m_nFilename;
        public int m_nLevel;
        public int m_nPrice;
        public int m_nUser;
    }

    /// <summary>
    /// Six ints make 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STRUCTCCWMap
    {
        public int m_dwId;
        public int m_nType;
        public int m_nLevel;
        public int m_nWidth;
        public int m_nImagemark;
        public int m_nTileset;
    }

    /// <summary>
    /// A single int of 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STRUCTCCWSystem
    {
        public int m_nSaveslotcash;
    }
}
