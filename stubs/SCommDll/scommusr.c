/* Stand-in for the vendor's native SComm user library SCommUsr52.dll: program download, upload and compare
   against the program image of the simulated controller in SCommDll52.dll (scommdll.c), and the data blocks
   (write, read, size with CRC-32, delete). Built as a shared library named SCommUsr52.dll, linked against
   SCommDll52.dll so that both work on the same controller. */
#include "scommsim.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define PCD_NOSTOP 0x0200
#define PCD_NORUN 0x0400
#define PCDBLOCKSTATUSEND 3

static unsigned char *readFile(const char *name, size_t *len)
{
    FILE *f = name ? fopen(name, "rb") : NULL;
    unsigned char *data = NULL;
    long size;
    if (!f) return NULL;
    if (fseek(f, 0, SEEK_END) == 0 && (size = ftell(f)) >= 0 && (data = malloc(size + 1)) != NULL) {
        fseek(f, 0, SEEK_SET);
        *len = fread(data, 1, size, f);
    }
    fclose(f);
    return data;
}

/* loads the file as the CPU's program: stops the CPU (PCD_NOSTOP: refuses a running one) and restarts it
   unless PCD_NORUN is set */
int PcdDownload(uint32_t PcdConn, const char *lpszFileName, uint32_t Cpu, uint32_t Control, void *hCallbackWnd)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    uint32_t *state = SimCpuStatus(Cpu);
    if (!state) return SimDone(c, PCD_BADPARM);
    if ((Control & PCD_NOSTOP) && *state == PCD_RUN) return SimDone(c, PCD_RUNNING);
    size_t len = 0;
    unsigned char *data = readFile(lpszFileName, &len);
    if (!data) return SimDone(c, PCD_CANTOPEN);
    if (len == 0) { free(data); return SimDone(c, PCD_BADFILE); }
    *state = PCD_STOP;
    int status = SimSetProgram(Cpu, data, len);
    free(data);
    if (!(Control & PCD_NORUN)) *state = PCD_RUN;
    return SimDone(c, status);
}

int PcdUpload(uint32_t PcdConn, uint32_t Cpu, const char *lpszFilename, uint32_t Control, void *hCallbackWnd)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    size_t len = 0;
    const unsigned char *image = SimProgram(Cpu, &len);
    if (!SimCpuStatus(Cpu)) return SimDone(c, PCD_BADPARM);
    if (!image) return SimDone(c, PCD_NOTPROG);
    FILE *f = fopen(lpszFilename, "wb");
    if (!f) return SimDone(c, PCD_CANTOPEN);
    int ok = fwrite(image, 1, len, f) == len;
    ok = fclose(f) == 0 && ok;
    return SimDone(c, ok ? PCD_OK : PCD_WRERROR);
}

/* PCD_DIFF when the file is not the CPU's program */
int PcdCompare(uint32_t PcdConn, uint32_t Cpu, const char *lpszFileName)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    size_t len = 0, fileLen = 0;
    const unsigned char *image = SimProgram(Cpu, &len);
    if (!SimCpuStatus(Cpu)) return SimDone(c, PCD_BADPARM);
    if (!image) return SimDone(c, PCD_NOTPROG);
    unsigned char *data = readFile(lpszFileName, &fileLen);
    if (!data) return SimDone(c, PCD_CANTOPEN);
    int same = fileLen == len && memcmp(data, image, len) == 0;
    free(data);
    return SimDone(c, same ? PCD_OK : PCD_DIFF);
}

/* ---- data blocks ---- */

int PcdWRBData(uint32_t PcdConn, uint32_t blockType, uint32_t blockNumber, uint32_t blockAddress, uint32_t dataSize,
               const unsigned char *lpData, uint32_t cookie, RWPCDBLOCK_NOTIFY notify)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    uint32_t *size;
    unsigned char **data = SimBlock(blockType, blockNumber, &size, 1);
    if (blockAddress + dataSize > *size) {
        unsigned char *grown = realloc(*data, blockAddress + dataSize);
        if (!grown) return SimDone(c, PCD_BADPARM);
        memset(grown + *size, 0, blockAddress + dataSize - *size);
        *data = grown;
        *size = blockAddress + dataSize;
    }
    memcpy(*data + blockAddress, lpData, dataSize);
    if (notify) notify(*data + blockAddress, dataSize, cookie, PCDBLOCKSTATUSEND);
    return SimDone(c, PCD_OK);
}

/* reads up to *lpDataSize bytes from blockAddress on; *lpDataSize is set to the count read */
int PcdRDBData(uint32_t PcdConn, uint32_t blockType, uint32_t blockNumber, uint32_t blockAddress, uint32_t *lpDataSize,
               unsigned char *lpData, uint32_t cookie, RWPCDBLOCK_NOTIFY notify)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    uint32_t *size;
    unsigned char **data = SimBlock(blockType, blockNumber, &size, 0);
    if (!data) return SimDone(c, PCD_NOTDEF);
    if (blockAddress > *size) return SimDone(c, PCD_BADPARM);
    uint32_t n = *size - blockAddress < *lpDataSize ? *size - blockAddress : *lpDataSize;
    memcpy(lpData, *data + blockAddress, n);
    *lpDataSize = n;
    if (notify) notify(lpData, n, cookie, PCDBLOCKSTATUSEND);
    return SimDone(c, PCD_OK);
}

int PcdBDataSize(uint32_t PcdConn, uint32_t blockType, uint32_t blockNumber, uint32_t *lpSize, uint32_t *lpCrc32)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    uint32_t *size;
    unsigned char **data = SimBlock(blockType, blockNumber, &size, 0);
    if (!data) return SimDone(c, PCD_NOTDEF);
    uint32_t crc = 0xFFFFFFFFu;
    for (uint32_t i = 0; i < *size; i++) {
        crc ^= (*data)[i];
        for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
    }
    *lpSize = *size;
    *lpCrc32 = ~crc;
    return SimDone(c, PCD_OK);
}

int PcdBDataDelete(uint32_t PcdConn, uint32_t blockType, uint32_t blockNumber, uint32_t cookie, RWPCDBLOCK_NOTIFY notify)
{
    SimLock();
    SimConn *c = SimConnOf(PcdConn);
    if (!c) return SimDone(NULL, PCD_NOTOPEN);
    return SimDone(c, SimBlockDelete(blockType, blockNumber));
}
