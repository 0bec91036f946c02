/* Stand-in for the game's native core library (CWExport): inventory, item table reads, store
 * catalogue, quick slots, picking box (mined blocks), storage and consumables.
 * The real library is not here; this keeps the player's items in plain arrays, persisted in
 * persistentDataPath/cwinven.dat. Item numbers are GItem numbers (STRUCTCCWGItem.m_nNumber). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "cwexport.h"
#include "cwinven.h"
#include "cwstate.h"
#include "cwdata.h"

#define INV_MAX 1024
#define PICK_MAX 128
#define STORE_SLOTS 24
#define QUICK_SLOTS 5

typedef struct { int32_t gitem, count; } Slot;

static Slot g_inv[INV_MAX], g_invSave[INV_MAX];
static int32_t g_invN, g_invSaveN;
static int32_t g_invMax = -1, g_invDepth = -1;       /* -1 = not set: data constant or default */
static Slot g_pick[PICK_MAX + 1];                    /* slots 1..PICK_MAX */
static Slot g_pickSave[PICK_MAX + 1];
static int32_t g_pickSaved;
static Slot g_store[STORE_SLOTS + 1];                /* slots 1..STORE_SLOTS */
static int32_t g_storeOpen = -1;
static int32_t g_quick[QUICK_SLOTS];
static int32_t g_quickSel;
static int32_t g_quickChanged = 1;
static int32_t g_loading;

/* ---- small helpers ---- */

static int32_t inv_max(void) { return g_invMax > 0 ? g_invMax : cw_data_int("invencount", 20); }
static int32_t inv_depth(void) { return g_invDepth > 0 ? g_invDepth : cw_data_int("invendepth", 64); }
static int32_t pick_depth(void) { int32_t n = cw_data_int("pickdepth", 32); return n > 0 ? n : 32; }
static int32_t pick_rows(void) { int32_t n = cw_data_int("pickinvencount", 2); return n > 0 ? n : 1; }
static int32_t pick_slots(void) { int32_t n = pick_rows() * 3; return n > PICK_MAX ? PICK_MAX : n; }
static int32_t store_depth(void) { int32_t n = cw_data_int("storagedepth", 64); return n > 0 ? n : 64; }
static int32_t store_open(void)
{
    int32_t n = g_storeOpen >= 0 ? g_storeOpen : cw_data_int("storageopen", 6);
    if (n < 0) n = 0;
    if (n > STORE_SLOTS) n = STORE_SLOTS;
    return n;
}
static int32_t type_of(const char* key, int32_t def) { return cw_data_int(key, def); }

static const CWItem* item(int32_t number) { return number > 0 ? cw_item_rec(number) : NULL; }
static int32_t item_type(int32_t number) { const CWItem* it = item(number); return it ? it->g.m_nType : 0; }

static void fill_item(int32_t number, STRUCTCCWGItem* out)
{
    const CWItem* it;
    if (!out) return;
    it = item(number);
    if (it) *out = it->g;
    else memset(out, 0, sizeof(*out));
}

static void changed(void)
{
    if (!g_loading) cw_inven_save();
}

static void inv_compact(void)
{
    int32_t i, j = 0;
    for (i = 0; i < g_invN; i++)
        if (g_inv[i].gitem > 0 && g_inv[i].count > 0) g_inv[j++] = g_inv[i];
    g_invN = j;
}

/* adds to slots of a slot array [from..to], each up to depth; returns the count added */
static int32_t slots_add(Slot* s, int32_t from, int32_t to, int32_t depth, int32_t gitem, int32_t n)
{
    int32_t i, added = 0;
    for (i = from; i <= to && n > 0; i++) {
        if (s[i].gitem == gitem && s[i].count < depth) {
            int32_t k = depth - s[i].count;
            if (k > n) k = n;
            s[i].count += k; n -= k; added += k;
        }
    }
    for (i = from; i <= to && n > 0; i++) {
        if (s[i].gitem == 0 || s[i].count <= 0) {
            int32_t k = depth < n ? depth : n;
            s[i].gitem = gitem; s[i].count = k; n -= k; added += k;
        }
    }
    return added;
}

static int32_t slots_count(const Slot* s, int32_t from, int32_t to, int32_t gitem)
{
    int32_t i, n = 0;
    for (i = from; i <= to; i++)
        if (s[i].count > 0 && (gitem == 0 || s[i].gitem == gitem)) n += s[i].count;
    return n;
}

