/* Stand-in for the game's native core library (CWExport): the scene callbacks, the entity-name entry
 * points, the world (maps, 32x32 cells, blocks), buildings and turrets, the entity link, the walking
 * hero, the camera and the debug hooks. No world simulation and no meshes (every vertex count is 0):
 * the world is a sparse block store per placed map, filled from the game data; the buildings and
 * turrets the data lists for a map are handed to the scripts through the building callback. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "cwdata.h"
#include "cwstate.h"
#include "cwserver.h"
#include "worldint.h"

/* small maths without libm (the library is linked without -lm) */
static float w_floor(float v) { float t = (float)(int32_t)v; return t > v ? t - 1.f : t; }
static float w_sqrt(float v)
{
    if (v <= 0.f) return 0.f;
    float r = v > 1.f ? v : 1.f;
    for (int i = 0; i < 40; i++) r = 0.5f * (r + v / r);
    return r;
}
static float w_sin(float a)   /* radians */
{
    const float pi = 3.14159265f;
    while (a > pi) a -= 2.f * pi;
    while (a < -pi) a += 2.f * pi;
    float a2 = a * a, term = a, sum = a;
    for (int n = 1; n < 8; n++) { term *= -a2 / ((2 * n) * (2 * n + 1)); sum += term; }
    return sum;
}
static float w_cos(float a) { return w_sin(a + 1.57079633f); }

/* other modules' functions, resolved when present */
#pragma weak cw_server_client_id
#pragma weak cw_server_char_name

/* ================================================================== scene callbacks (§5.1) */

typedef void (*CW_Print)(const char* msg);
typedef int32_t (*CW_Loadprefab)(const char* name, const char* user, const char* parent, int32_t nEntity);
typedef int32_t (*CW_Loadprefabbypos)(const char* resourcePath, float x, float y, float z);
typedef int32_t (*CW_LoadParticleprefab)(const char* name, const char* parent, const char* dummy,
                                         float x, float y, float z, float lifeSec);
typedef void (*CW_CreateGameObject)(const char* name, const char* user, const char* parent, int32_t nEntity,
                                    int32_t bEmptyFlag);
typedef void (*CW_DeleteGameObject)(const char* name);
typedef int32_t (*CW_UpdateObjectMesh)(const char* parentName, const char* childName, int32_t nEntity);
typedef int32_t (*CW_DeleteObjectMesh)(const char* parentName, const char* attachName);
typedef int32_t (*CW_LoadModel)(Vector3 pos, Quaternion rot, const char* prefabName, const char* parentTurretName);
typedef int32_t (*CW_LoadBuildModel)(int32_t startX, int32_t startZ, int32_t cellX, int32_t cellZ, Vector3 pos,
                                     Quaternion rot, const char* name, const char* parent, int32_t buildNumber,
                                     int32_t meshRender, const char* turret, float rotateSpeed, int32_t level,
                                     int32_t buildId);
typedef void (*CW_DeleteModel)(const char* name);
typedef void (*CW_DeleteTurret)(const char* name);
typedef void (*CW_UpdateTerrainCell)(int32_t startX, int32_t startZ, int32_t cellX, int32_t cellZ);

static CW_Print s_print;
static CW_Loadprefab s_loadprefab;
static CW_Loadprefabbypos s_loadprefabbypos;
static CW_LoadParticleprefab s_loadparticle;
static CW_CreateGameObject s_creategameobject;
static CW_DeleteGameObject s_deletegameobject;
static CW_UpdateObjectMesh s_updateobjectmesh;
static CW_DeleteObjectMesh s_deleteobjectmesh;
static CW_LoadModel s_loadmodel;
static CW_LoadBuildModel s_loadbuildmodel;
static CW_DeleteModel s_deletemodel;
static CW_DeleteTurret s_deleteturret;
static CW_UpdateTerrainCell s_terraincell;     /* owned by a CWBlockManager: see CBUpdateMesh */
static int32_t s_terrainSX, s_terrainSZ, s_terrainMap;

CW_EXPORT void CBDebugMsg(CW_Print p) { s_print = p; }
CW_EXPORT void CBLoadprefab(CW_Loadprefab p) { s_loadprefab = p; }
CW_EXPORT void CBLoadprefabbypos(CW_Loadprefabbypos p) { s_loadprefabbypos = p; }
CW_EXPORT void CBLoadParticleprefab(CW_LoadParticleprefab p) { s_loadparticle = p; }
CW_EXPORT void CBCreateGameObject(CW_CreateGameObject p) { s_creategameobject = p; }
CW_EXPORT void CBDeleteGameObject(CW_DeleteGameObject p) { s_deletegameobject = p; }
CW_EXPORT void CBUpdateObjectMesh(CW_UpdateObjectMesh p) { s_updateobjectmesh = p; }
CW_EXPORT void CBDeleteObjectMesh(CW_DeleteObjectMesh p) { s_deleteobjectmesh = p; }
CW_EXPORT void CBLoadModelPtr(CW_LoadModel p) { s_loadmodel = p; }
CW_EXPORT void CBLoadBuildModelPtr(CW_LoadBuildModel p) { s_loadbuildmodel = p; }
CW_EXPORT void CBDeleteModelPtr(CW_DeleteModel p) { s_deletemodel = p; }
CW_EXPORT void CBDeleteTurretPtr(CW_DeleteTurret p) { s_deleteturret = p; }
CW_EXPORT void CBLoadMap(void* p) { (void)p; }   /* no delegate type for it in the scripts */

#define S(x) ((x) ? (x) : "")

void cw_call_print(const char* msg) { if (s_print) s_print(S(msg)); }
int32_t cw_call_loadprefab(const char* name, const char* user, const char* parent, int32_t entity)
{
    return s_loadprefab ? s_loadprefab(S(name), S(user), S(parent), entity) : 0;
}
int32_t cw_call_loadprefabbypos(const char* path, float x, float y, float z)
{
    return s_loadprefabbypos && path && *path ? s_loadprefabbypos(path, x, y, z) : 0;
}
int32_t cw_call_loadparticle(const char* name, const char* parent, const char* dummy, float x, float y, float z,
                             float life)
{
    return s_loadparticle ? s_loadparticle(S(name), S(parent), S(dummy), x, y, z, life) : 0;
}
void cw_call_creategameobject(const char* name, const char* user, const char* parent, int32_t entity, int32_t empty)
{
    if (s_creategameobject) s_creategameobject(S(name), S(user), S(parent), entity, empty);
}
void cw_call_deletegameobject(const char* name)
{
    if (s_deletegameobject && name && *name) s_deletegameobject(name);
}
int32_t cw_call_updateobjectmesh(const char* parent, const char* child, int32_t entity)
{
    return s_updateobjectmesh && parent && *parent ? s_updateobjectmesh(parent, S(child), entity) : 0;
}
int32_t cw_call_deleteobjectmesh(const char* parent, const char* attach)
{
    return s_deleteobjectmesh && parent && *parent && attach && *attach ? s_deleteobjectmesh(parent, attach) : 0;
}
int32_t cw_call_loadmodel(Vector3 pos, Quaternion rot, const char* prefab, const char* parentTurret)
{
    if (!s_loadmodel || !prefab || !*prefab || !parentTurret || !*parentTurret) return 0;
    return s_loadmodel(pos, rot, prefab, parentTurret);
}
int32_t cw_call_loadbuildmodel(int32_t startX, int32_t startZ, int32_t cellX, int32_t cellZ, Vector3 pos,
                               Quaternion rot, const char* name, const char* parent, int32_t buildNumber,
                               int32_t meshRender, const char* turret, float rotateSpeed, int32_t level,
                               int32_t buildId)
{
    if (!s_loadbuildmodel || !name || !*name) return 0;
    return s_loadbuildmodel(startX, startZ, cellX, cellZ, pos, rot, name, S(parent), buildNumber, meshRender,
                            S(turret), rotateSpeed, level, buildId);
}
void cw_call_deletemodel(const char* name) { if (s_deletemodel && name && *name) s_deletemodel(name); }
void cw_call_deleteturret(const char* name) { if (s_deleteturret && name && *name) s_deleteturret(name); }
void cw_call_updateterraincell(int32_t startX, int32_t startZ, int32_t cellX, int32_t cellZ)
{
    if (s_terraincell) s_terraincell(startX, startZ, cellX, cellZ);
}

