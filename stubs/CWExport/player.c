/* Stand-in for the game's native core library (CWExport): the player's side, part 1.
 * Boot (CBCreateUnity), paths, save triggers and the player's state file, settings and input,
 * the economy (gold, cash, energy, stars and level), weapons and the war-game notifications.
 * Ship data and my ships are in player_ship.c. The state is kept in plain text files under
 * persistentDataPath: player.txt (this file's values), ships.txt and MySlot-<n>.pck (player_ship.c). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <sys/stat.h>
#include "cwexport.h"
#include "cwstate.h"
#include "cwdata.h"
#include "cwinven.h"
#include "cwserver.h"

/* the other modules' functions are bound weakly: a missing one is skipped */
#pragma weak cw_data_load
#pragma weak cw_data_int
#pragma weak cw_data_float
#pragma weak cw_data_str
#pragma weak cw_item_get
#pragma weak cw_item_count
#pragma weak cw_item_by_index
#pragma weak cw_weapon_get
#pragma weak cw_weapon_find
#pragma weak cw_item_by_block
#pragma weak cw_inven_add
#pragma weak cw_inven_remove
#pragma weak cw_inven_count
#pragma weak cw_inven_buy
#pragma weak cw_inven_sell
#pragma weak cw_pick_add_block
#pragma weak cw_server_client_id
#pragma weak cw_server_ship_sold
#pragma weak cw_server_save
#pragma weak cw_inven_read

/* ------------------------------------------------------------------ settings from the data */
static int32_t data_int(const char* key, int32_t def)
{
    return cw_data_int ? cw_data_int(key, def) : def;
}

static float data_float(const char* key, float def)
{
    return cw_data_float ? cw_data_float(key, def) : def;
}

static const char* data_str(const char* key, const char* def)
{
    const char* s = cw_data_str ? cw_data_str(key, def) : def;
    return s ? s : def;
}

static int32_t item_get(int32_t gitem, STRUCTCCWGItem* out)
{
    memset(out, 0, sizeof(*out));
    return (cw_item_get && gitem > 0) ? cw_item_get(gitem, out) : 0;
}

/* ------------------------------------------------------------------ paths */
static char g_dataPath[1024] = "";
static char g_rootPath[1024] = "";
static char g_worldName[256] = "World";
static char g_loadedPath[1024] = "\001";   /* no folder read yet */
static int32_t g_appMode = 0, g_packageMode = 0, g_superUser = 0;

const char* cw_data_path(void) { return g_dataPath; }
const char* cw_root_path(void) { return g_rootPath; }
const char* cw_world_name(void) { return g_worldName; }
int32_t cw_app_mode(void) { return g_appMode; }

static void copy_str(char* dst, size_t n, const char* src)
{
    snprintf(dst, n, "%s", src ? src : "");
}

void pl_mkdirs(const char* dir)
{
    char buf[1024];
    copy_str(buf, sizeof(buf), dir);
    for (char* p = buf + 1; *p; p++) {
        if (*p == '/') {
            *p = 0;
            mkdir(buf, 0777);
            *p = '/';
        }
    }
    mkdir(buf, 0777);
}

int32_t pl_path(char* out, size_t n, const char* file)
{
    if (!file) file = "";
    if (file[0] == '/') {
        copy_str(out, n, file);
        return 1;
    }
    if (!g_dataPath[0]) {
        out[0] = 0;
        return 0;
    }
    snprintf(out, n, "%s/%s", g_dataPath, file);
    return 1;
}

FILE* cw_state_fopen(const char* file, const char* mode)
{
    char path[1200];
    if (!pl_path(path, sizeof(path), file)) return NULL;
    if (mode && (mode[0] == 'w' || mode[0] == 'a')) {
        char dir[1200];
        copy_str(dir, sizeof(dir), path);
        char* slash = strrchr(dir, '/');
        if (slash && slash != dir) {
            *slash = 0;
            pl_mkdirs(dir);
        }
    }
    return fopen(path, mode);
}

