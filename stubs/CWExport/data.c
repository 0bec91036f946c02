/* Stand-in for the game's native core library (CWExport): the entity-name table and the game data.
 * The real library reads its tables from cwgame.data; this stand-in reads a plain text form of just
 * the tables the scripts ask for (items, weapons, turrets, store ships, maps, dungeons, buildings and
 * blocks placed on maps, ship files, block lists). One record a line:
 *     kind name key=value key=value ...      (values with spaces in "double quotes"; # starts a comment)
 * "shipfile <name>" and "blocklist <name> [id]" are followed by lines of numbers up to a line "end"
 * (a block list's id, where the data gives one, holds when the list comes before the names of it). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "cwdata.h"

void w_after_data_load(void);
const char* cw_data_path(void);
#pragma weak cw_data_path

/* ------------------------------------------------------------------ entity table */

typedef struct Entity { char* cls; char* name; int32_t id; struct Entity* next; } Entity;
#define ENT_HASH 4096
static Entity* g_entHash[ENT_HASH];
static Entity** g_ents;      /* index = id - 1 */
static int32_t g_entCount, g_entCap;

static unsigned ent_hash(const char* cls, const char* name)
{
    unsigned h = 5381;
    for (const char* p = cls; *p; p++) h = h * 33 + (unsigned char)*p;
    h = h * 33 + 1;
    for (const char* p = name; *p; p++) h = h * 33 + (unsigned char)*p;
    return h % ENT_HASH;
}

static char* dupstr(const char* s)
{
    size_t n = strlen(s) + 1;
    char* d = malloc(n);
    if (d) memcpy(d, s, n);
    return d;
}

int32_t cw_entity_find(const char* cls, const char* name)
{
    if (!name || !*name) return 0;
    if (!cls) cls = "";
    for (Entity* e = g_entHash[ent_hash(cls, name)]; e; e = e->next)
        if (strcmp(e->cls, cls) == 0 && strcmp(e->name, name) == 0) return e->id;
    return 0;
}

/* a new entity with the next id; a nameless one (an id the data skips) stays out of the names */
static int32_t ent_add(const char* cls, const char* name)
{
    if (g_entCount == g_entCap) {
        int32_t cap = g_entCap ? g_entCap * 2 : 256;
        Entity** n = realloc(g_ents, sizeof(Entity*) * cap);
        if (!n) return 0;
        g_ents = n; g_entCap = cap;
    }
    Entity* e = calloc(1, sizeof(Entity));
    if (!e) return 0;
    e->cls = dupstr(cls); e->name = dupstr(name);
    unsigned h = ent_hash(cls, name);
    if (*name) { e->next = g_entHash[h]; g_entHash[h] = e; }
    g_ents[g_entCount++] = e;
    e->id = g_entCount;
    return e->id;
}

int32_t cw_entity_get(const char* cls, const char* name)
{
    if (!name || !*name) return 0;
    if (!cls) cls = "";
    int32_t id = cw_entity_find(cls, name);
    return id ? id : ent_add(cls, name);
}

/* a name whose id the data gives ("blocklist <name> <id>"): the free ids below it stay nameless; a
 * name that has an id already, or an id already passed, keeps or gets the next one */
static int32_t entity_numbered(const char* cls, const char* name, int32_t id)
{
    if (!cw_entity_find(cls, name))
        while (g_entCount < id - 1)
            if (!ent_add("", "")) break;
    return cw_entity_get(cls, name);
}

const char* cw_entity_name(int32_t id)
{
    if (id < 1 || id > g_entCount) return "";
    return g_ents[id - 1]->name;
}

const char* cw_entity_class(int32_t id)
{
    if (id < 1 || id > g_entCount) return "";
    return g_ents[id - 1]->cls;
}

/* ------------------------------------------------------------------ records */

typedef struct { char key[48]; char val[128]; } Value;
typedef struct { int32_t map, x0, y0, z0, x1, y1, z1, type; } MapBox;
typedef struct { char name[64]; CWShipBlock* b; int32_t n; } ShipFile;
typedef struct { int32_t id; char name[64]; CWListBlock* b; int32_t n; } BlockList;
typedef struct { int32_t level, hp, damage, exp; } TurretLevel;

