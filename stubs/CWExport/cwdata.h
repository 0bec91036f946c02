/* Stand-in for the game's native core library (CWExport): the entity-name table, the game data
 * (the plain text form of cwgame.data that CBCreateUnity receives) and the scene callbacks.
 * data.c, world.c and worldedit.c. Other modules call only what is declared here.
 *
 * Every pointer returned here stays valid until the next cw_data_load (records) or for the life
 * of the library (entity names). Lookups answer NULL when nothing matches. */
#ifndef CWDATA_H
#define CWDATA_H
#include "cwexport.h"

/* ---- entity table: one id space for every class; a name asked for gets an id and keeps it ---- */
int32_t cw_entity_find(const char* cls, const char* name);  /* 0 if absent (NULL/"" -> 0) */
int32_t cw_entity_get(const char* cls, const char* name);   /* find or create; "" -> 0 */
const char* cw_entity_name(int32_t id);                     /* "" if unknown */
const char* cw_entity_class(int32_t id);                    /* "" if unknown */
/* classes used: "CCWMap", "CCWImageMark", "CCWTileset", "CCWBlockList" (the scripts' own),
 * "CCWGItem", "CCWWeapon", "CCWDungeon", "CCWShipItem", "CCWTurret" (record names),
 * "CCWString" (texts: item titles, model names, file names, talk texts) */

/* ---- game data ---- */
/* replaces all records (a second call with the same bytes and the same persistentDataPath keeps
 * everything as it is), then reads back the world's and the editors' saved changes */
void cw_data_load(const unsigned char* bytes, int32_t len);
int32_t cw_data_loaded(void);                                 /* 1 after a load with records */
/* "value <key> <number or text>" lines: game constants (e.g. value saveslotcash 100) */
int32_t cw_data_int(const char* key, int32_t def);
float cw_data_float(const char* key, float def);
const char* cw_data_str(const char* key, const char* def);

/* items: "item <name> number=.. type=.. title=.. level=.. price=.. sell=.. cash=.. dontbuy=..
 *         energy=.. hp=.. mapping=.. weapon=<weapon name> block=.. face=.." */
typedef struct {
    STRUCTCCWGItem g;   /* g.m_dwId = cw_entity_get("CCWGItem", name); g.m_nTitle = entity id of the
                           title text ("CCWString", default the name); g.m_nMappingitem = text id of
                           mapping= (default the name: the item's prefab/texture name); g.m_nWeapon =
                           the weapon's id (0 = none); g.m_nBlockitem = its world block id (0 = none) */
    char name[64];
    char title[96];
} CWItem;
int32_t cw_item_count(void);
/* copies (1 = found; 0 = not found and *out zeroed; out may be NULL) */
int32_t cw_item_get(int32_t number, STRUCTCCWGItem* out);        /* by GItem number */
int32_t cw_item_by_number(int32_t number, STRUCTCCWGItem* out);  /* same as cw_item_get */
int32_t cw_item_by_index(int32_t index, STRUCTCCWGItem* out);    /* 0..cw_item_count()-1, file order */
/* records (NULL if none) */
const CWItem* cw_item_at(int32_t index);
const CWItem* cw_item_rec(int32_t number);             /* by GItem number */
const CWItem* cw_item_by_id(int32_t id);               /* by g.m_dwId */
const CWItem* cw_item_by_name(const char* name);
const CWItem* cw_item_by_block(int32_t block);        /* first item with g.m_nBlockitem == block */
const CWItem* cw_item_first_of_type(int32_t type);    /* first item with g.m_nType == type */

/* weapons: "weapon <name> type=.. damage=.. range=.. colrange=.. cooltime=.. speed=.. useenergy=..
 *           drone=.. model=<text> sub=<weapon name> duration=.. hp=.. accuracy=.. angle=.. guide=.." */
