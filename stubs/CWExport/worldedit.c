/* Stand-in for the game's native core library (CWExport): the editors' part (block lists, the block
 * editor's selection, map block lists, model lists, custom meshes, file names) and the saving of the
 * world's changes. Files are plain text under persistentDataPath:
 *   BlockList/<name>.txt   lines "x y z block" and "model <name> x y z qx qy qz qw"
 *   MapXml/<map>.txt       lines "<block list> x y z"
 *   cwedit.txt             the editors' maps, buildings and custom meshes
 *   <world>/blocks.txt     the blocks changed in placed maps ("place <map> sx sz", then "b x y z type") */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "cwdata.h"
#include "cwstate.h"
#include "worldint.h"

#pragma weak cw_data_path
#pragma weak cw_world_name
#pragma weak cw_register_save_hook
int32_t CBGetSelectQuickInvenBlock(void) __attribute__((weak));

/* ------------------------------------------------------------------ paths */

static const char* data_dir(void)
{
    const char* p = cw_data_path ? cw_data_path() : NULL;
    return p ? p : "";
}

/* dir/sub/ (created), into buf; "" when no data path is known */
static const char* sub_dir(char* buf, size_t size, const char* sub)
{
    const char* d = data_dir();
    if (!*d) { buf[0] = 0; return buf; }
    mkdir(d, 0755);
    if (sub && *sub) {
        snprintf(buf, size, "%s/%s", d, sub);
        mkdir(buf, 0755);
        size_t n = strlen(buf);
        if (n + 1 < size) { buf[n] = '/'; buf[n + 1] = 0; }
    } else {
        snprintf(buf, size, "%s/", d);
    }
    return buf;
}

static FILE* open_in(const char* sub, const char* name, const char* mode)
{
    char dir[1024], path[1400];
    sub_dir(dir, sizeof dir, sub);
    if (!dir[0] || !name || !*name) return NULL;
    snprintf(path, sizeof path, "%s%s", dir, name);
    return fopen(path, mode);
}

/* UTF-16 (LPWStr) to UTF-8 */
static void utf16to8(const char16_t* s, char* out, size_t size)
{
    size_t o = 0;
    if (s)
        for (; *s && o + 4 < size; s++) {
            uint32_t c = *s;
            if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
                c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00);
                s++;
            }
            if (c < 0x80) out[o++] = (char)c;
            else if (c < 0x800) { out[o++] = (char)(0xC0 | c >> 6); out[o++] = (char)(0x80 | (c & 63)); }
            else if (c < 0x10000) {
                out[o++] = (char)(0xE0 | c >> 12); out[o++] = (char)(0x80 | (c >> 6 & 63)); out[o++] = (char)(0x80 | (c & 63));
            } else {
                out[o++] = (char)(0xF0 | c >> 18); out[o++] = (char)(0x80 | (c >> 12 & 63));
                out[o++] = (char)(0x80 | (c >> 6 & 63)); out[o++] = (char)(0x80 | (c & 63));
            }
        }
    out[o] = 0;
}

/* file name without folders and extension */
static void base_name(const char* s, char* out, size_t size)
{
    const char* b = s;
    for (const char* p = s; *p; p++) if (*p == '/' || *p == '\\') b = p + 1;
    snprintf(out, size, "%s", b);
    char* dot = strrchr(out, '.');
    if (dot && dot != out) *dot = 0;
}

/* ------------------------------------------------------------------ block lists at run time */

typedef struct { char name[64]; float x, y, z, qx, qy, qz, qw; } Model;
typedef struct { int32_t id; CWListBlock* b; int32_t n, cap; Model* m; int32_t nm; } RList;
static RList* s_lists;
static int32_t s_listN, s_listCap;