#define ARR(T, name) static T* name; static int32_t name##N, name##Cap;
ARR(Value, g_values)
ARR(CWItem, g_items)
ARR(CWWeapon, g_weapons)
ARR(CWTurret, g_turrets)
ARR(TurretLevel, g_tlevels)
ARR(CWStoreShip, g_ships)
ARR(CWDungeon, g_dungeons)
ARR(CWMapRec, g_maps)
ARR(CWBuild, g_builds)
ARR(MapBox, g_boxes)
ARR(ShipFile, g_shipfiles)
ARR(BlockList, g_blocklists)
static int32_t g_loaded;

static void* grow(void* arr, int32_t* n, int32_t* cap, size_t size)
{
    if (*n == *cap) {
        int32_t c = *cap ? *cap * 2 : 16;
        void* p = realloc(arr, size * c);
        if (!p) return NULL;
        arr = p; *cap = c;
    }
    memset((char*)arr + size * (*n), 0, size);
    (*n)++;
    return arr;
}
#define ADD(name) (name = grow(name, &name##N, &name##Cap, sizeof(*name)), &name[name##N - 1])

static void copyname(char* dst, size_t size, const char* src)
{
    snprintf(dst, size, "%s", src ? src : "");
}

/* ------------------------------------------------------------------ the line parser */

#define MAXTOK 48
typedef struct { char* key[MAXTOK]; char* val[MAXTOK]; int n; } Fields;

/* splits a line in place into words and key=value pairs; quotes group a value */
static int tokenize(char* s, char** words, int maxw, Fields* f)
{
    int nw = 0;
    f->n = 0;
    while (*s) {
        while (*s == ' ' || *s == '\t' || *s == '\r' || *s == '\n') s++;
        if (!*s || *s == '#') break;
        char* start = s;
        char* out = s;
        char* eq = NULL;
        int quoted = 0;
        while (*s && (quoted || (*s != ' ' && *s != '\t' && *s != '\r' && *s != '\n'))) {
            if (*s == '"') { quoted = !quoted; s++; continue; }
            if (*s == '=' && !eq && !quoted) { *out++ = 0; eq = out; s++; continue; }
            *out++ = *s++;
        }
        if (*s) s++;
        *out = 0;
        if (eq) {
            if (f->n < MAXTOK) { f->key[f->n] = start; f->val[f->n] = eq; f->n++; }
        } else if (nw < maxw) {
            words[nw++] = start;
        }
    }
    return nw;
}

static const char* fstr(const Fields* f, const char* key, const char* def)
{
    for (int i = 0; i < f->n; i++)
        if (strcmp(f->key[i], key) == 0) return f->val[i];
    return def;
}
static int32_t fint(const Fields* f, const char* key, int32_t def)
{
    const char* v = fstr(f, key, NULL);
    return v && *v ? (int32_t)strtol(v, NULL, 10) : def;
}
static float fflt(const Fields* f, const char* key, float def)
{
    const char* v = fstr(f, key, NULL);
    return v && *v ? strtof(v, NULL) : def;
}
static Vector3 fvec(const Fields* f, const char* key, Vector3 def)
{
    const char* v = fstr(f, key, NULL);
    if (!v || !*v) return def;
    Vector3 r = def;
    sscanf(v, "%f,%f,%f", &r.x, &r.y, &r.z);
    return r;
}
static int32_t ftext(const Fields* f, const char* key)   /* a text field as an entity id */
{
    return cw_entity_get("CCWString", fstr(f, key, ""));
}

/* names that refer to other records are resolved after the whole file is read */
typedef struct { int table; int32_t index; size_t offset; char name[64]; int kind; } Fixup;
enum { FIX_WEAPON_ID, FIX_ITEM_ID, FIX_MAP_ID };
enum { T_ITEM, T_WEAPON, T_TURRET, T_DUNGEON, T_BUILD, T_BOX };
ARR(Fixup, g_fix)
/* the field at `offset` of record `index` of `table` gets the id of the record named `name` (the
 * tables grow while the file is read, so no pointers are kept) */
static void fixup(int table, int32_t index, size_t offset, int kind, const char* name)
{
    if (!name || !*name) return;
    Fixup* x = ADD(g_fix);
    if (!x) return;
    x->table = table; x->index = index; x->offset = offset; x->kind = kind;
    copyname(x->name, sizeof x->name, name);
}
#define FIX(table, arr, rec, field, kind, name) \
    fixup(table, (int32_t)(rec - arr), (size_t)((char*)&(field) - (char*)(rec)), kind, name)