/* the terrain-cell callback lives in a CWBlockManager instance: it is registered right after that
 * manager's CBCreateMap, forgotten with its map (CBDeleteMap/CBCloseMap/CBCreateUnity), and called only
 * from CBUpdateMesh, which that manager alone calls (so its owner is alive while it runs) */
CW_EXPORT void CBUpdateMeshFuc(CW_UpdateTerrainCell p)
{
    s_terraincell = p;
    s_terrainSX = w_last_sx; s_terrainSZ = w_last_sz; s_terrainMap = w_last_map;
}
static void forget_terrain_callback(void) { s_terraincell = NULL; s_terrainMap = 0; }

/* ================================================================== entity names (§5.4) */

CW_EXPORT int32_t CBFindNameEx(const char* szClass, const char* szname) { return w_entity_find(szClass, szname); }
CW_EXPORT int32_t CBFindEntityID(const char* szClass, const char* szName) { return w_entity_find(szClass, szName); }
CW_EXPORT int32_t CBMakeEntity(const char* szClass, const char* szname) { return cw_entity_get(szClass, szname); }
CW_EXPORT const char* CBGetEntityName(int32_t nId) { return cw_entity_name(nId); }

/* ================================================================== maps at run time */

int32_t w_last_sx, w_last_sz, w_last_map;
static int32_t s_mainMap, s_worldActive, s_mapEditMode, s_dungeonMaker;
static char s_activeNames[64][32];

static MapRT** s_maps;
static int32_t s_mapN, s_mapCap;

MapRT* w_map(int32_t id, int create)
{
    if (id <= 0) return NULL;
    for (int32_t i = 0; i < s_mapN; i++)
        if (s_maps[i]->id == id) return s_maps[i];
    if (!create) return NULL;
    if (!cw_map_by_id(id) && strcmp(cw_entity_class(id), "CCWMap") != 0) return NULL;
    if (s_mapN == s_mapCap) {
        int32_t c = s_mapCap ? s_mapCap * 2 : 16;
        MapRT** n = realloc(s_maps, sizeof(MapRT*) * c);
        if (!n) return NULL;
        s_maps = n; s_mapCap = c;
    }
    MapRT* m = calloc(1, sizeof(MapRT));
    if (!m) return NULL;
    m->id = id;
    const CWMapRec* r = cw_map_by_id(id);
    if (r) m->data = r->m;
    else { m->data.m_dwId = id; m->data.m_nWidth = 256; }
    /* the buildings of the data */
    int32_t n = cw_build_count(id);
    for (int32_t i = 0; i < n; i++) {
        const CWBuild* b = cw_build_at(id, i);
        RBuild* rb = w_add_build(m);
        if (!rb) break;
        rb->pos = b->pos; rb->modelpos = b->modelpos; rb->angle = b->angle; rb->speed = b->speed;
        rb->level = b->level; rb->hp = b->hp; rb->star = b->star; rb->mesh = b->mesh; rb->buildid = b->buildid;
        snprintf(rb->name, sizeof rb->name, "%s", b->name);
        snprintf(rb->turret, sizeof rb->turret, "%s", b->turret);
        snprintf(rb->model, sizeof rb->model, "%s", b->model);
    }
    s_maps[s_mapN++] = m;
    return m;
}

RBuild* w_add_build(MapRT* m)
{
    if (m->nb == m->capb) {
        int32_t c = m->capb ? m->capb * 2 : 16;
        RBuild* p = realloc(m->builds, sizeof(RBuild) * c);
        if (!p) return NULL;
        m->builds = p; m->capb = c;
    }
    RBuild* rb = &m->builds[m->nb++];
    memset(rb, 0, sizeof *rb);
    rb->level = 1; rb->mesh = 1;
    return rb;
}

BData* w_add_bdata(MapRT* m)
{
    if (m->nd == m->capd) {
        int32_t c = m->capd ? m->capd * 2 : 16;
        BData* p = realloc(m->bdata, sizeof(BData) * c);
        if (!p) return NULL;
        m->bdata = p; m->capd = c;
    }
    BData* d = &m->bdata[m->nd++];
    memset(d, 0, sizeof *d);
    return d;
}

static int32_t map_width(int32_t id)
{
    MapRT* m = w_map(id, 0);
    if (m && m->data.m_nWidth > 0) return m->data.m_nWidth;
    const CWMapRec* r = cw_map_by_id(id);
    return r && r->m.m_nWidth > 0 ? r->m.m_nWidth : 256;
}

/* ---------------------------------------------------------------- places (a map put at a start x,z) */

static Place** s_places;
static int32_t s_placeN, s_placeCap;

static Place* place_find(int32_t map, int32_t sx, int32_t sz)
{
    for (int32_t i = 0; i < s_placeN; i++) {
        Place* p = s_places[i];
        if (p->map == map && p->sx == sx && p->sz == sz) return p;
    }
    return NULL;
}

static void stamp_blocklist(Place* p, int32_t id, int32_t x, int32_t y, int32_t z);

Place* w_place(int32_t map, int32_t sx, int32_t sz, int create)
{
    if (map <= 0) return NULL;
    Place* p = place_find(map, sx, sz);
    if (p || !create) return p;
    if (!w_map(map, 1)) return NULL;
    if (s_placeN == s_placeCap) {
        int32_t c = s_placeCap ? s_placeCap * 2 : 16;
        Place** n = realloc(s_places, sizeof(Place*) * c);
        if (!n) return NULL;
        s_places = n; s_placeCap = c;
    }
    p = calloc(1, sizeof(Place));
    if (!p) return NULL;
    p->map = map; p->sx = sx; p->sz = sz;
    s_places[s_placeN++] = p;
    /* the block buildings of the data are stamped into the store once */
    MapRT* m = w_map(map, 0);
    for (int32_t i = 0; m && i < m->nb; i++)
        if (m->builds[i].buildid && !m->builds[i].name[0])
            stamp_blocklist(p, m->builds[i].buildid, (int32_t)m->builds[i].pos.x, (int32_t)m->builds[i].pos.y,
                            (int32_t)m->builds[i].pos.z);
    p->changed = 0;   /* the data's own buildings are no change */
    p->dirty = 0;
    return p;
}

/* the open world: which map lies at world x,z */
static int32_t world_size(void) { return cw_data_int("worldsize", 4096); }
static int32_t world_map_at(int32_t x, int32_t z)
{
    if (x < 0 || z < 0 || x >= world_size() || z >= world_size()) return 0;
    for (int32_t i = 0; i < cw_map_count(); i++) {
        const CWMapRec* r = cw_map_at(i);
        int32_t w = r->m.m_nWidth > 0 ? r->m.m_nWidth : 256;
        if (r->atx >= 0 && x >= r->atx && x < r->atx + w && z >= r->atz && z < r->atz + w) return r->m.m_dwId;
    }
    const CWMapRec* def = cw_map_by_name(cw_data_str("worldmap", "World"));
    return def ? def->m.m_dwId : 0;
}

/* a map of the open world (its changes are kept and saved) */
int32_t w_map_in_world(int32_t id)
{
    const CWMapRec* r = cw_map_by_id(id);
    if (!r) return 0;
    return r->atx >= 0 || strcmp(r->name, cw_data_str("worldmap", "World")) == 0;
}

/* the place holding world x,z: active places first (latest first), then the open world */
static Place* place_at(int32_t x, int32_t z, int create)
{
    for (int32_t i = s_placeN - 1; i >= 0; i--) {
        Place* p = s_places[i];
        if (!p->active) continue;
        int32_t w = map_width(p->map);
        if (x >= p->sx && x < p->sx + w && z >= p->sz && z < p->sz + w) return p;
    }
    if (!s_worldActive) return NULL;
    int32_t map = world_map_at(x, z);
    if (!map) return NULL;
    int32_t sx = x - x % 256, sz = z - z % 256;
    const CWMapRec* r = cw_map_by_id(map);
    if (r && r->atx >= 0) { sx = r->atx; sz = r->atz; }
    return w_place(map, sx, sz, create);
}

