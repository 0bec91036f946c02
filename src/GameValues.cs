/*
 * Game-wide state shared by the scripts: mode flags, counters, positions and the scene folders
 * that the managers publish for each other. CWMainCamera publishes its camera here and each frame
 * stores its position in g_HeroPos; the shooters report building hits through CBDetectBuilding.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using CWStruct;

public static class GameValues
{
    public enum STATES
    {
        WARMODE,
        BUILDINGEDIT,
        BLOCKEDIT,
    }

    public enum DETECTTYPE
    {
        TARGET,
        HERO_,
    }

    public enum MAPLODINGSTATES
    {
        DONTLOAD,
    }

    // A shot hit gg; returns whether the hit was taken as a building hit.
    public delegate bool CallBack_DetectBuild(GameObject gOwner, GameObject gHitter, Vector3 vPos, bool hitbuild, GameObject gg, STRUCTCCWWeapon kWeaponData);

    public static CallBack_DetectBuild CBDetectBuilding;

    public static STATES g_nGamemode = STATES.WARMODE;
    public static MAPLODINGSTATES g_nMapStates;

    public static bool g_bAutoMove;
    public static bool g_bDungeonmap;
    public static bool g_bFirsonCamera;
    public static bool g_bFirstStageGameUI;
    public static bool g_bFirstWarGameUI;
    public static bool g_bGameOver;
    public static bool g_bGamePause;
    public static bool g_bGamePlaying;
    public static bool g_bGiveAirflag;
    public static bool g_bGoogleNotLogin;
    public static bool g_bHeightCtrlflag;
    public static bool g_bHighAutoMove;
    public static bool g_bMoveEffecting;
    public static bool g_bMujuck;
    public static bool g_bNoStage;
    public static bool g_bNoteoughEnergy;
    public static bool g_bScoreBoardStop;
    public static bool g_bSoundOn = true;
    public static bool g_bTutorial;
    public static bool g_bWarState;
    public static bool g_bWorldStart;
    public static bool g_gFirstStageflag;
    public static bool g_SuperUser;

    public static float g_fGameDeltaTime = 1f / 30f;
    public static float g_fHeroSpeed;
    // Highest height a ship flies at.
    public static float g_fMaxHeight = 128f;

    // Seconds of a game round (CWTimeCheck counts down from it).
    public static int g_GameTime = 600;
    public static int g_nAllKillEnemy;
    public static int g_nDieCount;
    public static int g_nDungeonLevel;
    public static int g_nDungeonType;
    public static int g_nEnemyCount;
    public static int g_nKillEnemy;
    public static int g_nKillUserID;
    // Block mesh and cell counters, kept by CWMapManager.
    public static int g_nMeshCount { get { return CWMapManager.g_nMeshCount; } set { CWMapManager.g_nMeshCount = value; } }
    // Cash price of a name change.
    public static int g_nNameChangeCash = 100;
    public static int g_nSellCount { get { return CWMapManager.g_nSellCount; } set { CWMapManager.g_nSellCount = value; } }
    // The player's PvP opponent as the server has it (0: no fight on).
    public static int g_nTargetPvpUserID { get { return CBGetPVPTargetID(); } }
    [DllImport("CWExport")]
    static extern int CBGetPVPTargetID();

    public static string g_szUserName;

    public static GameObject g_gCenterMap;
    public static GameObject g_gEnemyDir;
    public static GameObject g_gHeroDir;
    public static GameObject g_gHeroObject;
    public static GameObject g_gStarResource;
    public static GameObject g_MapTempObject;
    public static GameObject g_UserTempObject;
    public static GameObject g_WorldMapDir;
    public static GameObject m_gMyKillEnumy;

    public static Camera g_MainCamera;

    public static Vector3 g_HeroPos;
    public static Vector3 g_vCenterStage;
    public static Vector3 g_vFocus;
    public static Vector3 g_vHeroDir;
    public static Vector3 g_vSavePos;
    public static Vector3 g_vStage;
}