typedef struct {
    STRUCTCCWWeapon w;  /* w.m_dwId = cw_entity_get("CCWWeapon", name); w.m_nModelname = text id;
                           w.m_nSubweapon = the sub-weapon's id (0 = none) */
    char name[64];
} CWWeapon;
int32_t cw_weapon_count(void);
int32_t cw_weapon_get(int32_t id, STRUCTCCWWeapon* out);          /* 1 = found (else *out zeroed) */
int32_t cw_weapon_find(const char* name, STRUCTCCWWeapon* out);   /* the weapon's id, 0 = none */
const CWWeapon* cw_weapon_at(int32_t index);
const CWWeapon* cw_weapon_by_id(int32_t id);
const CWWeapon* cw_weapon_by_name(const char* name);

/* turrets: "turret <name> weapon=<weapon name> nocheck=.. sight=.. nearsight=.. limitangle=.. thinktime=.."
 * turret levels: "turretlevel <level> hp=.. damage=.. exp=.." */
typedef struct {
    STRUCTCCWTurret t;  /* t.m_nWeapon = the weapon's id */
    char name[64];
} CWTurret;
const CWTurret* cw_turret_by_name(const char* name);
int32_t cw_turret_hp(int32_t level);       /* the nearest level at or below; 0 if none */
int32_t cw_turret_damage(int32_t level);
int32_t cw_turret_exp(int32_t level);

/* store ships: "storeship <name> file=<ship file name> level=.. price=.. user=.." */
typedef struct {
    STRUCTCCWShipItem s; /* s.m_dwId = cw_entity_get("CCWShipItem", name); s.m_nFilename = text id of file */
    char name[64];
    char file[64];
} CWStoreShip;
int32_t cw_storeship_count(void);
int32_t cw_storeship_get(int32_t index, STRUCTCCWShipItem* out);   /* 1 = found (else *out zeroed) */
const CWStoreShip* cw_storeship_at(int32_t index);
const CWStoreShip* cw_storeship_by_file(const char* file);

/* dungeons: "dungeon <name> type=.. slot=.. level=.. block1=.. block2=.. block3=.. inblock=..
 *            inblockcount=.. incash=.. reward=<item name> talk=<text> water=.. light=.. timer=.."
 *   (block1..3, inblock: item names) */
typedef struct {
    STRUCTCCWDungeon d;  /* d.m_dwId = cw_entity_get("CCWDungeon", name) (the name is also the name of
                            the dungeon's map); d.m_nBlock_1..3, d.m_nInblock, d.m_nRewarditem = the
                            items' ids (CWItem.g.m_dwId, whose entity name is the item name);
                            d.m_nStarttalk = text id */
    int32_t type;
    int32_t map;         /* id of the map with the same name (0 = none) */
    char name[64];
} CWDungeon;
int32_t cw_dungeon_count(int32_t type);
/* copies: 1 = found (else *out zeroed); the dungeon of that type whose slot= (m_nSlot) is slot */
int32_t cw_dungeon_by_type_slot(int32_t type, int32_t slot, STRUCTCCWDungeon* out);
int32_t cw_dungeon_by_name(const char* name, STRUCTCCWDungeon* out);
/* records */
const CWDungeon* cw_dungeon_get(int32_t type, int32_t slot);   /* d.m_nSlot == slot */
const CWDungeon* cw_dungeon_rec(const char* name);
const CWDungeon* cw_dungeon_by_id(int32_t id);

/* maps: "map <name> type=.. level=.. width=.. imagemark=<text> tileset=<text> seed=.. amp=.. wateramp=..
 *        maxheight=.. color=.. start=x,y,z end=x,y,z at=X,Z levelrate=.." ; the map number is the map's id.
 *   at=X,Z places the map in the open world at world position X,Z (multiples of 256); a map "World"
 *   (if any) fills the rest of the world (value worldsize, default 4096). */
typedef struct {
    STRUCTCCWMap m;      /* m.m_dwId = cw_entity_get("CCWMap", name); imagemark/tileset: entity ids */
    int32_t seed, color;
    float amp, wateramp, maxheight, levelrate;
    Vector3 start, end;
    int32_t atx, atz;    /* -1,-1 = not placed in the world */
    char name[64];
} CWMapRec;
int32_t cw_map_count(void);
const CWMapRec* cw_map_at(int32_t index);
const CWMapRec* cw_map_by_id(int32_t id);
const CWMapRec* cw_map_by_name(const char* name);

