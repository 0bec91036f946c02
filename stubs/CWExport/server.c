/* Stand-in for the game's native core library (CWExport): the game-server client and the server's
 * part. No sockets, no address is dialled: "connecting" always succeeds and the server
 * is the state kept here, persisted in persistentDataPath/cwserver.dat: accounts (login ID,
 * password, character name, PvP record), friends and friend requests, ship sales, plus (in
 * server_rank.c) dungeon scores and levels and quests. Other players are driven by the start
 * through the CWHost_* hooks; their events and the chat come back through the callbacks that the
 * scripts registered, delivered from CBClientRun on the calling thread. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "cwexport.h"
#include "cwserver.h"
#include "cwstate.h"
#include "cwdata.h"
#include "server_int.h"

/* ---- callback types (the scripts' delegates) ---- */
typedef void (*CW_DroneDie)(int32_t aiId);
typedef void (*CW_DroneUserClose)(int32_t id);
typedef void (*CW_DroneMove)(int32_t aiId, float x, float y, float z);
typedef void (*CW_DroneAttack)(int32_t aiId, float x, float y, float z);
typedef void (*CW_ChangeOwner)(int32_t aiId, int32_t userId);
typedef void (*CW_UserAdd)(int32_t type, int32_t id, const char* name, float x, float y, float z, float speed,
                           float hpRate, int32_t level, int32_t version, int32_t autoAttack, int32_t country);
typedef void (*CW_DroneAdd)(int32_t id, int32_t entityId, float x, float y, float z);
typedef void (*CW_UserHeight)(int32_t id, float height);
typedef void (*CW_UserDel)(int32_t id);
typedef void (*CW_UserMove)(int32_t id, int32_t moveDir, int32_t dir, int32_t speed);
typedef void (*CW_UserStop)(int32_t id, float x, float z);
typedef void (*CW_UserDetecting)(int32_t id, float seconds);
typedef void (*CW_UserDir)(int32_t id, int32_t type, float dir);
typedef void (*CW_UserShoot)(int32_t id, int32_t type, int32_t slot, Vector3 target);
typedef void (*CW_UserTargetShoot)(int32_t id, int32_t slot, int32_t targetId, int32_t guided);
typedef void (*CW_UserHit)(int32_t hitterId, int32_t targetId, int32_t damage);
typedef void (*CW_UserHitBlock)(int32_t id, int32_t range);
typedef void (*CW_UserHitTurret)(int32_t id, int32_t turretId, int32_t damage);
typedef void (*CW_UserDie)(int32_t id);
typedef void (*CW_GameOver)(int32_t id);
typedef void (*CW_AIEvent)(int32_t aiNumber, int32_t type, int32_t enemyId, int32_t hp);
typedef void (*CW_ChattMessage)(int32_t type, const char* msg);
typedef void (*CW_ChattMessageBox)(const char* msg);
typedef void (*CW_Upload)(const char* file, const char* mimeType);

static CW_DroneDie cb_droneDie;
static CW_DroneUserClose cb_droneUserClose;
static CW_DroneMove cb_droneMove;
static CW_DroneAttack cb_droneAttack;
static CW_ChangeOwner cb_changeOwner;
static CW_UserAdd cb_userAdd;
static CW_DroneAdd cb_droneAdd;
static CW_UserHeight cb_userHeight;
static CW_UserDel cb_userDel;
static CW_UserMove cb_userMove;
static CW_UserStop cb_userStop;
static CW_UserDetecting cb_userDetecting;
static CW_UserDir cb_userDir;
static CW_UserShoot cb_userShoot;
static CW_UserTargetShoot cb_userTargetShoot;
static CW_UserHit cb_userHit;
static CW_UserHitBlock cb_userHitBlock;
static CW_UserHitTurret cb_userHitTurret;
static CW_UserDie cb_userDie;
static CW_GameOver cb_gameOver;
static CW_AIEvent cb_aiEvent;
static CW_ChattMessage cb_chatt;
static CW_ChattMessageBox cb_chattBox;
static CW_Upload cb_upload;

CW_EXPORT void CBDroneDiePtr(CW_DroneDie p) { cb_droneDie = p; }
CW_EXPORT void CBDroneUserClosePtr(CW_DroneUserClose p) { cb_droneUserClose = p; }
CW_EXPORT void CBDroneMovePtr(CW_DroneMove p) { cb_droneMove = p; }
CW_EXPORT void CBDroneAttackPtr(CW_DroneAttack p) { cb_droneAttack = p; }
CW_EXPORT void CBChangeOwnerPtr(CW_ChangeOwner p) { cb_changeOwner = p; }
CW_EXPORT void CBUserAddPtr(CW_UserAdd p) { cb_userAdd = p; }
CW_EXPORT void CBDroneAddPtr(CW_DroneAdd p) { cb_droneAdd = p; }
CW_EXPORT void CBUserHeightPtr(CW_UserHeight p) { cb_userHeight = p; }
CW_EXPORT void CBUserDelPtr(CW_UserDel p) { cb_userDel = p; }
CW_EXPORT void CBUserMovePtr(CW_UserMove p) { cb_userMove = p; }
CW_EXPORT void CBUserStopPtr(CW_UserStop p) { cb_userStop = p; }
CW_EXPORT void CBUserDetectingPtr(CW_UserDetecting p) { cb_userDetecting = p; }
CW_EXPORT void CBUserDirPtr(CW_UserDir p) { cb_userDir = p; }
CW_EXPORT void CBUserShootPtr(CW_UserShoot p) { cb_userShoot = p; }
CW_EXPORT void CBUserTargetShootPtr(CW_UserTargetShoot p) { cb_userTargetShoot = p; }
CW_EXPORT void CBUserHitPtr(CW_UserHit p) { cb_userHit = p; }
CW_EXPORT void CBUserHitBlockPtr(CW_UserHitBlock p) { cb_userHitBlock = p; }
CW_EXPORT void CBUserHitTurretPtr(CW_UserHitTurret p) { cb_userHitTurret = p; }
CW_EXPORT void CBUserDiePtr(CW_UserDie p) { cb_userDie = p; }
CW_EXPORT void CBGameOverPtr(CW_GameOver p) { cb_gameOver = p; }
CW_EXPORT void CBAIEventPtr(CW_AIEvent p) { cb_aiEvent = p; }
CW_EXPORT void CBChattMessagePtr(CW_ChattMessage p) { cb_chatt = p; }
CW_EXPORT void CBChattMessageBoxPtr(CW_ChattMessageBox p) { cb_chattBox = p; }
CW_EXPORT void CBUploadPtr(CW_Upload p) { cb_upload = p; }