/* ---- equipment inventory (functions for other modules) ---- */

int32_t cw_inven_room(int32_t nGItem)
{
    int32_t i, room = 0, depth = inv_depth(), max = inv_max();
    if (nGItem <= 0) return 0;
    for (i = 0; i < g_invN; i++)
        if (g_inv[i].gitem == nGItem && g_inv[i].count < depth) room += depth - g_inv[i].count;
    if (max > INV_MAX) max = INV_MAX;
    if (g_invN < max) room += (max - g_invN) * depth;
    return room;
}

int32_t cw_inven_add(int32_t nGItem, int32_t nCount)
{
    int32_t i, added = 0, depth = inv_depth(), max = inv_max();
    if (nGItem <= 0 || nCount <= 0) return 0;
    if (max > INV_MAX) max = INV_MAX;
    for (i = 0; i < g_invN && nCount > 0; i++) {
        if (g_inv[i].gitem == nGItem && g_inv[i].count < depth) {
            int32_t k = depth - g_inv[i].count;
            if (k > nCount) k = nCount;
            g_inv[i].count += k; nCount -= k; added += k;
        }
    }
    while (nCount > 0 && g_invN < max) {
        int32_t k = depth < nCount ? depth : nCount;
        g_inv[g_invN].gitem = nGItem; g_inv[g_invN].count = k; g_invN++;
        nCount -= k; added += k;
    }
    if (added) { g_quickChanged = 1; changed(); }
    return added;
}

int32_t cw_inven_remove(int32_t nGItem, int32_t nCount)
{
    int32_t i, removed = 0;
    if (nGItem <= 0 || nCount <= 0) return 0;
    for (i = g_invN - 1; i >= 0 && nCount > 0; i--) {
        if (g_inv[i].gitem == nGItem) {
            int32_t k = g_inv[i].count < nCount ? g_inv[i].count : nCount;
            g_inv[i].count -= k; nCount -= k; removed += k;
        }
    }
    if (removed) { inv_compact(); g_quickChanged = 1; changed(); }
    return removed;
}

void cw_inven_snapshot(void) { memcpy(g_invSave, g_inv, sizeof(g_inv)); g_invSaveN = g_invN; }
void cw_inven_restore(void)
{
    memcpy(g_inv, g_invSave, sizeof(g_inv));
    g_invN = g_invSaveN;
    g_quickChanged = 1;
    changed();
}

int32_t cw_inven_count(int32_t nGItem)
{
    int32_t i, n = 0;
    for (i = 0; i < g_invN; i++) if (g_inv[i].gitem == nGItem) n += g_inv[i].count;
    return n;
}

int32_t cw_inven_count_type(int32_t nType)
{
    int32_t i, n = 0;
    if (nType <= 0) return 0;
    for (i = 0; i < g_invN; i++) if (item_type(g_inv[i].gitem) == nType) n += g_inv[i].count;
    return n;
}

int32_t cw_inven_remove_type(int32_t nType, int32_t nCount)
{
    int32_t i, removed = 0;
    if (nType <= 0) return 0;
    while (removed < nCount) {
        /* the last slot holding that type; cw_inven_remove compacts the slots */
        for (i = g_invN - 1; i >= 0 && item_type(g_inv[i].gitem) != nType; i--) { }
        if (i < 0) break;
        removed += cw_inven_remove(g_inv[i].gitem, nCount - removed);
    }
    return removed;
}

int32_t cw_inven_buy(int32_t nGItem, int32_t bWithCash)
{
    const CWItem* it = item(nGItem);
    if (!it || it->g.m_nDontbuy) return 0;
    if (cw_inven_room(nGItem) < 1) return 0;
    /* a cash purchase is paid by the script itself (CWGame.BuyCashLog before CBBuyGItem_Cash) */
    if (!bWithCash && !cw_gold_use(it->g.m_nPrice)) return 0;
    cw_inven_add(nGItem, 1);
    return 1;
}

int32_t cw_inven_sell(int32_t nGItem)
{
    const CWItem* it = item(nGItem);
    if (!cw_inven_remove(nGItem, 1)) return 0;
    if (it) cw_gold_add(it->g.m_nPrice_sell);
    return 1;
}

/* ---- picking box ---- */

