/* Stand-in for the game's native core library (CWExport): the player's side, part 2.
 * Ship entities and their block lists (§5.6), my ships, the ship store, repair, rental and death (§5.7).
 * No meshes: vertex counts are 0. Ship files (*.pck) are this stand-in's own plain text:
 *     CWSHIP 1
 *     hp <rate 0..1>
 *     <x> <y> <z> <gitem> <color> <shape>      one line a block
 * The garage (my ships) is persistentDataPath/ships.txt plus one MySlot-<n>.pck a slot. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "cwexport.h"
#include "cwstate.h"
#include "cwdata.h"
#include "cwinven.h"
#include "cwserver.h"

#pragma weak cw_item_get
#pragma weak cw_item_count
#pragma weak cw_item_by_index
#pragma weak cw_storeship_count
#pragma weak cw_storeship_get
#pragma weak cw_shipfile_blocks
#pragma weak cw_entity_get
#pragma weak cw_entity_name
#pragma weak cw_data_int
#pragma weak cw_data_float
#pragma weak cw_inven_add
#pragma weak cw_inven_remove
#pragma weak cw_server_kill
#pragma weak cw_inven_count
#pragma weak cw_inven_snapshot
#pragma weak cw_inven_restore
#pragma weak cw_inven_read
#pragma weak cw_inven_save
#pragma weak cw_server_client_id
#pragma weak cw_server_upload

static int32_t data_int(const char* key, int32_t def)
{
    return cw_data_int ? cw_data_int(key, def) : def;
}

static int32_t item_get(int32_t gitem, STRUCTCCWGItem* out)
{
    memset(out, 0, sizeof(*out));
    return (cw_item_get && gitem > 0) ? cw_item_get(gitem, out) : 0;
}

static int32_t client_id(void)
{
    return cw_server_client_id ? cw_server_client_id() : 0;
}

static int32_t text_id(const char* s)
{
    return cw_entity_get ? cw_entity_get("CCWString", s) : 0;
}

/* ------------------------------------------------------------------ block lists */
typedef struct { int32_t x, y, z, gitem, color, shape; } PBlock;
typedef struct { PBlock* b; int32_t n, cap; } PList;

static void list_clear(PList* l) { l->n = 0; }

static void list_free(PList* l)
{
    free(l->b);
    l->b = NULL;
    l->n = l->cap = 0;
}

static int32_t list_find(const PList* l, int32_t x, int32_t y, int32_t z)
{
    for (int32_t i = 0; i < l->n; i++)
        if (l->b[i].x == x && l->b[i].y == y && l->b[i].z == z) return i;
    return -1;
}

static void list_put(PList* l, int32_t x, int32_t y, int32_t z, int32_t gitem, int32_t color, int32_t shape)
{
    int32_t i = list_find(l, x, y, z);
    if (i < 0) {
        if (l->n == l->cap) {
            int32_t cap = l->cap ? l->cap * 2 : 64;
            PBlock* nb = realloc(l->b, sizeof(PBlock) * cap);
            if (!nb) return;
            l->b = nb;
            l->cap = cap;
        }
        i = l->n++;
    }
    PBlock blk = { x, y, z, gitem, color, shape };
    l->b[i] = blk;
}

static void list_remove_at(PList* l, int32_t i)
{
    if (i < 0 || i >= l->n) return;
    memmove(&l->b[i], &l->b[i + 1], sizeof(PBlock) * (l->n - i - 1));
    l->n--;
}

static void list_copy(PList* dst, const PList* src)
{
    if (dst == src) return;
    list_clear(dst);
    for (int32_t i = 0; i < src->n; i++) {
        const PBlock* b = &src->b[i];
        list_put(dst, b->x, b->y, b->z, b->gitem, b->color, b->shape);
    }
}

/* ------------------------------------------------------------------ item kinds and values */
/* item types as the scripts test them (CWShipEditor, CalviVoUI, CWNumber.GITEMTYPE): 2, 11, 18, 19 engines;
 * 8 speed blocks and 9 turbo boosters (boosters); 3, 4, 12 picking tools; 6 weapons; the rest plain blocks */
int32_t pl_item_kind(int32_t nGItem)
{
    STRUCTCCWGItem it;
    if (!item_get(nGItem, &it)) return PL_KIND_BLOCK;
    switch (it.m_nType) {
    case 2: case 11: case 18: case 19: return PL_KIND_ENGINE;
    case 8: case 9: return PL_KIND_BUSTER;
    case 6: return PL_KIND_WEAPON;
    case 3: case 4: case 12: return PL_KIND_PICK;
    default: return it.m_nWeapon > 0 ? PL_KIND_WEAPON : PL_KIND_BLOCK;
    }
}

static int32_t block_hp(int32_t gitem)
{
    STRUCTCCWGItem it;
    if (item_get(gitem, &it) && it.m_nHp > 0) return it.m_nHp;
    return data_int("blockhp", 10);
}

static int32_t list_max_hp(const PList* l)
{
    int32_t hp = 0;
    for (int32_t i = 0; i < l->n; i++) hp += block_hp(l->b[i].gitem);
    return hp > 0 ? hp : 1;
}

static int32_t list_price(const PList* l)
{
    int32_t p = 0;
    for (int32_t i = 0; i < l->n; i++) {
        STRUCTCCWGItem it;
        if (item_get(l->b[i].gitem, &it)) p += it.m_nPrice;
    }
    return p;
}

static int32_t list_cash_price(const PList* l)
{
    int32_t cash = 0;
    for (int32_t i = 0; i < l->n; i++) {
        STRUCTCCWGItem it;
        if (item_get(l->b[i].gitem, &it)) cash += it.m_nCash;
    }
    int32_t gold = list_price(l);
    cash += (gold + 999) / 1000;
    if (cash <= 0 && l->n > 0) cash = 1;
    return cash;
}

/* ------------------------------------------------------------------ ship entities */
typedef struct {
    int32_t id, used, main, realUser;
    char name[64];
    PList blocks, backup;
    float hp;            /* HP rate 0..1 */
    int32_t updated;
} PShip;

#define MAX_SHIPS 512
static PShip g_ships[MAX_SHIPS];
static int32_t g_shipCount = 0;
static int32_t g_hero = 0;

static PShip* ship_get(int32_t id)
{
    if (id <= 0 || id > g_shipCount || !g_ships[id - 1].used) return NULL;
    return &g_ships[id - 1];
}

int32_t cw_hero_ship(void) { return ship_get(g_hero) ? g_hero : 0; }
int32_t cw_ship_exists(int32_t nShip) { return ship_get(nShip) != NULL; }

int32_t cw_ship_block_total(int32_t nShip)
{
    PShip* s = ship_get(nShip);
    return s ? s->blocks.n : 0;
}

int32_t cw_ship_block_count(int32_t nShip, int32_t nGItem)
{
    PShip* s = ship_get(nShip);
    int32_t c = 0;
    if (!s) return 0;
    for (int32_t i = 0; i < s->blocks.n; i++)
        if (s->blocks.b[i].gitem == nGItem) c++;
    return c;
}

int32_t pl_ship_kind_count(int32_t nShip, int32_t nKind)
{
    PShip* s = ship_get(nShip);
    int32_t c = 0;
    if (!s) return 0;
    for (int32_t i = 0; i < s->blocks.n; i++)
        if (pl_item_kind(s->blocks.b[i].gitem) == nKind) c++;
    return c;
}

int32_t cw_ship_add_block(int32_t nShip, int32_t x, int32_t y, int32_t z, int32_t nGItem, int32_t nColor, int32_t nShape)
{
    PShip* s = ship_get(nShip);
    if (!s) return 0;
    list_put(&s->blocks, x, y, z, nGItem, nColor, nShape);
    s->updated = 1;
    return 1;
}

int32_t cw_ship_remove_block(int32_t nShip, int32_t x, int32_t y, int32_t z)
{
    PShip* s = ship_get(nShip);
    if (!s) return 0;
    int32_t i = list_find(&s->blocks, x, y, z);
    if (i < 0) return 0;
    int32_t g = s->blocks.b[i].gitem;
    list_remove_at(&s->blocks, i);
    s->updated = 1;
    return g;
}