/* ------------------------------------------------------------------ hooks */
#define MAX_HOOKS 16
static cw_hook_fn g_saveHooks[MAX_HOOKS], g_loadHooks[MAX_HOOKS];
static int g_hookCount = 0;

void cw_register_save_hook(cw_hook_fn save, cw_hook_fn load)
{
    if (g_hookCount >= MAX_HOOKS) return;
    g_saveHooks[g_hookCount] = save;
    g_loadHooks[g_hookCount] = load;
    g_hookCount++;
}

/* ------------------------------------------------------------------ the player's values */
typedef struct {
    int32_t gold, cash, stars, energy, energyInit, tutorial;
    int32_t saveX, saveZ;
    int32_t singleMode, autoAttack, nowState, dontSaveMap, id, globalOption, paused;
    int32_t account;                  /* the account whose state this is (0: none logged in yet) */
    int32_t dontAddResource;
    int32_t resRate[5];
    int32_t tempPrice, giftCash;
    float energyRest;                 /* fraction of energy drained by CBEnergyUse, not yet taken */
    int32_t deaths, kills, mined[256]; /* the report since the last CBGetReport */
    CWKEYDATA keys;
} PlayerState;

static PlayerState g_pl;
static PlayerState g_backup;          /* CBBackupData / CBReStoreData */
static int g_haveBackup = 0;

static void player_defaults(void)
{
    memset(&g_pl, 0, sizeof(g_pl));
    g_pl.gold = data_int("startgold", 1000);
    g_pl.cash = data_int("startcash", 0);
    g_pl.stars = 0;
    g_pl.energyInit = 0;              /* energy = max the first time the max is known */
}

static void player_write(void)
{
    FILE* f = cw_state_fopen("player.txt", "w");
    if (!f) return;
    fprintf(f, "# player state of the CWExport stand-in\n");
    fprintf(f, "gold %d\ncash %d\nstars %d\nenergy %d %d\n", g_pl.gold, g_pl.cash, g_pl.stars,
            g_pl.energy, g_pl.energyInit);
    fprintf(f, "tutorial %d\n", g_pl.tutorial);
    fprintf(f, "savepos %d %d\n", g_pl.saveX, g_pl.saveZ);
    fprintf(f, "singlemode %d\nautoattack %d\nglobaloption %d\n", g_pl.singleMode, g_pl.autoAttack,
            g_pl.globalOption);
    fprintf(f, "tempprice %d\ngiftcash %d\n", g_pl.tempPrice, g_pl.giftCash);
    fprintf(f, "world %s\n", g_worldName);
    fprintf(f, "account %d\n", g_pl.account);
    fprintf(f, "report %d %d\n", g_pl.deaths, g_pl.kills);   /* waits for the next CBGetReport */
    for (int i = 0; i < 256; i++)
        if (g_pl.mined[i]) fprintf(f, "mined %d %d\n", i, g_pl.mined[i]);
    fclose(f);
}

static void player_read(void)
{
    FILE* f = cw_state_fopen("player.txt", "r");
    if (!f) return;
    char line[512], key[64];
    while (fgets(line, sizeof(line), f)) {
        if (sscanf(line, "%63s", key) != 1 || key[0] == '#') continue;
        const char* v = line + strlen(key);
        if (!strcmp(key, "gold")) sscanf(v, "%d", &g_pl.gold);
        else if (!strcmp(key, "cash")) sscanf(v, "%d", &g_pl.cash);
        else if (!strcmp(key, "stars")) sscanf(v, "%d", &g_pl.stars);
        else if (!strcmp(key, "energy")) sscanf(v, "%d %d", &g_pl.energy, &g_pl.energyInit);
        else if (!strcmp(key, "tutorial")) sscanf(v, "%d", &g_pl.tutorial);
        else if (!strcmp(key, "savepos")) sscanf(v, "%d %d", &g_pl.saveX, &g_pl.saveZ);
        else if (!strcmp(key, "singlemode")) sscanf(v, "%d", &g_pl.singleMode);
        else if (!strcmp(key, "autoattack")) sscanf(v, "%d", &g_pl.autoAttack);
        else if (!strcmp(key, "globaloption")) sscanf(v, "%d", &g_pl.globalOption);
        else if (!strcmp(key, "tempprice")) sscanf(v, "%d", &g_pl.tempPrice);
        else if (!strcmp(key, "giftcash")) sscanf(v, "%d", &g_pl.giftCash);
        else if (!strcmp(key, "report")) sscanf(v, "%d %d", &g_pl.deaths, &g_pl.kills);
        else if (!strcmp(key, "account")) sscanf(v, "%d", &g_pl.account);
        else if (!strcmp(key, "mined")) {
            int b, n;
            if (sscanf(v, "%d %d", &b, &n) == 2 && b >= 0 && b < 256) g_pl.mined[b] = n;
        }
        else if (!strcmp(key, "world")) {
            char w[256];
            if (sscanf(v, "%255s", w) == 1) copy_str(g_worldName, sizeof(g_worldName), w);
        }
    }
    fclose(f);
}