CW_EXPORT void CWHost_DropCallbacks(void)
{
    cb_droneDie = NULL; cb_droneUserClose = NULL; cb_droneMove = NULL; cb_droneAttack = NULL;
    cb_changeOwner = NULL; cb_userAdd = NULL; cb_droneAdd = NULL; cb_userHeight = NULL; cb_userDel = NULL;
    cb_userMove = NULL; cb_userStop = NULL; cb_userDetecting = NULL; cb_userDir = NULL; cb_userShoot = NULL;
    cb_userTargetShoot = NULL; cb_userHit = NULL; cb_userHitBlock = NULL; cb_userHitTurret = NULL;
    cb_userDie = NULL; cb_gameOver = NULL; cb_aiEvent = NULL; cb_chatt = NULL; cb_chattBox = NULL; cb_upload = NULL;
}

/* ---- server state ---- */
#define ACCT_MAX 512
#define PAIR_MAX 1024
#define SOLD_MAX 256
#define USER_MAX 64

typedef struct { int32_t a, b; } Pair;
typedef struct { int32_t owner, buyId, buyer, price, rental, accepted; } Sold;
typedef struct {
    int32_t id, alive, lastHitBy, hp;
    float x, y, z;
} User;

static SrvAccount g_acct[ACCT_MAX];
static int32_t g_acctN;
static int32_t g_nextId = 1001;
static Pair g_friend[PAIR_MAX];        /* friends, a < b */
static int32_t g_friendN;
static Pair g_req[PAIR_MAX];           /* friend request a -> b, pending */
static int32_t g_reqN;
static Sold g_sold[SOLD_MAX];
static int32_t g_soldN, g_soldSeq;
static int32_t g_loading;

/* session (not persisted) */
static int32_t g_me;                   /* logged-in account id */
static int32_t g_connected, g_reconnecting, g_connectOK, g_inWorld, g_apk;
static int32_t g_loginResult, g_nameResult, g_newIdResult, g_newPassResult;
static int32_t g_friendListOK, g_friendReqListOK, g_buyListOK;
static int32_t g_country;
static int32_t g_meDead, g_meLastHitBy;
static int32_t g_pvpTarget, g_pvpAskFrom, g_pvpAskCash;
static int32_t g_follow, g_tempDrone, g_droneSeq = 90000;
static float g_myX, g_myZ, g_myHeight, g_myDir;
static User g_user[USER_MAX];
static int32_t g_userN;
static int32_t g_tick;                 /* CBClientRun calls */
static int32_t g_lastKiller, g_lastDie, g_lastTick = -1;

/* ---- accounts ---- */

SrvAccount* srv_acct(int32_t id)
{
    int32_t i;
    if (id == 0) return NULL;
    for (i = 0; i < g_acctN; i++) if (g_acct[i].id == id) return &g_acct[i];
    return NULL;
}

SrvAccount* srv_acct_by_name(const char* name)
{
    int32_t i;
    if (!name || !*name) return NULL;
    for (i = 0; i < g_acctN; i++) if (strcasecmp(g_acct[i].name, name) == 0) return &g_acct[i];
    return NULL;
}

static SrvAccount* acct_by_login(const char* login)
{
    int32_t i;
    if (!login || !*login) return NULL;
    for (i = 0; i < g_acctN; i++) if (strcmp(g_acct[i].login, login) == 0) return &g_acct[i];
    return NULL;
}

static SrvAccount* acct_by_sys(const char* sys)
{
    int32_t i;
    if (!sys || !*sys) return NULL;
    for (i = 0; i < g_acctN; i++) if (strcmp(g_acct[i].sys, sys) == 0) return &g_acct[i];
    return NULL;
}

SrvAccount* srv_me(void) { return srv_acct(g_me); }

static void copy_str(char* dst, const char* src)
{
    snprintf(dst, SRV_STR, "%s", src ? src : "");
}

static SrvAccount* acct_new(int32_t id)
{
    SrvAccount* a;
    if (g_acctN >= ACCT_MAX) return NULL;
    if (id <= 0 || srv_acct(id)) id = g_nextId;
    if (id >= g_nextId) g_nextId = id + 1;
    a = &g_acct[g_acctN++];
    memset(a, 0, sizeof(*a));
    a->id = id;
    a->level = 1;
    return a;
}

/* the account of that name, made if none */
static SrvAccount* acct_named(const char* name)
{
    SrvAccount* a = srv_acct_by_name(name);
    if (a || !name || !*name) return a;
    a = acct_new(0);
    if (a) { copy_str(a->name, name); srv_changed(); }
    return a;
}

/* a name may be taken when it is not empty and no other account has it (case aside) */
static int name_free(const char* name, int32_t except)
{
    SrvAccount* a;
    if (!name || !*name) return 0;
    a = srv_acct_by_name(name);
    return !a || a->id == except;
}

int32_t cw_server_client_id(void) { return g_me; }

const char* cw_server_char_name(void)
{
    SrvAccount* a = srv_me();
    return a ? a->name : "";
}

static int32_t acct_score(const SrvAccount* a)
{
    int32_t s = a->win * 10 - a->fail * 5;
    return s > 0 ? s : 0;
}

/* ---- persistence ---- */

/* strings are written with %XX for bytes <= ' ' and '%', and a leading 's' so that "" is "s" */
static void put_str(FILE* f, const char* s)
{
    fputc('s', f);
    for (; *s; s++) {
        unsigned char c = (unsigned char)*s;
        if (c <= ' ' || c == '%') fprintf(f, "%%%02X", c);
        else fputc(c, f);
    }
}

static const char* get_str(const char* p, char* out)
{
    int32_t n = 0;
    while (*p == ' ') p++;
    if (*p == 's') p++;
    while (*p && *p != ' ' && *p != '\n' && *p != '\r') {
        int c = (unsigned char)*p++;
        if (c == '%' && p[0] && p[1]) {
            char hex[3] = { p[0], p[1], 0 };
            c = (int)strtol(hex, NULL, 16);
            p += 2;
        }
        if (n < SRV_STR - 1) out[n++] = (char)c;
    }
    out[n] = 0;
    return p;
}

void cw_server_save(void)
{
    int32_t i;
    FILE* f;
    SrvAccount* me = srv_me();
    if (me) {
        int32_t prog[4] = { cw_tutorial_get(), cw_stars_get(), cw_gold_get(), cw_cash_get() };
        me->level = cw_level_get();
        me->saved = 1;
        memcpy(me->prog, prog, sizeof(prog));
        free(me->ships);
        me->ships = pl_ships_text();
    }
    f = cw_state_fopen("cwserver.dat", "w");
    if (!f) return;
    fprintf(f, "next %d %d\n", g_nextId, g_soldSeq);
    for (i = 0; i < g_acctN; i++) {
        SrvAccount* a = &g_acct[i];
        fprintf(f, "acct %d %d %d %d ", a->id, a->win, a->fail, a->level);
        put_str(f, a->login); fputc(' ', f);
        put_str(f, a->pass); fputc(' ', f);
        put_str(f, a->name); fputc(' ', f);
        put_str(f, a->sys);
        fprintf(f, " %d %d %d %d %d\n", a->saved, a->prog[0], a->prog[1], a->prog[2], a->prog[3]);
        for (const char* p = a->ships; p && *p; ) {
            size_t k = strcspn(p, "\n");
            fprintf(f, "ships %d %.*s\n", a->id, (int)k, p);
            p += k + (p[k] == '\n');
        }
    }
    for (i = 0; i < g_friendN; i++) fprintf(f, "friend %d %d\n", g_friend[i].a, g_friend[i].b);
    for (i = 0; i < g_reqN; i++) fprintf(f, "freq %d %d\n", g_req[i].a, g_req[i].b);
    for (i = 0; i < g_soldN; i++) {
        Sold* s = &g_sold[i];
        fprintf(f, "sold %d %d %d %d %d %d\n", s->owner, s->buyId, s->buyer, s->price, s->rental, s->accepted);
    }
    srv_rank_write(f);
    fclose(f);
}