int32_t cw_ship_remove_gitem(int32_t nShip, int32_t nGItem, int32_t nCount)
{
    PShip* s = ship_get(nShip);
    int32_t done = 0;
    if (!s) return 0;
    for (int32_t i = s->blocks.n - 1; i >= 0; i--) {
        if (s->blocks.b[i].gitem != nGItem) continue;
        list_remove_at(&s->blocks, i);
        done++;
        if (nCount > 0 && done >= nCount) break;
    }
    if (done) s->updated = 1;
    return done;
}

int32_t cw_ship_max_hp(int32_t nShip)
{
    PShip* s = ship_get(nShip);
    return s ? list_max_hp(&s->blocks) : 0;
}

int32_t cw_ship_hp(int32_t nShip)
{
    PShip* s = ship_get(nShip);
    if (!s) return 0;
    if (s->hp <= 0.0f) return 0;
    float f = s->hp * (float)list_max_hp(&s->blocks);
    int32_t hp = (int32_t)(f + 0.5f);   /* the nearest point: the kept rate's float noise aside */
    return hp > 0 ? hp : 1;
}

/* ------------------------------------------------------------------ ship files */
/* a block a line, "x y z gitem color shape": the ship files' and the slots the server keeps */
static void list_print(FILE* f, const PList* l)
{
    for (int32_t i = 0; i < l->n; i++) {
        const PBlock* b = &l->b[i];
        fprintf(f, "%d %d %d %d %d %d\n", b->x, b->y, b->z, b->gitem, b->color, b->shape);
    }
}

/* 1 = the line was a block's, put into the list */
static int32_t list_scan(PList* l, const char* line)
{
    int32_t v[6];
    if (sscanf(line, "%d %d %d %d %d %d", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5]) != 6) return 0;
    list_put(l, v[0], v[1], v[2], v[3], v[4], v[5]);
    return 1;
}

static int32_t file_write(const char* path, const PList* l, float hp)
{
    char dir[1200];
    snprintf(dir, sizeof(dir), "%s", path);
    char* slash = strrchr(dir, '/');
    if (slash && slash != dir) {
        *slash = 0;
        pl_mkdirs(dir);
    }
    FILE* f = fopen(path, "w");
    if (!f) return 0;
    fprintf(f, "CWSHIP 1\nhp %.4f\n", hp);
    list_print(f, l);
    fclose(f);
    return 1;
}

/* 1 = read (a file of this form); hp may be NULL */
static int32_t file_read(const char* path, PList* l, float* hp)
{
    FILE* f = fopen(path, "r");
    if (!f) return 0;
    char line[256];
    if (!fgets(line, sizeof(line), f) || strncmp(line, "CWSHIP", 6) != 0) {
        fclose(f);
        return 0;
    }
    list_clear(l);
    float rate = 1.0f;
    while (fgets(line, sizeof(line), f)) {
        if (!strncmp(line, "hp ", 3)) sscanf(line + 3, "%f", &rate);
        else list_scan(l, line);
    }
    fclose(f);
    if (hp) *hp = rate;
    return 1;
}

/* a file named by the scripts: absolute, or under persistentDataPath, also tried with ".pck" */
static int32_t file_read_named(const char* name, PList* l, float* hp)
{
    char path[1200];
    if (!name || !name[0]) return 0;
    if (pl_path(path, sizeof(path), name) && file_read(path, l, hp)) return 1;
    if (!strstr(name, ".pck")) {
        char alt[1100];
        snprintf(alt, sizeof(alt), "%s.pck", name);
        if (pl_path(path, sizeof(path), alt) && file_read(path, l, hp)) return 1;
    }
    return 0;
}

/* a game ship file: the ships of the game data (shipfile records), then the Store folder and the
 * root and data folders */
static int32_t game_file_read(const char* name, PList* l)
{
    if (!name || !name[0]) return 0;
    if (cw_shipfile_blocks) {
        const CWShipBlock* blocks = NULL;
        int32_t n = cw_shipfile_blocks(name, &blocks);
        if (n >= 0) {
            list_clear(l);
            for (int32_t i = 0; i < n && blocks; i++)
                list_put(l, blocks[i].x, blocks[i].y, blocks[i].z, blocks[i].gitem, blocks[i].color, blocks[i].shape);
            return 1;
        }
    }
    char file[1100], path[1300];
    snprintf(file, sizeof(file), "Store/%s", name);
    if (pl_path(path, sizeof(path), file) && file_read(path, l, NULL)) return 1;
    if (cw_root_path()[0]) {
        snprintf(path, sizeof(path), "%s/%s", cw_root_path(), name);
        if (file_read(path, l, NULL)) return 1;
    }
    return file_read_named(name, l, NULL);
}

/* ------------------------------------------------------------------ my ships (garage slots) */
#define MAX_SLOTS 32
typedef struct { PList blocks; int32_t dead; float hp; } PSlot;
static PSlot g_slots[MAX_SLOTS];
static int32_t g_slotCount = 0, g_select = 0;
static PList g_temp, g_cash;
static int32_t g_haveTemp = 0, g_haveCash = 0;
static int32_t g_slotWaits = 0;    /* CBCreateShipSlot: the next game ship loaded into the main ship is saved */
static int32_t g_filesWait = 0;    /* pl_ships_drop: the account's inventory comes with its files */
static float g_rentalTime = 0.0f;
static int32_t g_renting = 0;

/* ships put in the user store (CBRegShipStore / CBRegMyShipSave) */
#define MAX_REG 64
typedef struct { char name[64]; int32_t price; } PReg;
static PReg g_reg[MAX_REG];
static int32_t g_regCount = 0;
static char g_regPending[64] = "";
static int32_t g_regPendingPrice = 0;

static void slot_file(int32_t slot, char* out, size_t n)
{
    char file[64];
    snprintf(file, sizeof(file), "MySlot-%d.pck", slot);
    if (!pl_path(out, n, file)) out[0] = 0;
}

static void slot_write(int32_t slot)
{
    char path[1200];
    if (slot < 0 || slot >= g_slotCount) return;
    slot_file(slot, path, sizeof(path));
    if (path[0]) file_write(path, &g_slots[slot].blocks, g_slots[slot].hp);
}

static int32_t slot_new(const PList* blocks)
{
    if (g_slotCount >= MAX_SLOTS) return -1;
    PSlot* s = &g_slots[g_slotCount];
    list_clear(&s->blocks);
    if (blocks) list_copy(&s->blocks, blocks);
    s->dead = 0;
    s->hp = 1.0f;
    return g_slotCount++;
}

static PSlot* slot_selected(void)
{
    return (g_select >= 0 && g_select < g_slotCount) ? &g_slots[g_select] : NULL;
}

void pl_ships_reset(void)
{
    for (int32_t i = 0; i < MAX_SLOTS; i++) list_clear(&g_slots[i].blocks);
    g_slotCount = 0;
    g_select = 0;
    g_haveTemp = g_haveCash = 0;
    list_clear(&g_temp);
    list_clear(&g_cash);
    g_rentalTime = 0.0f;
    g_renting = 0;
}

void pl_ships_drop(void)
{
    PShip* h = ship_get(g_hero);
    pl_ships_reset();
    if (h) {
        list_clear(&h->blocks);
        list_clear(&h->backup);
        h->hp = 1.0f;
    }
    g_filesWait = 1;
}

/* the slots as the game server keeps them for the account: "select N", then for each slot
 * "slot DEAD HP" and a line for each of its blocks (malloc'd, NULL if none) */
char* pl_ships_text(void)
{
    char* text = NULL;
    size_t len = 0;
    FILE* f = open_memstream(&text, &len);
    if (!f) return NULL;
    fprintf(f, "select %d\n", g_select);
    for (int32_t i = 0; i < g_slotCount; i++) {
        fprintf(f, "slot %d %.4f\n", g_slots[i].dead, g_slots[i].hp);
        list_print(f, &g_slots[i].blocks);
    }
    fclose(f);
    return text;
}