int32_t cw_pick_add(int32_t nGItem, int32_t nCount)
{
    int32_t n;
    if (nGItem <= 0 || nCount <= 0) return 0;
    n = slots_add(g_pick, 1, pick_slots(), pick_depth(), nGItem, nCount);
    if (n) changed();
    return n;
}

int32_t cw_pick_add_block(int32_t nBlock)
{
    const CWItem* it = cw_item_by_block(nBlock);
    if (!it || !cw_pick_add(it->g.m_nNumber, 1)) return 0;
    return cw_pick_count(it->g.m_nNumber);
}

int32_t cw_pick_count(int32_t nGItem) { return nGItem > 0 ? slots_count(g_pick, 1, PICK_MAX, nGItem) : 0; }
int32_t cw_pick_total(void) { return slots_count(g_pick, 1, PICK_MAX, 0); }
void cw_pick_clear(void) { memset(g_pick, 0, sizeof(g_pick)); changed(); }
void cw_pick_snapshot(void) { memcpy(g_pickSave, g_pick, sizeof(g_pick)); g_pickSaved = 1; }
void cw_pick_restore(void)
{
    if (!g_pickSaved) return;
    memcpy(g_pick, g_pickSave, sizeof(g_pick));
    g_pickSaved = 0;
    changed();
}

/* moves up to n of slot s into the equipment inventory; returns the count moved */
static int32_t slot_to_inven(Slot* s)
{
    int32_t k;
    if (s->gitem <= 0 || s->count <= 0) return 0;
    k = cw_inven_add(s->gitem, s->count);
    s->count -= k;
    if (s->count <= 0) { s->count = 0; s->gitem = 0; }
    return k;
}

/* ---- persistence ---- */

void cw_inven_save(void)
{
    int32_t i;
    FILE* f = cw_state_fopen("cwinven.dat", "w");
    if (!f) return;
    fprintf(f, "cap %d %d\n", g_invMax, g_invDepth);
    fprintf(f, "storeopen %d\n", g_storeOpen);
    fprintf(f, "quick %d %d %d %d %d %d\n", g_quick[0], g_quick[1], g_quick[2], g_quick[3], g_quick[4], g_quickSel);
    for (i = 0; i < g_invN; i++) fprintf(f, "inv %d %d\n", g_inv[i].gitem, g_inv[i].count);
    for (i = 1; i <= PICK_MAX; i++)
        if (g_pick[i].count > 0) fprintf(f, "pick %d %d %d\n", i, g_pick[i].gitem, g_pick[i].count);
    for (i = 1; i <= STORE_SLOTS; i++)
        if (g_store[i].count > 0) fprintf(f, "store %d %d %d\n", i, g_store[i].gitem, g_store[i].count);
    fclose(f);
}

void cw_inven_load(void) { cw_inven_read("cwinven.dat"); }

void cw_inven_read(const char* file)
{
    char line[256];
    FILE* f;
    g_invN = 0; g_invMax = -1; g_invDepth = -1; g_storeOpen = -1;
    memset(g_pick, 0, sizeof(g_pick)); memset(g_store, 0, sizeof(g_store)); memset(g_quick, 0, sizeof(g_quick));
    g_quickSel = 0; g_quickChanged = 1; g_pickSaved = 0;
    f = file ? cw_state_fopen(file, "r") : NULL;
    if (!f) return;
    g_loading = 1;
    while (fgets(line, sizeof(line), f)) {
        int a = 0, b = 0, c = 0, q[6];
        if (sscanf(line, "cap %d %d", &a, &b) == 2) { g_invMax = a; g_invDepth = b; }
        else if (sscanf(line, "storeopen %d", &a) == 1) g_storeOpen = a;
        else if (sscanf(line, "quick %d %d %d %d %d %d", &q[0], &q[1], &q[2], &q[3], &q[4], &q[5]) == 6) {
            for (a = 0; a < QUICK_SLOTS; a++) g_quick[a] = q[a];
            g_quickSel = (q[5] >= 0 && q[5] < QUICK_SLOTS) ? q[5] : 0;
        }
        else if (sscanf(line, "inv %d %d", &a, &b) == 2) {
            if (g_invN < INV_MAX && a > 0 && b > 0) { g_inv[g_invN].gitem = a; g_inv[g_invN].count = b; g_invN++; }
        }
        else if (sscanf(line, "pick %d %d %d", &a, &b, &c) == 3) {
            if (a >= 1 && a <= PICK_MAX) { g_pick[a].gitem = b; g_pick[a].count = c; }
        }
        else if (sscanf(line, "store %d %d %d", &a, &b, &c) == 3) {
            if (a >= 1 && a <= STORE_SLOTS) { g_store[a].gitem = b; g_store[a].count = c; }
        }
    }
    g_loading = 0;
    fclose(f);
}