void cw_server_load(void)
{
    char line[512];
    FILE* f;
    int32_t i;
    for (i = 0; i < g_acctN; i++) free(g_acct[i].ships);
    g_acctN = 0; g_friendN = 0; g_reqN = 0; g_soldN = 0; g_soldSeq = 0; g_nextId = 1001;
    srv_rank_reset();
    f = cw_state_fopen("cwserver.dat", "r");
    if (!f) return;
    g_loading = 1;
    while (fgets(line, sizeof(line), f)) {
        int a = 0, b = 0, c = 0, d = 0, e = 0, g = 0, n = 0;
        SrvAccount* x;
        if (sscanf(line, "next %d %d", &a, &b) == 2) { g_nextId = a; g_soldSeq = b; }
        else if (sscanf(line, "acct %d %d %d %d %n", &a, &b, &c, &d, &n) == 4 && g_acctN < ACCT_MAX) {
            x = &g_acct[g_acctN++];
            const char* p = line + n;
            memset(x, 0, sizeof(*x));
            x->id = a; x->win = b; x->fail = c; x->level = d;
            p = get_str(p, x->login); p = get_str(p, x->pass); p = get_str(p, x->name); p = get_str(p, x->sys);
            sscanf(p, "%d %d %d %d %d", &x->saved, &x->prog[0], &x->prog[1], &x->prog[2], &x->prog[3]);
            if (a >= g_nextId) g_nextId = a + 1;
        }
        else if (sscanf(line, "ships %d %n", &a, &n) == 1 && (x = srv_acct(a)) != NULL) {
            size_t had = x->ships ? strlen(x->ships) : 0;
            char* more = realloc(x->ships, had + strlen(line + n) + 1);
            if (more) { strcpy(more + had, line + n); x->ships = more; }
        }
        else if (sscanf(line, "friend %d %d", &a, &b) == 2 && g_friendN < PAIR_MAX) { g_friend[g_friendN].a = a; g_friend[g_friendN++].b = b; }
        else if (sscanf(line, "freq %d %d", &a, &b) == 2 && g_reqN < PAIR_MAX) { g_req[g_reqN].a = a; g_req[g_reqN++].b = b; }
        else if (sscanf(line, "sold %d %d %d %d %d %d", &a, &b, &c, &d, &e, &g) == 6 && g_soldN < SOLD_MAX) {
            Sold* s = &g_sold[g_soldN++];
            s->owner = a; s->buyId = b; s->buyer = c; s->price = d; s->rental = e; s->accepted = g;
        }
        else srv_rank_line(line);
    }
    g_loading = 0;
    fclose(f);
}

void srv_changed(void)
{
    if (!g_loading) cw_server_save();
}

__attribute__((constructor)) static void server_register(void)
{
    cw_register_save_hook(cw_server_save, cw_server_load);
}

/* ---- event queue: delivered from CBClientRun ---- */
enum { EV_USERADD = 1, EV_USERMOVE, EV_USERSTOP, EV_USERSHOOT, EV_USERHIT, EV_USERDIE, EV_USERDEL,
       EV_DRONEADD, EV_DRONEMOVE, EV_DRONEATTACK, EV_DRONEDIE, EV_CHANGEOWNER, EV_DRONEUSERCLOSE, EV_USERHEIGHT,
       EV_USERDETECTING, EV_USERDIR, EV_USERTARGETSHOOT, EV_USERHITBLOCK, EV_USERHITTURRET, EV_GAMEOVER, EV_AIEVENT,
       EV_CHAT, EV_MSGBOX, EV_UPLOAD };
typedef struct {
    int32_t kind, a, b, c, d;
    float x, y, z;
    char s[256], s2[64];
} Event;
#define EV_MAX 512
static Event g_ev[EV_MAX];
static int32_t g_evHead, g_evN;

static Event* ev_push(int32_t kind)
{
    Event* e;
    if (g_evN >= EV_MAX) { g_evHead = (g_evHead + 1) % EV_MAX; g_evN--; }   /* drop the oldest */
    e = &g_ev[(g_evHead + g_evN) % EV_MAX];
    g_evN++;
    memset(e, 0, sizeof(*e));
    e->kind = kind;
    return e;
}

static void ev_relay(int32_t kind, int32_t a, int32_t b, int32_t c, int32_t d, float x, float y, float z)
{
    Event* e = ev_push(kind);
    e->a = a; e->b = b; e->c = c; e->d = d; e->x = x; e->y = y; e->z = z;
}

static User* user_get(int32_t id)
{
    int32_t i;
    for (i = 0; i < g_userN; i++) if (g_user[i].id == id) return &g_user[i];
    return NULL;
}

static void user_remove(int32_t id)
{
    int32_t i;
    for (i = 0; i < g_userN; i++)
        if (g_user[i].id == id) { g_user[i] = g_user[--g_userN]; return; }
}

static void announce_user(const User* u)
{
    Event* e = ev_push(EV_USERADD);
    e->a = u->id; e->x = u->x; e->y = u->y; e->z = u->z;
}

static void announce_all(void)
{
    int32_t i;
    for (i = 0; i < g_userN; i++) if (g_user[i].alive) announce_user(&g_user[i]);
}

static int is_user_event(int32_t kind) { return kind >= EV_USERADD && kind <= EV_AIEVENT; }