static RList* list_new(int32_t id)
{
    if (s_listN == s_listCap) {
        int32_t c = s_listCap ? s_listCap * 2 : 16;
        RList* n = realloc(s_lists, sizeof(RList) * c);
        if (!n) return NULL;
        s_lists = n; s_listCap = c;
    }
    RList* l = &s_lists[s_listN++];
    memset(l, 0, sizeof *l);
    l->id = id;
    return l;
}
static void list_add(RList* l, int32_t x, int32_t y, int32_t z, int32_t block)
{
    if (l->n == l->cap) {
        int32_t c = l->cap ? l->cap * 2 : 64;
        CWListBlock* p = realloc(l->b, sizeof(CWListBlock) * c);
        if (!p) return;
        l->b = p; l->cap = c;
    }
    CWListBlock* b = &l->b[l->n++];
    b->x = x; b->y = y; b->z = z; b->block = block;
}
static void list_read(RList* l, FILE* f)
{
    char line[256];
    while (fgets(line, sizeof line, f)) {
        Model md;
        int32_t x, y, z, b;
        if (strncmp(line, "model ", 6) == 0) {
            memset(&md, 0, sizeof md);
            if (sscanf(line + 6, "%63s %f %f %f %f %f %f %f", md.name, &md.x, &md.y, &md.z, &md.qx, &md.qy, &md.qz, &md.qw) >= 4) {
                Model* p = realloc(l->m, sizeof(Model) * (l->nm + 1));
                if (p) { l->m = p; l->m[l->nm++] = md; }
            }
        } else if (sscanf(line, "%d %d %d %d", &x, &y, &z, &b) == 4) {
            list_add(l, x, y, z, b);
        }
    }
}

static RList* list_get(int32_t id, int create)
{
    if (id <= 0) return NULL;
    for (int32_t i = 0; i < s_listN; i++)
        if (s_lists[i].id == id) return &s_lists[i];
    /* a list saved by the editors wins over the data's */
    char file[160];
    snprintf(file, sizeof file, "%s.txt", cw_entity_name(id));
    FILE* f = open_in("BlockList", file, "r");
    const CWListBlock* b = NULL;
    int32_t n = cw_blocklist_blocks(id, &b);
    if (!f && n < 0 && !create) return NULL;
    RList* l = list_new(id);
    if (!l) { if (f) fclose(f); return NULL; }
    if (f) { list_read(l, f); fclose(f); }
    else for (int32_t i = 0; i < n; i++) list_add(l, b[i].x, b[i].y, b[i].z, b[i].block);
    return l;
}

int32_t w_blocklist(int32_t id, const CWListBlock** blocks)
{
    RList* l = list_get(id, 0);
    if (!l) return -1;
    if (blocks) *blocks = l->b;
    return l->n;
}
void w_blocklist_set(int32_t id, const CWListBlock* blocks, int32_t n)
{
    RList* l = list_get(id, 1);
    if (!l) return;
    CWListBlock* copy = n > 0 ? malloc(sizeof(CWListBlock) * n) : NULL;
    if (n > 0 && !copy) return;
    if (n > 0) memcpy(copy, blocks, sizeof(CWListBlock) * n);
    l->n = 0;
    for (int32_t i = 0; i < n; i++) list_add(l, copy[i].x, copy[i].y, copy[i].z, copy[i].block);
    free(copy);
}
void w_blocklist_replace(int32_t id, int32_t oldBlock, int32_t newBlock)
{
    RList* l = list_get(id, 0);
    if (!l) return;
    for (int32_t i = 0; i < l->n; i++)
        if (l->b[i].block == oldBlock) l->b[i].block = newBlock;
}
void w_blocklist_save(int32_t id)
{
    RList* l = list_get(id, 0);
    if (!l) return;
    char file[160];
    snprintf(file, sizeof file, "%s.txt", cw_entity_name(id));
    FILE* f = open_in("BlockList", file, "w");
    if (!f) return;
    for (int32_t i = 0; i < l->n; i++) fprintf(f, "%d %d %d %d\n", l->b[i].x, l->b[i].y, l->b[i].z, l->b[i].block);
    for (int32_t i = 0; i < l->nm; i++)
        fprintf(f, "model %s %g %g %g %g %g %g %g\n", l->m[i].name, l->m[i].x, l->m[i].y, l->m[i].z, l->m[i].qx,
                l->m[i].qy, l->m[i].qz, l->m[i].qw);
    fclose(f);
}

/* an entity by name; a block list the editors saved (BlockList/<name>.txt) is known from then on */
int32_t w_entity_find(const char* cls, const char* name)
{
    int32_t id = cw_entity_find(cls, name);
    if (id || !cls || strcmp(cls, "CCWBlockList") != 0 || !name || !*name || strchr(name, '/')) return id;
    char file[160];
    snprintf(file, sizeof file, "%s.txt", name);
    FILE* f = open_in("BlockList", file, "r");
    if (!f) return 0;
    fclose(f);
    return cw_entity_get(cls, name);
}

/* ------------------------------------------------------------------ the block editor (BLOCKEDIT) */

static int32_t s_mark[2][3];      /* selection corners (local to the edited place) */
static int32_t s_marked;          /* bit 0 begin, bit 1 end */
static int32_t s_editStopped, s_lastKey, s_lastCtrl;
static Model* s_pendModels;
static int32_t s_pendN;
static int32_t s_editList;        /* block list being edited (id) */