/* ---------------------------------------------------------------- the block store of a place */

static uint64_t bkey(int32_t x, int32_t y, int32_t z)
{
    return ((uint64_t)(uint16_t)(x + 32768) << 32) | ((uint64_t)(uint16_t)(z + 32768) << 16) |
           (uint64_t)(uint16_t)(y + 32768);
}

static BCell* cell_find(Place* p, uint64_t key)
{
    if (!p->cap) return NULL;
    uint32_t mask = (uint32_t)p->cap - 1;
    uint32_t h = (uint32_t)(key * 0x9E3779B97F4A7C15ull >> 32) & mask;
    while (p->cells[h].key) {
        if (p->cells[h].key == key) return &p->cells[h];
        h = (h + 1) & mask;
    }
    return NULL;
}

static BCell* cell_put(Place* p, uint64_t key)
{
    BCell* c = cell_find(p, key);
    if (c) return c;
    if ((p->n + 1) * 2 > p->cap) {
        int32_t ncap = p->cap ? p->cap * 2 : 256;
        BCell* nc = calloc((size_t)ncap, sizeof(BCell));
        if (!nc) return NULL;
        BCell* old = p->cells;
        int32_t ocap = p->cap;
        p->cells = nc; p->cap = ncap; p->n = 0;
        for (int32_t i = 0; i < ocap; i++)
            if (old[i].key) { BCell* d = cell_put(p, old[i].key); if (d) { d->type = old[i].type; d->dmg = old[i].dmg; } }
        free(old);
    }
    uint32_t mask = (uint32_t)p->cap - 1;
    uint32_t h = (uint32_t)(key * 0x9E3779B97F4A7C15ull >> 32) & mask;
    while (p->cells[h].key) h = (h + 1) & mask;
    p->cells[h].key = key;
    p->cells[h].type = 0;
    p->cells[h].dmg = 0;
    p->n++;
    return &p->cells[h];
}

/* a block given by the data's "block"/"box" records (local coordinates) */
static int32_t data_block(int32_t map, int32_t x, int32_t y, int32_t z)
{
    int32_t r = 0;
    int32_t n = cw_mapblock_count();
    for (int32_t i = 0; i < n; i++) {
        int32_t m, x0, y0, z0, x1, y1, z1, t;
        cw_mapblock_at(i, &m, &x0, &y0, &z0, &x1, &y1, &z1, &t);
        if (m != map) continue;
        if (x >= (x0 < x1 ? x0 : x1) && x <= (x0 > x1 ? x0 : x1) && y >= (y0 < y1 ? y0 : y1) &&
            y <= (y0 > y1 ? y0 : y1) && z >= (z0 < z1 ? z0 : z1) && z <= (z0 > z1 ? z0 : z1))
            r = t;   /* later records win */
    }
    return r;
}

int32_t w_place_get(Place* p, int32_t lx, int32_t ly, int32_t lz)
{
    BCell* c = cell_find(p, bkey(lx, ly, lz));
    if (c) return c->type;
    return data_block(p->map, lx, ly, lz);
}

static void mark_dirty(Place* p, int32_t lx, int32_t lz)
{
    int32_t cx = lx / 32, cz = lz / 32;
    if (cx < 0 || cz < 0 || cx > 7 || cz > 7) return;
    p->dirty |= 1ull << (cz * 8 + cx);
}

void w_place_set(Place* p, int32_t lx, int32_t ly, int32_t lz, int32_t type)
{
    BCell* c = cell_put(p, bkey(lx, ly, lz));
    if (!c) return;
    if (c->type != type) mark_dirty(p, lx, lz);
    c->type = (int16_t)type;
    c->dmg = 0;
    p->changed = 1;
}

void w_place_clear(Place* p)
{
    free(p->cells);
    p->cells = NULL; p->cap = p->n = 0;
    p->dirty = ~0ull;
    p->changed = 1;
}

int32_t w_place_count(Place* p) { return p->cap; }
int32_t w_place_cell(Place* p, int32_t i, int32_t* x, int32_t* y, int32_t* z, int32_t* type)
{
    if (i < 0 || i >= p->cap || !p->cells[i].key) return 0;
    uint64_t k = p->cells[i].key;
    *x = (int32_t)((k >> 32) & 0xFFFF) - 32768;
    *z = (int32_t)((k >> 16) & 0xFFFF) - 32768;
    *y = (int32_t)(k & 0xFFFF) - 32768;
    *type = p->cells[i].type;
    return 1;
}

static void stamp_blocklist(Place* p, int32_t id, int32_t x, int32_t y, int32_t z)
{
    const CWListBlock* b = NULL;
    int32_t n = w_blocklist(id, &b);
    for (int32_t i = 0; i < n; i++) w_place_set(p, x + b[i].x, y + b[i].y, z + b[i].z, b[i].block);
}

int32_t cw_world_get_block(int32_t x, int32_t y, int32_t z)
{
    Place* p = place_at(x, z, 1);
    return p ? w_place_get(p, x - p->sx, y, z - p->sz) : 0;
}

void cw_world_set_block(int32_t x, int32_t y, int32_t z, int32_t block)
{
    Place* p = place_at(x, z, 1);
    if (p) w_place_set(p, x - p->sx, y, z - p->sz, block);
}

int32_t cw_world_main_map(void) { return s_mainMap; }

/* ---------------------------------------------------------------- AI of buildings (by world x,z) */

typedef struct { int32_t x, z, ai, hp, owner; } AIRec;
static AIRec* s_ai;
static int32_t s_aiN, s_aiCap;

static AIRec* ai_at(int32_t x, int32_t z, int create)
{
    for (int32_t i = 0; i < s_aiN; i++)
        if (s_ai[i].x == x && s_ai[i].z == z) return &s_ai[i];
    if (!create) return NULL;
    if (s_aiN == s_aiCap) {
        int32_t c = s_aiCap ? s_aiCap * 2 : 64;
        AIRec* n = realloc(s_ai, sizeof(AIRec) * c);
        if (!n) return NULL;
        s_ai = n; s_aiCap = c;
    }
    AIRec* a = &s_ai[s_aiN++];
    a->x = x; a->z = z; a->ai = s_aiN; a->hp = 100; a->owner = -1;
    return a;
}
static AIRec* ai_num(int32_t ai) { return ai >= 1 && ai <= s_aiN ? &s_ai[ai - 1] : NULL; }

/* buildings handed to the scripts: number -> where */
typedef struct { int32_t number, x, z; char model[64]; } Placed;
static Placed* s_placed;
static int32_t s_placedN, s_placedCap, s_buildSerial;

static Placed* placed_find(int32_t number)
{
    for (int32_t i = 0; i < s_placedN; i++)
        if (s_placed[i].number == number) return &s_placed[i];
    return NULL;
}

void cw_world_reset(void)
{
    for (int32_t i = 0; i < s_placeN; i++) { free(s_places[i]->cells); free(s_places[i]); }
    s_placeN = 0;
    for (int32_t i = 0; i < s_mapN; i++) { free(s_maps[i]->builds); free(s_maps[i]->bdata); free(s_maps[i]); }
    s_mapN = 0;
    s_aiN = 0; s_placedN = 0;
    s_mainMap = s_worldActive = s_mapEditMode = s_dungeonMaker = 0;
    w_last_sx = w_last_sz = w_last_map = 0;
    forget_terrain_callback();
    w_edit_reset();
}

static Quaternion yaw(float deg)
{
    float a = deg * 3.14159265f / 360.f;
    Quaternion q = { 0.f, w_sin(a), 0.f, w_cos(a) };
    return q;
}