static void deliver(const Event* e)
{
    switch (e->kind) {
    case EV_USERADD: {
        SrvAccount* a = srv_acct(e->a);
        if (cb_userAdd)
            cb_userAdd(0, e->a, a ? a->name : "", e->x, e->y, e->z, 12.0f, 1.0f, a ? a->level : 1, 1, 0, 0);
        break; }
    case EV_USERMOVE: if (cb_userMove) cb_userMove(e->a, e->b, e->c, (int32_t)e->x); break;
    case EV_USERSTOP: if (cb_userStop) cb_userStop(e->a, e->x, e->z); break;
    case EV_USERSHOOT: {
        Vector3 v; v.x = e->x; v.y = e->y; v.z = e->z;
        if (cb_userShoot) cb_userShoot(e->a, 0, e->b, v);
        break; }
    case EV_USERHIT: if (cb_userHit) cb_userHit(e->a, e->b, e->c); break;
    case EV_USERDIE: if (cb_userDie) cb_userDie(e->a); break;
    case EV_USERDEL: if (cb_userDel) cb_userDel(e->a); break;
    case EV_DRONEADD: if (cb_droneAdd) cb_droneAdd(e->a, e->b, e->x, e->y, e->z); break;
    case EV_DRONEMOVE: if (cb_droneMove) cb_droneMove(e->a, e->x, e->y, e->z); break;
    case EV_DRONEATTACK: if (cb_droneAttack) cb_droneAttack(e->a, e->x, e->y, e->z); break;
    case EV_DRONEDIE: if (cb_droneDie) cb_droneDie(e->a); break;
    case EV_CHANGEOWNER: if (cb_changeOwner) cb_changeOwner(e->a, e->b); break;
    case EV_DRONEUSERCLOSE: if (cb_droneUserClose) cb_droneUserClose(e->a); break;
    case EV_USERHEIGHT: if (cb_userHeight) cb_userHeight(e->a, e->y); break;
    case EV_USERDETECTING: if (cb_userDetecting) cb_userDetecting(e->a, e->x); break;
    case EV_USERDIR: if (cb_userDir) cb_userDir(e->a, e->b, e->x); break;
    case EV_USERTARGETSHOOT: if (cb_userTargetShoot) cb_userTargetShoot(e->a, e->b, e->c, e->d); break;
    case EV_USERHITBLOCK: if (cb_userHitBlock) cb_userHitBlock(e->a, e->b); break;
    case EV_USERHITTURRET: if (cb_userHitTurret) cb_userHitTurret(e->a, e->b, e->c); break;
    case EV_GAMEOVER: if (cb_gameOver) cb_gameOver(e->a); break;
    case EV_AIEVENT: if (cb_aiEvent) cb_aiEvent(e->a, e->b, e->c, e->d); break;
    case EV_CHAT: if (cb_chatt) cb_chatt(e->a, e->s); break;
    case EV_MSGBOX: if (cb_chattBox) cb_chattBox(e->s); break;
    case EV_UPLOAD: if (cb_upload) cb_upload(e->s, e->s2); break;
    }
}

CW_EXPORT int32_t CBClientRun(void)
{
    /* only the events queued before this call; callbacks may queue more for the next one */
    int32_t n = g_evN, done = 0;
    g_tick++;
    if (!g_connected || !g_me) return 0;
    while (n-- > 0 && g_evN > 0) {
        Event e = g_ev[g_evHead];
        g_evHead = (g_evHead + 1) % EV_MAX;
        g_evN--;
        if (is_user_event(e.kind) && !g_inWorld) continue;   /* all announced on entering the world */
        deliver(&e);
        done++;
    }
    return done;
}

/* ---- PvP records ---- */

static void record_kill(int32_t killer, int32_t die)
{
    SrvAccount* k;
    SrvAccount* d;
    User* u;
    if (die == 0 || die == killer) return;
    /* one death reported twice in one frame (CBShipKill and CBAddKillUserData) counts once */
    if (killer == g_lastKiller && die == g_lastDie && g_tick == g_lastTick) return;
    g_lastKiller = killer; g_lastDie = die; g_lastTick = g_tick;
    if (die == g_me) {
        if (g_meDead) return;
        g_meDead = 1;
    } else if ((u = user_get(die)) != NULL) {
        if (!u->alive) return;
        u->alive = 0;
    }
    k = srv_acct(killer);
    d = srv_acct(die);
    if (k) k->win++;
    if (d) d->fail++;
    if (die == g_pvpTarget || killer == g_pvpTarget) g_pvpTarget = 0;   /* the fight is over */
    srv_changed();
}

void cw_server_kill(int32_t nKillerID, int32_t nDieID) { record_kill(nKillerID, nDieID); }

static void my_ship_alive(void) { g_meDead = 0; g_meLastHitBy = 0; }

CW_EXPORT void CBAddKillUserData(int32_t nDieID, int32_t nUserType)
{
    (void)nUserType;
    record_kill(g_me, nDieID);
}

CW_EXPORT void CBUserDie(int32_t nID)
{
    User* u;
    if (nID == g_me) record_kill(g_pvpTarget ? g_pvpTarget : g_meLastHitBy, nID);
    else if ((u = user_get(nID)) != NULL) record_kill(u->lastHitBy, nID);
}

CW_EXPORT void CBUserHit(int32_t nHitterID, int32_t nTargetID, int32_t nDamage)
{
    User* u = user_get(nTargetID);
    if (u) { u->lastHitBy = nHitterID; u->hp -= nDamage; }
    if (nTargetID == g_me && nHitterID != g_me) g_meLastHitBy = nHitterID;
}

CW_EXPORT void CBUserStartWar(int32_t nUserID, int32_t nAlram)
{
    (void)nAlram;
    g_pvpTarget = nUserID;
    if (g_pvpAskFrom == nUserID) g_pvpAskFrom = 0;
    my_ship_alive();
}

CW_EXPORT void CBPVPAsk(int32_t nTargetID, int32_t nCash, const char* szName)
{
    /* the other side takes the challenge: the fight starts, announced as a PvP-start chat line */
    SrvAccount* t = srv_acct(nTargetID);
    Event* e;
    (void)nCash; (void)szName;
    if (nTargetID == 0 || nTargetID == g_me) return;
    g_pvpTarget = nTargetID;
    if (g_pvpAskFrom == nTargetID) g_pvpAskFrom = 0;
    my_ship_alive();
    e = ev_push(EV_CHAT);
    e->a = 2;
    snprintf(e->s, sizeof(e->s), "%s", t && t->name[0] ? t->name : "?");
}

CW_EXPORT int32_t CBCheckPVPAsk(void) { return g_pvpAskFrom != 0 ? 1 : 0; }

CW_EXPORT const char* CBPVPAskName(void)
{
    SrvAccount* a = srv_acct(g_pvpAskFrom);
    return a ? a->name : "";
}

CW_EXPORT void CBClosePVP(void) { g_pvpTarget = 0; g_pvpAskFrom = 0; }
CW_EXPORT int32_t CBGetPVPTargetID(void) { return g_pvpTarget; }
CW_EXPORT int32_t CBGetPVPING(void) { return g_pvpTarget != 0 ? 1 : 0; }
CW_EXPORT int32_t CBGetPVPWin(void) { SrvAccount* a = srv_me(); return a ? a->win : 0; }
CW_EXPORT int32_t CBGetPVPFail(void) { SrvAccount* a = srv_me(); return a ? a->fail : 0; }

CW_EXPORT void CBGetPVPStartPOS(Vector3* vPos)
{
    if (!vPos) return;
    vPos->x = cw_data_float("pvpstartx", 128.0f);
    vPos->y = cw_data_float("pvpstarty", 32.0f);
    vPos->z = cw_data_float("pvpstartz", 96.0f);
}

/* ---- PvP ranking: score = 10 per win - 5 per loss, at least 0 ---- */