static Place* edit_place(void) { return w_place_current(); }
CW_EXPORT void CBBlockSelectDelete(void);

static void hero_local(Place* p, int32_t* v)
{
    Vector3 h = w_hero_pos();
    v[0] = (int32_t)h.x - (p ? p->sx : 0);
    v[1] = (int32_t)h.y;
    v[2] = (int32_t)h.z - (p ? p->sz : 0);
}

/* the box-line cursor: the block under the mouse (world), set by CWLib.PickingBlock */
static int32_t s_box[3], s_boxSet;
CW_EXPORT void CBSetBoxLine(int32_t x, int32_t y, int32_t z) { s_box[0] = x; s_box[1] = y; s_box[2] = z; s_boxSet = 1; }

/* where a mouse edit acts with nothing marked: the box line, else the hero */
static void cursor_local(Place* p, int32_t* v)
{
    if (!s_boxSet) { hero_local(p, v); return; }
    v[0] = s_box[0] - p->sx; v[1] = s_box[1]; v[2] = s_box[2] - p->sz;
}

static int sel_box(int32_t* lo, int32_t* hi)
{
    if (s_marked != 3) return 0;
    for (int i = 0; i < 3; i++) {
        lo[i] = s_mark[0][i] < s_mark[1][i] ? s_mark[0][i] : s_mark[1][i];
        hi[i] = s_mark[0][i] > s_mark[1][i] ? s_mark[0][i] : s_mark[1][i];
    }
    /* keep edits small */
    for (int i = 0; i < 3; i++) if (hi[i] - lo[i] > 127) hi[i] = lo[i] + 127;
    return 1;
}

CW_EXPORT void CBBeginMark(void) { hero_local(edit_place(), s_mark[0]); s_marked |= 1; }
CW_EXPORT void CBEndMark(void) { hero_local(edit_place(), s_mark[1]); s_marked |= 2; }

CW_EXPORT void CBSelectKeyEvent(int32_t nKey, int32_t ctrkey)
{
    static const int32_t d[7][3] = { { -1, 0, 0 }, { 1, 0, 0 }, { 0, 0, 1 }, { 0, 0, -1 }, { 0, 0, 0 }, { 0, 1, 0 }, { 0, -1, 0 } };
    s_lastKey = nKey; s_lastCtrl = ctrkey;
    if (nKey == 4) {   /* Delete */
        CBBlockSelectDelete();
        return;
    }
    if (nKey < 0 || nKey > 6) return;
    for (int i = 0; i < 3; i++) {
        s_mark[1][i] += d[nKey][i];
        if (!ctrkey) s_mark[0][i] += d[nKey][i];   /* with Ctrl only the end corner moves */
    }
}

/* moves the selected blocks (and the selection) */
CW_EXPORT void CBSelectIncMove(int32_t x, int32_t y, int32_t z)
{
    int32_t lo[3], hi[3];
    Place* p = edit_place();
    if (p && sel_box(lo, hi)) {
        int32_t sx = hi[0] - lo[0] + 1, sy = hi[1] - lo[1] + 1, sz = hi[2] - lo[2] + 1;
        int32_t* buf = calloc((size_t)sx * sy * sz, sizeof(int32_t));
        if (buf) {
            for (int32_t a = 0; a < sx; a++) for (int32_t b = 0; b < sy; b++) for (int32_t c = 0; c < sz; c++) {
                buf[(a * sy + b) * sz + c] = w_place_get(p, lo[0] + a, lo[1] + b, lo[2] + c);
                w_place_set(p, lo[0] + a, lo[1] + b, lo[2] + c, 0);
            }
            for (int32_t a = 0; a < sx; a++) for (int32_t b = 0; b < sy; b++) for (int32_t c = 0; c < sz; c++)
                if (buf[(a * sy + b) * sz + c]) w_place_set(p, lo[0] + a + x, lo[1] + b + y, lo[2] + c + z, buf[(a * sy + b) * sz + c]);
            free(buf);
        }
    }
    for (int k = 0; k < 2; k++) { s_mark[k][0] += x; s_mark[k][1] += y; s_mark[k][2] += z; }
}

static int32_t edit_block(void)
{
    int32_t b = CBGetSelectQuickInvenBlock ? CBGetSelectQuickInvenBlock() : 0;
    return b > 0 ? b : cw_data_int("editblock", 2);
}

