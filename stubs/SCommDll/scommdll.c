/* Stand-in for the vendor's native SComm driver SCommDll52.dll, which drives a controller over a serial line or a
   network. This one is a small simulated controller held in memory: registers, timers, counters, inputs/outputs,
   flags, texts, DBs, data blocks, one program image per CPU, a settable clock, RUN/STOP state, a version string,
   connection handles and web-server packets answered from the files of a folder (www beside the library, or
   $SCOMM_WEBROOT). It exports the calls 023 SCommNative declares and those 024 SCommWrapper uses for connecting,
   reading and writing data, status/version/diagnostics and PcdMessage. Built as a shared library named
   SCommDll52.dll so that both find it by that name. */
#define _GNU_SOURCE
#include "scommsim.h"
#include <dlfcn.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define NREG 16384
#define NTC 1600
#define NIO 8192
#define NFLAG 14336
#define NTEXT 8192
#define NDB 8192
#define NCONN 16
#define WEB_SESSIONS 8

/* PCDOPENDATA as 023's INTPcdOpenData and 024's tagPCDOPENDATA marshal it */
typedef struct {
    int16_t Port, Device;
    int32_t bPguMode;
    uint32_t SbusMode, Protocol, BaudRate, TsDelay, TnDelay, Timeout, BreakLen, UartFifoLen;
    int32_t bDontClose, bPortOpen, bConnected;
    uint32_t dwType;
    char Channel[64], Section[64];
    uint32_t ModeToTry, Cpu;
    int32_t bAutoStn;
    uint32_t Retry;
    char DeviceName[64];
    int32_t bUseModem, bAutoAnswer;
    char PhoneNumber[64];
    uint32_t CountryCode, AreaCode;
    char Location[64];
    int32_t bUseDialing;
    uint32_t DialRetry;
    int32_t bBues;
    void *hPWDlgParentWnd;
    struct { uint16_t SbusStation, FdlStation, TcpPort; uint32_t IpAddress; } ReqStation;
    int16_t SrcSap, DstSap, BDstSap;
    uint8_t Reserved[70];
} PCDOPENDATA;

typedef struct { uint16_t WeekOfYear, DayOfWeek, Year, Month, Day, Hour, Minute, Second; } PCDCLOCK;
typedef struct { uint32_t retryCount, errorCount, requestCount, lastStatusCode; } PCDCOMSTATISTICS;

struct SimConn { int used; uint32_t cpu, station; PCDCOMSTATISTICS stats; };

typedef struct { int used; uint32_t conn, rid, next; unsigned char *data; size_t len, sent; } WebSession;

typedef struct Block { uint32_t type, number, size; unsigned char *data; struct Block *next; } Block;

static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static SimConn conns[NCONN];
static int32_t regs[NREG], timers[NTC], counters[NTC];
static char io[NIO], flags[NFLAG];
static char *texts[NTEXT];
static uint32_t textLen[NTEXT];
static int32_t *dbs[NDB];
static uint32_t dbLen[NDB];
static uint32_t cpuStatus[SIM_NCPU] = { PCD_RUN, PCD_RUN, PCD_RUN, PCD_RUN, PCD_RUN, PCD_RUN, PCD_RUN };
static unsigned char *program[SIM_NCPU];
static size_t programLen[SIM_NCPU];
static long clockOffset;
static Block *blocks;
static WebSession web[WEB_SESSIONS];

void SimLock(void) { pthread_mutex_lock(&lock); }
void SimUnlock(void) { pthread_mutex_unlock(&lock); }

SimConn *SimConnOf(uint32_t handle)
{
    return handle >= 1 && handle <= NCONN && conns[handle - 1].used ? &conns[handle - 1] : NULL;
}

int SimDone(SimConn *c, int status)
{
    if (c) {
        c->stats.requestCount++;
        if (status != PCD_OK) c->stats.errorCount++;
        c->stats.lastStatusCode = status;
    }
    SimUnlock();
    return status;
}