__attribute__((constructor)) static void inven_register(void)
{
    cw_register_save_hook(cw_inven_save, cw_inven_load);
}

/* ==== entry points: equipment inventory ==== */

CW_EXPORT int32_t CBAddEquipInven(int32_t nEntity, int32_t nGItemNumber)
{
    (void)nEntity;
    return cw_inven_add(nGItemNumber, 1);
}

CW_EXPORT int32_t CBAddEquipInvenFromPickblock(int32_t nGItemNumber)
{
    int32_t i, moved = 0;
    for (i = 1; i <= PICK_MAX; i++)
        if (g_pick[i].gitem == nGItemNumber) moved += slot_to_inven(&g_pick[i]);
    if (moved) changed();
    return moved;
}

CW_EXPORT int32_t CBAddEquipInvenID(int32_t nGItemID)
{
    const CWItem* it = cw_item_by_id(nGItemID);
    if (!it) it = item(nGItemID);
    return it ? cw_inven_add(it->g.m_nNumber, 1) : 0;
}

CW_EXPORT void CBDelEquipInven(int32_t nEntity, int32_t nGItemNumber, int32_t nCount)
{
    (void)nEntity;
    cw_inven_remove(nGItemNumber, nCount);
}

CW_EXPORT void CBDelInvenItem(int32_t nGItemnumber) { cw_inven_remove(nGItemnumber, 1); }
CW_EXPORT void CBDelInvenItembytype(int32_t nType) { cw_inven_remove_type(nType, 1); }

static int slot_cmp(const void* a, const void* b)
{
    const Slot* x = (const Slot*)a;
    const Slot* y = (const Slot*)b;
    int32_t tx = item_type(x->gitem), ty = item_type(y->gitem);
    if (tx != ty) return tx < ty ? -1 : 1;
    if (x->gitem != y->gitem) return x->gitem < y->gitem ? -1 : 1;
    return y->count - x->count;
}

CW_EXPORT void CBEquipInvenSort(void)
{
    /* merge partial slots of the same item, then order by item type and number */
    int32_t i, n = g_invN, depth = inv_depth();
    Slot tmp[INV_MAX];
    memcpy(tmp, g_inv, sizeof(Slot) * n);
    g_invN = 0;
    g_loading = 1;
    for (i = 0; i < n; i++) {
        int32_t j, left = tmp[i].count;
        for (j = 0; j < g_invN && left > 0; j++)
            if (g_inv[j].gitem == tmp[i].gitem && g_inv[j].count < depth) {
                int32_t k = depth - g_inv[j].count;
                if (k > left) k = left;
                g_inv[j].count += k; left -= k;
            }
        if (left > 0) { g_inv[g_invN].gitem = tmp[i].gitem; g_inv[g_invN].count = left; g_invN++; }
    }
    g_loading = 0;
    qsort(g_inv, g_invN, sizeof(Slot), slot_cmp);
    changed();
}

CW_EXPORT int32_t CBFindInvenItembyNumber(int32_t nGnumber) { return cw_inven_count(nGnumber); }
CW_EXPORT int32_t CBGetGItemCountInInven(int32_t nEnity, int32_t nGItemNumber) { (void)nEnity; return cw_inven_count(nGItemNumber); }
CW_EXPORT int32_t CBGetInvenCount(void) { return g_invN; }
CW_EXPORT int32_t CBIsInvenBlockCount(int32_t nEnity) { (void)nEnity; return g_invN; }
CW_EXPORT int32_t CBGetMaxInvenCount(void) { return inv_max(); }
CW_EXPORT int32_t CBGetMaxInvenDepth(void) { return inv_depth(); }
CW_EXPORT void CBSetMaxInvenCount(int32_t nCount) { if (nCount > 0) { g_invMax = nCount > INV_MAX ? INV_MAX : nCount; changed(); } }
CW_EXPORT void CBSetMaxInvenDepth(int32_t nCount) { if (nCount > 0) { g_invDepth = nCount; changed(); } }