static void clear_all(void)
{
    for (int32_t i = 0; i < g_shipfilesN; i++) free(g_shipfiles[i].b);
    for (int32_t i = 0; i < g_blocklistsN; i++) free(g_blocklists[i].b);
    g_valuesN = g_itemsN = g_weaponsN = g_turretsN = g_tlevelsN = g_shipsN = g_dungeonsN = 0;
    g_mapsN = g_buildsN = g_boxesN = g_shipfilesN = g_blocklistsN = g_fixN = 0;
    g_loaded = 0;
}

static void parse_record(char** w, int nw, Fields* f)
{
    const char* kind = w[0];
    const char* name = nw > 1 ? w[1] : "";
    if (strcmp(kind, "value") == 0 && nw > 2) {
        Value* v = ADD(g_values);
        if (!v) return;
        copyname(v->key, sizeof v->key, name);
        copyname(v->val, sizeof v->val, w[2]);
    } else if (strcmp(kind, "item") == 0) {
        CWItem* it = ADD(g_items);
        if (!it) return;
        copyname(it->name, sizeof it->name, name);
        copyname(it->title, sizeof it->title, fstr(f, "title", name));
        STRUCTCCWGItem* g = &it->g;
        g->m_dwId = cw_entity_get("CCWGItem", name);
        g->m_nNumber = fint(f, "number", 0);
        g->m_nType = fint(f, "type", 0);
        g->m_nTitle = cw_entity_get("CCWString", it->title);
        g->m_nLevel = fint(f, "level", 1);
        g->m_nPrice = fint(f, "price", 0);
        g->m_nPrice_sell = fint(f, "sell", g->m_nPrice / 2);
        g->m_nCash = fint(f, "cash", 0);
        g->m_nDontbuy = fint(f, "dontbuy", 0);
        g->m_nEnergy = fint(f, "energy", 0);
        g->m_nHp = fint(f, "hp", 10);
        g->m_nMappingitem = cw_entity_get("CCWString", fstr(f, "mapping", name));
        g->m_nBlockitem = fint(f, "block", 0);
        g->m_nUsefacetype = fint(f, "face", 0);
        FIX(T_ITEM, g_items, it, g->m_nWeapon, FIX_WEAPON_ID, fstr(f, "weapon", ""));
    } else if (strcmp(kind, "weapon") == 0) {
        CWWeapon* wp = ADD(g_weapons);
        if (!wp) return;
        copyname(wp->name, sizeof wp->name, name);
        STRUCTCCWWeapon* x = &wp->w;
        x->m_dwId = cw_entity_get("CCWWeapon", name);
        x->m_nType = fint(f, "type", 1);
        x->m_nDamage = fint(f, "damage", 10);
        x->m_nRange = fint(f, "range", 100);
        x->m_nColrange = fint(f, "colrange", 1);
        x->m_fCooltime = fflt(f, "cooltime", 0.5f);
        x->m_fSpeed = fflt(f, "speed", 50.f);
        x->m_nUseenergy = fint(f, "useenergy", 1);
        x->m_nIsdrone = fint(f, "drone", 0);
        x->m_nModelname = cw_entity_get("CCWString", fstr(f, "model", name));
        x->m_nDuration = fint(f, "duration", 0);
        x->m_nHp = fint(f, "hp", 0);
        x->m_fAccuracy = fflt(f, "accuracy", 1.f);
        x->m_fCorrectangle = fflt(f, "angle", 0.f);
        x->m_nGuide = fint(f, "guide", 0);
        FIX(T_WEAPON, g_weapons, wp, x->m_nSubweapon, FIX_WEAPON_ID, fstr(f, "sub", ""));
    } else if (strcmp(kind, "turret") == 0) {
        CWTurret* t = ADD(g_turrets);
        if (!t) return;
        copyname(t->name, sizeof t->name, name);
        cw_entity_get("CCWTurret", name);
        t->t.m_nNocheck = fint(f, "nocheck", 0);
        t->t.m_nSight = fint(f, "sight", 60);
        t->t.m_nNearsight = fint(f, "nearsight", 10);
        t->t.m_nLimitangle = fint(f, "limitangle", 180);
        t->t.m_fThinktime = fflt(f, "thinktime", 0.5f);
        FIX(T_TURRET, g_turrets, t, t->t.m_nWeapon, FIX_WEAPON_ID, fstr(f, "weapon", ""));
    } else if (strcmp(kind, "turretlevel") == 0) {
        TurretLevel* l = ADD(g_tlevels);
        if (!l) return;
        l->level = (int32_t)strtol(name, NULL, 10);
        l->hp = fint(f, "hp", 100);
        l->damage = fint(f, "damage", 5);
        l->exp = fint(f, "exp", 1);
    } else if (strcmp(kind, "storeship") == 0) {
        CWStoreShip* s = ADD(g_ships);
        if (!s) return;
        copyname(s->name, sizeof s->name, name);
        copyname(s->file, sizeof s->file, fstr(f, "file", name));
        s->s.m_dwId = cw_entity_get("CCWShipItem", name);
        s->s.m_nFilename = cw_entity_get("CCWString", s->file);
        s->s.m_nLevel = fint(f, "level", 1);
        s->s.m_nPrice = fint(f, "price", 0);
        s->s.m_nUser = fint(f, "user", 0);
    } else if (strcmp(kind, "dungeon") == 0) {
        CWDungeon* d = ADD(g_dungeons);
        if (!d) return;
        copyname(d->name, sizeof d->name, name);
        d->type = fint(f, "type", 1);
        STRUCTCCWDungeon* x = &d->d;
        x->m_dwId = cw_entity_get("CCWDungeon", name);
        x->m_nSlot = fint(f, "slot", 1);
        x->m_nLevel = fint(f, "level", 1);
        x->m_nInblockcount = fint(f, "inblockcount", 0);
        x->m_nIncash = fint(f, "incash", 0);
        x->m_nStarttalk = ftext(f, "talk");
        x->m_nWatertype = fint(f, "water", 0);
        x->m_fLighttime = fflt(f, "light", 0.f);
        x->m_fTimer = fflt(f, "timer", 180.f);
        FIX(T_DUNGEON, g_dungeons, d, x->m_nBlock_1, FIX_ITEM_ID, fstr(f, "block1", ""));
        FIX(T_DUNGEON, g_dungeons, d, x->m_nBlock_2, FIX_ITEM_ID, fstr(f, "block2", ""));
        FIX(T_DUNGEON, g_dungeons, d, x->m_nBlock_3, FIX_ITEM_ID, fstr(f, "block3", ""));
        FIX(T_DUNGEON, g_dungeons, d, x->m_nInblock, FIX_ITEM_ID, fstr(f, "inblock", ""));
        FIX(T_DUNGEON, g_dungeons, d, x->m_nRewarditem, FIX_ITEM_ID, fstr(f, "reward", ""));
        FIX(T_DUNGEON, g_dungeons, d, d->map, FIX_MAP_ID, name);
    } else if (strcmp(kind, "map") == 0) {
        CWMapRec* m = ADD(g_maps);
        if (!m) return;
        copyname(m->name, sizeof m->name, name);
        m->m.m_dwId = cw_entity_get("CCWMap", name);
        m->m.m_nType = fint(f, "type", 0);
        m->m.m_nLevel = fint(f, "level", 1);
        m->m.m_nWidth = fint(f, "width", 256);
        m->m.m_nImagemark = cw_entity_get("CCWImageMark", fstr(f, "imagemark", ""));
        m->m.m_nTileset = cw_entity_get("CCWTileset", fstr(f, "tileset", ""));
        m->seed = fint(f, "seed", 0);
        m->color = fint(f, "color", 0);
        m->amp = fflt(f, "amp", 1.f);
        m->wateramp = fflt(f, "wateramp", 0.f);
        m->maxheight = fflt(f, "maxheight", 32.f);
        Vector3 z = { 0, 0, 0 };
        m->start = fvec(f, "start", z);
        m->end = fvec(f, "end", z);
        m->atx = m->atz = -1;
        const char* at = fstr(f, "at", NULL);
        if (at) sscanf(at, "%d,%d", &m->atx, &m->atz);
        float lr = fflt(f, "levelrate", 0.f);
        m->levelrate = lr;
    } else if (strcmp(kind, "build") == 0) {
        CWBuild* b = ADD(g_builds);
        if (!b) return;
        FIX(T_BUILD, g_builds, b, b->map, FIX_MAP_ID, name);
        copyname(b->name, sizeof b->name, fstr(f, "name", ""));
        copyname(b->turret, sizeof b->turret, fstr(f, "turret", ""));
        copyname(b->model, sizeof b->model, fstr(f, "model", ""));
        b->pos.x = fflt(f, "x", 0.f); b->pos.y = fflt(f, "y", 0.f); b->pos.z = fflt(f, "z", 0.f);
        Vector3 z = { 0, 0, 0 };
        b->modelpos = fvec(f, "modelpos", z);
        b->angle = fflt(f, "angle", 0.f);
        b->speed = fflt(f, "speed", 0.f);
        b->level = fint(f, "level", 1);
        b->hp = fint(f, "hp", 0);
        b->star = fint(f, "star", 1);
        b->mesh = fint(f, "mesh", 1);
        b->buildid = cw_entity_get("CCWBlockList", fstr(f, "blocklist", ""));
        b->index = g_buildsN;
    } else if (strcmp(kind, "block") == 0 || strcmp(kind, "box") == 0) {
        MapBox* x = ADD(g_boxes);
        if (!x) return;
        FIX(T_BOX, g_boxes, x, x->map, FIX_MAP_ID, name);
        x->type = fint(f, "type", 0);
        if (kind[1] == 'l') {
            x->x0 = x->x1 = fint(f, "x", 0);
            x->y0 = x->y1 = fint(f, "y", 0);
            x->z0 = x->z1 = fint(f, "z", 0);
        } else {
            Vector3 z = { 0, 0, 0 };
            Vector3 a = fvec(f, "from", z), b = fvec(f, "to", z);
            x->x0 = (int32_t)a.x; x->y0 = (int32_t)a.y; x->z0 = (int32_t)a.z;
            x->x1 = (int32_t)b.x; x->y1 = (int32_t)b.y; x->z1 = (int32_t)b.z;
        }
    }
}

