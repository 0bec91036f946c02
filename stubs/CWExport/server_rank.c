/* Stand-in for the game's native core library (CWExport): dungeons (entry blocks, unlocked levels,
 * scores and their ranking), quests, tutorial state and the achievement checks.
 * Kept with the server's state (server.c writes and reads these lines in cwserver.dat). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "cwexport.h"
#include "cwserver.h"
#include "cwinven.h"
#include "cwstate.h"
#include "cwdata.h"
#include "server_int.h"

#define DTYPE_MAX 16
#define DSCORE_MAX 2048

typedef struct { int32_t type, level, id, score; } DScore;

static DScore g_ds[DSCORE_MAX];
static int32_t g_dsN;
static int32_t g_dlevel[DTYPE_MAX];              /* cleared level per dungeon type */
static int32_t g_quest, g_questWait, g_questEnd;
/* session */
static int32_t g_curType, g_curLevel;            /* the dungeon level the ranking answers are about */
static int32_t g_scoreEnd, g_rankingEnd;
static int32_t g_dungeonId, g_dungeonMap, g_dungeonOn;

void srv_rank_reset(void)
{
    g_dsN = 0;
    memset(g_dlevel, 0, sizeof(g_dlevel));
    g_quest = 0; g_questWait = 0; g_questEnd = 0;
}

void srv_rank_write(FILE* f)
{
    int32_t i;
    for (i = 0; i < DTYPE_MAX; i++) if (g_dlevel[i]) fprintf(f, "dlevel %d %d\n", i, g_dlevel[i]);
    for (i = 0; i < g_dsN; i++) fprintf(f, "dscore %d %d %d %d\n", g_ds[i].type, g_ds[i].level, g_ds[i].id, g_ds[i].score);
    fprintf(f, "quest %d %d %d\n", g_quest, g_questWait, g_questEnd);
}

int srv_rank_line(const char* line)
{
    int a, b, c, d;
    if (sscanf(line, "dlevel %d %d", &a, &b) == 2) { if (a >= 0 && a < DTYPE_MAX) g_dlevel[a] = b; return 1; }
    if (sscanf(line, "dscore %d %d %d %d", &a, &b, &c, &d) == 4) {
        if (g_dsN < DSCORE_MAX) { g_ds[g_dsN].type = a; g_ds[g_dsN].level = b; g_ds[g_dsN].id = c; g_ds[g_dsN].score = d; g_dsN++; }
        return 1;
    }
    if (sscanf(line, "quest %d %d %d", &a, &b, &c) == 3) { g_quest = a; g_questWait = b; g_questEnd = c; return 1; }
    return 0;
}

/* ---- dungeon scores ---- */

static DScore* score_of(int32_t type, int32_t level, int32_t id)
{
    int32_t i;
    for (i = 0; i < g_dsN; i++)
        if (g_ds[i].type == type && g_ds[i].level == level && g_ds[i].id == id) return &g_ds[i];
    return NULL;
}

/* the num-th best score of the current dungeon level (index into g_ds, -1 if none); num < 0: the count */
static int32_t ranked(int32_t num)
{
    static int32_t order[DSCORE_MAX];
    int32_t i, j, n = 0;
    for (i = 0; i < g_dsN; i++) {
        if (g_ds[i].type != g_curType || g_ds[i].level != g_curLevel) continue;
        for (j = n; j > 0 && g_ds[order[j - 1]].score < g_ds[i].score; j--) order[j] = order[j - 1];
        order[j] = i;
        n++;
    }
    if (num < 0) return n;
    return num < n ? order[num] : -1;
}

static const char* ranked_name(int32_t num)
{
    int32_t i = num >= 0 ? ranked(num) : -1;
    SrvAccount* a = i >= 0 ? srv_acct(g_ds[i].id) : NULL;
    return a ? a->name : "";
}

static int32_t ranked_score(int32_t num)
{
    int32_t i = num >= 0 ? ranked(num) : -1;
    return i >= 0 ? g_ds[i].score : 0;
}