/* money, stars, the tutorial and a report read are written at once, as the inventory is (not while the
 * practice range plays on a copy), and the server keeps them for the account */
static void player_changed(void)
{
    if (g_haveBackup) return;
    player_write();
    if (cw_server_save) cw_server_save();
}

void cw_save_all(void)
{
    if (!g_dataPath[0]) return;
    player_write();
    pl_ships_save();
    for (int i = 0; i < g_hookCount; i++)
        if (g_saveHooks[i]) g_saveHooks[i]();
}

static void load_all(void)
{
    player_defaults();
    pl_ships_reset();
    player_read();
    pl_ships_load();
    for (int i = 0; i < g_hookCount; i++)
        if (g_loadHooks[i]) g_loadHooks[i]();
}

/* an account logs in: the state is kept when it is that account's (or no account's and the server keeps
 * nothing of this one); otherwise it starts as a new player's, with the progress the server keeps for the
 * account (prog: tutorial, stars, gold, cash), its ship slots and its inventory from its files (CBLoadMyShip) */
void cw_player_login(int32_t id, const int32_t* prog, const char* ships)
{
    if (id != g_pl.account && (g_pl.account || prog)) {
        player_defaults();
        pl_ships_drop();
        if (cw_inven_read) cw_inven_read(NULL);
        if (prog) {
            g_pl.tutorial = prog[0];
            g_pl.stars = prog[1];
            g_pl.gold = prog[2];
            g_pl.cash = prog[3];
        }
        pl_ships_from_text(ships);
    }
    g_pl.account = id;
    cw_save_all();
}

/* ------------------------------------------------------------------ level table */
/* stars needed to reach a level: "value levelstar<N> <stars>" in the data, else 5*L*(L-1)
 * (level 2 at 10 stars, 3 at 30, 4 at 60, 5 at 100, 6 at 150 ...) */
#define MAX_LEVEL 60

int32_t cw_level_stars(int32_t level)
{
    if (level <= 1) return 0;
    if (level > MAX_LEVEL + 1) level = MAX_LEVEL + 1;
    char key[32];
    snprintf(key, sizeof(key), "levelstar%d", level);
    return data_int(key, 5 * level * (level - 1));
}

int32_t cw_level_get(void)
{
    int32_t level = 1;
    while (level < MAX_LEVEL && g_pl.stars >= cw_level_stars(level + 1)) level++;
    return level;
}

int32_t cw_stars_get(void) { return g_pl.stars; }
void cw_stars_set(int32_t n) { g_pl.stars = n < 0 ? 0 : n; player_changed(); }
void cw_stars_add(int32_t n) { cw_stars_set(g_pl.stars + n); }

/* ------------------------------------------------------------------ gold and cash */
int32_t cw_gold_max(void)
{
    return data_int("maxgold", 100000) + data_int("maxgoldperlevel", 50000) * (cw_level_get() - 1);
}

int32_t cw_gold_get(void) { return g_pl.gold; }
void cw_gold_set(int32_t n) { g_pl.gold = n < 0 ? 0 : n; player_changed(); }