/* hands the buildings of one cell of a place to the scripts */
static void build_cell(Place* p, int32_t cx, int32_t cz)
{
    MapRT* m = w_map(p->map, 0);
    if (!m) return;
    for (int32_t i = 0; i < m->nb; i++) {
        RBuild* b = &m->builds[i];
        if (!b->name[0]) continue;
        if ((int32_t)(b->pos.x / 32) != cx || (int32_t)(b->pos.z / 32) != cz) continue;
        Vector3 pos = { p->sx + b->pos.x, b->pos.y, p->sz + b->pos.z };
        AIRec* a = ai_at((int32_t)pos.x, (int32_t)pos.z, 1);
        if (a && a->hp == 0) continue;          /* destroyed here */
        int32_t number = ++s_buildSerial;
        if (s_placedN == s_placedCap) {
            int32_t c = s_placedCap ? s_placedCap * 2 : 64;
            Placed* n = realloc(s_placed, sizeof(Placed) * c);
            if (!n) return;
            s_placed = n; s_placedCap = c;
        }
        Placed* pl = &s_placed[s_placedN++];
        pl->number = number; pl->x = (int32_t)pos.x; pl->z = (int32_t)pos.z;
        snprintf(pl->model, sizeof pl->model, "%s", b->model);
        const CWMapRec* r = cw_map_by_id(p->map);
        if (cw_call_loadbuildmodel(p->sx, p->sz, cx, cz, pos, yaw(b->angle), b->name, r ? r->name : "", number,
                                   b->mesh, b->turret, b->speed, b->level, b->buildid) == 1 && b->model[0]) {
            char num[16];
            snprintf(num, sizeof num, "%d", number);
            Quaternion id = { 0, 0, 0, 1 };
            cw_call_loadmodel(b->modelpos, id, b->model, num);
        }
    }
    /* block buildings the editors added (CBAddBuildData) */
    for (int32_t i = 0; i < m->nd; i++) {
        BData* d = &m->bdata[i];
        if (d->cx != cx || d->cz != cz || d->stamped) continue;
        stamp_blocklist(p, d->id, (int32_t)d->x, (int32_t)d->y, (int32_t)d->z);
        d->stamped = 1;
    }
}

/* ================================================================== §5.4 world / terrain / maps */

CW_EXPORT void CBCreateWorld(int32_t nTutorial, int32_t nDefaultmap, int32_t nInvenLoad, const char* szWorldName)
{
    (void)nTutorial; (void)nDefaultmap; (void)nInvenLoad; (void)szWorldName;
    s_worldActive = 1;
}
CW_EXPORT void CBLoadWorldMap(void) { s_worldActive = 1; }

CW_EXPORT int32_t CBWorldMapGetNumber(int32_t x, int32_t z)
{
    return world_map_at(x, z);
}

CW_EXPORT void CBSetActiveEntityName(int32_t nNumber, const char* strName)
{
    snprintf(s_activeNames[(nNumber & 0x7fffffff) % 64], sizeof s_activeNames[0], "%s", S(strName));
}

CW_EXPORT void CBGetWorldMapStart(int32_t* sx, int32_t* sz)
{
    const char* v = cw_data_str("worldstart", "1024,1024");
    int32_t x = 1024, z = 1024;
    sscanf(v, "%d,%d", &x, &z);
    if (sx) *sx = x;
    if (sz) *sz = z;
}

CW_EXPORT int32_t CBMapLoadNumber(int32_t nID)
{
    return w_map(nID, 1) ? nID : 0;
}

CW_EXPORT int32_t CBGetMapSize(int32_t nID)
{
    return w_map(nID, 1) ? map_width(nID) : 0;
}

CW_EXPORT void CBSetMainMap(int32_t nMapID) { s_mainMap = nMapID; }

CW_EXPORT int32_t CBMapLoad(const char* szname)
{
    int32_t id = cw_entity_find("CCWMap", szname);
    if (!w_map(id, 1)) {
        char msg[128];
        snprintf(msg, sizeof msg, "map %s not found", S(szname));
        cw_call_print(msg);
        return 0;
    }
    Place* p = w_place(id, 0, 0, 1);
    if (p) p->active = 1;
    s_mainMap = id;
    return id;
}

CW_EXPORT void CBCreateMap(int32_t nMapNumber, int32_t nStartX, int32_t nStartZ)
{
    w_last_sx = nStartX; w_last_sz = nStartZ; w_last_map = nMapNumber;
    Place* p = w_place(nMapNumber, nStartX, nStartZ, 1);
    if (!p) return;
    p->active = 1;
    p->dirty = 0;
    /* a fresh load of a map outside the open world starts from the data again */
    if (!w_map_in_world(nMapNumber) && p->cells) {
        w_place_clear(p);
        p->dirty = 0;
        p->changed = 0;
        MapRT* mr = w_map(nMapNumber, 0);
        for (int32_t i = 0; mr && i < mr->nb; i++)
            if (mr->builds[i].buildid && !mr->builds[i].name[0])
                stamp_blocklist(p, mr->builds[i].buildid, (int32_t)mr->builds[i].pos.x, (int32_t)mr->builds[i].pos.y,
                                (int32_t)mr->builds[i].pos.z);
        p->changed = 0;
        p->dirty = 0;
    }
    /* a fresh load of a map brings its buildings back */
    MapRT* m = w_map(nMapNumber, 0);
    for (int32_t i = 0; m && i < m->nb; i++) {
        AIRec* a = ai_at(nStartX + (int32_t)m->builds[i].pos.x, nStartZ + (int32_t)m->builds[i].pos.z, 0);
        if (a) { a->hp = 100; a->owner = -1; }
    }
    for (int32_t i = 0; m && i < m->nd; i++) m->bdata[i].stamped = 0;
}

CW_EXPORT void CBDeleteMap(int32_t nMapNumber)
{
    for (int32_t i = 0; i < s_placeN; i++)
        if (s_places[i]->map == nMapNumber) s_places[i]->active = 0;
    if (nMapNumber == s_terrainMap) forget_terrain_callback();
}

CW_EXPORT void CBCloseMap(void)
{
    for (int32_t i = 0; i < s_placeN; i++) s_places[i]->active = 0;
    forget_terrain_callback();
}

CW_EXPORT void CBGetMapData(int32_t nID, STRUCTCCWMap* pk)
{
    if (!pk) return;
    MapRT* m = w_map(nID, 1);
    if (m) *pk = m->data;
    else memset(pk, 0, sizeof *pk);
}

CW_EXPORT void CBSetMapData(int32_t nID, STRUCTCCWMap pk)
{
    MapRT* m = w_map(nID, 1);
    if (!m) return;
    if (pk.m_dwId == 0) pk.m_dwId = nID;
    m->data = pk;
    m->edited = 1;
}

CW_EXPORT void CBGetMapInfo(int32_t nMapNumber, int32_t* nLevel, int32_t* nSeed, int32_t* nMapWidth, float* famp,
                            float* fWaterAmp, float* nMaxHeight, int32_t* nImageMark, int32_t* nTileset,
                            int32_t* nColor, Vector3* kstart, Vector3* kend)
{
    MapRT* m = w_map(nMapNumber, 1);
    const CWMapRec* r = cw_map_by_id(nMapNumber);
    if (!m) return;
    if (nLevel) *nLevel = m->data.m_nLevel;
    if (nMapWidth) *nMapWidth = m->data.m_nWidth;
    if (nImageMark) *nImageMark = m->data.m_nImagemark;
    if (nTileset) *nTileset = m->data.m_nTileset;
    if (r) {
        if (nSeed) *nSeed = r->seed;
        if (famp) *famp = r->amp;
        if (fWaterAmp) *fWaterAmp = r->wateramp;
        if (nMaxHeight) *nMaxHeight = r->maxheight;
        if (nColor) *nColor = r->color;
        if (kstart) *kstart = r->start;
        if (kend) *kend = r->end;
    }
}

CW_EXPORT void CBGetMapPostion(int32_t nID, Vector3* vStart, Vector3* vEnd)
{
    const CWMapRec* r = cw_map_by_id(nID);
    if (!r) return;
    if (vStart) *vStart = r->start;
    if (vEnd) *vEnd = r->end;
}

CW_EXPORT int32_t CBMapSize(void) { return s_mainMap ? map_width(s_mainMap) : 0; }
CW_EXPORT int32_t CBGetIDFromActive(int32_t nActiveNumber) { return w_map(nActiveNumber, 0) ? nActiveNumber : 0; }
CW_EXPORT void CBMapEditMode(void) { s_mapEditMode = 1; }
CW_EXPORT void CBBlockManagerSetPos(int32_t x, int32_t z) { w_last_sx = x; w_last_sz = z; }
CW_EXPORT void CBSetStart(int32_t sx, int32_t sy) { w_last_sx = sx; w_last_sz = sy; }
CW_EXPORT void CBClearGround(int32_t mode)
{
    (void)mode;
    Place* p = place_find(w_last_map, w_last_sx, w_last_sz);
    if (p) w_place_clear(p);
}