/* the account's slots back from that text (after pl_ships_drop) */
void pl_ships_from_text(const char* text)
{
    if (!text || !*text) return;
    FILE* f = fmemopen((void*)text, strlen(text), "r");
    if (!f) return;
    char line[256];
    int32_t sel = 0, n = -1, dead;
    float hp;
    while (fgets(line, sizeof(line), f)) {
        if (sscanf(line, "select %d", &sel) == 1) continue;
        if (sscanf(line, "slot %d %f", &dead, &hp) == 2) {
            if ((n = slot_new(NULL)) >= 0) { g_slots[n].dead = dead; g_slots[n].hp = hp; }
        } else if (n >= 0) list_scan(&g_slots[n].blocks, line);
    }
    fclose(f);
    g_select = (sel >= 0 && sel < g_slotCount) ? sel : 0;
}

void pl_ships_save(void)
{
    FILE* f = cw_state_fopen("ships.txt", "w");
    if (!f) return;
    fprintf(f, "# my ships of the CWExport stand-in (slot files MySlot-<n>.pck)\n");
    fprintf(f, "select %d\nrental %.3f %d\ncashship %d\n", g_select, g_rentalTime, g_renting, g_haveCash);
    for (int32_t i = 0; i < g_slotCount; i++)
        fprintf(f, "slot %d dead %d hp %.4f\n", i, g_slots[i].dead, g_slots[i].hp);
    fclose(f);
    for (int32_t i = 0; i < g_slotCount; i++) slot_write(i);
    char path[1200];
    if (g_haveCash && pl_path(path, sizeof(path), "CashShip.pck")) file_write(path, &g_cash, 1.0f);
    PShip* h = ship_get(g_hero);
    if (g_renting && h && pl_path(path, sizeof(path), "Rental.pck")) file_write(path, &h->blocks, h->hp);
}

void pl_ships_load(void)
{
    FILE* f = cw_state_fopen("ships.txt", "r");
    if (f) {
        char line[256];
        int32_t sel = 0, cash = 0;
        while (fgets(line, sizeof(line), f)) {
            int32_t slot, dead;
            float hp;
            if (sscanf(line, "select %d", &sel) == 1) continue;
            if (sscanf(line, "rental %f %d", &g_rentalTime, &g_renting) >= 1) continue;
            if (sscanf(line, "cashship %d", &cash) == 1) continue;
            if (sscanf(line, "slot %d dead %d hp %f", &slot, &dead, &hp) == 3 && slot == g_slotCount &&
                slot < MAX_SLOTS) {
                char path[1200];
                int32_t n = slot_new(NULL);
                g_slots[n].dead = dead;
                g_slots[n].hp = hp;
                slot_file(n, path, sizeof(path));
                file_read(path, &g_slots[n].blocks, NULL);
            }
        }
        fclose(f);
        g_select = (sel >= 0 && sel < g_slotCount) ? sel : 0;
        char path[1200];
        if (cash && pl_path(path, sizeof(path), "CashShip.pck")) g_haveCash = file_read(path, &g_cash, NULL);
    }
    /* the user store list: the store's, whoever logs in */
    g_regCount = 0;
    f = cw_state_fopen("Store/userships.txt", "r");
    if (f) {
        char line[256], name[64];
        int32_t price;
        while (fgets(line, sizeof(line), f) && g_regCount < MAX_REG)
            if (sscanf(line, "%63s %d", name, &price) == 2) {
                snprintf(g_reg[g_regCount].name, sizeof(g_reg[0].name), "%s", name);
                g_reg[g_regCount++].price = price;
            }
        fclose(f);
    }
    /* an existing main ship takes the selected slot */
    PShip* h = ship_get(g_hero);
    PSlot* s = slot_selected();
    if (h && s) {
        list_copy(&h->blocks, &s->blocks);
        list_copy(&h->backup, &s->blocks);
        h->hp = s->dead ? 0.0f : s->hp;
    }
}

/* the files the game server keeps for the player (downloaded at log-in) go up through the upload
 * callback (CWWebManager.UpLoadFuc) each time they are written */
static void sync_upload(const char* file)
{
    if (cw_server_upload) cw_server_upload(file, strstr(file, ".jpg") ? "image/jpeg" : "application/octet-stream");
}