CW_EXPORT int32_t CBRankingScore(void) { SrvAccount* a = srv_me(); return a ? acct_score(a) : 0; }
CW_EXPORT int32_t CBAllRankingScore(void) { return CBRankingScore(); }

CW_EXPORT int32_t CBMyPvpRanking(void)
{
    int32_t i, rank = 1, mine;
    SrvAccount* me = srv_me();
    if (!me) return 0;
    mine = acct_score(me);
    for (i = 0; i < g_acctN; i++)
        if (&g_acct[i] != me && g_acct[i].name[0] && acct_score(&g_acct[i]) > mine) rank++;
    return rank;
}

CW_EXPORT int32_t CBGetGroupScore(int32_t nGroup)
{
    char key[32];
    if (nGroup == 3) return cw_data_int("silverscore", 1000);   /* USERGROUP.SILVER */
    if (nGroup == 4) return cw_data_int("goldscore", 3000);     /* USERGROUP.GOLD */
    snprintf(key, sizeof(key), "groupscore%d", nGroup);
    return cw_data_int(key, 0);
}

/* the other named accounts, best score first (ship ranking of the store) */
static int32_t ranked(int32_t num)
{
    int32_t i, j, n = 0;
    static int32_t order[ACCT_MAX];
    for (i = 0; i < g_acctN; i++) {
        if (g_acct[i].id == g_me || !g_acct[i].name[0]) continue;
        for (j = n; j > 0 && acct_score(&g_acct[order[j - 1]]) < acct_score(&g_acct[i]); j--) order[j] = order[j - 1];
        order[j] = i;
        n++;
    }
    if (num < 0) return n;
    return num < n ? order[num] : -1;
}

CW_EXPORT int32_t CBGetRankingCount(void) { return ranked(-1); }

CW_EXPORT const char* CBGetRankingDataByNumber(int32_t num, STRUCTCCWShipItem* nData, int32_t* nScore)
{
    int32_t i = num >= 0 ? ranked(num) : -1;
    SrvAccount* a = i >= 0 ? &g_acct[i] : NULL;
    if (nData) {
        memset(nData, 0, sizeof(*nData));
        if (a) {
            char file[64];
            snprintf(file, sizeof(file), "%d_Shipdata", a->id);
            nData->m_dwId = a->id;
            nData->m_nUser = a->id;
            nData->m_nLevel = a->level;
            nData->m_nFilename = cw_entity_get("CCWString", file);
        }
    }
    if (nScore) *nScore = a ? acct_score(a) : 0;
    return a ? a->name : "";
}

CW_EXPORT void CBStartRanking(void) { }
CW_EXPORT void CBAskRankRecord(void) { }
CW_EXPORT void CBAskDetailRankRecord(void) { }

/* ---- connection and log-in ---- */

CW_EXPORT int32_t CBCreateClient(const char* szIP, int32_t nPort, const char* szSysName, const char* szName,
                                 int32_t nAPKVer, int32_t nMemory)
{
    (void)szIP; (void)nPort; (void)nMemory;
    g_connected = 1;
    g_reconnecting = 1;
    g_apk = nAPKVer;
    if (szSysName && *szSysName) {
        /* device log-in: the account of this device, made on first use */
        SrvAccount* a = acct_by_sys(szSysName);
        if (!a && (a = acct_new(0)) != NULL) {
            copy_str(a->sys, szSysName);
            copy_str(a->login, szSysName);
            if (name_free(szName, a->id)) copy_str(a->name, szName);
            srv_changed();
        }
        if (a) {
            g_me = a->id;
            cw_player_login(a->id, a->saved ? a->prog : NULL, a->saved ? a->ships : NULL);
        }
    }
    return 1;
}

CW_EXPORT int32_t CBReConnect(const char* szIP, int32_t nPort)
{
    (void)szIP; (void)nPort;
    g_connected = 1;
    g_reconnecting = 1;
    return 1;
}

CW_EXPORT int32_t CBIsReConnecting(void) { return g_reconnecting; }
CW_EXPORT int32_t CBCheckServer(void) { return g_connected; }
CW_EXPORT int32_t CBGetClientID(void) { return g_me; }

CW_EXPORT int32_t CBErrorAPKVersin(void)
{
    const char* v = getenv("CW_SERVER_VERSION");
    if (!v || !*v) return 0;
    return g_apk < atoi(v) ? 1 : 0;
}

CW_EXPORT void CBPclogin(const char* szID, const char* szPass)
{
    /* a new ID registers with its password; a known ID needs its password */
    SrvAccount* a;
    if (!szID || !*szID || !szPass || !*szPass) { g_loginResult = 2; return; }
    a = acct_by_login(szID);
    if (a) {
        if (strcmp(a->pass, szPass) != 0) { g_loginResult = 2; return; }
    } else {
        a = acct_new(0);
        if (!a) { g_loginResult = 2; return; }
        copy_str(a->login, szID);
        copy_str(a->pass, szPass);
        srv_changed();
    }
    g_me = a->id;
    cw_player_login(a->id, a->saved ? a->prog : NULL, a->saved ? a->ships : NULL);
    g_connected = 1;
    g_loginResult = 1;
}

CW_EXPORT int32_t CBResultPclogin(void) { return g_loginResult; }

CW_EXPORT int32_t CBIsFirstUser(void)
{
    SrvAccount* a = srv_me();
    return (a && !a->name[0]) ? 1 : 0;
}

CW_EXPORT void CBSendCharName(const char* szstr)
{
    SrvAccount* a = srv_me();
    if (!a || !name_free(szstr, a->id)) { g_nameResult = 2; return; }
    copy_str(a->name, szstr);
    g_nameResult = 1;
    srv_changed();
}

CW_EXPORT int32_t CBIsNameOkOK(void) { return g_nameResult; }

CW_EXPORT const char* CBGetCharName(void)
{
    SrvAccount* a = srv_me();
    return (a && a->name[0]) ? a->name : NULL;   /* NULL: the caller keeps its own name */
}

CW_EXPORT void CBAskNewID(const char* szID)
{
    SrvAccount* a = srv_me();
    if (!a || !name_free(szID, a->id)) { g_newIdResult = 2; return; }
    copy_str(a->name, szID);
    g_newIdResult = 1;
    srv_changed();
}

CW_EXPORT int32_t CBResultNewID(void) { return g_newIdResult; }

CW_EXPORT void CBAskNewPass(const char* szID)
{
    SrvAccount* a = srv_me();
    if (!a || !szID || !*szID) { g_newPassResult = 2; return; }
    copy_str(a->pass, szID);
    g_newPassResult = 1;
    srv_changed();
}

CW_EXPORT int32_t CBResultNewPass(void) { return g_newPassResult; }

CW_EXPORT void CBConnectUser(void)
{
    if (!g_connected || !g_me) return;
    /* other players are sent once I enter the open world (CBWorldConnet, CWWarGame.Init) */
    g_connectOK = 1;
    my_ship_alive();
}