/* buildings placed on a map: "build <map name> name=<building prefab> turret=<turret name> x=.. y=.. z=..
 *   angle=.. level=.. hp=.. star=.. mesh=0|1 speed=.. model=<turret model prefab> modelpos=x,y,z
 *   blocklist=<block list name>" (x,y,z local to the map) */
typedef struct {
    int32_t map;          /* map id */
    Vector3 pos;          /* local to the map */
    Vector3 modelpos;     /* the model's position local to the building */
    float angle, speed;
    int32_t level, hp, star, mesh;
    int32_t buildid;      /* entity id of its block list ("CCWBlockList"), 0 = none */
    int32_t index;        /* 1.. in file order (unique) */
    char name[64], turret[64], model[64];
} CWBuild;
int32_t cw_build_count(int32_t map);
const CWBuild* cw_build_at(int32_t map, int32_t index);

/* blocks placed on a map: "block <map name> x=.. y=.. z=.. type=<block id>" and
 * "box <map name> from=x,y,z to=x,y,z type=<block id>" (local to the map, inclusive) */
int32_t cw_mapblock_count(void);
int32_t cw_mapblock_at(int32_t index, int32_t* map, int32_t* x0, int32_t* y0, int32_t* z0,
                       int32_t* x1, int32_t* y1, int32_t* z1, int32_t* type);

/* block lists: "blocklist <name>" then lines "x y z block" up to "end" (entity class "CCWBlockList") */
typedef struct { int32_t x, y, z, block; } CWListBlock;
int32_t cw_blocklist_blocks(int32_t id, const CWListBlock** blocks);   /* -1 if absent, else count */

/* ship files named in the data: "shipfile <name>" then lines "x y z gitem color shape" up to "end";
 * blocks give the GItem NUMBER of each block */
typedef struct { int32_t x, y, z, gitem, color, shape; } CWShipBlock;
int32_t cw_shipfile_count(void);
const char* cw_shipfile_name(int32_t index);
int32_t cw_shipfile_blocks(const char* name, const CWShipBlock** blocks); /* -1 if absent, else count */

/* ---- scene callbacks registered by the scripts (CWDelegateReg, CWBlockManager). Each cw_call_*
 * does nothing and answers 0 when nothing is registered; NULL strings are passed as "". ---- */
void cw_call_print(const char* msg);
int32_t cw_call_loadprefab(const char* name, const char* user, const char* parent, int32_t entity);
int32_t cw_call_loadprefabbypos(const char* path, float x, float y, float z);
int32_t cw_call_loadparticle(const char* name, const char* parent, const char* dummy,
                             float x, float y, float z, float life);
void cw_call_creategameobject(const char* name, const char* user, const char* parent, int32_t entity, int32_t empty);
void cw_call_deletegameobject(const char* name);
int32_t cw_call_updateobjectmesh(const char* parent, const char* child, int32_t entity);
int32_t cw_call_deleteobjectmesh(const char* parent, const char* attach);
int32_t cw_call_loadmodel(Vector3 pos, Quaternion rot, const char* prefab, const char* parentTurret);
int32_t cw_call_loadbuildmodel(int32_t startX, int32_t startZ, int32_t cellX, int32_t cellZ, Vector3 pos,
                               Quaternion rot, const char* name, const char* parent, int32_t buildNumber,
                               int32_t meshRender, const char* turret, float rotateSpeed, int32_t level,
                               int32_t buildId);
void cw_call_deletemodel(const char* name);
void cw_call_deleteturret(const char* name);
/* the terrain-cell callback belongs to a CWBlockManager instance and may be gone: call it only from an
 * entry point that this manager itself calls (world.c does so from CBUpdateMesh) */
void cw_call_updateterraincell(int32_t startX, int32_t startZ, int32_t cellX, int32_t cellZ);

/* ---- world state that other modules read ---- */
int32_t cw_world_main_map(void);                  /* CBSetMainMap's map (0 = none) */
int32_t cw_world_get_block(int32_t x, int32_t y, int32_t z);      /* same as CBGetBlock */
void cw_world_set_block(int32_t x, int32_t y, int32_t z, int32_t block); /* block 0 = remove */
void cw_world_reset(void);                        /* called by cw_data_load */

#endif
