/*
 * Block ids (< 50, after the mined blocks of CWEnum.Block) of the ship parts that give a score when
 * destroyed in a dungeon (CWDungeonUI.GetBlockScore).
 */
public enum EBLOCKTYPE
{
    BLOCK_COCKPIT = 27,
    BLOCK_ENGINE_A_1 = 28,
    BLOCK_ENGINE_A_2 = 29,
    BLOCK_ENGINE_A_3 = 30,
    BLOCK_ENGINE_D_1 = 31,
    BLOCK_ENGINE_D_2 = 32,
    BLOCK_ENGINE_D_3 = 33,
    BLOCK_ENGINE_S_1 = 34,
    BLOCK_ENGINE_S_2 = 35,
    BLOCK_SPACEBORN = 36,
    BLOCK_PLASMATURRET = 37,
    BLOCK_RAILTURRET = 38,
    BLOCK_GATLINGTURRET = 39,
    BLOCK_CLOAKING = 40,
    BLOCK_TRACTOR = 41,
    BLOCK_CARGO = 42,
    BLOCK_FUELPACK = 43,
}