void cw_gold_add(int32_t delta)
{
    int64_t g = (int64_t)g_pl.gold + delta;
    if (delta > 0 && g > cw_gold_max()) g = g_pl.gold > cw_gold_max() ? g_pl.gold : cw_gold_max();
    if (g < 0) g = 0;
    g_pl.gold = (int32_t)g;
    player_changed();
}

int32_t cw_gold_use(int32_t n)
{
    if (n < 0 || n > g_pl.gold) return 0;
    g_pl.gold -= n;
    player_changed();
    return 1;
}

int32_t cw_cash_get(void) { return g_pl.cash; }
void cw_cash_set(int32_t n) { g_pl.cash = n < 0 ? 0 : n; player_changed(); }
void cw_cash_add(int32_t delta) { cw_cash_set(g_pl.cash + delta); }

int32_t cw_cash_use(int32_t n)
{
    if (n < 0 || n > g_pl.cash) return 0;
    g_pl.cash -= n;
    player_changed();
    return 1;
}

/* ------------------------------------------------------------------ energy */
/* the maximum follows the main ship: a base plus a share per engine block */
int32_t cw_energy_max(void)
{
    int32_t engines = pl_ship_kind_count(cw_hero_ship(), PL_KIND_ENGINE);
    return data_int("maxenergy", 1000) + data_int("engineenergy", 200) * engines;
}

void cw_energy_set_max(int32_t n) { (void)n; /* the maximum is derived from the main ship */ }

static void energy_check_init(void)
{
    if (!g_pl.energyInit) {
        g_pl.energyInit = 1;
        g_pl.energy = cw_energy_max();
    }
}

int32_t cw_energy_get(void)
{
    energy_check_init();
    int32_t max = cw_energy_max();
    if (g_pl.energy > max) g_pl.energy = max;
    return g_pl.energy;
}

void cw_energy_set(int32_t n)
{
    energy_check_init();
    int32_t max = cw_energy_max();
    g_pl.energy = n < 0 ? 0 : (n > max ? max : n);
}

void cw_energy_add(int32_t delta) { cw_energy_set(cw_energy_get() + delta); }

int32_t cw_energy_use(int32_t n)
{
    int32_t now = cw_energy_get();
    if (n < 0) n = 0;
    if (n > now) return 0;
    g_pl.energy = now - n;
    return 1;
}

/* ------------------------------------------------------------------ misc */
int32_t cw_single_mode(void) { return g_pl.singleMode; }
int32_t cw_tutorial_get(void) { return g_pl.tutorial; }
void cw_tutorial_set(int32_t n) { g_pl.tutorial = n; player_changed(); }
void cw_ship_price_income(int32_t n) { if (n > 0) g_pl.tempPrice += n; }
void cw_gift_cash_add(int32_t n) { if (n > 0) g_pl.giftCash += n; }
void pl_report_death(void) { g_pl.deaths++; }
void pl_report_kill(void) { g_pl.kills++; }

/* ================================================================== 5.2 system / boot / save */
CW_EXPORT void CBCreateUnity(const uint8_t* pdata, int32_t len, int32_t unityediter, const char* szRootPath,
                             int32_t nPackagemode, int32_t nSuperUser, const char* szFilePath,
                             const char* szWorldName)
{
    g_appMode = unityediter;
    g_packageMode = nPackagemode;
    g_superUser = nSuperUser;
    copy_str(g_rootPath, sizeof(g_rootPath), szRootPath);
    copy_str(g_dataPath, sizeof(g_dataPath), szFilePath);
    size_t l = strlen(g_dataPath);
    while (l > 1 && g_dataPath[l - 1] == '/') g_dataPath[--l] = 0;
    if (szWorldName && szWorldName[0]) copy_str(g_worldName, sizeof(g_worldName), szWorldName);
    if (g_dataPath[0]) pl_mkdirs(g_dataPath);
    if (cw_data_load && pdata && len > 0) cw_data_load(pdata, len);
    /* the state is read back once per folder: a second boot with the same folder keeps what is in memory */
    if (strcmp(g_loadedPath, g_dataPath) != 0) {
        copy_str(g_loadedPath, sizeof(g_loadedPath), g_dataPath);
        load_all();
    }
}

