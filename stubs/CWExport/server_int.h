/* Stand-in for the game's native core library (CWExport): what server.c and server_rank.c share
 * (not for other modules). */
#ifndef SERVER_INT_H
#define SERVER_INT_H
#include <stdio.h>
#include "cwexport.h"

#define SRV_STR 64

typedef struct {
    int32_t id;                       /* client id, non-zero */
    char login[SRV_STR], pass[SRV_STR], name[SRV_STR], sys[SRV_STR];
    int32_t win, fail, level;
    int32_t saved, prog[4];           /* 1 once the player's progress was kept: tutorial, stars, gold, cash */
    char* ships;                      /* its ship slots (pl_ships_text), NULL if none kept */
} SrvAccount;

SrvAccount* srv_acct(int32_t id);             /* NULL if none */
SrvAccount* srv_acct_by_name(const char* name);
SrvAccount* srv_me(void);                     /* the logged-in account, NULL if none */
void srv_changed(void);                       /* state changed: write the server file */

/* server_rank.c: its lines of the server file, and a reset before a load */
void srv_rank_write(FILE* f);
int  srv_rank_line(const char* line);         /* 1 = the line was its own */
void srv_rank_reset(void);

#endif