/* cells: data kept per place; a cell is made when the scripts ask and can be dropped again */
CW_EXPORT int32_t CBMakeSellData(int32_t nMapID, int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    (void)mx; (void)mz;
    Place* p = w_place(nMapID, nStartX, nStartZ, 1);
    if (!p) return 0;
    p->active = 1;
    return 1;
}
CW_EXPORT int32_t CBCreateSellData(int32_t nMapID, int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    Place* p = w_place(nMapID, nStartX, nStartZ, 1);
    if (!p) return 0;
    p->active = 1;
    /* a new or re-applied map starts from the data's blocks in this cell */
    for (int32_t i = 0; i < p->cap; i++)
        if (p->cells[i].key) {
            int32_t x, y, z, t;
            w_place_cell(p, i, &x, &y, &z, &t);
            if (x / 32 == mx && z / 32 == mz) { p->cells[i].type = (int16_t)data_block(p->map, x, y, z); p->cells[i].dmg = 0; }
        }
    mark_dirty(p, mx * 32, mz * 32);
    return 1;
}
CW_EXPORT int32_t CBLoadSellData(int32_t nMapID, int32_t mx, int32_t mz)
{
    (void)mx; (void)mz;
    Place* p = w_place(nMapID, w_last_sx, w_last_sz, 1);
    if (!p) return 0;
    p->active = 1;
    return 1;
}
CW_EXPORT int32_t CBSaveSellData(int32_t nMapID, int32_t mx, int32_t mz)
{
    (void)mx; (void)mz;
    MapRT* m = w_map(nMapID, 1);
    if (!m) return 0;
    m->edited = 1;
    return 1;
}
CW_EXPORT void CBSaveMesh(int32_t nMapID, int32_t nStartX, int32_t nStartZ, int32_t x, int32_t z)
{
    (void)nMapID; (void)nStartX; (void)nStartZ; (void)x; (void)z;
}
CW_EXPORT void CBDeleteBlockData(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    /* the scripts dropped this cell: its buildings are handed over again when it comes back */
    (void)nStartX; (void)nStartZ; (void)mx; (void)mz;
}
CW_EXPORT void CBResetBlockData(int32_t nMapID, int32_t nStartX, int32_t nStartZ)
{
    Place* p = w_place(nMapID, nStartX, nStartZ, 0);
    if (p) w_place_clear(p);
}

/* meshes: no renderer here, every count is 0 and the buffers are never filled */
CW_EXPORT void CBMakeMesh(int32_t nUpdated, int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz, int32_t nFaceType)
{
    (void)nUpdated; (void)nStartX; (void)nStartZ; (void)mx; (void)mz; (void)nFaceType;
}
CW_EXPORT void CBMakeMesh_Close(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    for (int32_t i = 0; i < s_placeN; i++) {
        Place* p = s_places[i];
        if (p->active && p->sx == nStartX && p->sz == nStartZ && mx >= 0 && mz >= 0 && mx < 8 && mz < 8)
            p->dirty &= ~(1ull << (mz * 8 + mx));
    }
}
CW_EXPORT int32_t CBGetVertexCount(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    (void)nStartX; (void)nStartZ; (void)mx; (void)mz;
    return 0;
}
CW_EXPORT int32_t CBGetIndexCount(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    (void)nStartX; (void)nStartZ; (void)mx; (void)mz;
    return 0;
}
CW_EXPORT void CBGetMeshBuffer(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz, Vector3** vv, Vector2** uv,
                               int32_t** nIndex, Color** color)
{
    (void)nStartX; (void)nStartZ; (void)mx; (void)mz; (void)vv; (void)uv; (void)nIndex; (void)color;
}
CW_EXPORT int32_t CBGetMeshData(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz, Vector3** vv, Vector2** uv,
                                int32_t** pkIndex)
{
    (void)nStartX; (void)nStartZ; (void)mx; (void)mz; (void)vv; (void)uv; (void)pkIndex;
    return 0;
}

static int32_t cell_dirty(int32_t sx, int32_t sz, int32_t mx, int32_t mz)
{
    if (mx < 0 || mz < 0 || mx > 7 || mz > 7) return 0;
    for (int32_t i = 0; i < s_placeN; i++) {
        Place* p = s_places[i];
        if (p->active && p->sx == sx && p->sz == sz && (p->dirty >> (mz * 8 + mx) & 1)) return 1;
    }
    return 0;
}
CW_EXPORT int32_t CBIsUpdate(void)
{
    for (int32_t i = 0; i < s_placeN; i++)
        if (s_places[i]->active && s_places[i]->dirty) return 1;
    return 0;
}
CW_EXPORT int32_t CBIsUpdateSell(int32_t nStartX, int32_t nStartZ, int32_t x, int32_t z) { return cell_dirty(nStartX, nStartZ, x, z); }
CW_EXPORT int32_t CBCheckUpdateSell(int32_t nStartX, int32_t nStartZ, int32_t x, int32_t z) { return cell_dirty(nStartX, nStartZ, x, z); }
CW_EXPORT int32_t CBUpdateMesh(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    if (!cell_dirty(nStartX, nStartZ, mx, mz)) return 0;
    /* only the CWBlockManager that registered the terrain-cell callback calls this: hand the change
     * to it through its callback */
    if (s_terraincell && nStartX == s_terrainSX && nStartZ == s_terrainSZ) {
        cw_call_updateterraincell(nStartX, nStartZ, mx, mz);
        return 0;
    }
    return 1;
}

CW_EXPORT void CBBuildBuilding(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    Place* p = NULL;
    for (int32_t i = s_placeN - 1; i >= 0 && !p; i--)
        if (s_places[i]->active && s_places[i]->sx == nStartX && s_places[i]->sz == nStartZ) p = s_places[i];
    if (!p && s_worldActive) p = place_at(nStartX, nStartZ, 1);
    if (p) build_cell(p, mx, mz);
}

CW_EXPORT void CBBuildBuilding_DungeonMaker(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz,
                                            int32_t nBuildColor, int32_t nResBlock, int32_t nBonusBlock)
{
    (void)nBuildColor; (void)nResBlock; (void)nBonusBlock;
    s_dungeonMaker = 1;
    CBBuildBuilding(nStartX, nStartZ, mx, mz);
}

/* an Apply of the map editor (1) has put the turrets back into the map (CBTurretClear, CBAddTurret) before
 * its buildings are handed out: they come back as after a load */
CW_EXPORT void CBBlockDontAddTurret(int32_t nApply) { (void)nApply; }

/* spiral of cell offsets around the centre: 0 -> (0,0), then ring after ring */
CW_EXPORT void CBGetRoundNumber(int32_t nIndex, int32_t* x, int32_t* z)
{
    int32_t dx = 0, dz = 0;
    if (nIndex > 0) {
        int32_t r = 1;
        while ((2 * r + 1) * (2 * r + 1) <= nIndex) r++;
        int32_t k = nIndex - (2 * r - 1) * (2 * r - 1);   /* 0 .. 8r-1 around ring r */
        int32_t side = k / (2 * r), off = k % (2 * r);
        switch (side) {
        case 0: dx = -r + 1 + off; dz = -r; break;
        case 1: dx = r; dz = -r + 1 + off; break;
        case 2: dx = r - 1 - off; dz = r; break;
        default: dx = -r; dz = r - 1 - off; break;
        }
    }
    if (x) *x = dx;
    if (z) *z = dz;
}

/* ---------------------------------------------------------------- blocks */

CW_EXPORT int32_t CBGetBlock(int32_t x, int32_t y, int32_t z) { return cw_world_get_block(x, y, z); }

CW_EXPORT int32_t CBBlockDelete(int32_t x, int32_t y, int32_t z)
{
    if (cw_world_get_block(x, y, z) <= 0) return 0;
    cw_world_set_block(x, y, z, 0);
    return 1;
}