CW_EXPORT void CBSetWorldDir(const char* szWorldName)
{
    if (szWorldName && szWorldName[0]) copy_str(g_worldName, sizeof(g_worldName), szWorldName);
}

CW_EXPORT void CBSaveEntity(void) { cw_save_all(); }
CW_EXPORT void CBSaveMainData(void) { cw_save_all(); }
CW_EXPORT void CBWorldampSave(void) { cw_save_all(); }
CW_EXPORT void CBBlockMapSave(void) { cw_save_all(); }

/* the tutorial map plays on a copy: CBBackupData keeps the player's values, CBReStoreData puts them back */
CW_EXPORT void CBBackupData(void)
{
    g_backup = g_pl;
    g_haveBackup = 1;
}

CW_EXPORT void CBReStoreData(void)
{
    if (!g_haveBackup) return;
    g_pl = g_backup;
    g_haveBackup = 0;
}

CW_EXPORT void CBSetSavePos(int32_t x, int32_t z)
{
    g_pl.saveX = x;
    g_pl.saveZ = z;
}

CW_EXPORT void CBGetSavePos(int32_t* x, int32_t* z)
{
    if (x) *x = g_pl.saveX;
    if (z) *z = g_pl.saveZ;
}

CW_EXPORT void CBSetSingleMode(int32_t nMode) { g_pl.singleMode = nMode; }
CW_EXPORT int32_t CBIsSingleMode(void) { return g_pl.singleMode; }
CW_EXPORT void CBSingleStart(void) { g_pl.singleMode = 1; }

CW_EXPORT int32_t CBSetAutoAttack(int32_t nmode)
{
    int32_t old = g_pl.autoAttack;
    g_pl.autoAttack = nmode;
    cw_save_all();      /* the server keeps it at once: it is set just before the game quits */
    return old;
}

CW_EXPORT void CBNowState(int32_t nState) { g_pl.nowState = nState; }
CW_EXPORT void CBSetDontSavemap(int32_t nmode) { g_pl.dontSaveMap = nmode; }
CW_EXPORT void CBSetID(int32_t nID) { g_pl.id = nID; }
CW_EXPORT void CBGlobalOption(int32_t nDongFileload) { g_pl.globalOption = nDongFileload; }

CW_EXPORT int32_t CBGamePause(int32_t nflag)
{
    int32_t old = g_pl.paused;
    g_pl.paused = nflag;
    return old;
}

CW_EXPORT void CBGameEditorStop(void) { cw_save_all(); }
CW_EXPORT void CBEditStopMode(void) { }
CW_EXPORT void GameRun(void) { }           /* no world simulation */
CW_EXPORT void CBReLoadExcel(void) { }
CW_EXPORT int32_t CBIsHeroDB(void) { return 0; }

CW_EXPORT int32_t CBDaychek(void) { return 0; }

CW_EXPORT void CBDebugPrint(const char* szName)
{
    if (szName) printf("[CWExport] %s\n", szName);
}

CW_EXPORT void CBSendLog(const char* szstr)
{
    if (szstr) printf("[CWExport log] %s\n", szstr);
}

CW_EXPORT void CBSetTextureFromUnity(void* texture) { (void)texture; }

CW_EXPORT void CBSetSystemInfo(STRUCTCCWSystem* psysInfo)
{
    if (psysInfo) psysInfo->m_nSaveslotcash = data_int("saveslotcash", 30);
}

CW_EXPORT void CBGetSystemInfo(STRUCTCCWSystem kInfo) { (void)kInfo; }

CW_EXPORT void CBInputDataClear(CWKEYDATA* kData)
{
    if (kData) memset(kData, 0, sizeof(*kData));
}

CW_EXPORT void CBInputData(CWKEYDATA kData) { g_pl.keys = kData; }

/* 0: a file asked for is downloaded, each time it is asked for (the scripts delete a ship file before
 * they ask for it again) */