static void resolve_fixups(void)
{
    for (int32_t i = 0; i < g_fixN; i++) {
        Fixup* x = &g_fix[i];
        int32_t v = 0;
        if (x->kind == FIX_WEAPON_ID) {
            const CWWeapon* w = cw_weapon_by_name(x->name);
            v = w ? w->w.m_dwId : 0;
        } else if (x->kind == FIX_ITEM_ID) {
            const CWItem* it = cw_item_by_name(x->name);
            v = it ? it->g.m_dwId : 0;
        } else if (x->kind == FIX_MAP_ID) {
            const CWMapRec* m = cw_map_by_name(x->name);
            v = m ? m->m.m_dwId : 0;
        }
        char* rec = NULL;
        switch (x->table) {
        case T_ITEM: rec = (char*)&g_items[x->index]; break;
        case T_WEAPON: rec = (char*)&g_weapons[x->index]; break;
        case T_TURRET: rec = (char*)&g_turrets[x->index]; break;
        case T_DUNGEON: rec = (char*)&g_dungeons[x->index]; break;
        case T_BUILD: rec = (char*)&g_builds[x->index]; break;
        case T_BOX: rec = (char*)&g_boxes[x->index]; break;
        }
        if (rec) memcpy(rec + x->offset, &v, sizeof v);
    }
    g_fixN = 0;
}