static int32_t block_hp(int32_t block)
{
    const CWItem* it = cw_item_by_block(block);
    int32_t hp = it ? it->g.m_nHp : 0;
    return hp > 0 ? hp : cw_data_int("blockhp", 1);
}

CW_EXPORT int32_t CBSetBlockDamage(int32_t x, int32_t y, int32_t z, int32_t nDamage)
{
    int32_t t = cw_world_get_block(x, y, z);
    if (t <= 0) return 0;
    Place* p = place_at(x, z, 1);
    if (!p) return 0;
    int32_t lx = x - p->sx, lz = z - p->sz;
    BCell* c = cell_put(p, bkey(lx, y, lz));
    if (!c) return 0;
    if (c->type == 0 && c->dmg == 0) c->type = (int16_t)t;   /* first touch of a data block */
    int32_t dmg = c->dmg + (nDamage > 0 ? nDamage : 0);
    if (dmg >= block_hp(t)) {
        w_place_set(p, lx, y, lz, 0);
        return 1;
    }
    c->dmg = (int16_t)(dmg > 32000 ? 32000 : dmg);
    return 0;
}

static int32_t block_value(const char* key, int32_t def) { return cw_data_int(key, def); }
CW_EXPORT int32_t CBGetTreeblock(int32_t nBlock) { return nBlock > 0 && nBlock == block_value("treeblock", 8); }
CW_EXPORT int32_t CBGetCoalblock(int32_t nBlock) { return nBlock > 0 && nBlock == block_value("coalblock", 22); }
CW_EXPORT int32_t CBGetDiamondlock(void) { return block_value("diamondblock", 20); }
CW_EXPORT int32_t CBGetEmeraldBlock(void) { return block_value("emeraldblock", 25); }
CW_EXPORT int32_t CBGetRubyBlock(void) { return block_value("rubyblock", 24); }
CW_EXPORT int32_t CBGetGoldBlock(void) { return block_value("goldblock", 7); }
CW_EXPORT int32_t CBBlockType(int32_t nBlock)
{
    const CWItem* it = cw_item_by_block(nBlock);
    return it ? it->g.m_nType : 0;
}

CW_EXPORT float CBWaterHeight(void) { return cw_data_float("waterheight", 2.3f); }

static float level_rate_at(int32_t x, int32_t z)
{
    Place* p = place_at(x, z, 0);
    int32_t map = p ? p->map : world_map_at(x, z);
    const CWMapRec* r = cw_map_by_id(map);
    if (!r) return 0.f;
    if (r->levelrate > 0.f) return r->levelrate;
    MapRT* m = w_map(map, 0);
    int32_t level = m ? m->data.m_nLevel : r->m.m_nLevel;
    return level * 0.1f;
}
CW_EXPORT float CBWorldLevelRate(int32_t x, int32_t z) { return level_rate_at(x, z); }
CW_EXPORT int32_t CBWorldLevel(int32_t x, int32_t z)
{
    Place* p = place_at(x, z, 0);
    int32_t map = p ? p->map : world_map_at(x, z);
    MapRT* m = w_map(map, 0);
    const CWMapRec* r = cw_map_by_id(map);
    return m ? m->data.m_nLevel : r ? r->m.m_nLevel : 0;
}

CW_EXPORT int32_t CBGetNearStagePos(int32_t mode, Vector3 vPos, Vector3* vStagePos)
{
    (void)mode;
    /* the nearest map of type 6 (a stage) placed in the world */
    float best = -1.f;
    for (int32_t i = 0; i < cw_map_count(); i++) {
        const CWMapRec* r = cw_map_at(i);
        if (r->m.m_nType != 6 || r->atx < 0) continue;
        float cx = r->atx + r->m.m_nWidth / 2.f, cz = r->atz + r->m.m_nWidth / 2.f;
        float d = (cx - vPos.x) * (cx - vPos.x) + (cz - vPos.z) * (cz - vPos.z);
        if (best < 0 || d < best) {
            best = d;
            if (vStagePos) { vStagePos->x = cx; vStagePos->y = vPos.y; vStagePos->z = cz; }
        }
    }
    return best >= 0;
}

/* ================================================================== §5.5 buildings / turrets */

CW_EXPORT int32_t CBGetAINumber(int32_t x, int32_t z)
{
    AIRec* a = ai_at(x, z, 1);
    return a ? a->ai : 0;
}
CW_EXPORT int32_t CBGetAIHP(int32_t nAiNumber)
{
    AIRec* a = ai_num(nAiNumber);
    return a ? a->hp : 0;
}
CW_EXPORT int32_t CBGetAIOwner(int32_t nAiNumber)
{
    AIRec* a = ai_num(nAiNumber);
    return a ? a->owner : -1;
}
static int32_t my_client_id(void)
{
    return cw_server_client_id ? cw_server_client_id() : 0;
}
CW_EXPORT void CBAIOwnerReg(int32_t x, int32_t z, int32_t hp)
{
    AIRec* a = ai_at(x, z, 1);
    if (!a) return;
    a->owner = my_client_id();
    if (a->hp < 0) a->hp = hp;
}
CW_EXPORT void CBAIOwnerDelete(int32_t x, int32_t z)
{
    AIRec* a = ai_at(x, z, 0);
    if (a) a->owner = -1;
}
CW_EXPORT int32_t CBAICheck(int32_t x, int32_t z, int32_t nHP)
{
    AIRec* a = ai_at(x, z, 1);
    if (!a) return 0;
    if (nHP >= 0) a->hp = nHP;
    return a->ai;
}
CW_EXPORT void CBAIEvent(int32_t nAiNumber, int32_t nType, int32_t nEnemyID, int32_t nHP)
{
    (void)nEnemyID;
    AIRec* a = ai_num(nAiNumber);
    if (!a) return;
    if (nType == 2) { a->hp = 0; a->owner = -1; }          /* destroyed */
    else if (nHP >= 0 && nHP <= 100) a->hp = nHP;
}
CW_EXPORT void CBUserHitTurret(int32_t nTurret, int32_t nDamage)
{
    (void)nTurret; (void)nDamage;   /* the hit turret reports its new HP through CBAIEvent */
}
CW_EXPORT void CBDeleteTurret(int32_t nStartX, int32_t nStartZ, int32_t n32x, int32_t n32z, int64_t nBuildNumber)
{
    (void)nStartX; (void)nStartZ; (void)n32x; (void)n32z;
    Placed* pl = placed_find((int32_t)nBuildNumber);
    if (!pl) return;
    AIRec* a = ai_at(pl->x, pl->z, 1);
    if (a) { a->hp = 0; a->owner = -1; }
    if (pl->model[0]) cw_call_deletemodel(pl->model);
}

CW_EXPORT int32_t CBGetTurretListDatabyName(const char* szName, STRUCTCCWTurret* kData)
{
    const CWTurret* t = cw_turret_by_name(szName);
    if (!t) return 0;
    if (kData) *kData = t->t;
    return 1;
}
CW_EXPORT int32_t CBGetTurretHP(int32_t nLevel) { return cw_turret_hp(nLevel); }
CW_EXPORT int32_t CBGetTurretDamage(int32_t nLevel) { return cw_turret_damage(nLevel); }
CW_EXPORT int32_t CBGetTurretExp(int32_t nLevel) { return cw_turret_exp(nLevel); }

/* the editors' building lists per cell of the current map */
static MapRT* current_map(void) { return w_map(w_last_map ? w_last_map : s_mainMap, 1); }

CW_EXPORT void CBTurretClear(int32_t x, int32_t z)
{
    MapRT* m = current_map();
    if (!m) return;
    int32_t j = 0;
    for (int32_t i = 0; i < m->nb; i++) {
        RBuild* b = &m->builds[i];
        if (b->name[0] && (int32_t)(b->pos.x / 32) == x && (int32_t)(b->pos.z / 32) == z) continue;
        m->builds[j++] = *b;
    }
    if (j != m->nb) m->edited = 1;
    m->nb = j;
    j = 0;
    for (int32_t i = 0; i < m->nd; i++) {
        if (m->bdata[i].cx == x && m->bdata[i].cz == z) continue;
        m->bdata[j++] = m->bdata[i];
    }
    if (j != m->nd) m->edited = 1;
    m->nd = j;
}