CW_EXPORT int32_t CBFtpEndtaskFileload(const char* szstr) { (void)szstr; return 0; }

/* ================================================================== 5.9 economy */
CW_EXPORT int32_t CBGetGold(void) { return cw_gold_get(); }
CW_EXPORT int32_t CBGetMaxGold(void) { return cw_gold_max(); }
CW_EXPORT void CBUpdateGold(int32_t nGold) { cw_gold_add(nGold); }
CW_EXPORT int32_t CBGetCash(void) { return cw_cash_get(); }
CW_EXPORT void CBSetCash(int32_t nval) { cw_cash_set(nval); }
CW_EXPORT int32_t CBGetGiftCash(void) { return g_pl.giftCash; }

CW_EXPORT void CBSetGameValue(int32_t nStarCount, int32_t nGold, int32_t nDiamond)
{
    cw_stars_set(nStarCount);
    cw_gold_set(nGold);
    cw_cash_set(nDiamond);
}

CW_EXPORT void CBAddStar(int32_t nCount) { cw_stars_add(nCount); }
CW_EXPORT int32_t CBGetStarCount(void) { return cw_stars_get(); }
CW_EXPORT int32_t CBGetLevel(void) { return cw_level_get(); }
CW_EXPORT int32_t CBGetNowLevelStarCount(void) { return cw_level_stars(cw_level_get()); }
CW_EXPORT int32_t CBGetNextLevelStarCount(void) { return cw_level_stars(cw_level_get() + 1); }

CW_EXPORT void CBSetEnergy(int32_t nEntity, int32_t nEnergy) { (void)nEntity; cw_energy_set(nEnergy); }
CW_EXPORT void CBSetNowEnergy(int32_t nval) { cw_energy_set(nval); }
CW_EXPORT void CBAddEnergy(int32_t nEnergy) { cw_energy_add(nEnergy); }
CW_EXPORT int32_t CBAddHeroEnergy(int32_t nValues) { cw_energy_add(nValues); return cw_energy_get(); }
CW_EXPORT int32_t CBGetNowEnergy(int32_t nEntity) { (void)nEntity; return cw_energy_get(); }
CW_EXPORT int32_t CBGetMaxEnergy(int32_t nEntity) { (void)nEntity; return cw_energy_max(); }

CW_EXPORT int32_t CBUseEnergy(int32_t nEntity, int32_t nEnergy)
{
    (void)nEntity;
    return cw_energy_use(nEnergy);
}

/* flying drains energy a little each frame, engines drain faster */
static float drain_per_step(void)
{
    int32_t engines = pl_ship_kind_count(cw_hero_ship(), PL_KIND_ENGINE);
    return data_float("energydrain", 0.02f) * (float)(1 + engines);
}

CW_EXPORT void CBEnergyUse(int32_t nEntity)
{
    (void)nEntity;
    g_pl.energyRest += drain_per_step();
    if (g_pl.energyRest >= 1.0f) {
        int32_t n = (int32_t)g_pl.energyRest;
        g_pl.energyRest -= (float)n;
        cw_energy_set(cw_energy_get() - n);
    }
}

/* energy a flight of nsec seconds takes (30 steps a second) */
CW_EXPORT int32_t CBCalEnergy(int32_t nEntity, int32_t nsec)
{
    (void)nEntity;
    return (int32_t)(drain_per_step() * 30.0f * (float)nsec + 0.5f);
}

/* one inventory item of nGItemNumber is turned into its energy (the item's m_nEnergy).
 * 0 = done; 1 = nothing done (energy already full, no such item, or the item gives no energy) */
CW_EXPORT int32_t CBEnergyAddBlock(int32_t nEntity, int32_t nGItemNumber)
{
    (void)nEntity;
    STRUCTCCWGItem it;
    if (cw_energy_get() >= cw_energy_max()) return 1;
    if (!item_get(nGItemNumber, &it) || it.m_nEnergy <= 0) return 1;
    if (!cw_inven_remove || cw_inven_remove(nGItemNumber, 1) != 1) return 1;
    cw_energy_add(it.m_nEnergy);
    return 0;
}

