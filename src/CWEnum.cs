/*
 * Shared enums of namespace CWEnum. Block and BLOCKITEM use the native block ids (the ids that
 * CWWarGame.BlockTypeName maps: 2 stone ... 26 color); BLOCKITEM names are also localisation keys.
 * EMITEMEQUIPTYPE and MAPTYPE take the native item type and map type numbers.
 */
namespace CWEnum
{
    // Block ids (< 50) of the blocks a player can mine.
    public enum Block
    {
        GOLD = 7,
        TREE = 8,
        SHIPIRON_ONE = 12,
        SHIPIRON_TW0 = 13,
        SHIPIRON_THR = 14,
        SHIPIRON_FOR = 15,
        SHIPIRON_FIV = 16,
        SHIPIRON_SIX = 17,
        SHIPIRON_SEV = 18,
        SHIPIRON_EIG = 19,
        DIAMOND = 20,
        URANIUM = 21,
        COAL = 22,
        BRONZE = 23,
        RUBY = 24,
        EMERALD = 25,
        COLOR = 26,
    }

    // Block names by block id; the names are localisation keys.
    public enum BLOCKITEM
    {
        STONE = 2,
        GRASS = 3,
        SAND = 4,
        DIRT = 5,
        SNOW = 6,
        GOLD = 7,
        TREE = 8,
        SHIPMAIN = 9,
        SHIPSTONE1 = 10,
        SHIPSTONE2 = 11,
        SHIPIRON1 = 12,
        SHIPIRON2 = 13,
        SHIPIRON3 = 14,
        SHIPIRON4 = 15,
        SHIPIRON5 = 16,
        SHIPIRON6 = 17,
        SHIPIRON7 = 18,
        SHIPIRON8 = 19,
        DIAMOND = 20,
        URANIUM = 21,
        COAL = 22,
        BRONZE = 23,
        RUBY = 24,
        EMERALD = 25,
        COLOR = 26,
    }

    // Equipment slot category, sent to CBGetGItemSlot: the item type (STRUCTCCWGItem.m_nType) of the slot.
    public enum EMITEMEQUIPTYPE
    {
        ENERGYBLOCK = 10,
    }

    // Chat channel of CBChatt; the chat callback shows channel 0 as "name:text" and 1 as a notice.
    public enum BCType
    {
        ADMIN_CHANEL = 0,
        NOTICE_CHANEL = 1,
    }

    // Map type (STRUCTCCWMap.m_nType), the level ladder of the world maps.
    public enum MAPTYPE
    {
        BIGNNER = 1,
        UNRANKER = 2,
        BRONZE = 3,
        SILVER = 4,
        GOLD = 5,
        DUNGEON = 7,
        PLATINUM = 8,
    }
}