CW_EXPORT void CBAddTurret(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz, int32_t x, int32_t z, int32_t nlevel,
                           int32_t nStarCount, int32_t nMaxHP, int32_t nRenderMesh, float fAngle, const char* szFile,
                           const char* szTurret)
{
    (void)mx; (void)mz;
    MapRT* m = current_map();
    if (!m || !szFile || !*szFile) return;
    RBuild* b = w_add_build(m);
    if (!b) return;
    b->pos.x = (float)(x - nStartX); b->pos.z = (float)(z - nStartZ);
    b->level = nlevel > 0 ? nlevel : 1;
    b->star = nStarCount; b->hp = nMaxHP; b->mesh = nRenderMesh; b->speed = fAngle;
    snprintf(b->name, sizeof b->name, "%s", szFile);
    snprintf(b->turret, sizeof b->turret, "%s", S(szTurret));
    /* the turret model of a data building of the same prefab, if any */
    for (int32_t i = 0; i < m->nb - 1; i++)
        if (strcmp(m->builds[i].name, szFile) == 0 && m->builds[i].model[0]) {
            snprintf(b->model, sizeof b->model, "%s", m->builds[i].model);
            b->modelpos = m->builds[i].modelpos;
            break;
        }
    if (!b->model[0]) {
        const char* model = cw_data_str("turretmodel", "");
        snprintf(b->model, sizeof b->model, "%s", model);
    }
    m->edited = 1;
}

CW_EXPORT void CBAddBuildData(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz, float x, float y, float z,
                              int32_t nID, int32_t nResBlock, int32_t nResCount, int32_t nBonusBlock, int32_t nLevel)
{
    (void)nStartX; (void)nStartZ;
    MapRT* m = current_map();
    if (!m) return;
    BData* d = w_add_bdata(m);
    if (!d) return;
    d->cx = mx; d->cz = mz; d->x = x; d->y = y; d->z = z; d->id = nID;
    d->res = nResBlock; d->rescount = nResCount; d->bonus = nBonusBlock; d->level = nLevel;
    m->edited = 1;
}

static BData* bdata_at(int32_t mx, int32_t mz, int32_t index)
{
    MapRT* m = current_map();
    for (int32_t i = 0; m && i < m->nd; i++)
        if (m->bdata[i].cx == mx && m->bdata[i].cz == mz && index-- == 0) return &m->bdata[i];
    return NULL;
}
CW_EXPORT int32_t CBBuildDataCount(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz)
{
    (void)nStartX; (void)nStartZ;
    int32_t n = 0;
    while (bdata_at(mx, mz, n)) n++;
    return n;
}
CW_EXPORT void CBBuildGetData(int32_t nStartX, int32_t nStartZ, int32_t mx, int32_t mz, int32_t nIndex, float* x, float* y,
                              float* z, int32_t* nID, int32_t* nResBlock, int32_t* nResCount, int32_t* nBonusBlock,
                              int32_t* nLevel)
{
    (void)nStartX; (void)nStartZ;
    BData* d = bdata_at(mx, mz, nIndex);
    if (!d) return;
    if (x) *x = d->x;
    if (y) *y = d->y;
    if (z) *z = d->z;
    if (nID) *nID = d->id;
    if (nResBlock) *nResBlock = d->res;
    if (nResCount) *nResCount = d->rescount;
    if (nBonusBlock) *nBonusBlock = d->bonus;
    if (nLevel) *nLevel = d->level;
}

/* the blocks of a building (its block list) */
CW_EXPORT int32_t CBGetBuildBlockCount(int32_t nBuildID)
{
    int32_t n = w_blocklist(nBuildID, NULL);
    return n > 0 ? n : 0;
}
CW_EXPORT int32_t CBGetBuildBlockData(int32_t nBuildID, Vector3** vv, int32_t** nBlock)
{
    const CWListBlock* b = NULL;
    int32_t n = w_blocklist(nBuildID, &b);
    if (n <= 0) return 0;
    for (int32_t i = 0; i < n; i++) {
        if (vv && *vv) { (*vv)[i].x = (float)b[i].x; (*vv)[i].y = (float)b[i].y; (*vv)[i].z = (float)b[i].z; }
        if (nBlock && *nBlock) (*nBlock)[i] = b[i].block;
    }
    return n;
}
CW_EXPORT void CBBuildSaveFile(int32_t nID, const char* szname)
{
    const CWListBlock* b = NULL;
    int32_t n = w_blocklist(nID, &b);
    if (n < 0 || !szname || !*szname) return;
    int32_t id = cw_entity_get("CCWBlockList", szname);
    w_blocklist_set(id, b, n);
    w_blocklist_save(id);
}
CW_EXPORT void CWBuildChangeData(int32_t nID, int32_t nOldBlock, int32_t nNewBlock)
{
    w_blocklist_replace(nID, nOldBlock, nNewBlock);
}

CW_EXPORT void CBTestLoadBuilding(float x, float z, const char* szName, const char* szTurret, const char* szParent, int32_t nLevel)
{
    Vector3 pos = { x, 0.f, z };
    int32_t number = ++s_buildSerial;
    cw_call_loadbuildmodel(0, 0, (int32_t)(x / 32), (int32_t)(z / 32), pos, yaw(0.f), szName, szParent, number, 1,
                           szTurret, 0.f, nLevel, 0);
}

/* line of sight through the block store: 1 = a block lies between */
CW_EXPORT int32_t CBIsBlockdetec(Vector3 vFrom, Vector3 vTo)
{
    float dx = vTo.x - vFrom.x, dy = vTo.y - vFrom.y, dz = vTo.z - vFrom.z;
    float len = w_sqrt(dx * dx + dy * dy + dz * dz);
    if (len < 2.f) return 0;
    int32_t steps = (int32_t)(len * 2.f);
    if (steps > 2000) steps = 2000;
    int32_t lx = 0x7fffffff, ly = 0, lz = 0;
    for (int32_t i = 2; i < steps - 2; i++) {
        float t = (float)i / (float)steps;
        int32_t x = (int32_t)w_floor(vFrom.x + dx * t), y = (int32_t)w_floor(vFrom.y + dy * t), z = (int32_t)w_floor(vFrom.z + dz * t);
        if (x == lx && y == ly && z == lz) continue;
        lx = x; ly = y; lz = z;
        if (cw_world_get_block(x, y, z) > 0) return 1;
    }
    return 0;
}

CW_EXPORT void CBGetUVData(int32_t nBlock, Vector2** uv) { (void)nBlock; (void)uv; }

/* not called by the scripts */
CW_EXPORT int32_t CBBuildModeDamage(int32_t nStartX, int32_t nStartZ, int32_t n32x, int32_t n32z, int64_t nBuildNumber, int32_t nDamage)
{
    (void)nStartX; (void)nStartZ; (void)n32x; (void)n32z;
    Placed* pl = placed_find((int32_t)nBuildNumber);
    AIRec* a = pl ? ai_at(pl->x, pl->z, 1) : NULL;
    if (!a) return 0;
    a->hp -= nDamage;
    if (a->hp < 0) a->hp = 0;
    return a->hp;
}
CW_EXPORT int32_t CBGetBuildModelHP(int32_t nStartX, int32_t nStartZ, int32_t n32x, int32_t n32z, int64_t nBuildNumber)
{
    (void)nStartX; (void)nStartZ; (void)n32x; (void)n32z;
    Placed* pl = placed_find((int32_t)nBuildNumber);
    AIRec* a = pl ? ai_at(pl->x, pl->z, 0) : NULL;
    return a ? a->hp : 0;
}
CW_EXPORT int32_t CBGetBuildModelMaxHP(int32_t nStartX, int32_t nStartZ, int32_t n32x, int32_t n32z, int64_t nBuildNumber)
{
    (void)nStartX; (void)nStartZ; (void)n32x; (void)n32z;
    return placed_find((int32_t)nBuildNumber) ? 100 : 0;
}
CW_EXPORT int32_t CBGetBuildStarCount(int32_t nStartX, int32_t nStartZ, int32_t n32x, int32_t n32z, int64_t nBuildNumber)
{
    (void)nStartX; (void)nStartZ; (void)n32x; (void)n32z; (void)nBuildNumber;
    return 0;
}
CW_EXPORT int32_t CBBuildingDamage(int32_t number, int32_t nDamage) { return CBBuildModeDamage(0, 0, 0, 0, number, nDamage); }
CW_EXPORT float CBBuildingDummy(int32_t nNumber) { (void)nNumber; return 0.f; }
CW_EXPORT void CBDeleteEntityTimer(int32_t nNumber, float fTime) { (void)nNumber; (void)fTime; }
CW_EXPORT int32_t CBGetBuildingNumberFromBuildSet(int32_t number) { return number; }
CW_EXPORT void CBBlocklistMakeMesh(const char* szName, const char* szParent, int32_t nLevel) { (void)szName; (void)szParent; (void)nLevel; }
CW_EXPORT int32_t CBGetBlocklistVertexCount(void) { return 0; }
CW_EXPORT int32_t CBGetBlocklistIndexCount(void) { return 0; }
CW_EXPORT void CBGetBlocklistSize(Vector3* vSize) { (void)vSize; }
CW_EXPORT void CBGetBlocklistMeshBuffer(Vector3** vv, Vector2** uv, int32_t** nIndex, Color** color)
{
    (void)vv; (void)uv; (void)nIndex; (void)color;
}