CW_EXPORT void CBRegDungeonScore(int32_t nType, int32_t nDungeonID, int32_t nScore)
{
    int32_t me = cw_server_client_id();
    DScore* s;
    g_curType = nType;
    g_curLevel = nDungeonID;
    if (me) {
        s = score_of(nType, nDungeonID, me);
        if (!s && g_dsN < DSCORE_MAX) {
            s = &g_ds[g_dsN++];
            s->type = nType; s->level = nDungeonID; s->id = me; s->score = nScore;
        } else if (s && nScore > s->score) s->score = nScore;
        srv_changed();
    }
    g_scoreEnd = 1;
}

CW_EXPORT int32_t CBIsDungeonScoreEnd(void) { return g_scoreEnd; }

CW_EXPORT void CBAskDungeonRanking(int32_t nType, int32_t nDungeonID)
{
    g_curType = nType;
    g_curLevel = nDungeonID;
    g_rankingEnd = 1;
    g_scoreEnd = 1;
}

CW_EXPORT int32_t CBDungeonRankingEnd(void) { return g_rankingEnd; }
CW_EXPORT const char* CBDungeonRankingName(int32_t num) { return ranked_name(num); }
CW_EXPORT int32_t CBDungeonRankingScore(int32_t num) { return ranked_score(num); }
CW_EXPORT const char* CBGetScoreListbyName(int32_t num) { return ranked_name(num); }
CW_EXPORT int32_t CBGetScoreListbyScore(int32_t num) { return ranked_score(num); }

CW_EXPORT int32_t CBDungeonMyRankingScore(void)
{
    DScore* s = score_of(g_curType, g_curLevel, cw_server_client_id());
    return s ? s->score : 0;
}

CW_EXPORT int32_t CBGetDungeonRanking(void)
{
    /* my place (1 = best) on the current dungeon level; 0 without a score */
    int32_t i, n = ranked(-1), me = cw_server_client_id();
    for (i = 0; i < n; i++) if (g_ds[ranked(i)].id == me) return i + 1;
    return 0;
}

/* ---- dungeon levels and table ---- */

CW_EXPORT void CBUpdateDungeonLevel(int32_t nType, int32_t nSteps)
{
    if (nType < 0 || nType >= DTYPE_MAX) return;
    if (nSteps > g_dlevel[nType]) { g_dlevel[nType] = nSteps; srv_changed(); }
}

CW_EXPORT int32_t CBGetDugeonLevel(int32_t nType)
{
    return (nType >= 0 && nType < DTYPE_MAX) ? g_dlevel[nType] : 0;
}

CW_EXPORT int32_t CBGetDungeonCount(int32_t nType) { return cw_dungeon_count(nType); }

CW_EXPORT void CBGetDungeonInfo(int32_t nType, int32_t nSlot, STRUCTCCWDungeon* kInfo)
{
    /* slots are numbered from 1 (the record's m_nSlot); else the nSlot-th of that type */
    const CWDungeon* d = cw_dungeon_get(nType, nSlot);
    if (!kInfo) return;
    if (d) *kInfo = d->d;
    else cw_dungeon_by_type_slot(nType, nSlot - 1, kInfo);
}

CW_EXPORT int32_t CBGetDungeonData(const char* szName, STRUCTCCWDungeon* kdata)
{
    if (!szName || !*szName) { if (kdata) memset(kdata, 0, sizeof(*kdata)); return 0; }
    return cw_dungeon_by_name(szName, kdata);
}

/* the entry block: an item id (CWItem.g.m_dwId), else an item number, else a block id */
static int32_t inblock_item(int32_t nBlock)
{
    const CWItem* it = cw_item_by_id(nBlock);
    if (!it) it = cw_item_rec(nBlock);
    if (!it) it = cw_item_by_block(nBlock);
    return it ? it->g.m_nNumber : 0;
}

CW_EXPORT int32_t CBCheckDungeonInBlock(int32_t nBlock, int32_t nBlockCount)
{
    int32_t g;
    if (nBlockCount <= 0) return 1;
    g = inblock_item(nBlock);
    return (g && cw_inven_count(g) >= nBlockCount) ? 1 : 0;
}

CW_EXPORT int32_t CBDungeonInBlock(int32_t nBlock, int32_t nBlockCount)
{
    int32_t g;
    if (nBlockCount <= 0) return 1;
    if (!CBCheckDungeonInBlock(nBlock, nBlockCount)) return 0;
    g = inblock_item(nBlock);
    return cw_inven_remove(g, nBlockCount) == nBlockCount ? 1 : 0;
}