uint32_t *SimCpuStatus(uint32_t cpu) { return cpu < SIM_NCPU ? &cpuStatus[cpu] : NULL; }

int SimSetProgram(uint32_t cpu, const unsigned char *data, size_t len)
{
    unsigned char *copy = malloc(len ? len : 1);
    if (cpu >= SIM_NCPU || !copy) { free(copy); return PCD_BADPARM; }
    memcpy(copy, data, len);
    free(program[cpu]);
    program[cpu] = copy;
    programLen[cpu] = len;
    return PCD_OK;
}

const unsigned char *SimProgram(uint32_t cpu, size_t *len)
{
    if (cpu >= SIM_NCPU) return NULL;
    *len = programLen[cpu];
    return program[cpu];
}

unsigned char **SimBlock(uint32_t type, uint32_t number, uint32_t **size, int create)
{
    Block *b;
    for (b = blocks; b; b = b->next)
        if (b->type == type && b->number == number) break;
    if (!b && create) {
        b = calloc(1, sizeof *b);
        b->type = type; b->number = number; b->next = blocks;
        blocks = b;
    }
    if (!b) return NULL;
    *size = &b->size;
    return &b->data;
}

int SimBlockDelete(uint32_t type, uint32_t number)
{
    for (Block **p = &blocks; *p; p = &(*p)->next)
        if ((*p)->type == type && (*p)->number == number) {
            Block *b = *p;
            *p = b->next;
            free(b->data);
            free(b);
            return PCD_OK;
        }
    return PCD_NOTDEF;
}

/* ---- connection ---- */

static int openConn(uint32_t *lpPcdConn, PCDOPENDATA *od, int connected)
{
    SimLock();
    for (int i = 0; i < NCONN; i++)
        if (!conns[i].used) {
            memset(&conns[i], 0, sizeof conns[i]);
            conns[i].used = 1;
            conns[i].cpu = od->Cpu < SIM_NCPU ? od->Cpu : 0;
            conns[i].station = od->ReqStation.SbusStation;
            od->bPortOpen = 1;
            od->bConnected = connected;
            *lpPcdConn = i + 1;
            SimUnlock();
            return PCD_OK;
        }
    SimUnlock();
    return PCD_NOTOPEN;
}

int PcdConnectChannel(uint32_t *lpPcdConn, PCDOPENDATA *od, uint32_t dwFlags, void *hCallbackWnd)
{
    return openConn(lpPcdConn, od, 1);
}

int PcdComOpen(uint32_t *lpPcdConn, PCDOPENDATA *od, uint32_t wFlags, void *hCallbackWnd)
{
    return openConn(lpPcdConn, od, 0);
}

int PcdConnect(uint32_t PcdConn, uint32_t Cpu, uint32_t Station, int32_t bGetPassword)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (Cpu >= SIM_NCPU) return SimDone(c, PCD_BADPARM);
    c->cpu = Cpu;
    c->station = Station;
    return SimDone(c, PCD_OK);
}

int PcdComClose(uint32_t PcdConn, uint32_t wFlags, void *hCallbackWnd)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    c->used = 0;
    for (int i = 0; i < WEB_SESSIONS; i++)
        if (web[i].used && web[i].conn == PcdConn) { free(web[i].data); web[i].used = 0; }
    return SimDone(NULL, PCD_OK);
}

int PcdDisconnectChannel(uint32_t PcdConn, uint32_t dwFlags, void *hCallbackWnd)
{
    return PcdComClose(PcdConn, dwFlags, hCallbackWnd);
}

int PcdComUnloadDrv(int32_t bUnloadOnLastClose)
{
    SimLock();
    for (int i = 0; i < NCONN; i++)
        if (conns[i].used) PcdComClose(i + 1, 0, NULL);
    SimUnlock();
    return PCD_OK;
}

