/* Stand-in for the game's native core library (CWExport): shared types of the stand-in's C files.
 * The real library (world, rules, game-server client) is not here; this plain stand-in keeps the
 * state that the scripts set and read back. The struct layouts below are the ones the C# side
 * (src/CWStruct.cs, StMyShipData) declares too: same fields, same order, int32_t/float only. */
#ifndef CWEXPORT_H
#define CWEXPORT_H
#include <stdint.h>
#include <uchar.h>

typedef struct { float x, y; } Vector2;
typedef struct { float x, y, z; } Vector3;
typedef struct { float x, y, z, w; } Quaternion;
typedef struct { float r, g, b, a; } Color;
typedef struct { float m[16]; } Matrix4x4;

typedef struct {
    int32_t m_dwId, m_nNumber, m_nType, m_nTitle, m_nLevel, m_nPrice, m_nPrice_sell, m_nCash,
            m_nDontbuy, m_nEnergy, m_nHp, m_nMappingitem, m_nWeapon, m_nBlockitem, m_nUsefacetype;
} STRUCTCCWGItem;

typedef struct {
    int32_t m_dwId, m_nType, m_nDamage, m_nRange, m_nColrange;
    float m_fCooltime, m_fSpeed;
    int32_t m_nUseenergy, m_nIsdrone, m_nModelname, m_nSubweapon, m_nDuration, m_nHp;
    float m_fAccuracy, m_fCorrectangle;
    int32_t m_nGuide;
} STRUCTCCWWeapon;

typedef struct {
    int32_t m_nWeapon, m_nNocheck, m_nSight, m_nNearsight, m_nLimitangle;
    float m_fThinktime;
} STRUCTCCWTurret;

typedef struct {
    int32_t m_dwId, m_nSlot, m_nLevel, m_nBlock_1, m_nBlock_2, m_nBlock_3, m_nInblock, m_nInblockcount,
            m_nIncash, m_nRewarditem, m_nStarttalk, m_nWatertype;
    float m_fLighttime, m_fTimer;
} STRUCTCCWDungeon;

typedef struct { int32_t m_dwId, m_nFilename, m_nLevel, m_nPrice, m_nUser; } STRUCTCCWShipItem;

typedef struct { int32_t m_dwId, m_nType, m_nLevel, m_nWidth, m_nImagemark, m_nTileset; } STRUCTCCWMap;

typedef struct { int32_t m_nSaveslotcash; } STRUCTCCWSystem;

typedef struct { int32_t m_nDead, m_nBlockcount, m_nMaxhp, m_nPrice; float m_fHpRate; } StMyShipData;

#define CW_EXPORT __attribute__((visibility("default")))

#endif