CW_EXPORT void CBCreateDungeon(int32_t nInvenLoad, const char* szWorldname)
{
    (void)nInvenLoad;
    if (szWorldname && *szWorldname) cw_entity_get("CCWMap", szWorldname);
}

CW_EXPORT void CBDungeonMap(int32_t nflag) { g_dungeonMap = nflag; }

CW_EXPORT void CBDungeonStart(int32_t nID)
{
    /* the picking box is given back as it was when the dungeon ends (CBDungeonInvenClear) */
    g_dungeonId = nID;
    g_dungeonOn = 1;
    g_scoreEnd = 0;
    cw_pick_snapshot();
}

/* ---- quests: current quest, waiting for its reward, end task done ---- */

CW_EXPORT int32_t CBGetQuest(void) { return g_quest; }
CW_EXPORT int32_t CBGetQuestStep(void) { return g_quest; }

CW_EXPORT int32_t CBGetQuestState(void)
{
    if (g_questWait) return 2;     /* QTYPE.WAITREWARD */
    if (g_questEnd) return 3;      /* QTYPE.END */
    return 1;                      /* QTYPE.SELECT */
}

CW_EXPORT void CBQuestSetSelect(int32_t num)
{
    if (num < 0) return;
    if (num != g_quest) { g_quest = num; g_questEnd = 0; g_questWait = 0; }
    srv_changed();
}

CW_EXPORT void CBQuestSetWaitRewad(int32_t num)
{
    if (num < 0) return;
    if (num != g_quest) { g_quest = num; g_questEnd = 0; }
    g_questWait = 1;
    srv_changed();
}

CW_EXPORT int32_t CBQuestIsWaitReward(void) { return g_questWait; }
CW_EXPORT int32_t CBQuestIsEndTask(void) { return g_questEnd; }
CW_EXPORT int32_t CBQuestIsCompletes(void) { return g_questEnd; }

CW_EXPORT int32_t CWQuestEndTask(void)
{
    /* the reward is taken: this quest is done, the next one is the answer */
    g_questWait = 0;
    g_questEnd = 1;
    srv_changed();
    return g_quest + 1;
}

CW_EXPORT void CBQuestSetEnd(int32_t num)
{
    (void)num;
    g_questWait = 0;
    g_questEnd = 1;
    srv_changed();
}

/* ---- tutorial (player.c keeps the flag) ---- */

CW_EXPORT int32_t CBGetTutorial(void) { return cw_tutorial_get(); }
CW_EXPORT void CBSetTutorial(int32_t nState) { cw_tutorial_set(nState); }

/* ---- achievement checks on the hero ship (player_ship.c's block counts) ---- */

extern int32_t CBGetEngineNowCount(int32_t nEntity);
extern int32_t CBGetEngineMaxCount(int32_t nEntity);
extern int32_t CBGetBusterNowCount(int32_t nEntity);
extern int32_t CBGetBusterMaxCount(int32_t nEntity);
extern int32_t CBGetBlockNowCount(int32_t nEntity);
extern int32_t CBGetBlockMaxCount(int32_t nEntity);
extern int32_t CBGetWeaponNowCount(int32_t nEntity);
extern int32_t CBGetWeaponMaxCount(int32_t nEntity);

static int32_t full(int32_t now, int32_t max) { return (max > 0 && now >= max) ? 1 : 0; }

CW_EXPORT int32_t CBIsFullEngine(void) { int32_t s = cw_hero_ship(); return s ? full(CBGetEngineNowCount(s), CBGetEngineMaxCount(s)) : 0; }
CW_EXPORT int32_t CBIsFullSpeedBlock(void) { int32_t s = cw_hero_ship(); return s ? full(CBGetBusterNowCount(s), CBGetBusterMaxCount(s)) : 0; }
CW_EXPORT int32_t CBIsFullBlock(void) { int32_t s = cw_hero_ship(); return s ? full(CBGetBlockNowCount(s), CBGetBlockMaxCount(s)) : 0; }
CW_EXPORT int32_t CBIsFullWeapon(void) { int32_t s = cw_hero_ship(); return s ? full(CBGetWeaponNowCount(s), CBGetWeaponMaxCount(s)) : 0; }