CW_EXPORT void CBGetInvenDataByNumber(int32_t num, STRUCTCCWGItem* nData, int32_t* nCount)
{
    int32_t g = (num >= 0 && num < g_invN) ? g_inv[num].gitem : 0;
    fill_item(g, nData);
    if (nCount) *nCount = g ? g_inv[num].count : 0;
}

/* the num-th inventory slot whose item passes the filter */
typedef int (*item_filter)(const CWItem* it);
static int is_edit(const CWItem* it) { return it && it->g.m_nBlockitem > 0; }
static int is_energy(const CWItem* it) { return it && it->g.m_nEnergy > 0; }

static int32_t filtered_count(item_filter f)
{
    int32_t i, n = 0;
    for (i = 0; i < g_invN; i++) if (f(item(g_inv[i].gitem))) n++;
    return n;
}

static void filtered_get(item_filter f, int32_t num, STRUCTCCWGItem* nData, int32_t* nCount)
{
    int32_t i, k = 0;
    for (i = 0; i < g_invN; i++)
        if (f(item(g_inv[i].gitem))) {
            if (k == num) { fill_item(g_inv[i].gitem, nData); if (nCount) *nCount = g_inv[i].count; return; }
            k++;
        }
    fill_item(0, nData);
    if (nCount) *nCount = 0;
}

CW_EXPORT int32_t CBGetEditEquipCount(void) { return filtered_count(is_edit); }
CW_EXPORT void CBGetEditInvenDataByNumber(int32_t num, STRUCTCCWGItem* nData, int32_t* nCount) { filtered_get(is_edit, num, nData, nCount); }
CW_EXPORT int32_t CBGetEnergyEquipCount(void) { return filtered_count(is_energy); }
CW_EXPORT void CBGetEnergyInvenDataByNumber(int32_t num, STRUCTCCWGItem* nData, int32_t* nCount) { filtered_get(is_energy, num, nData, nCount); }

CW_EXPORT void CBGetGItemSlot(int32_t nEntity, int32_t nBlocktype, int32_t nSlot, int32_t* nGameID, int32_t* nCount)
{
    /* the nSlot-th (from 1, as CWEquipInven numbers them) inventory slot holding items of type
     * nBlocktype; a type no item of the table has (or <= 0) lists every slot */
    int32_t i, k = 0, filter = nBlocktype > 0 && cw_item_first_of_type(nBlocktype) != NULL;
    (void)nEntity;
    for (i = 0; i < g_invN; i++) {
        if (filter && item_type(g_inv[i].gitem) != nBlocktype) continue;
        if (++k == nSlot) {
            if (nGameID) *nGameID = g_inv[i].gitem;
            if (nCount) *nCount = g_inv[i].count;
            return;
        }
    }
    if (nGameID) *nGameID = 0;
    if (nCount) *nCount = 0;
}

CW_EXPORT int32_t CBPossibleGetItem(int32_t nGItemNumber, int32_t nCount)
{
    if (nGItemNumber <= 0) return 0;
    return cw_inven_room(nGItemNumber) >= (nCount > 0 ? nCount : 1) ? 1 : 0;
}

CW_EXPORT int32_t CBIsBuy(int32_t nGItemNumber)
{
    const CWItem* it = item(nGItemNumber);
    if (!it || it->g.m_nDontbuy) return 0;
    return cw_gold_get() >= it->g.m_nPrice ? 1 : 0;
}

CW_EXPORT int32_t CBGetEquipgNumberCount(int32_t ngNumber)
{
    /* blocks on the hero ship whose item is of type ngNumber (or is item ngNumber) */
    int32_t i, n = 0, ship = cw_hero_ship(), cnt = cw_item_count();
    if (!ship) return 0;
    for (i = 0; i < cnt; i++) {
        const CWItem* it = cw_item_at(i);
        if (it && (it->g.m_nType == ngNumber || it->g.m_nNumber == ngNumber))
            n += cw_ship_block_count(ship, it->g.m_nNumber);
    }
    return n;
}

CW_EXPORT int32_t CBGetInvenBlock_Iron(void)
{
    const CWItem* it = cw_item_by_name("iron");
    if (!it) it = cw_item_by_name("Iron");
    return (it && cw_inven_count(it->g.m_nNumber) > 0) ? 1 : 0;
}

CW_EXPORT void CBClearTutoInvenData(void)
{
    /* skipping the tutorial drops what it put in the picking box and the quick bar */
    memset(g_pick, 0, sizeof(g_pick));
    memset(g_quick, 0, sizeof(g_quick));
    g_quickChanged = 1;
    changed();
}