void cw_data_load(const unsigned char* bytes, int32_t len)
{
    /* a second boot with the same data and the same folder keeps the world as it is in memory */
    static uint32_t lastHash;
    static char lastPath[1024];
    uint32_t h = 2166136261u;
    for (int32_t i = 0; bytes && i < len; i++) h = (h ^ bytes[i]) * 16777619u;
    const char* path = cw_data_path ? cw_data_path() : "";
    if (!path) path = "";
    if (g_loaded && h == lastHash && strcmp(path, lastPath) == 0) return;
    lastHash = h;
    snprintf(lastPath, sizeof lastPath, "%s", path);
    clear_all();
    cw_world_reset();
    if (!bytes || len <= 0) return;
    char* text = malloc((size_t)len + 1);
    if (!text) return;
    memcpy(text, bytes, (size_t)len);
    text[len] = 0;

    ShipFile* sf = NULL;     /* open multi-line section */
    BlockList* bl = NULL;
    int32_t sfCap = 0, blCap = 0;
    char* line = text;
    while (line && *line) {
        char* next = strchr(line, '\n');
        if (next) *next++ = 0;
        char* words[16];
        Fields f;
        int nw = tokenize(line, words, 16, &f);
        line = next;
        if (nw == 0) continue;
        if (sf || bl) {
            if (strcmp(words[0], "end") == 0) { sf = NULL; bl = NULL; continue; }
            int32_t v[6] = { 0, 0, 0, 0, 0, 0 };
            for (int i = 0; i < nw && i < 6; i++) v[i] = (int32_t)strtol(words[i], NULL, 10);
            if (sf) {
                if (sf->n == sfCap) {
                    sfCap = sfCap ? sfCap * 2 : 64;
                    CWShipBlock* p = realloc(sf->b, sizeof(CWShipBlock) * sfCap);
                    if (!p) continue;
                    sf->b = p;
                }
                CWShipBlock* b = &sf->b[sf->n++];
                b->x = v[0]; b->y = v[1]; b->z = v[2]; b->gitem = v[3]; b->color = v[4]; b->shape = v[5];
            } else {
                if (bl->n == blCap) {
                    blCap = blCap ? blCap * 2 : 64;
                    CWListBlock* p = realloc(bl->b, sizeof(CWListBlock) * blCap);
                    if (!p) continue;
                    bl->b = p;
                }
                CWListBlock* b = &bl->b[bl->n++];
                b->x = v[0]; b->y = v[1]; b->z = v[2]; b->block = v[3];
            }
            continue;
        }
        if (strcmp(words[0], "shipfile") == 0 && nw > 1) {
            sf = ADD(g_shipfiles);
            if (sf) copyname(sf->name, sizeof sf->name, words[1]);
            sfCap = 0;
            continue;
        }
        if (strcmp(words[0], "blocklist") == 0 && nw > 1) {
            bl = ADD(g_blocklists);
            if (bl) {
                copyname(bl->name, sizeof bl->name, words[1]);
                bl->id = entity_numbered("CCWBlockList", words[1], nw > 2 ? (int32_t)strtol(words[2], NULL, 10) : 0);
            }
            blCap = 0;
            continue;
        }
        parse_record(words, nw, &f);
    }
    free(text);
    resolve_fixups();
    g_loaded = g_itemsN + g_mapsN + g_weaponsN > 0;
    w_after_data_load();   /* worldedit.c: the saved changes of the world and the editors */
}

