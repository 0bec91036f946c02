/* Stand-in for the game's native core library (CWExport): inventory, items, store, quick slots,
 * picking (mined blocks), storage and consumables (inven.c). Functions other modules may call.
 * Item numbers here are GItem numbers (STRUCTCCWGItem.m_nNumber). */
#ifndef CWINVEN_H
#define CWINVEN_H
#include "cwexport.h"

/* uses from player*.c (cwstate.h): cw_gold_get/add/use, cw_cash_use, cw_state_fopen, cw_register_save_hook,
 *   cw_hero_ship, cw_ship_block_count;  from data.c (cwdata.h): cw_item_*, cw_shipfile_*, cw_data_int.
 * Item type numbers of the consumables (game data constants "value <key> <n>", defaults in brackets):
 *   turbotype [9], defencetype [14], bombtype [15], compasstype [17], stopbustertype [10].
 * Capacity defaults: invencount [20] slots x invendepth [64]; picking: pickinvencount [2] rows of 3
 *   slots x pickdepth [32]; storage: 24 slots, storageopen [6] open, storagedepth [64]. */

/* equipment inventory */
int32_t cw_inven_add(int32_t nGItem, int32_t nCount);     /* count really added (0 = full / bad args) */
int32_t cw_inven_remove(int32_t nGItem, int32_t nCount);  /* count really removed */
int32_t cw_inven_count(int32_t nGItem);                   /* how many the inventory holds */
int32_t cw_inven_count_type(int32_t nType);               /* how many items of item type m_nType */
int32_t cw_inven_remove_type(int32_t nType, int32_t nCount);
int32_t cw_inven_room(int32_t nGItem);                    /* how many more of it would fit */
void    cw_inven_snapshot(void);                          /* the ship editor opens: remember the inventory */
void    cw_inven_restore(void);                           /* its cancel: back to the remembered inventory */
/* buying / selling one item (the economy is player.c's): for CBBuyGItem, CBBuyGItem_Cash, CBGoldAddBlockbySell */
int32_t cw_inven_buy(int32_t nGItem, int32_t bWithCash);  /* 1 = added; with gold, m_nPrice gold paid here; with
                                                             cash, the script has paid already (CalviVoUI calls
                                                             CWGame.BuyCashLog first), so nothing is charged.
                                                             0 = unknown, not buyable, not enough gold, or full */
int32_t cw_inven_sell(int32_t nGItem);                    /* 1 = one removed and m_nPrice_sell gold added */
/* picking inventory (blocks mined), slots numbered from 1 */
int32_t cw_pick_add(int32_t nGItem, int32_t nCount);      /* count really added (0 = box full) */
int32_t cw_pick_add_block(int32_t nBlock);                /* a mined block (block id -> its item); for CBADDResouce:
                                                             returns the item's count in the box, 0 = not stored */
int32_t cw_pick_count(int32_t nGItem);
int32_t cw_pick_total(void);
void    cw_pick_clear(void);
void    cw_pick_snapshot(void);                           /* dungeon start: remember the box */
void    cw_pick_restore(void);                            /* dungeon end: back to the remembered box */
/* persistence: own file "cwinven.dat" under persistentDataPath, written on each change and by cw_save_all */
void cw_inven_save(void);
void cw_inven_load(void);
void cw_inven_read(const char* file);   /* the state from a file of that form (NULL: empty) */

#endif