static float g_detectTime;
CW_EXPORT void CBDetectingSend(float ftime) { g_detectTime = ftime; }

/* ==== consumables (counted in the inventory by item type) ==== */

CW_EXPORT int32_t CBGetBombCount(int32_t nEntity) { (void)nEntity; return cw_inven_count_type(type_of("bombtype", 15)); }
CW_EXPORT int32_t CBGetDefenceCount(int32_t nEntity) { (void)nEntity; return cw_inven_count_type(type_of("defencetype", 14)); }
CW_EXPORT int32_t CBGetCompassCount(int32_t nEntity) { (void)nEntity; return cw_inven_count_type(type_of("compasstype", 17)); }
CW_EXPORT int32_t CBGetTuboBusterCount(int32_t nEntity) { (void)nEntity; return cw_inven_count_type(type_of("turbotype", 9)); }
CW_EXPORT int32_t CBGetStopBusterCount(int32_t nEntity) { (void)nEntity; return cw_inven_count_type(type_of("stopbustertype", 10)); }

static int32_t first_of_type(int32_t type)
{
    const CWItem* it = cw_item_first_of_type(type);
    return it ? it->g.m_nNumber : 0;
}
CW_EXPORT int32_t CBGetBombGItemNumber(void) { return first_of_type(type_of("bombtype", 15)); }
CW_EXPORT int32_t CBGetCompassGItemNumber(void) { return first_of_type(type_of("compasstype", 17)); }
CW_EXPORT int32_t CBGetDetectingGItemNumber(void) { return first_of_type(type_of("defencetype", 14)); }
CW_EXPORT int32_t CBGetTurboGItemNumber(void) { return first_of_type(type_of("turbotype", 9)); }

/* ==== item table reads ==== */

CW_EXPORT void CBGetGItem(int32_t number, STRUCTCCWGItem* gItem) { fill_item(number, gItem); }

CW_EXPORT void CBGetGItembyname(const char* szstr, STRUCTCCWGItem* gItem)
{
    const CWItem* it = szstr ? cw_item_by_name(szstr) : NULL;
    if (!gItem) return;
    if (it) *gItem = it->g;
    else memset(gItem, 0, sizeof(*gItem));
}

CW_EXPORT int32_t CBIsGItemType(int32_t nGnumber, int32_t nType)
{
    const CWItem* it = item(nGnumber);
    return (it && it->g.m_nType == nType) ? 1 : 0;
}

CW_EXPORT int32_t CBBlockItemFromGItem(int32_t nGItemNumber)
{
    const CWItem* it = item(nGItemNumber);
    return it ? it->g.m_nBlockitem : 0;
}

CW_EXPORT int32_t CBBlocktoGItemnumber(int32_t nBlock)
{
    const CWItem* it = nBlock > 0 ? cw_item_by_block(nBlock) : NULL;
    return it ? it->g.m_nNumber : 0;
}

CW_EXPORT int32_t CBBlockItemGameID(int32_t num) { return CBBlocktoGItemnumber(num); }

CW_EXPORT int32_t CBGetBlockItemID(int32_t nBlock)
{
    const CWItem* it = nBlock > 0 ? cw_item_by_block(nBlock) : NULL;
    return it ? it->g.m_dwId : 0;
}

CW_EXPORT int32_t CBGetBlockItemNumber(int32_t nID)
{
    const CWItem* it = nID > 0 ? cw_item_by_id(nID) : NULL;
    return it ? it->g.m_nBlockitem : 0;
}

CW_EXPORT const char* CBBuildShapeName(int32_t nId)
{
    const CWItem* it = item(nId);
    return it ? it->name : "";
}

/* the block editor's models (prefab names), the data's "value buildobject<slot> <name>" */
CW_EXPORT const char* CBBuildObjectName(int32_t nSlot)
{
    char key[32];
    snprintf(key, sizeof key, "buildobject%d", nSlot);
    return cw_data_str(key, "No Slot");
}

/* ==== store catalogue: buyable items of a store category (the tab: CWStoreItemInfo.g_nType,
 * STORETYPE WEAPONS 0, EQUIP 1, MISSION 2, EXPEND 3, PET 4), by their item type ==== */