CW_EXPORT int32_t CBIsConnectOK(void) { return g_connectOK; }

CW_EXPORT void CBClientClose(void)
{
    g_connected = 0;
    g_connectOK = 0;
    g_inWorld = 0;
    srv_changed();
}

CW_EXPORT void CBWorldClose(void) { g_inWorld = 0; }

CW_EXPORT void CBWorldConnet(void)
{
    if (!g_connected || !g_me) return;
    g_inWorld = 1;
    my_ship_alive();
    announce_all();
}

CW_EXPORT void CBPing(void) { }
CW_EXPORT void CBUpdateCountry(int32_t nCounty) { g_country = nCounty; }

/* ---- my own movement (kept; there is no one to send it to) ---- */

CW_EXPORT void CBClientMove(int32_t nUserID, int32_t nMoveDir, int32_t nAngle, int32_t nSpeed)
{
    (void)nUserID; (void)nMoveDir; (void)nSpeed;
    g_myDir = (float)nAngle;
    my_ship_alive();
}
CW_EXPORT void CBClientStop(int32_t nUserID, float x, float z) { (void)nUserID; g_myX = x; g_myZ = z; }
CW_EXPORT void CBClientDir(float fDir) { g_myDir = fDir; }
CW_EXPORT void CBCheckPosition(float x, float z) { g_myX = x; g_myZ = z; }
CW_EXPORT void CBSendHeight(int32_t nUserID, float fheight) { (void)nUserID; g_myHeight = fheight; }
CW_EXPORT void CBUserShootShip(int32_t nUserID, int32_t nSelect, Vector3 vTarget) { (void)nUserID; (void)nSelect; (void)vTarget; }
CW_EXPORT void CBUserShootTargetShip(int32_t nUserID, int32_t nSelect, int32_t nTargetID, int32_t nYudo)
{
    User* u = user_get(nTargetID);
    (void)nUserID; (void)nSelect; (void)nYudo;
    if (u) u->lastHitBy = g_me;
}

CW_EXPORT void CBCallFriend(int32_t nFriendID, float x, float z)
{
    /* the called friend's plane now flies with me */
    User* u = user_get(nFriendID);
    if (!u && g_userN < USER_MAX) {
        u = &g_user[g_userN++];
        memset(u, 0, sizeof(*u));
        u->id = nFriendID;
        u->hp = 100;
    }
    if (u) { u->alive = 1; u->x = x; u->z = z; }
}

CW_EXPORT void CBAskFollowUser(int32_t nUserID) { g_follow = nUserID; }

CW_EXPORT void CBAskFollowUserData(Vector3* vPos)
{
    User* u = user_get(g_follow);
    if (!vPos) return;
    if (u && u->alive) { vPos->x = u->x; vPos->y = u->y; vPos->z = u->z; }
    else { vPos->x = 0; vPos->y = 0; vPos->z = 0; }
}

/* ---- drones: the server hands out an id for my drone ---- */

CW_EXPORT void CBDronDonnect(float x, float y, float z, float fspeed, int32_t nID)
{
    (void)x; (void)y; (void)z; (void)fspeed; (void)nID;
    g_tempDrone = ++g_droneSeq;
}

CW_EXPORT int32_t CBGetTempDroneID(void) { return g_tempDrone; }

/* ---- chat ---- */

CW_EXPORT void CBChatt(const char* szstr, int32_t nType)
{
    /* the server sends the line back to everyone, the sender too, as a user chat line */
    Event* e;
    (void)nType;
    if (!szstr || !*szstr) return;
    e = ev_push(EV_CHAT);
    e->a = 0;
    snprintf(e->s, sizeof(e->s), "%s", szstr);
}

void cw_server_upload(const char* file, const char* mimeType)
{
    Event* e;
    if (!file || !*file) return;
    e = ev_push(EV_UPLOAD);
    snprintf(e->s, sizeof(e->s), "%s", file);
    snprintf(e->s2, sizeof(e->s2), "%s", mimeType ? mimeType : "application/octet-stream");
}

/* ---- friends ---- */

static int32_t pair_find(const Pair* p, int32_t n, int32_t a, int32_t b)
{
    int32_t i;
    for (i = 0; i < n; i++) if (p[i].a == a && p[i].b == b) return i;
    return -1;
}

static int is_friend(int32_t a, int32_t b)
{
    return a && b && pair_find(g_friend, g_friendN, a < b ? a : b, a < b ? b : a) >= 0;
}

static void make_friends(int32_t a, int32_t b)
{
    int32_t i;
    if (!a || !b || a == b) return;
    if ((i = pair_find(g_req, g_reqN, a, b)) >= 0) g_req[i] = g_req[--g_reqN];
    if ((i = pair_find(g_req, g_reqN, b, a)) >= 0) g_req[i] = g_req[--g_reqN];
    if (!is_friend(a, b) && g_friendN < PAIR_MAX) {
        g_friend[g_friendN].a = a < b ? a : b;
        g_friend[g_friendN].b = a < b ? b : a;
        g_friendN++;
    }
    srv_changed();
}

static void ask_friend(int32_t from, int32_t to)
{
    if (!from || !to || from == to || is_friend(from, to)) return;
    if (pair_find(g_req, g_reqN, to, from) >= 0) { make_friends(from, to); return; }   /* both asked */
    if (pair_find(g_req, g_reqN, from, to) >= 0 || g_reqN >= PAIR_MAX) return;
    g_req[g_reqN].a = from; g_req[g_reqN].b = to; g_reqN++;
    srv_changed();
}

CW_EXPORT void CBAskFriend(int32_t nID)
{
    if (srv_acct(nID)) ask_friend(g_me, nID);
}

/* my friends / requests to me, by index */
static int32_t friend_at(int32_t num)
{
    int32_t i, k = 0;
    for (i = 0; i < g_friendN; i++) {
        int32_t other = g_friend[i].a == g_me ? g_friend[i].b : (g_friend[i].b == g_me ? g_friend[i].a : 0);
        if (!other) continue;
        if (num >= 0 && k == num) return other;
        k++;
    }
    return num < 0 ? k : 0;
}

static int32_t request_at(int32_t num)
{
    int32_t i, k = 0;
    for (i = 0; i < g_reqN; i++) {
        if (g_req[i].b != g_me || !g_me) continue;
        if (num >= 0 && k == num) return g_req[i].a;
        k++;
    }
    return num < 0 ? k : 0;
}

CW_EXPORT void CBAskFriendlist(void) { g_friendListOK = 1; }
CW_EXPORT int32_t CBGetFriendList_OK(void) { return g_friendListOK; }
CW_EXPORT int32_t CBGetFriendList_Count(void) { return g_me ? friend_at(-1) : 0; }
CW_EXPORT void CBAskFriendRequestlist(void) { g_friendReqListOK = 1; }
CW_EXPORT int32_t CBGetFriendRequestList_OK(void) { return g_friendReqListOK; }
CW_EXPORT int32_t CBGetFriendRequestList_Count(void) { return request_at(-1); }
CW_EXPORT void CBAskFriendRequestAlarm(void) { }
CW_EXPORT int32_t CBGetFriendRequestAlarm(void) { return request_at(-1); }