int32_t cw_data_loaded(void) { return g_loaded; }

/* ------------------------------------------------------------------ values */

static const char* value_of(const char* key)
{
    if (!key) return NULL;
    for (int32_t i = 0; i < g_valuesN; i++)
        if (strcmp(g_values[i].key, key) == 0) return g_values[i].val;
    return NULL;
}
int32_t cw_data_int(const char* key, int32_t def)
{
    const char* v = value_of(key);
    return v ? (int32_t)strtol(v, NULL, 10) : def;
}
float cw_data_float(const char* key, float def)
{
    const char* v = value_of(key);
    return v ? strtof(v, NULL) : def;
}
const char* cw_data_str(const char* key, const char* def)
{
    const char* v = value_of(key);
    return v ? v : def;
}

/* ------------------------------------------------------------------ items */

int32_t cw_item_count(void) { return g_itemsN; }
const CWItem* cw_item_at(int32_t index)
{
    return index >= 0 && index < g_itemsN ? &g_items[index] : NULL;
}
const CWItem* cw_item_rec(int32_t number)
{
    if (number <= 0) return NULL;
    for (int32_t i = 0; i < g_itemsN; i++)
        if (g_items[i].g.m_nNumber == number) return &g_items[i];
    return NULL;
}
const CWItem* cw_item_by_id(int32_t id)
{
    if (id <= 0) return NULL;
    for (int32_t i = 0; i < g_itemsN; i++)
        if (g_items[i].g.m_dwId == id) return &g_items[i];
    return NULL;
}
const CWItem* cw_item_by_name(const char* name)
{
    if (!name || !*name) return NULL;
    for (int32_t i = 0; i < g_itemsN; i++)
        if (strcmp(g_items[i].name, name) == 0) return &g_items[i];
    for (int32_t i = 0; i < g_itemsN; i++)
        if (strcasecmp(g_items[i].name, name) == 0) return &g_items[i];
    return NULL;
}
const CWItem* cw_item_by_block(int32_t block)
{
    if (block <= 0) return NULL;
    for (int32_t i = 0; i < g_itemsN; i++)
        if (g_items[i].g.m_nBlockitem == block) return &g_items[i];
    return NULL;
}
const CWItem* cw_item_first_of_type(int32_t type)
{
    for (int32_t i = 0; i < g_itemsN; i++)
        if (g_items[i].g.m_nType == type) return &g_items[i];
    return NULL;
}
static int32_t item_copy(const CWItem* it, STRUCTCCWGItem* out)
{
    if (out) {
        if (it) *out = it->g;
        else memset(out, 0, sizeof *out);
    }
    return it != NULL;
}
int32_t cw_item_get(int32_t number, STRUCTCCWGItem* out) { return item_copy(cw_item_rec(number), out); }
int32_t cw_item_by_number(int32_t number, STRUCTCCWGItem* out) { return item_copy(cw_item_rec(number), out); }
int32_t cw_item_by_index(int32_t index, STRUCTCCWGItem* out) { return item_copy(cw_item_at(index), out); }