/* the channel names of a channel .ini file: its section names, each ended by a 0, the list by another 0 */
int PcdGetChannelList(const char *lpszIniFile, char *lpChannelList, uint32_t maxSize)
{
    char line[512];
    uint32_t used = 0;
    int status = PCD_OK;
    FILE *f = lpszIniFile ? fopen(lpszIniFile, "r") : NULL;
    if (!f) return PCD_CANTOPEN;
    while (status == PCD_OK && fgets(line, sizeof line, f)) {
        char *s = line + strspn(line, " \t"), *e = strchr(s, ']');
        if (*s != '[' || !e) continue;
        size_t n = e - s - 1;
        if (used + n + 2 > maxSize) status = PCD_OVRFLOW;
        else {
            memcpy(lpChannelList + used, s + 1, n);
            used += n;
            lpChannelList[used++] = 0;
        }
    }
    fclose(f);
    if (maxSize > used) lpChannelList[used] = 0;
    return status;
}

/* ---- registers, timers, counters; inputs, outputs, flags ---- */

static int32_t *rtcArea(uint32_t type, uint32_t address, uint32_t count)
{
    int32_t *area = type == 'R' ? regs : type == 'T' ? timers : type == 'C' ? counters : NULL;
    uint32_t n = type == 'R' ? NREG : NTC;
    return area && address < n && count <= n - address ? area + address : NULL;
}

int PcdRdRTC(uint32_t PcdConn, uint32_t Type, uint32_t Address, uint32_t Count, int32_t *lpData)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    int32_t *p = rtcArea(Type, Address, Count);
    if (!p) return SimDone(c, PCD_BADPARM);
    memcpy(lpData, p, Count * sizeof *p);
    return SimDone(c, PCD_OK);
}

int PcdWrRTC(uint32_t PcdConn, uint32_t Type, uint32_t Address, uint32_t Count, const int32_t *lpData)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    int32_t *p = rtcArea(Type, Address, Count);
    if (!p) return SimDone(c, PCD_BADPARM);
    memcpy(p, lpData, Count * sizeof *p);
    return SimDone(c, PCD_OK);
}

/* inputs and outputs share one address space, as on the controller; each element is '0' or '1', read as a string */
static char *iofArea(uint32_t type, uint32_t address, uint32_t count, int write)
{
    char *area = type == 'F' ? flags : type == 'O' || (type == 'I' && !write) ? io : NULL;
    uint32_t n = type == 'F' ? NFLAG : NIO;
    return area && address < n && count <= n - address ? area + address : NULL;
}

int PcdRdIOF(uint32_t PcdConn, uint32_t Type, uint32_t Address, uint32_t Count, char *lpData)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    char *p = iofArea(Type, Address, Count, 0);
    if (!p) return SimDone(c, PCD_BADPARM);
    for (uint32_t i = 0; i < Count; i++) lpData[i] = p[i] == '1' ? '1' : '0';
    lpData[Count] = 0;
    return SimDone(c, PCD_OK);
}

int PcdWrOF(uint32_t PcdConn, uint32_t Type, uint32_t Address, uint32_t Count, const char *lpData)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    char *p = iofArea(Type, Address, Count, 1);
    if (!p) return SimDone(c, PCD_BADPARM);
    for (uint32_t i = 0; i < Count; i++) p[i] = lpData[i] == '1' ? '1' : '0';
    return SimDone(c, PCD_OK);
}

/* ---- clock: the system time plus an offset that PcdWrClock sets ---- */

int PcdRdClock(uint32_t PcdConn, PCDCLOCK *lpClock)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    time_t t = time(NULL) + clockOffset;
    struct tm tm;
    char week[4];
    localtime_r(&t, &tm);
    strftime(week, sizeof week, "%V", &tm);
    lpClock->WeekOfYear = atoi(week);
    lpClock->DayOfWeek = tm.tm_wday ? tm.tm_wday : 7;
    lpClock->Year = tm.tm_year + 1900; lpClock->Month = tm.tm_mon + 1; lpClock->Day = tm.tm_mday;
    lpClock->Hour = tm.tm_hour; lpClock->Minute = tm.tm_min; lpClock->Second = tm.tm_sec;
    return SimDone(c, PCD_OK);
}