CW_EXPORT int32_t CBGetFriendList(int32_t num, int32_t* nUserID, int32_t* nLevel, int32_t* nScore, int32_t* nOnline)
{
    int32_t id = (num >= 0 && num < CBGetFriendList_Count()) ? friend_at(num) : 0;
    SrvAccount* a = srv_acct(id);
    User* u = user_get(id);
    if (nUserID) *nUserID = id;
    if (nLevel) *nLevel = a ? a->level : 0;
    if (nScore) *nScore = a ? acct_score(a) : 0;
    if (nOnline) *nOnline = (u && u->alive) ? 1 : 0;
    return id ? 1 : 0;
}

CW_EXPORT const char* CBGetFriendName(int32_t num)
{
    int32_t id = (num >= 0 && num < CBGetFriendList_Count()) ? friend_at(num) : 0;
    SrvAccount* a = srv_acct(id);
    return a ? a->name : "";
}

CW_EXPORT int32_t CBGetFriendRequestList(int32_t num, int32_t* nUserID)
{
    int32_t id = (num >= 0 && num < request_at(-1)) ? request_at(num) : 0;
    if (nUserID) *nUserID = id;
    return id ? 1 : 0;
}

CW_EXPORT const char* CBGetFriendRequestName(int32_t num)
{
    int32_t id = (num >= 0 && num < request_at(-1)) ? request_at(num) : 0;
    SrvAccount* a = srv_acct(id);
    return a ? a->name : "";
}

CW_EXPORT void CBAcceptFriend(int32_t nUserID)
{
    if (g_me && pair_find(g_req, g_reqN, nUserID, g_me) >= 0) make_friends(nUserID, g_me);
}

CW_EXPORT void CBRefuseFriend(int32_t nUserID)
{
    int32_t i = pair_find(g_req, g_reqN, nUserID, g_me);
    if (i >= 0) { g_req[i] = g_req[--g_reqN]; srv_changed(); }
}

CW_EXPORT int32_t CBIsFriend(int32_t nUserID) { return is_friend(g_me, nUserID) ? 1 : 0; }

/* ---- who bought my ships ---- */

void cw_server_ship_sold(int32_t nPrice, int32_t nOwnerID, int32_t nRental)
{
    Sold* s;
    if (!srv_acct(nOwnerID) || g_soldN >= SOLD_MAX) return;
    s = &g_sold[g_soldN++];
    s->owner = nOwnerID; s->buyId = ++g_soldSeq; s->buyer = g_me;
    s->price = nPrice; s->rental = nRental ? 1 : 0; s->accepted = 0;
    srv_changed();
}

static Sold* sold_at(int32_t num)
{
    int32_t i, k = 0;
    for (i = 0; i < g_soldN; i++)
        if (g_me && g_sold[i].owner == g_me) { if (k == num) return &g_sold[i]; k++; }
    return NULL;
}

CW_EXPORT void CBAskBuyUserlist(void) { g_buyListOK = 1; }
CW_EXPORT int32_t CBGetBuyUserList_OK(void) { return g_buyListOK; }

CW_EXPORT int32_t CBGetBuyUserList_Count(void)
{
    int32_t i, n = 0;
    for (i = 0; i < g_soldN; i++) if (g_me && g_sold[i].owner == g_me) n++;
    return n;
}

CW_EXPORT int32_t CBGetBuyUserList(int32_t num, int32_t* nBuyID, int32_t* nUserID, int32_t* nPrice, int32_t* nRental, int32_t* nAccept)
{
    Sold* s = num >= 0 ? sold_at(num) : NULL;
    if (!s) return 0;
    if (nBuyID) *nBuyID = s->buyId;
    if (nUserID) *nUserID = s->buyer;
    if (nPrice) *nPrice = s->price;
    if (nRental) *nRental = s->rental;
    if (nAccept) *nAccept = s->accepted;
    return 1;
}

CW_EXPORT const char* CBGetBuyUsername(int32_t num)
{
    Sold* s = num >= 0 ? sold_at(num) : NULL;
    SrvAccount* a = s ? srv_acct(s->buyer) : NULL;
    return a ? a->name : "";
}

CW_EXPORT void CBBuyUserAccpt(int32_t nID)
{
    int32_t i;
    for (i = 0; i < g_soldN; i++)
        if (g_sold[i].buyId == nID && g_sold[i].owner == g_me && !g_sold[i].accepted) {
            g_sold[i].accepted = 1;
            srv_changed();
        }
}

/* ---- host hooks: other players ---- */

static int32_t who(int32_t id) { return id == 0 ? g_me : id; }

CW_EXPORT int32_t CWHost_UserJoin(int32_t id, const char* name, float x, float y, float z)
{
    SrvAccount* a;
    User* u;
    if (id == g_me) id = 0;                 /* my own id is not another player's */
    a = id > 0 ? srv_acct(id) : NULL;
    if (!a) {
        a = (name && *name) ? srv_acct_by_name(name) : NULL;
        if (a && ((id > 0 && a->id != id) || a->id == g_me)) a = NULL;
    }
    if (!a) {
        a = acct_new(id);
        if (!a) return 0;
        if (name_free(name, a->id)) copy_str(a->name, name);
        else snprintf(a->name, SRV_STR, "Pilot%d", a->id);
        srv_changed();
    }
    u = user_get(a->id);
    if (!u) {
        if (g_userN >= USER_MAX) return 0;
        u = &g_user[g_userN++];
        memset(u, 0, sizeof(*u));
        u->id = a->id;
    }
    u->alive = 1; u->hp = 100; u->lastHitBy = 0;
    u->x = x; u->y = y; u->z = z;
    announce_user(u);
    return a->id;
}

CW_EXPORT void CWHost_UserMove(int32_t id, int32_t moveDir, int32_t dir, int32_t speed)
{
    Event* e;
    if (!user_get(id)) return;
    e = ev_push(EV_USERMOVE);
    e->a = id; e->b = moveDir; e->c = dir; e->x = (float)speed;
}

CW_EXPORT void CWHost_UserStop(int32_t id, float x, float z)
{
    User* u = user_get(id);
    Event* e;
    if (!u) return;
    u->x = x; u->z = z;
    e = ev_push(EV_USERSTOP);
    e->a = id; e->x = x; e->z = z;
}

CW_EXPORT void CWHost_UserShoot(int32_t id, int32_t slot, float x, float y, float z)
{
    Event* e;
    if (!user_get(id)) return;
    e = ev_push(EV_USERSHOOT);
    e->a = id; e->b = slot; e->x = x; e->y = y; e->z = z;
}