/* charges up to the maximum with the energy items the inventory holds; returns the items used */
CW_EXPORT int32_t CBAutoChargeEnergy(int32_t nEntity)
{
    int32_t used = 0;
    if (!cw_item_count || !cw_item_by_index || !cw_inven_count) return 0;
    int32_t n = cw_item_count();
    for (int32_t i = 0; i < n && cw_energy_get() < cw_energy_max(); i++) {
        STRUCTCCWGItem it;
        memset(&it, 0, sizeof(it));
        if (!cw_item_by_index(i, &it) || it.m_nEnergy <= 0) continue;
        while (cw_energy_get() < cw_energy_max() && cw_inven_count(it.m_nNumber) > 0) {
            if (CBEnergyAddBlock(nEntity, it.m_nNumber) != 0) break;
            used++;
        }
    }
    return used;
}

/* sells one inventory item for its m_nPrice_sell gold */
CW_EXPORT void CBGoldAddBlockbySell(int32_t nEntity, int32_t nGItemNumber)
{
    (void)nEntity;
    if (cw_inven_sell) cw_inven_sell(nGItemNumber);
}

/* buys one item for its m_nPrice gold into the inventory */
CW_EXPORT void CBBuyGItem(int32_t nEntity, int32_t nGItemNumber)
{
    (void)nEntity;
    if (cw_inven_buy) cw_inven_buy(nGItemNumber, 0);
}

/* buys one item for its m_nCash cash into the inventory */
CW_EXPORT void CBBuyGItem_Cash(int32_t nEntity, int32_t nGItemNumber)
{
    (void)nEntity;
    if (cw_inven_buy) cw_inven_buy(nGItemNumber, 1);
}

CW_EXPORT int32_t CBIsEmptyCash(void);      /* player_ship.c (the cash ship save) */

CW_EXPORT void CBCashBuyItemLog(int32_t nItem, int32_t nPrice)
{
    printf("[CWExport] cash log: item %d price %d\n", nItem, nPrice);
}

CW_EXPORT void CBDontAddResource(int32_t nFlag) { g_pl.dontAddResource = nFlag; }

CW_EXPORT void CBSetResourceRandom(int32_t nStone, int32_t nIron, int32_t nGold, int32_t nUra, int32_t nDia)
{
    g_pl.resRate[0] = nStone;
    g_pl.resRate[1] = nIron;
    g_pl.resRate[2] = nGold;
    g_pl.resRate[3] = nUra;
    g_pl.resRate[4] = nDia;
}

/* a mined block goes into the picking inventory as the item made from it;
 * returns the block type (> 0) when it was stored, 0 when not */
CW_EXPORT int32_t CBADDResouce(int32_t nBlock)
{
    if (g_pl.dontAddResource || nBlock <= 0 || !cw_pick_add_block) return 0;
    if (cw_pick_add_block(nBlock) <= 0) return 0;
    if (nBlock < 256) g_pl.mined[nBlock]++;
    return nBlock;
}

/* ================================================================== 5.10 weapons */
CW_EXPORT void CBGetWeaponData(int32_t nID, STRUCTCCWWeapon* kData)
{
    if (!kData) return;
    if (cw_weapon_get) cw_weapon_get(nID, kData);
    else memset(kData, 0, sizeof(*kData));
}

CW_EXPORT int32_t CBGetWeaponListData(int32_t nKey, STRUCTCCWWeapon* kData, int32_t nSlot, int32_t* nCapacityCount)
{
    (void)nSlot;
    STRUCTCCWWeapon w;
    memset(&w, 0, sizeof(w));
    if (nKey <= 0 || !cw_weapon_get || !cw_weapon_get(nKey, &w)) return 0;
    if (kData) *kData = w;
    if (nCapacityCount) *nCapacityCount = w.m_nDuration;
    return 1;
}