/* puts the selected block into the selection (or at the box line when nothing is selected) */
CW_EXPORT void CBAction(void)
{
    Place* p = edit_place();
    if (!p || s_editStopped) return;
    int32_t lo[3], hi[3], b = edit_block();
    if (!sel_box(lo, hi)) {
        int32_t v[3];
        cursor_local(p, v);
        w_place_set(p, v[0], v[1], v[2], b);
        return;
    }
    for (int32_t x = lo[0]; x <= hi[0]; x++) for (int32_t y = lo[1]; y <= hi[1]; y++) for (int32_t z = lo[2]; z <= hi[2]; z++)
        w_place_set(p, x, y, z, b);
}

/* deletes the selected blocks (or the block at the box line when nothing is selected) */
CW_EXPORT void CBBlockSelectDelete(void)
{
    Place* p = edit_place();
    int32_t lo[3], hi[3];
    if (!p) return;
    if (!sel_box(lo, hi)) {
        cursor_local(p, lo);
        memcpy(hi, lo, sizeof hi);
    }
    for (int32_t x = lo[0]; x <= hi[0]; x++) for (int32_t y = lo[1]; y <= hi[1]; y++) for (int32_t z = lo[2]; z <= hi[2]; z++)
        if (w_place_get(p, x, y, z)) w_place_set(p, x, y, z, 0);
}

/* turns the selected blocks a quarter round about the vertical axis */
CW_EXPORT void CBBlockRotate(void)
{
    Place* p = edit_place();
    int32_t lo[3], hi[3];
    if (!p || !sel_box(lo, hi)) return;
    int32_t sx = hi[0] - lo[0] + 1, sy = hi[1] - lo[1] + 1, sz = hi[2] - lo[2] + 1;
    int32_t* buf = calloc((size_t)sx * sy * sz, sizeof(int32_t));
    if (!buf) return;
    for (int32_t a = 0; a < sx; a++) for (int32_t b = 0; b < sy; b++) for (int32_t c = 0; c < sz; c++) {
        buf[(a * sy + b) * sz + c] = w_place_get(p, lo[0] + a, lo[1] + b, lo[2] + c);
        w_place_set(p, lo[0] + a, lo[1] + b, lo[2] + c, 0);
    }
    for (int32_t a = 0; a < sx; a++) for (int32_t b = 0; b < sy; b++) for (int32_t c = 0; c < sz; c++) {
        int32_t t = buf[(a * sy + b) * sz + c];
        if (t) w_place_set(p, lo[0] + c, lo[1] + b, lo[2] + (sx - 1 - a), t);   /* (a,c) -> (c, sx-1-a) */
    }
    free(buf);
    s_mark[0][0] = lo[0]; s_mark[0][2] = lo[2];
    s_mark[1][0] = lo[0] + sz - 1; s_mark[1][2] = lo[2] + sx - 1;
}

/* replaces every block nTargetBlock (0: every empty cell) of the selection, or of the whole edited
 * list when nothing is selected, by nFullblock */
CW_EXPORT void CBBlockFullFuc(int32_t nTargetBlock, int32_t nFullblock)
{
    Place* p = edit_place();
    if (!p) return;
    int32_t lo[3], hi[3];
    if (sel_box(lo, hi)) {
        for (int32_t x = lo[0]; x <= hi[0]; x++) for (int32_t y = lo[1]; y <= hi[1]; y++) for (int32_t z = lo[2]; z <= hi[2]; z++)
            if (w_place_get(p, x, y, z) == nTargetBlock) w_place_set(p, x, y, z, nFullblock);
        return;
    }
    int32_t n = w_place_count(p);
    for (int32_t i = 0; i < n; i++) {
        int32_t x, y, z, t;
        if (w_place_cell(p, i, &x, &y, &z, &t) && t == nTargetBlock && t) w_place_set(p, x, y, z, nFullblock);
    }
}

CW_EXPORT void CBEditBlockListStop(void) { s_editStopped = 1; s_marked = 0; }
CW_EXPORT void CBEditBlockListPlay(void) { s_editStopped = 0; }
CW_EXPORT void CBUpdateBlockImage(void) {}