/* ------------------------------------------------------------------ weapons */

int32_t cw_weapon_count(void) { return g_weaponsN; }
const CWWeapon* cw_weapon_at(int32_t index)
{
    return index >= 0 && index < g_weaponsN ? &g_weapons[index] : NULL;
}
const CWWeapon* cw_weapon_by_id(int32_t id)
{
    if (id <= 0) return NULL;
    for (int32_t i = 0; i < g_weaponsN; i++)
        if (g_weapons[i].w.m_dwId == id) return &g_weapons[i];
    return NULL;
}
const CWWeapon* cw_weapon_by_name(const char* name)
{
    if (!name || !*name) return NULL;
    for (int32_t i = 0; i < g_weaponsN; i++)
        if (strcmp(g_weapons[i].name, name) == 0) return &g_weapons[i];
    for (int32_t i = 0; i < g_weaponsN; i++)
        if (strcasecmp(g_weapons[i].name, name) == 0) return &g_weapons[i];
    return NULL;
}
int32_t cw_weapon_get(int32_t id, STRUCTCCWWeapon* out)
{
    const CWWeapon* w = cw_weapon_by_id(id);
    if (out) { if (w) *out = w->w; else memset(out, 0, sizeof *out); }
    return w != NULL;
}
int32_t cw_weapon_find(const char* name, STRUCTCCWWeapon* out)
{
    const CWWeapon* w = cw_weapon_by_name(name);
    if (out) { if (w) *out = w->w; else memset(out, 0, sizeof *out); }
    return w ? w->w.m_dwId : 0;
}

/* ------------------------------------------------------------------ turrets */

const CWTurret* cw_turret_by_name(const char* name)
{
    if (!name || !*name) return NULL;
    for (int32_t i = 0; i < g_turretsN; i++)
        if (strcmp(g_turrets[i].name, name) == 0) return &g_turrets[i];
    for (int32_t i = 0; i < g_turretsN; i++)
        if (strcasecmp(g_turrets[i].name, name) == 0) return &g_turrets[i];
    return NULL;
}
static const TurretLevel* turret_level(int32_t level)
{
    const TurretLevel* best = NULL;
    for (int32_t i = 0; i < g_tlevelsN; i++) {
        const TurretLevel* l = &g_tlevels[i];
        if (l->level <= level && (!best || l->level > best->level)) best = l;
    }
    if (!best)   /* below the first level: the lowest one */
        for (int32_t i = 0; i < g_tlevelsN; i++)
            if (!best || g_tlevels[i].level < best->level) best = &g_tlevels[i];
    return best;
}
int32_t cw_turret_hp(int32_t level) { const TurretLevel* l = turret_level(level); return l ? l->hp : 0; }
int32_t cw_turret_damage(int32_t level) { const TurretLevel* l = turret_level(level); return l ? l->damage : 0; }
int32_t cw_turret_exp(int32_t level) { const TurretLevel* l = turret_level(level); return l ? l->exp : 0; }

/* ------------------------------------------------------------------ store ships */

int32_t cw_storeship_count(void) { return g_shipsN; }
const CWStoreShip* cw_storeship_at(int32_t index)
{
    return index >= 0 && index < g_shipsN ? &g_ships[index] : NULL;
}
int32_t cw_storeship_get(int32_t index, STRUCTCCWShipItem* out)
{
    const CWStoreShip* s = cw_storeship_at(index);
    if (out) { if (s) *out = s->s; else memset(out, 0, sizeof *out); }
    return s != NULL;
}
const CWStoreShip* cw_storeship_by_file(const char* file)
{
    if (!file) return NULL;
    for (int32_t i = 0; i < g_shipsN; i++)
        if (strcasecmp(g_ships[i].file, file) == 0) return &g_ships[i];
    return NULL;
}

/* ------------------------------------------------------------------ dungeons */