CW_EXPORT int32_t CBGetWeaponListDatabyName(const char* szName, STRUCTCCWWeapon* kData)
{
    STRUCTCCWWeapon w;
    memset(&w, 0, sizeof(w));
    if (!szName || !szName[0] || !cw_weapon_find) return 0;
    int32_t id = cw_weapon_find(szName, &w);
    if (id && kData) *kData = w;
    return id;
}

CW_EXPORT int32_t CBGetWeaponByGItem(int32_t nGItemNumber)
{
    STRUCTCCWGItem it;
    return item_get(nGItemNumber, &it) ? it.m_nWeapon : 0;
}

CW_EXPORT int32_t CBGetBombWeaponID(void)
{
    STRUCTCCWWeapon w;
    if (!cw_weapon_find) return 0;
    return cw_weapon_find(data_str("bombweapon", "Bomb"), &w);
}

CW_EXPORT int32_t CBGetUseEnergy(int32_t nEntity, int32_t nWeaponID)
{
    (void)nEntity;
    STRUCTCCWWeapon w;
    memset(&w, 0, sizeof(w));
    if (!cw_weapon_get || !cw_weapon_get(nWeaponID, &w)) return 0;
    return w.m_nUseenergy;
}

/* a shot takes the weapon's energy; returns what was taken */
CW_EXPORT int32_t CBUseWeapon(int32_t nEntity, int32_t nWeaponID)
{
    int32_t need = CBGetUseEnergy(nEntity, nWeaponID);
    int32_t now = cw_energy_get();
    if (need > now) need = now;
    cw_energy_set(now - need);
    return need;
}

/* ================================================================== 5.15 war game */
static int32_t g_gameOverCount = 0, g_gameClearCount = 0;

CW_EXPORT void CBGameClear(void) { g_gameClearCount++; }

CW_EXPORT void CBGameOver(int32_t nEntity)
{
    (void)nEntity;
    g_gameOverCount++;
    cw_save_all();
}

CW_EXPORT void CBMainShipDie(void) { pl_report_death(); }

/* the report comes late (CWHost_ReportWait): so many calls answer 0, not ready yet */
static int32_t g_reportWait = 0;
CW_EXPORT void CWHost_ReportWait(int32_t calls) { g_reportWait = calls; }

/* the battle report since the last call: deaths, kills and mined blocks per block type (256) */
CW_EXPORT int32_t CBGetReport(int32_t* nDieCount, int32_t* nKillCount, int32_t** pkBlockArray)
{
    if (g_reportWait > 0) { g_reportWait--; return 0; }
    if (nDieCount) *nDieCount = g_pl.deaths;
    if (nKillCount) *nKillCount = g_pl.kills;
    if (pkBlockArray && *pkBlockArray) memcpy(*pkBlockArray, g_pl.mined, sizeof(g_pl.mined));
    g_pl.deaths = 0;
    g_pl.kills = 0;
    memset(g_pl.mined, 0, sizeof(g_pl.mined));
    player_changed();
    return 1;
}

CW_EXPORT int32_t CBIsHaveReport(void)
{
    if (g_pl.deaths || g_pl.kills) return 1;
    for (int i = 0; i < 256; i++)
        if (g_pl.mined[i]) return 1;
    return 0;
}

/* my ship was bought or rented: the money reaches the owner; when that is me it waits in CBGetTempPrice */
CW_EXPORT void CBSendShipPriceToOwner(int32_t nPrice, int32_t nOwnerID, int32_t nRental)
{
    /* CWShipStore passes only two arguments: nRental is garbage then, so it is passed as 0 when the
     * price is not a rental's (only CWShipInfo's rental passes 1) */
    int32_t me = cw_server_client_id ? cw_server_client_id() : 0;
    if (me != 0 && nOwnerID == me) cw_ship_price_income(nPrice);
    if (cw_server_ship_sold) cw_server_ship_sold(nPrice, nOwnerID, nRental == 1 ? 1 : 0);
}

CW_EXPORT int32_t CBGetTempPrice(void) { return g_pl.tempPrice; }

CW_EXPORT void CBUseShipPrice(void)
{
    g_pl.tempPrice = 0;
    g_pl.giftCash = 0;
    player_changed();
}