CW_EXPORT const char* CBGetBlockListDir(void)
{
    static char buf[1024];
    sub_dir(buf, sizeof buf, "BlockList");
    return buf;
}
CW_EXPORT const char* CBGetMapXmlDir(void)
{
    static char buf[1024];
    sub_dir(buf, sizeof buf, "MapXml");
    return buf;
}
CW_EXPORT const char* CBDelPathString(const char16_t* szname)
{
    static char buf[512];
    char u[512];
    utf16to8(szname, u, sizeof u);
    base_name(u, buf, sizeof buf);
    return buf;
}
/* no dialogs: the path given is the answer */
CW_EXPORT const char* CBFileDialog(const char* strpath)
{
    static char buf[1024];
    snprintf(buf, sizeof buf, "%s", strpath ? strpath : "");
    return buf;
}
CW_EXPORT const char* CBSaveFileDialog(const char* strpath)
{
    static char buf[1024];
    snprintf(buf, sizeof buf, "%s", strpath ? strpath : "");
    return buf;
}

/* loads a block list into the edited place ("NoName" or an unknown name: an empty list) */
CW_EXPORT int32_t CBLoadBlockListFuc(const char16_t* szName, int32_t nAuto)
{
    (void)nAuto;
    char u[512], name[256];
    utf16to8(szName, u, sizeof u);
    base_name(u, name, sizeof name);
    Place* p = edit_place();
    if (p) w_place_clear(p);
    s_marked = 0;
    s_editStopped = 0;
    if (!name[0] || strcmp(name, "NoName") == 0) { s_editList = 0; return 0; }
    s_editList = cw_entity_get("CCWBlockList", name);
    RList* l = list_get(s_editList, 0);
    if (!l) return 0;
    if (p) for (int32_t i = 0; i < l->n; i++) w_place_set(p, l->b[i].x, l->b[i].y, l->b[i].z, l->b[i].block);
    for (int32_t i = 0; i < l->nm; i++) {   /* the models, from the prefabs the editor placed them from */
        char path[96];
        snprintf(path, sizeof path, "prefab/%s", l->m[i].name);
        cw_call_loadprefabbypos(path, l->m[i].x, l->m[i].y, l->m[i].z);
    }
    return 1;
}

/* saves the edited place's blocks (and the models of the last CBSaveModel* round) as a block list */
CW_EXPORT int32_t CBSaveBlockListFuc(const char16_t* szName)
{
    char u[512], name[256];
    utf16to8(szName, u, sizeof u);
    base_name(u, name, sizeof name);
    if (!name[0] || strcmp(name, "NoName") == 0) return 0;
    int32_t id = cw_entity_get("CCWBlockList", name);
    RList* l = list_get(id, 1);
    Place* p = edit_place();
    if (!l) return 0;
    l->n = 0;
    if (p) {
        int32_t n = w_place_count(p);
        for (int32_t i = 0; i < n; i++) {
            int32_t x, y, z, t;
            if (w_place_cell(p, i, &x, &y, &z, &t) && t > 0) list_add(l, x, y, z, t);
        }
    }
    if (s_pendN) {
        free(l->m);
        l->m = malloc(sizeof(Model) * s_pendN);
        l->nm = l->m ? s_pendN : 0;
        if (l->m) memcpy(l->m, s_pendModels, sizeof(Model) * s_pendN);
    }
    s_editList = id;
    w_blocklist_save(id);
    return 1;
}

CW_EXPORT void CBSaveModelBegin(void) { s_pendN = 0; }
CW_EXPORT void CBSaveModel(Vector3 vPos, Quaternion vRot, const char* strfile)
{
    Model* p = realloc(s_pendModels, sizeof(Model) * (s_pendN + 1));
    if (!p) return;
    s_pendModels = p;
    Model* m = &s_pendModels[s_pendN++];
    snprintf(m->name, sizeof m->name, "%s", strfile ? strfile : "");
    m->x = vPos.x; m->y = vPos.y; m->z = vPos.z;
    m->qx = vRot.x; m->qy = vRot.y; m->qz = vRot.z; m->qw = vRot.w;
}
CW_EXPORT void CBSaveModelEnd(void)
{
    RList* l = list_get(s_editList, 0);
    if (!l) return;
    free(l->m);
    l->m = s_pendN ? malloc(sizeof(Model) * s_pendN) : NULL;
    l->nm = l->m ? s_pendN : 0;
    if (l->m) memcpy(l->m, s_pendModels, sizeof(Model) * s_pendN);
}

/* ------------------------------------------------------------------ map block lists (MapEdit) */

typedef struct { char map[64]; char list[64]; int32_t x, y, z; } MapList;
static MapList* s_ml;
static int32_t s_mlN, s_mlCap;

