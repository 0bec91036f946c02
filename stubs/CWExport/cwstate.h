/* Stand-in for the game's native core library (CWExport): the player's state (player*.c).
 * Economy (gold, cash, energy, stars, level), paths, ship block lists, my-ship slots, rental, save
 * position, and the persistence of all of it under persistentDataPath.
 * Functions other modules of the stand-in may call. */
#ifndef CWSTATE_H
#define CWSTATE_H
#include <stdint.h>
#include <stdio.h>
#include "cwexport.h"

/* uses from data.c (cwdata.h): cw_data_load, cw_data_int/float/str, cw_item_get/count/by_index/by_block,
 *   cw_weapon_get/find, cw_storeship_count/get, cw_shipfile_blocks, cw_entity_get/name.
 * uses from inven.c and server*.c (cwinven.h, cwserver.h): cw_inven_add/remove/count/buy/sell, cw_pick_add_block,
 *   cw_server_client_id, cw_server_kill, cw_server_ship_sold. (All bound weakly: a missing one is skipped.) */

/* CWInput.CWKEYDATA (CWInput.cs), 48 bytes: passed by ref to CBInputDataClear, by value to CBInputData */
typedef struct {
    int32_t g_nForward, g_nBackward, g_nLeftward, g_nRightward, g_nSpace, g_nInvenKey, g_nQInvenKey,
            g_nLShipft, g_nMouseRbutton, g_nMouseLbutton, g_nCtrlKey, g_nBackSpace;
} CWKEYDATA;

/* ---- paths (set by CBCreateUnity) ---- */
const char* cw_data_path(void);   /* persistentDataPath, "" before CBCreateUnity (never NULL) */
const char* cw_root_path(void);   /* szRootPath of CBCreateUnity, "" if none */
const char* cw_world_name(void);  /* world dir (CBCreateUnity / CBSetWorldDir), default "World" */
int32_t cw_app_mode(void);        /* unityediter argument of CBCreateUnity */
/* fopen of persistentDataPath/<file> (creates the folder for "w"/"a"); NULL when no path was set */
FILE* cw_state_fopen(const char* file, const char* mode);

/* ---- save / load hooks ----
 * save: called each time a save entry point runs (CBSaveShip, CBSaveMainData, CBSaveEntity, CBSaveNowShip,
 *       CBWorldampSave, CBBlockMapSave, ...), after player*.c wrote their own files; write your own file with
 *       cw_state_fopen.
 * load: called at CBCreateUnity after player*.c read theirs back (the first time for a given path);
 *       reset your state and read your file.
 * Register from a constructor (__attribute__((constructor))) or before CBCreateUnity. Up to 16 hooks. */
typedef void (*cw_hook_fn)(void);
void cw_register_save_hook(cw_hook_fn save, cw_hook_fn load);
void cw_save_all(void);           /* player*.c's files + every save hook */

/* ---- economy ---- */
int32_t cw_gold_get(void);
void    cw_gold_set(int32_t n);
void    cw_gold_add(int32_t delta);            /* at least 0; a gain stops at the max gold */
int32_t cw_gold_max(void);
int32_t cw_cash_get(void);
void    cw_cash_set(int32_t n);
void    cw_cash_add(int32_t delta);            /* clamped at 0 */
int32_t cw_cash_use(int32_t n);                /* 1 = paid, 0 = not enough (unchanged) */
int32_t cw_gold_use(int32_t n);                /* 1 = paid, 0 = not enough (unchanged) */
int32_t cw_energy_get(void);                   /* the main ship's energy (now) */
void    cw_energy_set(int32_t n);              /* clamped to 0..max */
void    cw_energy_add(int32_t delta);          /* clamped to 0..max */
int32_t cw_energy_max(void);
void    cw_energy_set_max(int32_t n);         /* no effect: the max follows the main ship's engines */
int32_t cw_energy_use(int32_t n);              /* 1 = used, 0 = not enough (unchanged) */
int32_t cw_stars_get(void);
void    cw_stars_set(int32_t n);
void    cw_stars_add(int32_t n);
int32_t cw_level_get(void);                    /* 1-based, from the stars and the level table */
int32_t cw_level_stars(int32_t level);         /* stars needed to reach that level */

/* ---- misc player state ---- */
int32_t cw_tutorial_get(void);                 /* tutorial state (server_rank.c's CBGetTutorial/CBSetTutorial), 0 = pending */
void    cw_tutorial_set(int32_t n);            /* kept in player.txt with the rest */
int32_t cw_single_mode(void);                  /* CBSetSingleMode's value */
void    cw_ship_price_income(int32_t n);       /* money others paid for my ship (CBGetTempPrice) */
void    cw_gift_cash_add(int32_t n);           /* gift cash waiting (CBGetGiftCash) */
/* an account logged in (server.c): prog = the progress the server keeps for it (tutorial, stars, gold,
 * cash), NULL if none, ships = its ship slots (pl_ships_text), NULL if none; another account's state
 * in the folder makes way for this one's */
void    cw_player_login(int32_t id, const int32_t* prog, const char* ships);

/* ---- ships ---- */
int32_t cw_hero_ship(void);                    /* handle of the main ship (CBCreateShipManager bmain=1), 0 if none */
int32_t cw_ship_exists(int32_t nShip);
int32_t cw_ship_block_total(int32_t nShip);    /* number of blocks */
int32_t cw_ship_block_count(int32_t nShip, int32_t nGItem);   /* blocks of that GItem number */
/* adds (or replaces) the block at x,y,z; 1 = done, 0 = no such ship */
int32_t cw_ship_add_block(int32_t nShip, int32_t x, int32_t y, int32_t z, int32_t nGItem, int32_t nColor, int32_t nShape);
/* removes the block at x,y,z; returns its GItem number, 0 if there was none */
int32_t cw_ship_remove_block(int32_t nShip, int32_t x, int32_t y, int32_t z);
/* removes up to nCount blocks of a GItem number (nCount <= 0: all); returns how many */
int32_t cw_ship_remove_gitem(int32_t nShip, int32_t nGItem, int32_t nCount);
int32_t cw_ship_hp(int32_t nShip);
int32_t cw_ship_max_hp(int32_t nShip);

/* ---- internal (shared by player*.c only) ---- */
enum { PL_KIND_BLOCK = 0, PL_KIND_ENGINE, PL_KIND_BUSTER, PL_KIND_WEAPON, PL_KIND_PICK };
int32_t pl_item_kind(int32_t nGItem);                       /* PL_KIND_* from the item's m_nType */
int32_t pl_ship_kind_count(int32_t nShip, int32_t nKind);
/* out = persistentDataPath/file, or file itself when it is absolute; 0 when there is no path */
int32_t pl_path(char* out, size_t n, const char* file);
void    pl_mkdirs(const char* dir);
void    pl_ships_reset(void);
void    pl_ships_drop(void);     /* another account logs in: no slots, an empty main ship, its files at CBLoadMyShip */
void    pl_ships_load(void);     /* ships.txt + slot files */
void    pl_ships_save(void);
char*   pl_ships_text(void);     /* the slots as the server keeps them for the account (malloc'd) */
void    pl_ships_from_text(const char* text);
void    pl_report_death(void);
void    pl_report_kill(void);
#endif