int32_t cw_dungeon_count(int32_t type)
{
    int32_t n = 0;
    for (int32_t i = 0; i < g_dungeonsN; i++)
        if (g_dungeons[i].type == type) n++;
    return n;
}
const CWDungeon* cw_dungeon_get(int32_t type, int32_t slot)
{
    for (int32_t i = 0; i < g_dungeonsN; i++)
        if (g_dungeons[i].type == type && g_dungeons[i].d.m_nSlot == slot) return &g_dungeons[i];
    return NULL;
}
const CWDungeon* cw_dungeon_rec(const char* name)
{
    if (!name || !*name) return NULL;
    for (int32_t i = 0; i < g_dungeonsN; i++)
        if (strcmp(g_dungeons[i].name, name) == 0) return &g_dungeons[i];
    return NULL;
}
const CWDungeon* cw_dungeon_by_id(int32_t id)
{
    if (id <= 0) return NULL;
    for (int32_t i = 0; i < g_dungeonsN; i++)
        if (g_dungeons[i].d.m_dwId == id) return &g_dungeons[i];
    return NULL;
}
int32_t cw_dungeon_by_type_slot(int32_t type, int32_t slot, STRUCTCCWDungeon* out)
{
    const CWDungeon* d = cw_dungeon_get(type, slot);
    if (out) { if (d) *out = d->d; else memset(out, 0, sizeof *out); }
    return d != NULL;
}
int32_t cw_dungeon_by_name(const char* name, STRUCTCCWDungeon* out)
{
    const CWDungeon* d = cw_dungeon_rec(name);
    if (out) { if (d) *out = d->d; else memset(out, 0, sizeof *out); }
    return d != NULL;
}

/* ------------------------------------------------------------------ maps */

int32_t cw_map_count(void) { return g_mapsN; }
const CWMapRec* cw_map_at(int32_t index)
{
    return index >= 0 && index < g_mapsN ? &g_maps[index] : NULL;
}
const CWMapRec* cw_map_by_id(int32_t id)
{
    if (id <= 0) return NULL;
    for (int32_t i = 0; i < g_mapsN; i++)
        if (g_maps[i].m.m_dwId == id) return &g_maps[i];
    return NULL;
}
const CWMapRec* cw_map_by_name(const char* name)
{
    if (!name || !*name) return NULL;
    for (int32_t i = 0; i < g_mapsN; i++)
        if (strcmp(g_maps[i].name, name) == 0) return &g_maps[i];
    return NULL;
}

/* ------------------------------------------------------------------ builds, blocks, ship files, block lists */

int32_t cw_build_count(int32_t map)
{
    int32_t n = 0;
    for (int32_t i = 0; i < g_buildsN; i++)
        if (g_builds[i].map == map) n++;
    return n;
}
const CWBuild* cw_build_at(int32_t map, int32_t index)
{
    for (int32_t i = 0; i < g_buildsN; i++)
        if (g_builds[i].map == map && index-- == 0) return &g_builds[i];
    return NULL;
}

int32_t cw_mapblock_count(void) { return g_boxesN; }
int32_t cw_mapblock_at(int32_t index, int32_t* map, int32_t* x0, int32_t* y0, int32_t* z0,
                       int32_t* x1, int32_t* y1, int32_t* z1, int32_t* type)
{
    if (index < 0 || index >= g_boxesN) return 0;
    const MapBox* b = &g_boxes[index];
    *map = b->map; *x0 = b->x0; *y0 = b->y0; *z0 = b->z0;
    *x1 = b->x1; *y1 = b->y1; *z1 = b->z1; *type = b->type;
    return 1;
}

int32_t cw_shipfile_count(void) { return g_shipfilesN; }
const char* cw_shipfile_name(int32_t index)
{
    return index >= 0 && index < g_shipfilesN ? g_shipfiles[index].name : "";
}
int32_t cw_shipfile_blocks(const char* name, const CWShipBlock** blocks)
{
    if (!name) return -1;
    const char* base = strrchr(name, '/');
    base = base ? base + 1 : name;
    for (int32_t i = 0; i < g_shipfilesN; i++)
        if (strcasecmp(g_shipfiles[i].name, base) == 0) {
            if (blocks) *blocks = g_shipfiles[i].b;
            return g_shipfiles[i].n;
        }
    return -1;
}

int32_t cw_blocklist_blocks(int32_t id, const CWListBlock** blocks)
{
    for (int32_t i = 0; i < g_blocklistsN; i++)
        if (g_blocklists[i].id == id) {
            if (blocks) *blocks = g_blocklists[i].b;
            return g_blocklists[i].n;
        }
    return -1;
}
