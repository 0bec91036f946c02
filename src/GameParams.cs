/*
 * Per-battle parameters, reset when a war game starts.
 */
public static class GameParams
{
    public static int g_nBuildDestoryCount;
    public static int g_SelectWeaponSlot;
}
