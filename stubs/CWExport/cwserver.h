/* Stand-in for the game's native core library (CWExport): the game-server client and, in place of
 * the game server, its part kept here: accounts (login ID, password, character name), friends and
 * requests, chat, other players, PvP records, rankings, dungeon scores and levels, quests
 * (server*.c). No sockets: no address is dialled. Functions other modules may call. */
#ifndef CWSERVER_H
#define CWSERVER_H
#include "cwexport.h"

/* uses from player*.c (cwstate.h): cw_state_fopen, cw_register_save_hook, cw_tutorial_get/set, cw_level_get,
 *   cw_hero_ship;  from data.c (cwdata.h): cw_dungeon_*, cw_item_*, cw_entity_get, cw_data_int.
 * server_rank.c defines the entry points CBGetTutorial / CBSetTutorial (on player.c's cw_tutorial_get/set).
 * Settings: environment variable CW_SERVER_VERSION = the lowest client version (CBCreateClient's
 *   nAPKVer) the server accepts; unset: every client version passes. */

int32_t cw_server_client_id(void);          /* my client id (the logged-in account's id), 0 = not logged in */
const char* cw_server_char_name(void);      /* my character name, "" if none (never NULL) */
/* for player_ship.c's CBShipKill(killer, victim): a kill between players reaches the PvP records and ranking */
void cw_server_kill(int32_t nKillerID, int32_t nDieID);
/* for player.c's CBSendShipPriceToOwner(price, owner, rental): the owner's "who bought my ship" list */
void cw_server_ship_sold(int32_t nPrice, int32_t nOwnerID, int32_t nRental);
/* queue an upload of persistentDataPath/<file> through the CBUploadPtr callback (next CBClientRun) */
void cw_server_upload(const char* file, const char* mimeType);
void cw_server_save(void);
void cw_server_load(void);

/* ---- host hooks for the start (exported). Events are queued and delivered through the callbacks
 * the scripts registered, on the next CBClientRun, while a client is connected and logged in.
 * Other players' events reach the scripts only while I am in the open world (between CBWorldConnet
 * and CBWorldClose); on entering it every player present is sent (CBUserAddPtr).
 * A target or user id of 0 means the local player (my client id). ---- */
/* another player enters the world (id <= 0: the server gives one); re-joining after a death revives */
CW_EXPORT int32_t CWHost_UserJoin(int32_t id, const char* name, float x, float y, float z);
CW_EXPORT void CWHost_UserMove(int32_t id, int32_t moveDir, int32_t dir, int32_t speed);
CW_EXPORT void CWHost_UserStop(int32_t id, float x, float z);
CW_EXPORT void CWHost_UserShoot(int32_t id, int32_t slot, float x, float y, float z);
CW_EXPORT void CWHost_UserHit(int32_t hitterId, int32_t targetId, int32_t damage);
CW_EXPORT void CWHost_UserDie(int32_t id);
CW_EXPORT void CWHost_UserLeave(int32_t id);
/* the rest that the server relays of another player (a known one), a drone (its id, the id of its
 * drone record) or a turret's AI (its number) */
CW_EXPORT void CWHost_DroneUserClose(int32_t id);
CW_EXPORT void CWHost_UserHeight(int32_t id, float height);
CW_EXPORT void CWHost_UserDetecting(int32_t id, float seconds);
CW_EXPORT void CWHost_UserDir(int32_t id, int32_t type, float dir);
CW_EXPORT void CWHost_UserTargetShoot(int32_t id, int32_t slot, int32_t targetId, int32_t guided);
CW_EXPORT void CWHost_UserHitBlock(int32_t id, int32_t range);
CW_EXPORT void CWHost_UserHitTurret(int32_t id, int32_t turretId, int32_t damage);
CW_EXPORT void CWHost_GameOver(int32_t id);
CW_EXPORT void CWHost_AIEvent(int32_t aiNumber, int32_t type, int32_t enemyId, int32_t hp);
CW_EXPORT void CWHost_DroneAdd(int32_t id, int32_t entityId, float x, float y, float z);
CW_EXPORT void CWHost_DroneMove(int32_t id, float x, float y, float z);
CW_EXPORT void CWHost_DroneAttack(int32_t id, float x, float y, float z);
CW_EXPORT void CWHost_DroneDie(int32_t id);
CW_EXPORT void CWHost_ChangeOwner(int32_t id, int32_t userId);
/* the player with that name (an account is made for it if none) sends me a friend request */
CW_EXPORT void CWHost_FriendRequest(const char* name);
/* the player with that name accepts my request to it, or I accept its request to me: friends */
CW_EXPORT void CWHost_AcceptFriend(const char* name);
/* the player with that id challenges me to PvP (CBCheckPVPAsk > 0, CBPVPAskName = its name) */
CW_EXPORT void CWHost_PvpAsk(int32_t id, int32_t cash);
/* chat callback: type 0 "user:text", 1 admin notice, 2 PvP start, 3 "key|a|b", 4 duplicate login */
CW_EXPORT void CWHost_Notice(int32_t type, const char* text);
CW_EXPORT void CWHost_MessageBox(const char* text);
/* forget every callback registered through server.c's exports (call when the scene that owns them goes) */
CW_EXPORT void CWHost_DropCallbacks(void);
/* the level of a player's account (shown in lists; decides its rank group with its PvP score) */
CW_EXPORT void CWHost_SetUserLevel(int32_t id, int32_t level);
/* the offline report comes late: the next calls of CBGetReport answer 0, not ready (player.c) */
CW_EXPORT void CWHost_ReportWait(int32_t calls);

/* ---- extra exports for the project's missing scripts (not among the declared entry points):
 * friend list and friend request list by index, answering a request, connected users ---- */
CW_EXPORT int32_t CBGetFriendList(int32_t num, int32_t* nUserID, int32_t* nLevel, int32_t* nScore, int32_t* nOnline);
CW_EXPORT const char* CBGetFriendName(int32_t num);                  /* "" when out of range */
CW_EXPORT int32_t CBGetFriendRequestList(int32_t num, int32_t* nUserID);
CW_EXPORT const char* CBGetFriendRequestName(int32_t num);           /* "" when out of range */
CW_EXPORT void CBAcceptFriend(int32_t nUserID);
CW_EXPORT void CBRefuseFriend(int32_t nUserID);
CW_EXPORT int32_t CBIsFriend(int32_t nUserID);
/* the other players now in the world (for a connected-users list), and any account's level and PvP score */
CW_EXPORT int32_t CBGetConnectUserCount(void);
CW_EXPORT int32_t CBGetConnectUser(int32_t num, int32_t* nUserID, int32_t* nLevel, int32_t* nScore);
CW_EXPORT const char* CBGetConnectUserName(int32_t num);             /* "" when out of range */
CW_EXPORT int32_t CBGetUserInfo(int32_t nUserID, int32_t* nLevel, int32_t* nScore);  /* 0 = no such account */

#endif