/* ================================================================== §5.3 entity link */

/* no native entities are made here: counts are 0 and the transforms are the ones the scripts push */
typedef struct { int32_t id; Quaternion rot; Vector2 uv; } EntRec;
static EntRec s_entRec[64];
static int32_t s_entRecN;
static EntRec* ent_rec(int32_t id, int create)
{
    for (int32_t i = 0; i < s_entRecN; i++) if (s_entRec[i].id == id) return &s_entRec[i];
    if (!create) return NULL;
    EntRec* e = &s_entRec[s_entRecN < 64 ? s_entRecN++ : (id & 63)];
    memset(e, 0, sizeof *e);
    e->id = id; e->rot.w = 1.f;
    return e;
}
CW_EXPORT int32_t GetCWVertexCount(int32_t nEntity) { (void)nEntity; return 0; }
CW_EXPORT int32_t GetCWIndexCount(int32_t nEntity) { (void)nEntity; return 0; }
CW_EXPORT void GetCWVertexBuffer(int32_t nEntity, Vector3** v) { (void)nEntity; (void)v; }
CW_EXPORT void GetCWIndexBuffer(int32_t nEntity, int32_t** p) { (void)nEntity; (void)p; }
CW_EXPORT void GetCWUVBuffer(int32_t nEntity, Vector2** v) { (void)nEntity; (void)v; }
CW_EXPORT const char* CBGetTexture(int32_t nEntity) { (void)nEntity; return ""; }
CW_EXPORT void CBPositionEntity(int32_t nEntity, Vector3* vPos) { (void)nEntity; (void)vPos; }
CW_EXPORT void CBScaleEntity(int32_t nEntity, Vector3* vPos) { (void)nEntity; (void)vPos; }
CW_EXPORT void CBRotateEntity(int32_t nEntity, Vector3* vRot) { (void)nEntity; (void)vRot; }
CW_EXPORT int32_t CBStartEntity(int32_t nEntity) { (void)nEntity; return 0; }
CW_EXPORT void CBUpdateRotEntity(int32_t nEntity, Quaternion* vRotate)
{
    EntRec* e = ent_rec(nEntity, 1);
    if (e && vRotate) e->rot = *vRotate;
}
CW_EXPORT void CBUpdateUV(int32_t nEntity, Vector2* vUV)
{
    EntRec* e = ent_rec(nEntity, 1);
    if (e && vUV) e->uv = *vUV;
}

/* ================================================================== §5.17 hero / camera */

static Vector3 s_heroPos = { 128.f, 30.f, 128.f };
static Vector3 s_heroDir;
static float s_heroSpeed = 1.f, s_cameraYaw;
static int32_t s_heroMoving;

Vector3 w_hero_pos(void) { return s_heroPos; }

CW_EXPORT int32_t CBHeroMoveFuc(Vector3 vNormal)
{
    s_heroDir = vNormal;
    s_heroMoving = 1;
    /* one step a call, turned by the camera's yaw */
    float a = s_cameraYaw * 3.14159265f / 180.f, c = w_cos(a), s = w_sin(a);
    s_heroPos.x += (vNormal.x * c + vNormal.z * s) * s_heroSpeed;
    s_heroPos.z += (-vNormal.x * s + vNormal.z * c) * s_heroSpeed;
    return 1;
}
CW_EXPORT void CBHeroMoveStopFuc(void) { s_heroMoving = 0; }
CW_EXPORT void CBSetHeroHeight(float hy) { s_heroPos.y = hy; }
CW_EXPORT void CBTransrateHero(Vector3 vDir, float fSpeed)
{
    s_heroPos.x += vDir.x * fSpeed; s_heroPos.y += vDir.y * fSpeed; s_heroPos.z += vDir.z * fSpeed;
}
CW_EXPORT void SetHeroSpeed(float fSpeed) { s_heroSpeed = fSpeed; }
CW_EXPORT void CBCameraDeltaYaw(float fyaw)
{
    s_cameraYaw += fyaw;
    while (s_cameraYaw >= 360.f) s_cameraYaw -= 360.f;
    while (s_cameraYaw < 0.f) s_cameraYaw += 360.f;
}
CW_EXPORT void CBGetHeroPos(Vector3* vPos) { if (vPos) *vPos = s_heroPos; }
CW_EXPORT const char* CBGetHeroUserName(void)
{
    const char* n = cw_server_char_name ? cw_server_char_name() : NULL;
    return n ? n : "";
}
CW_EXPORT int32_t CBGetUserAnimation(int32_t nEntity) { (void)nEntity; return s_heroMoving ? 1 : 0; }
CW_EXPORT float CBGetMoveAniSpeed(int32_t nEntity) { (void)nEntity; return s_heroMoving ? s_heroSpeed : 1.f; }
CW_EXPORT int32_t CBGetHitDamage(int32_t nEntity) { (void)nEntity; return 0; }
CW_EXPORT float CBHeroHpValues(void) { return 1.f; }
CW_EXPORT int32_t CBISHero(int32_t nEntity) { (void)nEntity; return 0; }
CW_EXPORT int32_t CBISHeroDie(void) { return 0; }

/* ================================================================== §5.18 debug / test hooks */

static Matrix4x4 s_testMat = { { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 } };
static Quaternion s_testRot = { 0, 0, 0, 1 };
static Vector3 s_lookAt;
CW_EXPORT void CBSetMatrixTest(Matrix4x4* mat) { if (mat) s_testMat = *mat; }
CW_EXPORT void CBGetMatrixTest(Matrix4x4* mat) { if (mat) *mat = s_testMat; }
CW_EXPORT void CBSetRotateTest(Quaternion qv) { s_testRot = qv; }
CW_EXPORT void CBGetRotateTest(Quaternion* qv) { if (qv) *qv = s_testRot; }
CW_EXPORT void CBLookAt(Vector3 vPos) { s_lookAt = vPos; }
CW_EXPORT void CBFoward(Vector3* vDir)
{
    if (!vDir) return;
    /* forward (third column) of the test matrix */
    vDir->x = s_testMat.m[8]; vDir->y = s_testMat.m[9]; vDir->z = s_testMat.m[10];
}
CW_EXPORT void CBTestMat(Vector3 vPos, Matrix4x4* mat)
{
    s_lookAt = vPos;
    if (mat) *mat = s_testMat;
}
CW_EXPORT void TestButton(void) { cw_call_print("TestButton"); }

/* ---------------------------------------------------------------- for worldedit.c */

int32_t w_place_n(void) { return s_placeN; }
Place* w_place_i(int32_t i) { return i >= 0 && i < s_placeN ? s_places[i] : NULL; }
int32_t w_map_n(void) { return s_mapN; }
MapRT* w_map_i(int32_t i) { return i >= 0 && i < s_mapN ? s_maps[i] : NULL; }
Place* w_place_current(void) { return place_find(w_last_map, w_last_sx, w_last_sz); }