int PcdWrClock(uint32_t PcdConn, const PCDCLOCK *lpClock)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (lpClock->Month < 1 || lpClock->Month > 12 || lpClock->Day < 1 || lpClock->Day > 31 || lpClock->Hour > 23
        || lpClock->Minute > 59 || lpClock->Second > 59 || lpClock->Year < 1970)
        return SimDone(c, PCD_BADPARM);
    struct tm tm = { 0 };
    tm.tm_year = lpClock->Year - 1900; tm.tm_mon = lpClock->Month - 1; tm.tm_mday = lpClock->Day;
    tm.tm_hour = lpClock->Hour; tm.tm_min = lpClock->Minute; tm.tm_sec = lpClock->Second; tm.tm_isdst = -1;
    clockOffset = (long)(mktime(&tm) - time(NULL));
    return SimDone(c, PCD_OK);
}

/* ---- texts and DBs: PcdMakeText/PcdMakeDB define one, a write past its end makes it longer ---- */

static int growText(uint32_t number, uint32_t size)
{
    if (number >= NTEXT) return 0;
    if (!texts[number] || textLen[number] < size) {
        char *t = realloc(texts[number], size + 1);
        if (!t) return 0;
        memset(t + (texts[number] ? textLen[number] : 0), ' ', size - (texts[number] ? textLen[number] : 0));
        t[size] = 0;
        texts[number] = t;
        textLen[number] = size;
    }
    return 1;
}

static int growDB(uint32_t number, uint32_t items)
{
    if (number >= NDB) return 0;
    if (!dbs[number] || dbLen[number] < items) {
        int32_t *d = realloc(dbs[number], (items ? items : 1) * sizeof *d);
        if (!d) return 0;
        memset(d + (dbs[number] ? dbLen[number] : 0), 0, (items - (dbs[number] ? dbLen[number] : 0)) * sizeof *d);
        dbs[number] = d;
        dbLen[number] = items;
    }
    return 1;
}

int PcdMakeText(uint32_t PcdConn, uint32_t Number, uint32_t Size)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    return SimDone(c, growText(Number, Size) ? PCD_OK : PCD_BADPARM);
}

int PcdWrTextChar(uint32_t PcdConn, uint32_t Number, uint32_t Offset, uint32_t Length, const char *lpszText)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (Length > strlen(lpszText) || !growText(Number, Offset + Length)) return SimDone(c, PCD_BADPARM);
    memcpy(texts[Number] + Offset, lpszText, Length);
    return SimDone(c, PCD_OK);
}

int PcdRdTextChar(uint32_t PcdConn, uint32_t Number, uint32_t Offset, uint32_t *lpLength, char *lpszText)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (Number >= NTEXT) return SimDone(c, PCD_BADPARM);
    if (!texts[Number]) return SimDone(c, PCD_NOTDEF);
    if (Offset > textLen[Number]) return SimDone(c, PCD_BADPARM);
    uint32_t n = textLen[Number] - Offset < *lpLength ? textLen[Number] - Offset : *lpLength;
    memcpy(lpszText, texts[Number] + Offset, n);
    lpszText[n] = 0;
    *lpLength = n;
    return SimDone(c, PCD_OK);
}

int PcdWrText(uint32_t PcdConn, uint32_t Number, uint32_t Size, const char *lpszText)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (Size > strlen(lpszText) || Number >= NTEXT) return SimDone(c, PCD_BADPARM);
    free(texts[Number]);
    texts[Number] = NULL;
    growText(Number, Size);
    memcpy(texts[Number], lpszText, Size);
    return SimDone(c, PCD_OK);
}

int PcdRdText(uint32_t PcdConn, uint32_t Number, uint32_t *lpLength, char *lpszText)
{
    return PcdRdTextChar(PcdConn, Number, 0, lpLength, lpszText);
}