/* persistentDataPath/<from> copied to the path <to>; 1 = done */
static int32_t copy_file(const char* from, const char* to)
{
    char buf[4096];
    size_t n;
    FILE* in = cw_state_fopen(from, "rb");
    if (!in) return 0;
    FILE* out = fopen(to, "wb");
    if (!out) { fclose(in); return 0; }
    while ((n = fread(buf, 1, sizeof(buf), in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    fclose(out);
    return 1;
}

/* the main ship into the selected slot (a first slot is made when there is none); also the player's
 * ship file that others download (<client id>_Shipdata.pck) and the files kept on the file server
 * (MyShipData-<id>.pck, <id>_UserInven.pck), uploaded. Not while a rented ship is flown. */
static void hero_save(void)
{
    PShip* h = ship_get(g_hero);
    if (!h || g_renting) return;
    if (g_slotCount == 0) {
        if (h->blocks.n == 0) return;
        g_select = slot_new(NULL);
    }
    PSlot* s = slot_selected();
    if (!s) return;
    list_copy(&s->blocks, &h->blocks);
    s->hp = h->hp;
    if (h->hp > 0.0f) s->dead = 0;
    list_copy(&h->backup, &h->blocks);
    h->updated = 0;
    int32_t id = client_id();
    if (id != 0) {
        char file[64], path[1200];
        snprintf(file, sizeof(file), "%d_Shipdata.pck", id);
        if (pl_path(path, sizeof(path), file)) file_write(path, &h->blocks, h->hp);
        sync_upload(file);
        snprintf(file, sizeof(file), "MyShipData-%d.pck", id);
        if (pl_path(path, sizeof(path), file)) file_write(path, &h->blocks, h->hp);
        sync_upload(file);
        snprintf(file, sizeof(file), "%d_UserInven.pck", id);
        if (pl_path(path, sizeof(path), file) && copy_file("cwinven.dat", path)) sync_upload(file);
    }
}

/* the selected slot into the main ship */
static void hero_load_selected(void)
{
    PShip* h = ship_get(g_hero);
    PSlot* s = slot_selected();
    if (!h || !s) return;
    list_copy(&h->blocks, &s->blocks);
    list_copy(&h->backup, &s->blocks);
    h->hp = s->dead ? 0.0f : s->hp;
    h->updated = 1;
}

/* ================================================================== 5.6 ship data */
CW_EXPORT int32_t CBCreateShipManager(const char* szName, int32_t bmain, int32_t nRealUserlflag)
{
    int32_t idx = -1;
    for (int32_t i = 0; i < g_shipCount; i++)
        if (!g_ships[i].used) { idx = i; break; }
    if (idx < 0) {
        if (g_shipCount >= MAX_SHIPS) return 0;
        idx = g_shipCount++;
    }
    PShip* s = &g_ships[idx];
    s->id = idx + 1;
    s->used = 1;
    s->main = bmain;
    s->realUser = nRealUserlflag;
    snprintf(s->name, sizeof(s->name), "%s", szName ? szName : "");
    list_clear(&s->blocks);
    list_clear(&s->backup);
    s->hp = 1.0f;
    s->updated = 0;
    if (bmain == 1) {
        g_hero = s->id;
        hero_load_selected();
        /* a rental still running when the state was saved: the rented ship is flown again */
        char path[1200];
        if (g_renting && pl_path(path, sizeof(path), "Rental.pck") && file_read(path, &s->blocks, &s->hp))
            list_copy(&s->backup, &s->blocks);
    }
    return s->id;
}

CW_EXPORT void CBShipAddData(int32_t nEntity, int32_t x, int32_t y, int32_t z, int32_t nItemnumber, int32_t nColor, int32_t nShape)
{
    cw_ship_add_block(nEntity, x, y, z, nItemnumber, nColor, nShape);
}

CW_EXPORT int32_t CBShipDelData(int32_t nEntity, int32_t x, int32_t y, int32_t z)
{
    return cw_ship_remove_block(nEntity, x, y, z);
}

CW_EXPORT int32_t CBShipDelDataForUseItem(int32_t nEntity, int32_t x, int32_t y, int32_t z)
{
    return cw_ship_remove_block(nEntity, x, y, z);
}

CW_EXPORT int32_t CBGetShipData(int32_t nEntity, int32_t x, int32_t y, int32_t z, int32_t* nItemNumber, int32_t* nColor, int32_t* nShape)
{
    PShip* s = ship_get(nEntity);
    int32_t i = s ? list_find(&s->blocks, x, y, z) : -1;
    if (i < 0) return 0;
    if (nItemNumber) *nItemNumber = s->blocks.b[i].gitem;
    if (nColor) *nColor = s->blocks.b[i].color;
    if (nShape) *nShape = s->blocks.b[i].shape;
    return 1;
}

CW_EXPORT int32_t CBSetColorShipData(int32_t nEntity, int32_t x, int32_t y, int32_t z, int32_t nColor)
{
    PShip* s = ship_get(nEntity);
    int32_t i = s ? list_find(&s->blocks, x, y, z) : -1;
    if (i < 0) return 0;
    s->blocks.b[i].color = nColor;
    s->updated = 1;
    return 1;
}

CW_EXPORT int32_t CBSetShapeShipData(int32_t nEntity, int32_t x, int32_t y, int32_t z, int32_t nShape)
{
    PShip* s = ship_get(nEntity);
    int32_t i = s ? list_find(&s->blocks, x, y, z) : -1;
    if (i < 0) return 0;
    s->blocks.b[i].shape = nShape;
    s->updated = 1;
    return 1;
}

CW_EXPORT int32_t CBShipDataCount(int32_t nEntity) { return cw_ship_block_total(nEntity); }

/* 0 = a block (its values written), 1 = a block of a cash item, -1 = no such block. A 9th pointer
 * (CWWarGame's nCash) may be passed: it is never read or written. */
CW_EXPORT int32_t CBShipData(int32_t nEntity, int32_t num, int32_t* x, int32_t* y, int32_t* z, int32_t* nItemNumber, int32_t* nColor, int32_t* nShape)
{
    PShip* s = ship_get(nEntity);
    if (!s || num < 0 || num >= s->blocks.n) return -1;
    const PBlock* b = &s->blocks.b[num];
    if (x) *x = b->x;
    if (y) *y = b->y;
    if (z) *z = b->z;
    if (nItemNumber) *nItemNumber = b->gitem;
    if (nColor) *nColor = b->color;
    if (nShape) *nShape = b->shape;
    STRUCTCCWGItem it;
    return (item_get(b->gitem, &it) && it.m_nCash > 0) ? 1 : 0;
}

CW_EXPORT int32_t CBShipDataCount_Backup(int32_t nEntity)
{
    PShip* s = ship_get(nEntity);
    return s ? s->backup.n : 0;
}

CW_EXPORT int32_t CBShipData_Backup(int32_t nEntity, int32_t num, int32_t* x, int32_t* y, int32_t* z, int32_t* nItemNumber, int32_t* nColor, int32_t* nShape, int32_t* nRestore)
{
    PShip* s = ship_get(nEntity);
    if (!s || num < 0 || num >= s->backup.n) return -1;
    const PBlock* b = &s->backup.b[num];
    if (x) *x = b->x;
    if (y) *y = b->y;
    if (z) *z = b->z;
    if (nItemNumber) *nItemNumber = b->gitem;
    if (nColor) *nColor = b->color;
    if (nShape) *nShape = b->shape;
    if (nRestore) *nRestore = list_find(&s->blocks, b->x, b->y, b->z) < 0 ? 1 : 0;
    return 0;
}

CW_EXPORT void CBCopyShipData(int32_t nTargetEntity, int32_t nSrcEntity)
{
    PShip* d = ship_get(nTargetEntity);
    PShip* s = ship_get(nSrcEntity);
    if (!d || !s) return;
    list_copy(&d->blocks, &s->blocks);
    d->hp = s->hp;
    d->updated = 1;
}

CW_EXPORT void CBShipClearData(void)
{
    PShip* h = ship_get(g_hero);
    if (!h) return;
    list_clear(&h->blocks);
    h->updated = 1;
}

/* one block of that item leaves the ship (an item used up, e.g. the compass) */
CW_EXPORT void CBShipDeleteItem(int32_t nEntity, int32_t nGItemNuber)
{
    PShip* s = ship_get(nEntity);
    if (!s) return;
    for (int32_t i = s->blocks.n - 1; i >= 0; i--) {
        if (s->blocks.b[i].gitem != nGItemNuber) continue;
        /* used up: it leaves the saved form too, so a repair does not bring it back */
        list_remove_at(&s->backup, list_find(&s->backup, s->blocks.b[i].x, s->blocks.b[i].y, s->blocks.b[i].z));
        list_remove_at(&s->blocks, i);
        s->updated = 1;
        return;
    }
    /* an item the ship carries in its inventory (a compass) is used up from there */
    cw_inven_remove(nGItemNuber, 1);
}

CW_EXPORT int32_t CBShipHP(int32_t nEntity) { return cw_ship_hp(nEntity); }
CW_EXPORT int32_t CBShipMaxHP(int32_t nEntity) { return cw_ship_max_hp(nEntity); }

CW_EXPORT void CBHitDamage(int32_t nEntity, int32_t nDamage, int32_t nRange, int32_t* nDeleteCount, int32_t** nBlockArray)
{
    (void)nRange;
    (void)nBlockArray;
    PShip* s = ship_get(nEntity);
    if (nDeleteCount) *nDeleteCount = 0;
    if (!s || nDamage <= 0) return;
    s->hp -= (float)nDamage / (float)list_max_hp(&s->blocks);
    if (s->hp < 0.0f) s->hp = 0.0f;
}

/* the ship rebuilt at an HP rate (SetHPLoad) */
CW_EXPORT void CBGetShipMakeData(int32_t nEnity, float fRate)
{
    PShip* s = ship_get(nEnity);
    if (!s) return;
    s->hp = fRate < 0.0f ? 0.0f : (fRate > 1.0f ? 1.0f : fRate);
}

CW_EXPORT int32_t CBShipKill(int32_t nKillerID, int32_t nDieID)
{
    int32_t me = client_id();
    if (me != 0 && nKillerID == me && nDieID != me) pl_report_kill();
    if (cw_server_kill) cw_server_kill(nKillerID, nDieID);
    return 1;
}

CW_EXPORT void CBCalBlockCount(int32_t nEntity) { (void)nEntity; /* counts are read from the list */ }

/* slot limits grow with the level; every engine carries more blocks */
static int32_t max_weapons(void) { int32_t n = data_int("maxweapon", 2) + cw_level_get() / 2; return n > 16 ? 16 : n; }
static int32_t max_engines(void) { int32_t n = data_int("maxengine", 1) + cw_level_get() / 3; return n > 10 ? 10 : n; }
static int32_t max_busters(void) { int32_t n = data_int("maxbuster", 1) + cw_level_get() / 4; return n > 8 ? 8 : n; }

static int32_t max_blocks(int32_t nEntity)
{
    return data_int("maxblock", 40) + data_int("engineblock", 30) * pl_ship_kind_count(nEntity, PL_KIND_ENGINE);
}

CW_EXPORT int32_t CBGetWeaponMaxCount(int32_t nEntity) { (void)nEntity; return max_weapons(); }
CW_EXPORT int32_t CBGetEngineMaxCount(int32_t nEntity) { (void)nEntity; return max_engines(); }
CW_EXPORT int32_t CBGetBusterMaxCount(int32_t nEntity) { (void)nEntity; return max_busters(); }
CW_EXPORT int32_t CBGetBlockMaxCount(int32_t nEntity) { return max_blocks(nEntity); }
CW_EXPORT int32_t CBGetWeaponNowCount(int32_t nEntity) { return pl_ship_kind_count(nEntity, PL_KIND_WEAPON); }
CW_EXPORT int32_t CBGetEngineNowCount(int32_t nEntity) { return pl_ship_kind_count(nEntity, PL_KIND_ENGINE); }
CW_EXPORT int32_t CBGetBusterNowCount(int32_t nEntity) { return pl_ship_kind_count(nEntity, PL_KIND_BUSTER); }
CW_EXPORT int32_t CBGetBlockNowCount(int32_t nEntity) { return cw_ship_block_total(nEntity); }

/* may this item go on the ship: 1 yes; 2 the blocks need another engine; 3 engines full;
 * 4 weapons full; 5 boosters full */
CW_EXPORT int32_t CBIsAddBlock(int32_t nEntity, int32_t nGItemNumber)
{
    switch (pl_item_kind(nGItemNumber)) {
    case PL_KIND_ENGINE: return CBGetEngineNowCount(nEntity) < max_engines() ? 1 : 3;
    case PL_KIND_WEAPON: if (CBGetWeaponNowCount(nEntity) >= max_weapons()) return 4; break;
    case PL_KIND_BUSTER: if (CBGetBusterNowCount(nEntity) >= max_busters()) return 5; break;
    default: break;
    }
    return cw_ship_block_total(nEntity) < max_blocks(nEntity) ? 1 : 2;
}

/* the place x,y,z: 0 free, 1 taken, 8 outside the 32x32x32 build space */
CW_EXPORT int32_t CBCheckAddBlock(int32_t nEntity, int32_t x, int32_t y, int32_t z, int32_t nGItemNumber)
{
    (void)nGItemNumber;
    if (x < 0 || y < 0 || z < 0 || x >= 32 || y >= 32 || z >= 32) return 8;
    PShip* s = ship_get(nEntity);
    if (!s) return 8;
    return list_find(&s->blocks, x, y, z) >= 0 ? 1 : 0;
}

/* may a block of this item leave the main ship: 0 yes; 1 it is the last engine; 2 it is the last block */
CW_EXPORT int32_t CBCheckDeleteBlock(int32_t nGItem)
{
    int32_t h = cw_hero_ship();
    if (cw_ship_block_total(h) <= 1) return 2;
    if (pl_item_kind(nGItem) == PL_KIND_ENGINE && pl_ship_kind_count(h, PL_KIND_ENGINE) <= 1) return 1;
    return 0;
}

CW_EXPORT int32_t CBCheckEquipBlock(int32_t nEntity)
{
    return pl_ship_kind_count(nEntity, PL_KIND_ENGINE) > 0 ? 1 : 0;
}

/* 1 = the block was bought with cash (it does not go back to the inventory) */
CW_EXPORT int32_t CBIsCashBlock(int32_t nEntity, int32_t x, int32_t y, int32_t z)
{
    int32_t g = 0;
    STRUCTCCWGItem it;
    if (!CBGetShipData(nEntity, x, y, z, &g, NULL, NULL)) return 0;
    return (item_get(g, &it) && it.m_nCash > 0) ? 1 : 0;
}

CW_EXPORT int32_t CBIsBusterBlock(int32_t nGItemNumber) { return pl_item_kind(nGItemNumber) == PL_KIND_BUSTER ? 1 : 0; }
CW_EXPORT int32_t CBIsPickingBlock(int32_t nGItemNumber) { return pl_item_kind(nGItemNumber) == PL_KIND_PICK ? 1 : 0; }

CW_EXPORT int32_t CBIsTurboBlock(int32_t nGItemNumber) { return CBIsBusterBlock(nGItemNumber); }

CW_EXPORT int32_t CBISCtrlBuster(int32_t nEntity) { return CBGetBusterNowCount(nEntity) > 0 ? 1 : 0; }

CW_EXPORT int32_t CBGetGItemHP(int32_t nGItemNumber) { return block_hp(nGItemNumber); }

/* the terrain block an item is made of (0 = an equipment item) */
CW_EXPORT int32_t CBGetBlockNumberbyGItem(int32_t nGItem)
{
    STRUCTCCWGItem it;
    return item_get(nGItem, &it) ? it.m_nBlockitem : 0;
}

/* the editor's first selection: the first block item the inventory holds, else any item it holds,
 * else the ship's first block's item */
CW_EXPORT int32_t CBFirstSelectGItem(int32_t nEnity)
{
    int32_t anyItem = 0;
    int32_t items = cw_item_count ? cw_item_count() : 0;
    for (int32_t k = 0; k < items && cw_item_by_index && cw_inven_count; k++) {
        STRUCTCCWGItem it;
        memset(&it, 0, sizeof(it));
        if (!cw_item_by_index(k, &it) || it.m_nNumber <= 0 || cw_inven_count(it.m_nNumber) <= 0) continue;
        if (it.m_nBlockitem > 0) return it.m_nNumber;
        if (!anyItem) anyItem = it.m_nNumber;
    }
    if (anyItem) return anyItem;
    PShip* s = ship_get(nEnity);
    return (s && s->blocks.n > 0) ? s->blocks.b[0].gitem : 0;
}

CW_EXPORT int32_t CBSelectGItemInInven(int32_t nEntity, int32_t nRet)
{
    (void)nRet;
    return CBFirstSelectGItem(nEntity);
}

CW_EXPORT int32_t CBIsUpdateShip(int32_t nEntity)
{
    PShip* s = ship_get(nEntity);
    (void)s;
    return 0;   /* no simulation changes a ship behind the scripts' back */
}

/* no meshes in the stand-in */
CW_EXPORT int32_t CBShipMakeMesh(int32_t nEntity) { (void)nEntity; return 0; }
CW_EXPORT void CBShipMeshDelete(int32_t nEntity) { (void)nEntity; }
CW_EXPORT int32_t CBGetShipVertexCount(int32_t nEntity) { (void)nEntity; return 0; }
CW_EXPORT int32_t CBGetShipIndexCount(int32_t nEntity) { (void)nEntity; return 0; }
CW_EXPORT int32_t CBGetShipMeshBuffer(int32_t nEntity, Vector3** vv, Vector2** uv, int32_t** nIndex, Color** color)
{
    (void)nEntity; (void)vv; (void)uv; (void)nIndex; (void)color;
    return 0;
}
CW_EXPORT int32_t CBGetGItemUVData(int32_t nGItem, Vector2** uv) { (void)nGItem; (void)uv; return 0; }
CW_EXPORT void CBGetProgressDummeyPos(int32_t nEntity, Vector3* vPos) { (void)nEntity; (void)vPos; }

/* the ship's box in block units (a block is 0.5, the grid centre at 16,4,16) */
CW_EXPORT void CBGetShipBoundBox(int32_t nEntity, Vector3* vSize, Vector3* vCenter)
{
    PShip* s = ship_get(nEntity);
    if (!s || s->blocks.n == 0) return;
    float mn[3], mx[3];
    for (int32_t i = 0; i < s->blocks.n; i++) {
        const PBlock* b = &s->blocks.b[i];
        float p[3] = { (b->x - 16.0f) * 0.5f, (b->y - 4.0f) * 0.5f, (b->z - 16.0f) * 0.5f };
        for (int k = 0; k < 3; k++) {
            if (i == 0 || p[k] < mn[k]) mn[k] = p[k];
            if (i == 0 || p[k] > mx[k]) mx[k] = p[k];
        }
    }
    Vector3 size = { mx[0] - mn[0] + 0.5f, mx[1] - mn[1] + 0.5f, mx[2] - mn[2] + 0.5f };
    Vector3 center = { (mn[0] + mx[0]) * 0.5f, (mn[1] + mx[1]) * 0.5f, (mn[2] + mx[2]) * 0.5f };
    if (vSize) *vSize = size;
    if (vCenter) *vCenter = center;
}

/* the camera distance grows with the ship */
CW_EXPORT float CBGetShipDist(int32_t nEntity)
{
    Vector3 size = { 0, 0, 0 }, c;
    CBGetShipBoundBox(nEntity, &size, &c);
    float m = size.x > size.z ? size.x : size.z;
    return m * 0.5f;
}

/* speed from the engines and boosters */
CW_EXPORT float CBGetSpeed(int32_t nEntity)
{
    int32_t e = pl_ship_kind_count(nEntity, PL_KIND_ENGINE);
    int32_t b = pl_ship_kind_count(nEntity, PL_KIND_BUSTER);
    if (e == 0 && b == 0) return 5.0f;
    float v = 8.0f + 3.0f * (float)e + 2.0f * (float)b;
    return v > 30.0f ? 30.0f : v;
}

/* blocks of the main ship (its main block excepted) are swapped for better ones of the same item type
 * that the inventory holds (nType 0: plain blocks, 1: equipment). Counts per GItem number go to the two 255-int arrays.
 * Returns the number of blocks changed. */
CW_EXPORT int32_t CBUpgradeShipBlock(int32_t nEnity, int32_t nType, int32_t** nOldblock, int32_t** nNewBlock)
{
    PShip* s = ship_get(nEnity);
    int32_t changed = 0;
    if (!s || !cw_inven_count || !cw_inven_add || !cw_inven_remove || !cw_item_get) return 0;
    int32_t* oldArr = nOldblock ? *nOldblock : NULL;
    int32_t* newArr = nNewBlock ? *nNewBlock : NULL;
    for (int32_t i = 0; i < s->blocks.n; i++) {
        PBlock* b = &s->blocks.b[i];
        int32_t kind = pl_item_kind(b->gitem);
        if ((nType == 0) != (kind == PL_KIND_BLOCK)) continue;
        if (b->gitem == data_int("mainblock", 1)) continue;   /* the main block stays */
        STRUCTCCWGItem cur;
        if (!item_get(b->gitem, &cur)) continue;
        int32_t best = 0, bestLevel = cur.m_nLevel;
        int32_t items = cw_item_count ? cw_item_count() : 0;
        for (int32_t k = 0; k < items; k++) {
            STRUCTCCWGItem it;
            memset(&it, 0, sizeof(it));
            if (!cw_item_by_index || !cw_item_by_index(k, &it)) continue;
            int32_t g = it.m_nNumber;
            if (g <= 0 || g == b->gitem) continue;
            if (it.m_nType != cur.m_nType || it.m_nLevel <= bestLevel) continue;
            if (cw_inven_count(g) <= 0) continue;
            best = g;
            bestLevel = it.m_nLevel;
        }
        if (!best || cw_inven_remove(best, 1) != 1) continue;
        cw_inven_add(b->gitem, 1);
        if (oldArr && b->gitem >= 0 && b->gitem < 255) oldArr[b->gitem]++;
        if (newArr && best < 255) newArr[best]++;
        b->gitem = best;
        changed++;
    }
    if (changed) s->updated = 1;
    return changed;
}

CW_EXPORT void CBChangeLowBlock(void) { }
CW_EXPORT void CBChangeShipDown(int32_t nEnity, int32_t nType) { (void)nEnity; (void)nType; }
CW_EXPORT int32_t CBShipEditNewFile(int32_t nEntity)
{
    PShip* s = ship_get(nEntity);
    if (!s) return 0;
    list_clear(&s->blocks);
    s->updated = 1;
    return 1;
}

/* ---- ship files ---- */
CW_EXPORT int32_t CBShipLoadGamefile(int32_t nEntity, const char* szName)
{
    PShip* s = ship_get(nEntity);
    if (!s) return 0;
    PList l = { 0 };
    if (!game_file_read(szName, &l)) {
        list_free(&l);
        return 0;
    }
    list_copy(&s->blocks, &l);
    list_copy(&s->backup, &l);
    list_free(&l);
    s->hp = 1.0f;
    s->updated = 1;
    if (nEntity == g_hero && g_slotWaits) {
        g_slotWaits = 0;
        hero_save();
        cw_save_all();
    }
    return 1;
}

static int32_t load_named(int32_t nEntity, const char* szName)
{
    PShip* s = ship_get(nEntity);
    if (!s) return 0;
    PList l = { 0 };
    float hp = 1.0f;
    if (!file_read_named(szName, &l, &hp)) {
        list_free(&l);
        return 0;
    }
    list_copy(&s->blocks, &l);
    list_copy(&s->backup, &l);
    list_free(&l);
    s->hp = hp > 0.0f ? hp : 1.0f;
    s->updated = 1;
    return 1;
}

CW_EXPORT int32_t CBExShipLoad(int32_t nEntity, const char* szName) { return load_named(nEntity, szName); }
CW_EXPORT int32_t CBShipListLoad(int32_t nEntity, const char* szName) { return load_named(nEntity, szName); }

CW_EXPORT int32_t CBShipListSave(int32_t nEntity, const char* szName)
{
    PShip* s = ship_get(nEntity);
    char path[1200];
    if (!s || !szName || !szName[0] || !pl_path(path, sizeof(path), szName)) return 0;
    return file_write(path, &s->blocks, s->hp);
}

/* the slot's ship into the main ship; returns the main ship's number (0 = no such slot) */
CW_EXPORT int32_t CBShipLoadSlot(int32_t nSlot)
{
    if (nSlot < 0 || nSlot >= g_slotCount || !ship_get(g_hero)) return 0;
    g_select = nSlot;
    hero_load_selected();
    return g_hero;
}

CW_EXPORT int32_t CBShipSaveCashSlot(int32_t nEntity, int32_t nSlot)
{
    PShip* s = ship_get(nEntity);
    if (!s || nSlot < 0 || nSlot >= g_slotCount) return 0;
    list_copy(&g_slots[nSlot].blocks, &s->blocks);
    slot_write(nSlot);
    return 1;
}

CW_EXPORT void CBSaveShip(void)
{
    hero_save();
    cw_save_all();
}

CW_EXPORT void CBShipSaveData(void) { CBSaveShip(); }

CW_EXPORT void CBShipLoadData(void) { hero_load_selected(); }

/* the editor keeps the ship it started from, and the inventory its blocks come from and go back to */
CW_EXPORT void CBSaveTempShip(void)
{
    PShip* h = ship_get(g_hero);
    if (!h) return;
    list_copy(&g_temp, &h->blocks);
    g_haveTemp = 1;
    if (cw_inven_snapshot) cw_inven_snapshot();
}

CW_EXPORT void CBRestoreTempShip(void)
{
    PShip* h = ship_get(g_hero);
    if (!h || !g_haveTemp) return;
    list_copy(&h->blocks, &g_temp);
    h->updated = 1;
    if (cw_inven_restore) cw_inven_restore();
}

CW_EXPORT void CBSaveCashShip(void)
{
    PShip* h = ship_get(g_hero);
    char path[1200];
    if (!h) return;
    list_copy(&g_cash, &h->blocks);
    g_haveCash = 1;
    if (pl_path(path, sizeof(path), "CashShip.pck")) file_write(path, &g_cash, 1.0f);
    cw_save_all();
}

CW_EXPORT void CBLoadCashShip(void)
{
    PShip* h = ship_get(g_hero);
    if (!h || !g_haveCash) return;
    list_copy(&h->blocks, &g_cash);
    h->updated = 1;
}

CW_EXPORT int32_t CBIsEmptyCash(void) { return g_haveCash ? 0 : 1; }

/* the main ship's blocks go back to the inventory (cash blocks excepted) and the ship is emptied */
CW_EXPORT void CBReturnInvenShipData(void)
{
    PShip* h = ship_get(g_hero);
    if (!h) return;
    for (int32_t i = 0; i < h->blocks.n; i++) {
        STRUCTCCWGItem it;
        int32_t g = h->blocks.b[i].gitem;
        if (item_get(g, &it) && it.m_nCash > 0) continue;
        if (cw_inven_add) cw_inven_add(g, 1);
    }
    list_clear(&h->blocks);
    h->updated = 1;
}

/* ================================================================== 5.7 my ships / store / repair / rental */
CW_EXPORT int32_t CBGetMyShipCount(void) { return g_slotCount; }
CW_EXPORT int32_t CBGetSelectMyShip(void) { return g_select; }

CW_EXPORT void CBGetMyShipData(int32_t nSlot, StMyShipData* kArray)
{
    if (!kArray) return;
    memset(kArray, 0, sizeof(*kArray));
    if (nSlot < 0 || nSlot >= g_slotCount) return;
    PSlot* s = &g_slots[nSlot];
    kArray->m_nDead = s->dead;
    kArray->m_nBlockcount = s->blocks.n;
    kArray->m_nMaxhp = list_max_hp(&s->blocks);
    kArray->m_nPrice = list_price(&s->blocks);
    kArray->m_fHpRate = s->dead ? 0.0f : s->hp;
}

CW_EXPORT void CBGetMyShipDataByNumber(int32_t num, STRUCTCCWShipItem* nData)
{
    char file[64];
    if (!nData) return;
    memset(nData, 0, sizeof(*nData));
    if (num < 0 || num >= g_slotCount) return;
    snprintf(file, sizeof(file), "MySlot-%d.pck", num);
    nData->m_dwId = num;
    nData->m_nFilename = text_id(file);
    nData->m_nLevel = 1;
    nData->m_nPrice = list_price(&g_slots[num].blocks);
    nData->m_nUser = 1;
}

CW_EXPORT void CBSelectMyShip(int32_t nSlot)
{
    if (nSlot >= 0 && nSlot < g_slotCount) g_select = nSlot;
}

CW_EXPORT void CBSelectMyShipLoad(int32_t nSlot)
{
    if (nSlot < 0 || nSlot >= g_slotCount) return;
    g_select = nSlot;
    hero_load_selected();
}

/* the slot goes; later slots move down one (their files too). 1 = deleted */
CW_EXPORT int32_t CBDeleteMyShip(int32_t nSlot)
{
    char from[1200], to[1200];
    if (nSlot < 0 || nSlot >= g_slotCount) return 0;
    list_free(&g_slots[nSlot].blocks);
    for (int32_t i = nSlot; i < g_slotCount - 1; i++) {
        g_slots[i] = g_slots[i + 1];
        slot_file(i + 1, from, sizeof(from));
        slot_file(i, to, sizeof(to));
        if (from[0]) rename(from, to);
    }
    memset(&g_slots[g_slotCount - 1], 0, sizeof(PSlot));
    slot_file(g_slotCount - 1, from, sizeof(from));
    g_slotCount--;
    if (from[0]) remove(from);
    int32_t wasSelected = g_select == nSlot;
    if (g_select > nSlot || g_select >= g_slotCount) g_select = g_select > 0 ? g_select - 1 : 0;
    if (wasSelected) hero_load_selected();
    cw_save_all();
    return 1;
}

/* the first slot, holding the main ship (end of the tutorial); the ship the player is given then (a game
 * ship loaded into the main ship) is the one the slot keeps */
CW_EXPORT void CBCreateShipSlot(void)
{
    PShip* h = ship_get(g_hero);
    g_slotWaits = 1;
    if (g_slotCount > 0) return;
    g_select = slot_new(h ? &h->blocks : NULL);
    slot_write(g_select);
}

/* keeps the garage consistent: a main ship with blocks and no slot gets one, the selection stays in range */
CW_EXPORT void CBMyShipCheck(void)
{
    PShip* h = ship_get(g_hero);
    if (g_slotCount == 0 && h && h->blocks.n > 0) g_select = slot_new(&h->blocks);
    if (g_select < 0 || g_select >= g_slotCount) g_select = 0;
}

CW_EXPORT void CBCheckMyShip(void) { CBMyShipCheck(); }

CW_EXPORT void CBDieMyShip(int32_t nflag)
{
    PSlot* s = slot_selected();
    PShip* h = ship_get(g_hero);
    if (nflag) {
        pl_report_death();
        if (h) h->hp = 0.0f;
    }
    if (!s) return;
    s->dead = nflag ? 1 : 0;
    if (nflag) s->hp = 0.0f;
}

CW_EXPORT int32_t CBDieCheck(void)
{
    PSlot* s = slot_selected();
    return (s && s->dead) ? 1 : 0;
}

CW_EXPORT void CBRestoreMyShip(int32_t nSlot)
{
    if (nSlot < 0 || nSlot >= g_slotCount) return;
    g_slots[nSlot].dead = 0;
    g_slots[nSlot].hp = 1.0f;
    PShip* h = ship_get(g_hero);
    if (nSlot == g_select && h) h->hp = 1.0f;
    cw_save_all();      /* restored for the next start too (ships.txt keeps the dead flag) */
}

CW_EXPORT void CBMainShipDie(void);

/* HP rate of the main ship (1.0 when there is none yet) */
CW_EXPORT float CBGetHPRate(void)
{
    PShip* h = ship_get(g_hero);
    if (h) return h->hp;
    PSlot* s = slot_selected();
    if (s) return s->dead ? 0.0f : s->hp;
    return 1.0f;
}

CW_EXPORT void CBSetHP(float fRate)
{
    if (fRate < 0.0f) fRate = 0.0f;
    if (fRate > 1.0f) fRate = 1.0f;
    PShip* h = ship_get(g_hero);
    PSlot* s = slot_selected();
    if (h) h->hp = fRate;
    if (s && !g_renting) {
        s->hp = fRate;
        if (fRate > 0.0f) s->dead = 0;
    }
}

/* blocks on the main ship now and in its last saved form */
CW_EXPORT int32_t CBGetShipBlockCount(void) { return cw_ship_block_total(g_hero); }

CW_EXPORT int32_t CBGetBackupBlockCount(void)
{
    PShip* h = ship_get(g_hero);
    return h ? h->backup.n : 0;
}

CW_EXPORT int32_t CBRestoreShipData(int32_t nEntity)
{
    PShip* s = ship_get(nEntity);
    if (!s) return 0;
    list_copy(&s->blocks, &s->backup);
    s->updated = 1;
    return s->blocks.n;
}

CW_EXPORT int32_t CBRestoreShipData_ForGame(int32_t nEntity)
{
    PShip* s = ship_get(nEntity);
    if (!s) return 0;
    list_copy(&s->blocks, &s->backup);
    s->hp = 1.0f;
    s->updated = 1;
    return s->blocks.n;
}

/* after a game over the main ship is loaded back as the selected slot keeps it */
CW_EXPORT int32_t CBGameOverShipData(void)
{
    PShip* h = ship_get(g_hero);
    PSlot* s = slot_selected();
    if (!h || !s) return 0;
    list_copy(&h->blocks, &s->blocks);
    list_copy(&h->backup, &s->blocks);
    h->hp = s->dead ? 0.0f : s->hp;
    h->updated = 1;
    return h->blocks.n;
}

CW_EXPORT void CBLoadResetShip(void) { hero_load_selected(); }
CW_EXPORT void CBLoadStartShip(void) { hero_load_selected(); }

/* the player's ship after logging in: the selected slot, else the downloaded MyShipData-<id>.pck (and,
 * for an account new to this folder, the inventory from <id>_UserInven.pck) */
CW_EXPORT void CBLoadMyShip(void)
{
    PShip* h = ship_get(g_hero);
    if (!h || g_renting) return;
    char file[64];
    snprintf(file, sizeof(file), "%d_UserInven.pck", client_id());
    if (g_filesWait && cw_inven_read) {
        cw_inven_read(file);
        cw_inven_save();
    }
    g_filesWait = 0;
    if (slot_selected()) {
        hero_load_selected();
        return;
    }
    snprintf(file, sizeof(file), "MyShipData-%d.pck", client_id());
    load_named(g_hero, file);
}

/* back to the selected slot's ship (leaving the store, end of a rental) */
CW_EXPORT void CBSelectFileLoad(void)
{
    g_renting = 0;
    hero_load_selected();
}

/* prices: gold value of the whole ship, of what is left of it (HP), in cash */
CW_EXPORT int32_t CBMyShipPrice(int32_t nEntity)
{
    PShip* s = ship_get(nEntity);
    return s ? list_price(&s->blocks) : 0;
}

CW_EXPORT int32_t CBMyShipPrice_cash(int32_t nEntity)
{
    PShip* s = ship_get(nEntity);
    return s ? list_cash_price(&s->blocks) : 0;
}

CW_EXPORT int32_t CBCalNowShipDataPrice(int32_t nEntity)
{
    PShip* s = ship_get(nEntity);
    if (!s) return 0;
    int32_t full = list_price(s->backup.n > 0 ? &s->backup : &s->blocks);
    int32_t now = (int32_t)((float)list_price(&s->blocks) * s->hp);
    return now > full ? full : now;
}

CW_EXPORT int32_t CBCalRestoreShipDataPrice(int32_t nEntity)
{
    return CBMyShipPrice(nEntity) - CBCalNowShipDataPrice(nEntity);
}

CW_EXPORT int32_t CBCalGoldbyCash(void) { return data_int("goldbycash", 100); }

CW_EXPORT int32_t CBRepairItemCount(void)
{
    PShip* h = ship_get(g_hero);
    if (!h) return 0;
    int32_t n = h->backup.n - h->blocks.n;
    return n > 0 ? n : 0;
}

/* a display ship is chosen to play: it becomes a new slot (or the main ship's own slot); returns the slot */
CW_EXPORT int32_t CBSetSelectShip(int32_t nShipNumber)
{
    PShip* s = ship_get(nShipNumber);
    if (!s) return g_select;
    if (nShipNumber == g_hero && slot_selected()) return g_select;
    int32_t n = slot_new(&s->blocks);
    if (n < 0) return g_select;
    g_select = n;
    slot_write(n);
    return n;
}

/* a bought ship becomes a new slot, is selected and flown (the main ship loads it: CWShipInfo saves
 * the main ship into the selected slot right after): nFiletype 0 = a downloaded file in the data
 * folder (<name>.pck), 1 = a game ship file. Returns the slot, -1 on failure */
CW_EXPORT int32_t CBAddShipFile(int32_t nFiletype, const char* szFilename, const char* szjpg)
{
    (void)szjpg;
    PList l = { 0 };
    int32_t ok = nFiletype == 0 ? file_read_named(szFilename, &l, NULL) : game_file_read(szFilename, &l);
    if (!ok) {
        list_free(&l);
        return -1;
    }
    int32_t n = slot_new(&l);
    list_free(&l);
    if (n < 0) return -1;
    g_select = n;
    g_renting = 0;
    g_rentalTime = 0.0f;
    slot_write(n);
    hero_load_selected();
    return n;
}

/* other players' ships seen in the world */
CW_EXPORT void CBAddUserShip(int32_t nID, int32_t nEntity) { (void)nID; (void)nEntity; }

CW_EXPORT void CBDelUserShip(int32_t nID)
{
    (void)nID;
}

CW_EXPORT void CBClearAllShipData(void)
{
    for (int32_t i = 0; i < g_shipCount; i++)
        if (g_ships[i].used && g_ships[i].id != g_hero) {
            g_ships[i].used = 0;
            list_clear(&g_ships[i].blocks);
            list_clear(&g_ships[i].backup);
        }
}

/* ---- rental: CBSaveNowShip starts it with the ship now flown (the own ship stays in its slot) ---- */
CW_EXPORT void CBSaveNowShip(void)
{
    g_renting = 1;
    g_rentalTime = (float)data_int("rentalseconds", 600);
    cw_save_all();
}

/* the time left stops at 0: the rental has run out (CBGetRentalRestTime 0), and the scripts give the
 * player's own ship back */
CW_EXPORT void CBSetRentalRestTime(float fTime) { if (g_renting) g_rentalTime = fTime > 0.0f ? fTime : 0.0f; }
CW_EXPORT float CBGetRentalRestTime(void) { return g_renting ? g_rentalTime : 0.0f; }

CW_EXPORT void CBSetClearRental(void)
{
    char path[1200];
    g_renting = 0;
    g_rentalTime = 0.0f;
    if (pl_path(path, sizeof(path), "Rental.pck")) remove(path);
}

/* ---- the ship store: the game data's store ships, then the ships players put up (CBRegShipStore) ---- */
CW_EXPORT int32_t CBGetStoreCount(void)
{
    return (cw_storeship_count ? cw_storeship_count() : 0) + g_regCount;
}

CW_EXPORT void CBGetShipDataByNumber(int32_t num, STRUCTCCWShipItem* nData)
{
    if (!nData) return;
    memset(nData, 0, sizeof(*nData));
    int32_t base = cw_storeship_count ? cw_storeship_count() : 0;
    if (num >= 0 && num < base) {
        if (cw_storeship_get) cw_storeship_get(num, nData);
        return;
    }
    num -= base;
    if (num < 0 || num >= g_regCount) return;
    char file[80];
    snprintf(file, sizeof(file), "%s.pck", g_reg[num].name);
    nData->m_dwId = cw_entity_get ? cw_entity_get("CCWShipItem", g_reg[num].name) : 0;
    nData->m_nFilename = text_id(file);
    nData->m_nLevel = 1;
    nData->m_nPrice = g_reg[num].price;
    nData->m_nUser = 1;
}

/* the cash price of a store ship (the scripts take the cash); a ship players put up costs its gold
 * price, taken here (0 cash); -1 = no such ship, or not the gold for it */
CW_EXPORT int32_t CBBuyShip(int32_t nID)
{
    int32_t n = cw_storeship_count ? cw_storeship_count() : 0;
    for (int32_t i = 0; i < n; i++) {
        STRUCTCCWShipItem it;
        memset(&it, 0, sizeof(it));
        if (cw_storeship_get && cw_storeship_get(i, &it) && it.m_dwId == nID) return it.m_nPrice;
    }
    for (int32_t i = 0; i < g_regCount; i++)
        if (cw_entity_get && cw_entity_get("CCWShipItem", g_reg[i].name) == nID)
            return cw_gold_use(g_reg[i].price) ? 0 : -1;
    return -1;
}

static void reg_write(void)
{
    FILE* f = cw_state_fopen("Store/userships.txt", "w");
    if (!f) return;
    for (int32_t i = 0; i < g_regCount; i++) fprintf(f, "%s %d\n", g_reg[i].name, g_reg[i].price);
    fclose(f);
}

CW_EXPORT int32_t CBRegMyShipLoad(void)
{
    /* read at CBCreateUnity with the rest of the state; answers how many there are */
    return g_regCount;
}

/* the main ship offered in the user store under a name: returns the cash it costs; CBRegMyShipSave
 * then puts it there (Store/<name>.pck) */
CW_EXPORT int32_t CBRegShipStore(const char* szName)
{
    PShip* h = ship_get(g_hero);
    if (!h || !szName || !szName[0]) {
        g_regPending[0] = 0;
        return 0;
    }
    snprintf(g_regPending, sizeof(g_regPending), "%s", szName);
    for (char* p = g_regPending; *p; p++)
        if (*p == '/' || *p == ' ' || *p == '\\') *p = '_';
    g_regPendingPrice = list_price(&h->blocks);
    return data_int("saveslotcash", 30);   /* the same cash as CBSetSystemInfo's m_nSaveslotcash */
}

CW_EXPORT int32_t CBRegMyShipSave(void)
{
    PShip* h = ship_get(g_hero);
    char file[128], path[1300];
    if (!h || !g_regPending[0]) return 0;
    snprintf(file, sizeof(file), "Store/%s.pck", g_regPending);
    if (!pl_path(path, sizeof(path), file) || !file_write(path, &h->blocks, 1.0f)) return 0;
    int32_t i;
    for (i = 0; i < g_regCount; i++)
        if (!strcmp(g_reg[i].name, g_regPending)) break;
    if (i == g_regCount) {
        if (g_regCount >= MAX_REG) return 0;
        g_regCount++;
    }
    snprintf(g_reg[i].name, sizeof(g_reg[0].name), "%s", g_regPending);
    g_reg[i].price = g_regPendingPrice;
    g_regPending[0] = 0;
    reg_write();
    return 1;
}

CW_EXPORT void CBShipRegStoreUpdate(const char* szName)
{
    (void)szName;
    reg_write();
}

/* a user-store ship is taken off (its file name's text id) */
CW_EXPORT void CBDeleteMyShipStore(int32_t nFilename)
{
    const char* file = cw_entity_name ? cw_entity_name(nFilename) : "";
    if (!file) file = "";
    for (int32_t i = 0; i < g_regCount; i++) {
        char f[128];
        snprintf(f, sizeof(f), "%.64s.pck", g_reg[i].name);
        if (strcmp(f, file) && strcmp(g_reg[i].name, file)) continue;
        memmove(&g_reg[i], &g_reg[i + 1], sizeof(PReg) * (g_regCount - i - 1));
        g_regCount--;
        reg_write();
        return;
    }
}

CW_EXPORT void CBExportImage(int32_t nslot) { (void)nslot; /* no renderer: the scripts fall back to a placeholder */ }

/* the editor wrote the ship's picture (<id>_Img.jpg, copied to szName for the slot): it goes up too */
CW_EXPORT void CBImportImage(int32_t nSlot, const char* szName)
{
    char file[64];
    (void)nSlot; (void)szName;
    if (client_id() == 0) return;
    snprintf(file, sizeof(file), "%d_Img.jpg", client_id());
    sync_upload(file);
}