CW_EXPORT void CWHost_UserHit(int32_t hitterId, int32_t targetId, int32_t damage)
{
    Event* e;
    int32_t t = who(targetId), h = who(hitterId);
    if (!t || !h) return;
    CBUserHit(h, t, damage);
    e = ev_push(EV_USERHIT);
    e->a = h; e->b = t; e->c = damage;
}

CW_EXPORT void CWHost_UserDie(int32_t id)
{
    User* u = user_get(id);
    Event* e;
    if (!u) return;
    if (u->alive) record_kill(g_pvpTarget == id ? g_me : u->lastHitBy, id);
    u->alive = 0;
    e = ev_push(EV_USERDIE);
    e->a = id;
}

static void user_leave(int32_t id, int32_t kind)
{
    if (!user_get(id)) return;
    user_remove(id);
    if (g_pvpTarget == id) g_pvpTarget = 0;
    if (g_pvpAskFrom == id) g_pvpAskFrom = 0;
    ev_relay(kind, id, 0, 0, 0, 0, 0, 0);
}

CW_EXPORT void CWHost_UserLeave(int32_t id) { user_leave(id, EV_USERDEL); }
CW_EXPORT void CWHost_DroneUserClose(int32_t id) { user_leave(id, EV_DRONEUSERCLOSE); }

CW_EXPORT void CWHost_UserHeight(int32_t id, float height)
{
    User* u = user_get(id);
    if (!u) return;
    u->y = height;
    ev_relay(EV_USERHEIGHT, id, 0, 0, 0, 0, height, 0);
}

CW_EXPORT void CWHost_UserDetecting(int32_t id, float seconds)
{
    if (user_get(id)) ev_relay(EV_USERDETECTING, id, 0, 0, 0, seconds, 0, 0);
}

CW_EXPORT void CWHost_UserDir(int32_t id, int32_t type, float dir)
{
    if (user_get(id)) ev_relay(EV_USERDIR, id, type, 0, 0, dir, 0, 0);
}

CW_EXPORT void CWHost_UserTargetShoot(int32_t id, int32_t slot, int32_t targetId, int32_t guided)
{
    if (user_get(id)) ev_relay(EV_USERTARGETSHOOT, id, slot, who(targetId), guided, 0, 0, 0);
}

CW_EXPORT void CWHost_UserHitBlock(int32_t id, int32_t range)
{
    if (user_get(id)) ev_relay(EV_USERHITBLOCK, id, range, 0, 0, 0, 0, 0);
}

CW_EXPORT void CWHost_UserHitTurret(int32_t id, int32_t turretId, int32_t damage)
{
    if (user_get(id)) ev_relay(EV_USERHITTURRET, id, turretId, damage, 0, 0, 0, 0);
}

CW_EXPORT void CWHost_GameOver(int32_t id)
{
    if (user_get(id)) ev_relay(EV_GAMEOVER, id, 0, 0, 0, 0, 0, 0);
}

CW_EXPORT void CWHost_AIEvent(int32_t aiNumber, int32_t type, int32_t enemyId, int32_t hp)
{
    ev_relay(EV_AIEVENT, aiNumber, type, who(enemyId), hp, 0, 0, 0);
}

/* ---- host hooks: other clients' drones ---- */

CW_EXPORT void CWHost_DroneAdd(int32_t id, int32_t entityId, float x, float y, float z)
{
    ev_relay(EV_DRONEADD, id, entityId, 0, 0, x, y, z);
}

CW_EXPORT void CWHost_DroneMove(int32_t id, float x, float y, float z) { ev_relay(EV_DRONEMOVE, id, 0, 0, 0, x, y, z); }
CW_EXPORT void CWHost_DroneAttack(int32_t id, float x, float y, float z) { ev_relay(EV_DRONEATTACK, id, 0, 0, 0, x, y, z); }
CW_EXPORT void CWHost_DroneDie(int32_t id) { ev_relay(EV_DRONEDIE, id, 0, 0, 0, 0, 0, 0); }
CW_EXPORT void CWHost_ChangeOwner(int32_t id, int32_t userId) { ev_relay(EV_CHANGEOWNER, id, who(userId), 0, 0, 0, 0, 0); }

CW_EXPORT void CWHost_FriendRequest(const char* name)
{
    SrvAccount* a = acct_named(name);
    if (a && g_me) ask_friend(a->id, g_me);
}

CW_EXPORT void CWHost_AcceptFriend(const char* name)
{
    SrvAccount* a = srv_acct_by_name(name);
    if (!a || !g_me) return;
    if (pair_find(g_req, g_reqN, g_me, a->id) >= 0 || pair_find(g_req, g_reqN, a->id, g_me) >= 0)
        make_friends(g_me, a->id);
}

CW_EXPORT void CWHost_PvpAsk(int32_t id, int32_t cash)
{
    if (!srv_acct(id) || id == g_me) return;
    g_pvpAskFrom = id;
    g_pvpAskCash = cash;
}

CW_EXPORT void CWHost_Notice(int32_t type, const char* text)
{
    Event* e = ev_push(EV_CHAT);
    e->a = type;
    snprintf(e->s, sizeof(e->s), "%s", text ? text : "");
}

CW_EXPORT void CWHost_MessageBox(const char* text)
{
    Event* e = ev_push(EV_MSGBOX);
    snprintf(e->s, sizeof(e->s), "%s", text ? text : "");
}

CW_EXPORT void CWHost_SetUserLevel(int32_t id, int32_t level)
{
    SrvAccount* a = srv_acct(who(id));
    if (!a || level < 1) return;
    a->level = level;
    srv_changed();
}

/* ---- connected users (alive, in the world with me) ---- */

static User* connected_at(int32_t num)
{
    int32_t i, k = 0;
    for (i = 0; i < g_userN; i++)
        if (g_user[i].alive) { if (k == num) return &g_user[i]; k++; }
    return NULL;
}

CW_EXPORT int32_t CBGetConnectUserCount(void)
{
    int32_t i, n = 0;
    for (i = 0; i < g_userN; i++) if (g_user[i].alive) n++;
    return n;
}

CW_EXPORT int32_t CBGetUserInfo(int32_t nUserID, int32_t* nLevel, int32_t* nScore)
{
    SrvAccount* a = srv_acct(nUserID);
    if (nLevel) *nLevel = a ? (a->id == g_me ? cw_level_get() : a->level) : 0;
    if (nScore) *nScore = a ? acct_score(a) : 0;
    return a ? 1 : 0;
}

CW_EXPORT int32_t CBGetConnectUser(int32_t num, int32_t* nUserID, int32_t* nLevel, int32_t* nScore)
{
    User* u = num >= 0 ? connected_at(num) : NULL;
    if (nUserID) *nUserID = u ? u->id : 0;
    return CBGetUserInfo(u ? u->id : 0, nLevel, nScore);
}

CW_EXPORT const char* CBGetConnectUserName(int32_t num)
{
    User* u = num >= 0 ? connected_at(num) : NULL;
    SrvAccount* a = u ? srv_acct(u->id) : NULL;
    return a ? a->name : "";
}