int PcdMakeDB(uint32_t PcdConn, uint32_t Number, uint32_t Size)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    return SimDone(c, growDB(Number, Size) ? PCD_OK : PCD_BADPARM);
}

int PcdWrDBItem(uint32_t PcdConn, uint32_t Number, uint32_t Item, uint32_t nItems, const int32_t *lpData)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (!growDB(Number, Item + nItems)) return SimDone(c, PCD_BADPARM);
    memcpy(dbs[Number] + Item, lpData, nItems * sizeof *lpData);
    return SimDone(c, PCD_OK);
}

int PcdRdDBItem(uint32_t PcdConn, uint32_t Number, uint32_t Item, uint32_t *lpItems, int32_t *lpData)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (Number >= NDB) return SimDone(c, PCD_BADPARM);
    if (!dbs[Number]) return SimDone(c, PCD_NOTDEF);
    if (Item > dbLen[Number]) return SimDone(c, PCD_BADPARM);
    uint32_t n = dbLen[Number] - Item < *lpItems ? dbLen[Number] - Item : *lpItems;
    memcpy(lpData, dbs[Number] + Item, n * sizeof *lpData);
    *lpItems = n;
    return SimDone(c, PCD_OK);
}

int PcdWrDB(uint32_t PcdConn, uint32_t Number, uint32_t Size, const int32_t *lpData)
{
    SimLock();
    if (Number < NDB && SimConnOf(PcdConn)) { free(dbs[Number]); dbs[Number] = NULL; }
    int status = PcdWrDBItem(PcdConn, Number, 0, Size, lpData);
    SimUnlock();
    return status;
}

int PcdRdDB(uint32_t PcdConn, uint32_t Number, uint32_t *lpItems, int32_t *lpData)
{
    return PcdRdDBItem(PcdConn, Number, 0, lpItems, lpData);
}

/* sizes of Count texts ('X' or PCD_BLOCK_TEXT) or DBs ('D' or PCD_BLOCK_DB) from BlockNumber on; 0: not defined */
int PcdRdBlockSize(uint32_t PcdConn, uint32_t BlockType, uint32_t BlockNumber, uint32_t Count, int32_t *lpSize)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    int text = BlockType == 'X' || BlockType == 6, db = BlockType == 'D' || BlockType == 7;
    uint32_t n = text ? NTEXT : NDB;
    if ((!text && !db) || BlockNumber >= n || Count > n - BlockNumber) return SimDone(c, PCD_BADPARM);
    for (uint32_t i = 0; i < Count; i++)
        lpSize[i] = text ? (texts[BlockNumber + i] ? textLen[BlockNumber + i] : 0)
                         : (dbs[BlockNumber + i] ? dbLen[BlockNumber + i] : 0);
    return SimDone(c, PCD_OK);
}

/* ---- status, version, diagnostics ---- */

int PcdRdStatus(uint32_t PcdConn, uint32_t Cpu, uint32_t *lpStatus)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (Cpu >= SIM_NCPU) return SimDone(c, PCD_BADPARM);
    *lpStatus = cpuStatus[Cpu];
    return SimDone(c, PCD_OK);
}

static int setRun(uint32_t PcdConn, uint32_t Cpu, uint32_t state)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (Cpu >= SIM_NCPU) return SimDone(c, PCD_BADPARM);
    cpuStatus[Cpu] = state;
    return SimDone(c, PCD_OK);
}

int PcdRun(uint32_t PcdConn, uint32_t Cpu) { return setRun(PcdConn, Cpu, PCD_RUN); }
int PcdStop(uint32_t PcdConn, uint32_t Cpu) { return setRun(PcdConn, Cpu, PCD_STOP); }

int PcdCheckRun(uint32_t PcdConn, int32_t *lpCpuRun)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    *lpCpuRun = cpuStatus[c->cpu] == PCD_RUN;
    return SimDone(c, PCD_OK);
}