CW_EXPORT void CBMapBlockListAllDelete(const char* szname)
{
    int32_t j = 0;
    for (int32_t i = 0; i < s_mlN; i++)
        if (!szname || strcmp(s_ml[i].map, szname) != 0) s_ml[j++] = s_ml[i];
    s_mlN = j;
}
CW_EXPORT void CBMapBlockListAdd(const char* szName, const char* szBlockList, int32_t x, int32_t y, int32_t z)
{
    if (!szName || !szBlockList) return;
    if (s_mlN == s_mlCap) {
        int32_t c = s_mlCap ? s_mlCap * 2 : 32;
        MapList* n = realloc(s_ml, sizeof(MapList) * c);
        if (!n) return;
        s_ml = n; s_mlCap = c;
    }
    MapList* m = &s_ml[s_mlN++];
    snprintf(m->map, sizeof m->map, "%s", szName);
    snprintf(m->list, sizeof m->list, "%s", szBlockList);
    m->x = x; m->y = y; m->z = z;
}
CW_EXPORT int32_t CBGetMapBlockListCount(const char* szname)
{
    int32_t n = 0;
    for (int32_t i = 0; i < s_mlN; i++) if (szname && strcmp(s_ml[i].map, szname) == 0) n++;
    return n;
}
CW_EXPORT const char* CBGetMapBlockListName(const char* szname, int32_t num, int32_t* x, int32_t* y, int32_t* z)
{
    for (int32_t i = 0; i < s_mlN; i++)
        if (szname && strcmp(s_ml[i].map, szname) == 0 && num-- == 0) {
            if (x) *x = s_ml[i].x;
            if (y) *y = s_ml[i].y;
            if (z) *z = s_ml[i].z;
            return cw_entity_name(cw_entity_get("CCWBlockList", s_ml[i].list));   /* stays valid */
        }
    return "";
}
CW_EXPORT void CBSaveNpcMap(const char* szname)
{
    char file[160];
    snprintf(file, sizeof file, "%s.txt", szname ? szname : "");
    FILE* f = open_in("MapXml", file, "w");
    if (!f) return;
    for (int32_t i = 0; i < s_mlN; i++)
        if (strcmp(s_ml[i].map, szname) == 0) fprintf(f, "%s %d %d %d\n", s_ml[i].list, s_ml[i].x, s_ml[i].y, s_ml[i].z);
    fclose(f);
}
CW_EXPORT void CBLoadMapXML(const char* pszName)
{
    char file[160];
    snprintf(file, sizeof file, "%s.txt", pszName ? pszName : "");
    FILE* f = open_in("MapXml", file, "r");
    if (!f) return;
    CBMapBlockListAllDelete(pszName);
    char line[256], list[64];
    int32_t x, y, z;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "%63s %d %d %d", list, &x, &y, &z) == 4) CBMapBlockListAdd(pszName, list, x, y, z);
    fclose(f);
}

/* ------------------------------------------------------------------ custom meshes (§5.3) */

typedef struct { int32_t key, vcnt, icnt; char name[64]; } CMesh;
static CMesh* s_cm;
static int32_t s_cmN, s_cmCap;

CW_EXPORT void CBClearCustomMesh(void) { s_cmN = 0; }
CW_EXPORT void CBRegCustomMesh(int32_t nKey, int32_t vcnt, int32_t ncnt, const Vector3* pVec, const Vector2* pUV,
                               const int32_t* pkIndex, const char* szName)
{
    (void)pVec; (void)pUV; (void)pkIndex;
    if (s_cmN == s_cmCap) {
        int32_t c = s_cmCap ? s_cmCap * 2 : 16;
        CMesh* n = realloc(s_cm, sizeof(CMesh) * c);
        if (!n) return;
        s_cm = n; s_cmCap = c;
    }
    CMesh* m = &s_cm[s_cmN++];
    /* a new mesh gets the next free key */
    if (nKey <= 0) {
        nKey = 1;
        for (int32_t i = 0; i < s_cmN - 1; i++) if (s_cm[i].key >= nKey) nKey = s_cm[i].key + 1;
    }
    m->key = nKey; m->vcnt = vcnt; m->icnt = ncnt;
    snprintf(m->name, sizeof m->name, "%s", szName ? szName : "");
}
CW_EXPORT int32_t CBCustomMeshCount(void) { return s_cmN; }
CW_EXPORT int32_t CBCustomMeshKey(int32_t num) { return num >= 0 && num < s_cmN ? s_cm[num].key : 0; }
/* names come back as entity-table strings, which stay valid; a mesh's prefab is the one named like it */
CW_EXPORT const char* CBCustomMeshName(int32_t num)
{
    return num >= 0 && num < s_cmN ? cw_entity_name(cw_entity_get("CCWString", s_cm[num].name)) : "";
}
CW_EXPORT const char* CBCustomMeshPrefab(int32_t num) { return CBCustomMeshName(num); }

