/*
 * Guide flags: set as quests and the player's first steps progress, read by the guide hints.
 */
public static class CWGuidManager
{
    public static bool g_bAllKilled;
    public static bool g_bButtonClick;
    public static bool g_bEquipPicking;
    public static bool g_bFirstQuest;
    public static bool g_bGo_Goldmine;
    public static bool g_bGO_WORLD;
    public static bool g_bInvenAlarm;
    public static bool g_bNeedEnergyCharge;
    public static bool g_bNeedOpenEdit;
    public static bool g_bQuestHelp;
}