int PcdRdVersion(uint32_t PcdConn, char *lpszVersion)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    strcpy(lpszVersion, "SIM 1.00");
    return SimDone(c, PCD_OK);
}

int PcdDllVersion(void) { return 0x0100; }
int PcdDrvVersion(void) { return 0x0100; }

int PcdGetComStatistics(uint32_t PcdConn, PCDCOMSTATISTICS *lpComStatistics, int32_t bClear)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    *lpComStatistics = c->stats;
    if (bClear) memset(&c->stats, 0, sizeof c->stats);
    SimUnlock();
    return PCD_OK;
}

/* Code 0: requests, 1: errors, 2: retries, 3: last status of the connection */
int PcdGetDiagnostics(uint32_t PcdConn, uint32_t Code, uint32_t Count, const char *lpParams, uint32_t *lpResult)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    if (Code > 3) return SimDone(c, PCD_BADPARM);
    uint32_t values[] = { c->stats.requestCount, c->stats.errorCount, c->stats.retryCount, c->stats.lastStatusCode };
    *lpResult = values[Code];
    SimUnlock();
    return PCD_OK;
}

int PcdGetComStatus(uint32_t PcdConn)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    int status = c ? (int)c->stats.lastStatusCode : PCD_NOTOPEN;
    SimUnlock();
    return status;
}

const char *PcdMessage(uint32_t Status)
{
    static const struct { uint32_t code; const char *text; } messages[] = {
        { 0, "OK" }, { 1, "Request refused (NAK)" }, { 3, "Checksum error" }, { 4, "Invalid response" },
        { 5, "P800 connection" }, { 6, "No response" }, { 7, "No response (2)" }, { 8, "No carrier (DCD)" },
        { 9, "Port in use" }, { 10, "Bad parameter" }, { 11, "Verify error" }, { 12, "Out of memory" },
        { 13, "Wrong CPU" }, { 14, "No such CPU" }, { 15, "Program is in flash" }, { 16, "Differences found" },
        { 17, "Cannot open file" }, { 18, "Write error" }, { 19, "Read error" }, { 20, "Bad file" },
        { 21, "Checksum error in file" }, { 22, "Bad header" }, { 23, "Code too large" }, { 24, "Text too large" },
        { 25, "Extension memory too large" }, { 26, "Not initialised" }, { 27, "EPROM" }, { 28, "Cancelled" },
        { 29, "Not defined" }, { 30, "Controller is running" }, { 31, "No program" }, { 32, "Special" },
        { 34, "Extension memory cannot be changed" }, { 35, "Connection not open" }, { 36, "Transmit error" },
        { 37, "Port busy" }, { 40, "Locked" }, { 44, "Internal error" }, { 45, "Not supported" },
        { 46, "Already defined" }, { 47, "Extended header error" }, { 48, "Bad password" },
        { 49, "Extended header checksum error" }, { 50, "Wrong station" }, { 51, "Wrong firmware" },
        { 52, "No parity mode" }, { 54, "No RTS/CTS" }, { 55, "Wrong controller type" }, { 56, "SQL error" },
        { 63, "Internal data error" }, { 64, "Exception" }, { 65, "Password required" }, { 67, "No timeout" },
        { 68, "No driver" }, { 69, "Bus error (E)" }, { 70, "Bus error (A)" }, { 71, "FDL SAP error" },
        { 72, "Block checksum error" }, { 73, "Block transfer aborted" }, { 74, "Block out of sequence" },
        { 75, "Buffer too small" }, { 76, "Syntax error" },
    };
    static char unknown[40];
    for (size_t i = 0; i < sizeof messages / sizeof messages[0]; i++)
        if (messages[i].code == Status) return messages[i].text;
    snprintf(unknown, sizeof unknown, "Status %u", Status);
    return unknown;
}

const char *PcdGetComStatusString(uint32_t PcdConn)
{
    return PcdMessage(PcdGetComStatus(PcdConn));
}