static int32_t store_category(int32_t type)
{
    switch (type) {
    case 6: return 0;                                   /* weapons */
    case 13: case 16: return 2;                         /* dungeon entries */
    case 0: case 7: case 9: case 10: case 14: case 15: case 17: return 3;  /* used up: stop, auto, turbo,
                                                           energy, shield, bomb, compass */
    default: return 1;                                  /* the ship's own parts */
    }
}

static const CWItem* store_item(int32_t nType, int32_t num)
{
    int32_t i, k = 0, cnt = cw_item_count();
    for (i = 0; i < cnt; i++) {
        const CWItem* it = cw_item_at(i);
        if (!it || it->g.m_nDontbuy) continue;
        if (store_category(it->g.m_nType) != nType) continue;
        if (k++ == num) return it;
    }
    return NULL;
}

CW_EXPORT int32_t CBGetStoreEquipCount(int32_t nType)
{
    int32_t i, n = 0, cnt = cw_item_count();
    for (i = 0; i < cnt; i++) {
        const CWItem* it = cw_item_at(i);
        if (it && !it->g.m_nDontbuy && store_category(it->g.m_nType) == nType) n++;
    }
    return n;
}

CW_EXPORT void CBGetStoreDataByNumber(int32_t nType, int32_t num, STRUCTCCWGItem* nData)
{
    const CWItem* it = num >= 0 ? store_item(nType, num) : NULL;
    if (!nData) return;
    if (it) *nData = it->g;
    else memset(nData, 0, sizeof(*nData));
}

CW_EXPORT const char* CBGetGItemTypeName(int32_t nType, int32_t nSlot)
{
    const CWItem* it = nSlot >= 0 ? store_item(nType, nSlot) : NULL;
    if (!it) return "";
    return it->title[0] ? it->title : it->name;
}

/* ==== quick bar: five GItem numbers; a tool pick goes into the selected quick slot ==== */

CW_EXPORT int32_t CBQuickInven(int32_t** nData, int32_t** nCount)
{
    int32_t i;
    for (i = 0; i < QUICK_SLOTS; i++) {
        if (nData && *nData) (*nData)[i] = g_quick[i];
        if (nCount && *nCount) (*nCount)[i] = g_quick[i] ? cw_inven_count(g_quick[i]) : 0;
    }
    g_quickChanged = 0;
    return QUICK_SLOTS;
}

CW_EXPORT int32_t CBIsQuickSlotChanged(void) { return g_quickChanged; }

CW_EXPORT int32_t CBQuickSlot(int32_t nSlot, int32_t* nCount)
{
    int32_t g = (nSlot >= 0 && nSlot < QUICK_SLOTS) ? g_quick[nSlot] : 0;
    if (nCount) *nCount = g ? cw_inven_count(g) : 0;
    return g;
}

CW_EXPORT void CBSelectSlot(int32_t nSlot)
{
    if (nSlot >= 0 && nSlot < QUICK_SLOTS) g_quickSel = nSlot;
}

CW_EXPORT void CBSelectToolSlot(int32_t nGmID)
{
    if (g_quick[g_quickSel] == nGmID) return;
    g_quick[g_quickSel] = nGmID;
    g_quickChanged = 1;
    changed();
}

CW_EXPORT int32_t CBGetSelectQuickInvenBlock(void)
{
    int32_t g = g_quick[g_quickSel];
    const CWItem* it = item(g);
    return (it && it->g.m_nBlockitem > 0) ? it->g.m_nBlockitem : g;
}

/* ==== picking box ==== */

/* the picking box rows a ship gets from its picking blocks: none on a ship without one */
static int32_t ship_has_pick(int32_t nEntity)
{
    int32_t i, n = cw_item_count();
    STRUCTCCWGItem g;
    for (i = 0; i < n; i++)
        if (cw_item_by_index(i, &g) && g.m_nType == type_of("picktype", 3) && cw_ship_block_count(nEntity, g.m_nNumber) > 0)
            return 1;
    return 0;
}

CW_EXPORT int32_t CBPickInvenCount(int32_t nEntity)
{
    return (!cw_ship_exists(nEntity) || ship_has_pick(nEntity)) ? pick_rows() : 0;
}
CW_EXPORT int32_t CBGetInvenSlotMaxCount(int32_t nSlot) { (void)nSlot; return pick_depth(); }
CW_EXPORT int32_t CBGetMaxPickBlock(void) { return pick_slots() * pick_depth(); }
CW_EXPORT int32_t CBGetPickMaxCount(int32_t nEntity) { (void)nEntity; return pick_slots() * pick_depth(); }
CW_EXPORT int32_t CBGetNowPickBlock(void) { return cw_pick_total(); }
CW_EXPORT int32_t CBGetTotalPickingBlockCount(void) { return cw_pick_total(); }
CW_EXPORT int32_t CBGetPickingBlockCountbyGNumber(int32_t ngNumber) { return cw_pick_count(ngNumber); }

