/* Stand-in for the game's native core library (CWExport): what world.c and worldedit.c share
 * (internal; other modules use cwdata.h). */
#ifndef WORLDINT_H
#define WORLDINT_H
#include "cwdata.h"

typedef struct { uint64_t key; int16_t type, dmg; } BCell;   /* key 0 = free slot; type 0 = no block */

/* a map put into the scene at a start position (the world's 256x256 tiles, an editor map at 0,0 ...) */
typedef struct {
    int32_t map, sx, sz;
    int32_t active;
    BCell* cells; int32_t n, cap;   /* changes to the data's blocks (open addressing) */
    uint64_t dirty;                 /* changed 32x32 cells (8x8) */
    int32_t changed;                /* differs from the data: saved */
} Place;

/* a building or turret of a map: from the data ("build") or added by the editors (CBAddTurret) */
typedef struct {
    Vector3 pos, modelpos;          /* pos local to the map */
    float angle, speed;
    int32_t level, hp, star, mesh, buildid;
    char name[64], turret[64], model[64];
} RBuild;

/* a block building the editors added (CBAddBuildData) */
typedef struct {
    int32_t cx, cz, id, res, rescount, bonus, level, stamped;
    float x, y, z;
} BData;

typedef struct {
    int32_t id;
    STRUCTCCWMap data;
    RBuild* builds; int32_t nb, capb;
    BData* bdata; int32_t nd, capd;
    int32_t edited;                 /* changed by the editors: saved */
} MapRT;

extern int32_t w_last_sx, w_last_sz, w_last_map;   /* the last CBCreateMap */

MapRT* w_map(int32_t id, int create);
RBuild* w_add_build(MapRT* m);
BData* w_add_bdata(MapRT* m);
Place* w_place(int32_t map, int32_t sx, int32_t sz, int create);
Place* w_place_current(void);
int32_t w_place_get(Place* p, int32_t lx, int32_t ly, int32_t lz);
void w_place_set(Place* p, int32_t lx, int32_t ly, int32_t lz, int32_t type);
void w_place_clear(Place* p);
int32_t w_place_count(Place* p);                   /* slots; w_place_cell answers 0 for a free one */
int32_t w_place_cell(Place* p, int32_t i, int32_t* x, int32_t* y, int32_t* z, int32_t* type);
int32_t w_place_n(void);
Place* w_place_i(int32_t i);
int32_t w_map_n(void);
MapRT* w_map_i(int32_t i);
Vector3 w_hero_pos(void);
int32_t w_map_in_world(int32_t id);

/* worldedit.c */
int32_t w_blocklist(int32_t id, const CWListBlock** blocks);   /* -1 if unknown */
void w_blocklist_set(int32_t id, const CWListBlock* blocks, int32_t n);
void w_blocklist_replace(int32_t id, int32_t oldBlock, int32_t newBlock);
void w_blocklist_save(int32_t id);
void w_edit_reset(void);
int32_t w_entity_find(const char* cls, const char* name);   /* also block lists saved in BlockList/ */

#endif