/* ---- web server: packet 0 of a request id (RID) carries the HTTP request; every call then returns the next piece
   of the answer, dest[0] = packet number, and an empty answer (size 0) ends it. AID = the RID answered. ---- */

static unsigned char *webAnswer(const unsigned char *req, uint32_t size, size_t *len)
{
    char path[1024], root[768], file[2048];
    const char *env = getenv("SCOMM_WEBROOT");
    Dl_info info;
    if (env) snprintf(root, sizeof root, "%s", env);
    else {
        dladdr((void *)webAnswer, &info);
        snprintf(root, sizeof root, "%s", info.dli_fname);
        char *slash = strrchr(root, '/');
        strcpy(slash ? slash : root, slash ? "/www" : "www");
    }
    const unsigned char *sp = memchr(req, ' ', size), *end;
    size_t n = 0;
    if (sp) {
        for (end = sp + 1; end < req + size && *end != ' ' && *end != '\r' && *end != '\n' && *end != '?'; end++) ;
        n = (size_t)(end - sp - 1) < sizeof path - 1 ? (size_t)(end - sp - 1) : sizeof path - 1;
        memcpy(path, sp + 1, n);
    }
    path[n] = 0;
    snprintf(file, sizeof file, "%s%s%s", root, path[0] == '/' ? "" : "/", path);
    if (n && path[n - 1] == '/') strncat(file, "index.html", sizeof file - strlen(file) - 1);
    FILE *f = strstr(path, "..") ? NULL : fopen(file, "rb");
    long body = -1;
    if (f && fseek(f, 0, SEEK_END) == 0) body = ftell(f);
    char head[128];
    int headLen = body >= 0 ? snprintf(head, sizeof head, "HTTP/1.0 200 OK\r\nContent-Length: %ld\r\n\r\n", body)
                            : snprintf(head, sizeof head, "HTTP/1.0 404 Not Found\r\nContent-Length: 0\r\n\r\n");
    unsigned char *answer = malloc(headLen + (body > 0 ? body : 0) + 1);
    memcpy(answer, head, headLen);
    *len = headLen;
    if (body > 0) {
        fseek(f, 0, SEEK_SET);
        *len += fread(answer + headLen, 1, body, f);
    }
    if (f) fclose(f);
    return answer;
}

int PcdWebServerSComm(uint32_t PcdConn, uint32_t RidNumber, uint32_t PackN, const unsigned char *lpSrcData,
                      uint32_t SrcSize, uint32_t *lpAidNumber, unsigned char *lpDestData, uint32_t *lpDestSize)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    WebSession *s = NULL, *freeSlot = NULL;
    for (int i = 0; i < WEB_SESSIONS; i++) {
        if (web[i].used && web[i].conn == PcdConn && web[i].rid == RidNumber) s = &web[i];
        if (!web[i].used && !freeSlot) freeSlot = &web[i];
    }
    if (PackN == 0) {
        if (!lpSrcData || SrcSize == 0) return SimDone(c, PCD_BADPARM);
        if (s) free(s->data);
        else if (!(s = freeSlot)) return SimDone(c, PCD_COMBUSY);
        s->used = 1; s->conn = PcdConn; s->rid = RidNumber; s->next = 0; s->sent = 0;
        s->data = webAnswer(lpSrcData, SrcSize, &s->len);
    }
    if (!s || PackN != s->next) return SimDone(c, PCD_BLKSEQ);
    if (*lpDestSize < 2) return SimDone(c, PCD_BADPARM);
    size_t n = s->len - s->sent < *lpDestSize - 1 ? s->len - s->sent : *lpDestSize - 1;
    *lpAidNumber = RidNumber;
    if (n == 0) {
        *lpDestSize = 0;
        free(s->data);
        s->used = 0;
    } else {
        lpDestData[0] = (unsigned char)PackN;
        memcpy(lpDestData + 1, s->data + s->sent, n);
        *lpDestSize = n + 1;
        s->sent += n;
        s->next++;
    }
    return SimDone(c, PCD_OK);
}
