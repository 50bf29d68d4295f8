/* Stand-in for the vendor's native SComm driver DLLs (SCommDll52.dll, SCommUsr52.dll): the simulated controller
   that both libraries share. SCommDll52.dll holds it; SCommUsr52.dll is linked against it. */
#ifndef SCOMMSIM_H
#define SCOMMSIM_H
#include <stdint.h>
#include <stddef.h>

/* status codes (enumComStatus of 024) */
enum {
    PCD_OK = 0, PCD_NAK = 1, PCD_DIFF = 16, PCD_CANTOPEN = 17, PCD_WRERROR = 18, PCD_BADFILE = 20,
    PCD_BADPARM = 10, PCD_NOTDEF = 29, PCD_RUNNING = 30, PCD_NOTPROG = 31, PCD_NOTOPEN = 35,
    PCD_COMBUSY = 37, PCD_BLKSEQ = 74, PCD_OVRFLOW = 75
};
/* controller states (enumPCDStatus of 024) */
enum { PCD_RUN = 2, PCD_STOP = 3 };
#define SIM_NCPU 7                 /* CPU 0..PCD_MAXCPU */

typedef int (*RWPCDBLOCK_NOTIFY)(unsigned char *lpData, uint32_t sizeData, uint32_t cookie, uint32_t lParam);

typedef struct SimConn SimConn;

/* serialises every call: the managed callers use the driver from several threads (Begin/End calls) */
void SimLock(void);
void SimUnlock(void);
/* the open connection of a handle, or NULL */
SimConn *SimConnOf(uint32_t handle);
/* counts a request on the connection and returns its status */
int SimDone(SimConn *c, int status);
uint32_t *SimCpuStatus(uint32_t cpu);
/* program image of a CPU (download/upload/compare) */
int SimSetProgram(uint32_t cpu, const unsigned char *data, size_t len);
const unsigned char *SimProgram(uint32_t cpu, size_t *len);
/* data blocks by type and number; SimBlock creates it when create is set */
unsigned char **SimBlock(uint32_t type, uint32_t number, uint32_t **size, int create);
int SimBlockDelete(uint32_t type, uint32_t number);

#endif
