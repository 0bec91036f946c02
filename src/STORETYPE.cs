/*
 * Store item category of CWStoreItemInfo; the values are the indexes of its category buttons.
 */
public enum STORETYPE
{
    WEAPONS = 0,
    EQUIP = 1,
    MISSION = 2,
    EXPEND = 3,
    PET = 4,
}
