/*
 * Native item numbers and types the ship code tests: GItem numbers of the engines (indexes into the
 * per-GItem block counts of CBUpgradeShipBlock), item types for CBIsGItemType (STRUCTCCWGItem.m_nType)
 * and weapon types (STRUCTCCWWeapon.m_nType).
 */
public static class CWNumber
{
    public enum GITEMNUMBER
    {
        ENGINE_YELLOW = 18,
        ENGINE_RED = 22,
        ENGINE_BLUE = 20,
    }

    public enum GITEMTYPE
    {
        ENGIN = 2,
        PICKING = 3,
        WEAPON = 6,
        TUBUSTER = 9,
    }

    public enum WEAPONTYPE
    {
        MOTER = 3,
    }
}