/* ------------------------------------------------------------------ saving and loading */

static void save_edit(void)
{
    FILE* f = open_in(NULL, "cwedit.txt", "w");
    if (!f) return;
    for (int32_t i = 0; i < w_map_n(); i++) {
        MapRT* m = w_map_i(i);
        if (!m->edited) continue;
        const char* name = cw_entity_name(m->id);
        fprintf(f, "mapdata %s type=%d level=%d width=%d imagemark=\"%s\" tileset=\"%s\"\n", name, m->data.m_nType,
                m->data.m_nLevel, m->data.m_nWidth, cw_entity_name(m->data.m_nImagemark), cw_entity_name(m->data.m_nTileset));
        for (int32_t j = 0; j < m->nb; j++) {
            RBuild* b = &m->builds[j];
            fprintf(f, "build %s name=\"%s\" turret=\"%s\" model=\"%s\" x=%g y=%g z=%g modelpos=%g,%g,%g angle=%g speed=%g "
                       "level=%d hp=%d star=%d mesh=%d blocklist=\"%s\"\n",
                    name, b->name, b->turret, b->model, b->pos.x, b->pos.y, b->pos.z, b->modelpos.x, b->modelpos.y,
                    b->modelpos.z, b->angle, b->speed, b->level, b->hp, b->star, b->mesh, cw_entity_name(b->buildid));
        }
        for (int32_t j = 0; j < m->nd; j++) {
            BData* d = &m->bdata[j];
            fprintf(f, "bdata %s cx=%d cz=%d x=%g y=%g z=%g blocklist=\"%s\" res=%d rescount=%d bonus=%d level=%d\n", name,
                    d->cx, d->cz, d->x, d->y, d->z, cw_entity_name(d->id), d->res, d->rescount, d->bonus, d->level);
        }
    }
    for (int32_t i = 0; i < s_cmN; i++)
        fprintf(f, "custommesh %s key=%d v=%d i=%d\n", s_cm[i].name, s_cm[i].key, s_cm[i].vcnt, s_cm[i].icnt);
    fclose(f);
}

static const char* world_dir(void)
{
    const char* w = cw_world_name ? cw_world_name() : NULL;
    return w && *w ? w : "World";
}

static void save_blocks(void)
{
    FILE* f = open_in(world_dir(), "blocks.txt", "w");
    if (!f) return;
    for (int32_t i = 0; i < w_place_n(); i++) {
        Place* p = w_place_i(i);
        if (!p->changed || !w_map_in_world(p->map)) continue;
        fprintf(f, "place %s %d %d\n", cw_entity_name(p->map), p->sx, p->sz);
        int32_t n = w_place_count(p);
        for (int32_t j = 0; j < n; j++) {
            int32_t x, y, z, t;
            if (w_place_cell(p, j, &x, &y, &z, &t)) fprintf(f, "b %d %d %d %d\n", x, y, z, t);
        }
    }
    fclose(f);
}

static void save_all(void)
{
    save_edit();
    save_blocks();
}

/* key=value reader for the saved lines (values may be in quotes) */
static const char* kv(const char* line, const char* key, char* out, size_t size)
{
    size_t kl = strlen(key);
    for (const char* p = line; (p = strstr(p, key)) != NULL; p += kl) {
        if ((p != line && p[-1] != ' ') || p[kl] != '=') continue;
        const char* v = p + kl + 1;
        size_t o = 0;
        if (*v == '"') { v++; while (*v && *v != '"' && o + 1 < size) out[o++] = *v++; }
        else while (*v && *v != ' ' && *v != '\n' && *v != '\r' && o + 1 < size) out[o++] = *v++;
        out[o] = 0;
        return out;
    }
    out[0] = 0;
    return NULL;
}
static float kvf(const char* line, const char* key, float def)
{
    char b[64];
    return kv(line, key, b, sizeof b) ? strtof(b, NULL) : def;
}
static int32_t kvi(const char* line, const char* key, int32_t def)
{
    char b[64];
    return kv(line, key, b, sizeof b) ? (int32_t)strtol(b, NULL, 10) : def;
}