CW_EXPORT int32_t CBGetPickingBlockCount(int32_t nBlock)
{
    /* an item number held in the box: its count; otherwise the whole box */
    int32_t n = cw_pick_count(nBlock);
    return n > 0 ? n : cw_pick_total();
}

CW_EXPORT int32_t CBGetPickingBlockCountbyType(int32_t nBlock)
{
    int32_t i, n = 0;
    for (i = 1; i <= PICK_MAX; i++)
        if (g_pick[i].count > 0 && item_type(g_pick[i].gitem) == nBlock) n += g_pick[i].count;
    return n;
}

CW_EXPORT int32_t CBIsFullPickingInven(void) { return cw_pick_total() >= pick_slots() * pick_depth() ? 1 : 0; }

CW_EXPORT int32_t CBGetPickingBlockState(void)
{
    int32_t n = cw_pick_total();
    if (n <= 0) return 0;
    return n >= pick_slots() * pick_depth() ? 2 : 1;
}

CW_EXPORT void CBGetPickingGItem(int32_t nSlot, int32_t* nGameID, int32_t* nCount)
{
    int32_t ok = nSlot >= 1 && nSlot <= pick_slots() && g_pick[nSlot].count > 0;
    if (nGameID) *nGameID = ok ? g_pick[nSlot].gitem : 0;
    if (nCount) *nCount = ok ? g_pick[nSlot].count : 0;
}

CW_EXPORT int32_t CBTakeAwayPickingBlock(int32_t nEnity)
{
    /* everything into the inventory; what does not fit goes to the open storage slots */
    int32_t i, left = 0;
    (void)nEnity;
    for (i = 1; i <= PICK_MAX; i++) {
        slot_to_inven(&g_pick[i]);
        if (g_pick[i].count > 0) {
            int32_t k = slots_add(g_store, 1, store_open(), store_depth(), g_pick[i].gitem, g_pick[i].count);
            g_pick[i].count -= k;
            if (g_pick[i].count <= 0) { g_pick[i].count = 0; g_pick[i].gitem = 0; }
        }
        left += g_pick[i].count;
    }
    changed();
    return left == 0 ? 1 : 0;
}

CW_EXPORT void CBSellAllPickingBlock(void)
{
    int32_t i, gold = 0;
    for (i = 1; i <= PICK_MAX; i++) {
        const CWItem* it = g_pick[i].count > 0 ? item(g_pick[i].gitem) : NULL;
        if (it) gold += it->g.m_nPrice_sell * g_pick[i].count;
    }
    memset(g_pick, 0, sizeof(g_pick));
    if (gold > 0) cw_gold_add(gold);
    changed();
}

CW_EXPORT void CBDungeonInvenClear(void) { cw_pick_restore(); }

/* ==== storage ==== */

CW_EXPORT int32_t CBStorageInvenCount(void) { return store_open(); }
CW_EXPORT int32_t CBGetStorageSlotMaxCount(void) { return store_depth(); }
CW_EXPORT int32_t CBGetStorageBlockCount(void) { return slots_count(g_store, 1, STORE_SLOTS, 0); }

CW_EXPORT void CBStorageOpen(void)
{
    int32_t n = store_open();
    if (n < STORE_SLOTS) { g_storeOpen = n + 1; changed(); }
}

CW_EXPORT void CBGetStorageGItem(int32_t nSlot, int32_t* nGameID, int32_t* nCount)
{
    int32_t ok = nSlot >= 1 && nSlot <= STORE_SLOTS && g_store[nSlot].count > 0;
    if (nGameID) *nGameID = ok ? g_store[nSlot].gitem : 0;
    if (nCount) *nCount = ok ? g_store[nSlot].count : 0;
}

CW_EXPORT int32_t CBTakeAwayStorageBlock(void)
{
    int32_t i, left = 0;
    for (i = 1; i <= STORE_SLOTS; i++) {
        slot_to_inven(&g_store[i]);
        left += g_store[i].count;
    }
    changed();
    return left == 0 ? 1 : 0;
}