static void load_edit(void)
{
    FILE* f = open_in(NULL, "cwedit.txt", "r");
    if (!f) return;
    char line[1024], name[128], b[128];
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "%*s %127s", name) != 1) continue;
        MapRT* m = NULL;
        if (strncmp(line, "custommesh ", 11) == 0) {
            CBRegCustomMesh(kvi(line, "key", 0), kvi(line, "v", 0), kvi(line, "i", 0), NULL, NULL, NULL, name);
            continue;
        }
        m = w_map(cw_entity_get("CCWMap", name), 1);
        if (!m) continue;
        if (strncmp(line, "mapdata ", 8) == 0) {
            m->data.m_dwId = m->id;
            m->data.m_nType = kvi(line, "type", 0);
            m->data.m_nLevel = kvi(line, "level", 1);
            m->data.m_nWidth = kvi(line, "width", 256);
            m->data.m_nImagemark = cw_entity_get("CCWImageMark", kv(line, "imagemark", b, sizeof b) ? b : "");
            m->data.m_nTileset = cw_entity_get("CCWTileset", kv(line, "tileset", b, sizeof b) ? b : "");
            m->nb = m->nd = 0;   /* the saved lists replace the data's */
            m->edited = 1;
        } else if (strncmp(line, "build ", 6) == 0) {
            RBuild* r = w_add_build(m);
            if (!r) continue;
            kv(line, "name", r->name, sizeof r->name);
            kv(line, "turret", r->turret, sizeof r->turret);
            kv(line, "model", r->model, sizeof r->model);
            r->pos.x = kvf(line, "x", 0); r->pos.y = kvf(line, "y", 0); r->pos.z = kvf(line, "z", 0);
            if (kv(line, "modelpos", b, sizeof b)) sscanf(b, "%f,%f,%f", &r->modelpos.x, &r->modelpos.y, &r->modelpos.z);
            r->angle = kvf(line, "angle", 0); r->speed = kvf(line, "speed", 0);
            r->level = kvi(line, "level", 1); r->hp = kvi(line, "hp", 0); r->star = kvi(line, "star", 1);
            r->mesh = kvi(line, "mesh", 1);
            r->buildid = cw_entity_get("CCWBlockList", kv(line, "blocklist", b, sizeof b) ? b : "");
        } else if (strncmp(line, "bdata ", 6) == 0) {
            BData* d = w_add_bdata(m);
            if (!d) continue;
            d->cx = kvi(line, "cx", 0); d->cz = kvi(line, "cz", 0);
            d->x = kvf(line, "x", 0); d->y = kvf(line, "y", 0); d->z = kvf(line, "z", 0);
            d->id = cw_entity_get("CCWBlockList", kv(line, "blocklist", b, sizeof b) ? b : "");
            d->res = kvi(line, "res", 0); d->rescount = kvi(line, "rescount", 0);
            d->bonus = kvi(line, "bonus", 0); d->level = kvi(line, "level", 0);
        }
    }
    fclose(f);
}

static void load_blocks(void)
{
    FILE* f = open_in(world_dir(), "blocks.txt", "r");
    if (!f) return;
    char line[256], name[128];
    Place* p = NULL;
    int32_t x, y, z, t;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "place %127s %d %d", name, &x, &z) == 3) {
            p = w_place(cw_entity_get("CCWMap", name), x, z, 1);
            if (p) p->changed = 1;
        } else if (p && sscanf(line, "b %d %d %d %d", &x, &y, &z, &t) == 4) {
            w_place_set(p, x, y, z, t);
        }
    }
    fclose(f);
    for (int32_t i = 0; i < w_place_n(); i++) w_place_i(i)->dirty = 0;
}

/* the saved changes are read once after each data load, as soon as persistentDataPath is known
 * (the load hooks run at CBCreateUnity and again at CBReStoreData: the second time changes nothing) */
static int32_t s_stateLoaded;
static void load_all(void)
{
    if (s_stateLoaded || !cw_data_loaded() || !*data_dir()) return;
    s_stateLoaded = 1;
    cw_world_reset();
    load_edit();
    load_blocks();
}

/* called by cw_world_reset: the editors' state goes with the world */
void w_edit_reset(void)
{
    for (int32_t i = 0; i < s_listN; i++) { free(s_lists[i].b); free(s_lists[i].m); }
    s_listN = 0;
    s_marked = 0; s_editList = 0; s_editStopped = 0;
    s_cmN = 0;
}

/* the data file was read: bring the saved changes back */
void w_after_data_load(void) { s_stateLoaded = 0; load_all(); }

CW_EXPORT void CBSaveEntityData(void) { save_all(); }
CW_EXPORT void CBSaveCustomMesh(void) { save_edit(); }

__attribute__((constructor)) static void register_hooks(void)
{
    if (cw_register_save_hook) cw_register_save_hook(save_all, load_all);
}
