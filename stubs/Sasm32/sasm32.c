/* Stand-in for Sasm32.dll, the assembler library of the PG5 build, for the one call 013 AllocatedMedia makes:
   PcdGetAutoSeg, which reads the automatic allocation segments (the media the build allocated) from the program file
   <device>.pcd the build writes beside the device. The build is not had here, so <device>.pcd stands for the built
   program as a plain text file, one automatic segment a line:
       <type> <start> <end> <used>
   <type> a PCD_*TYPE number of 013 SasmDllAccess.cs (0 volatile flags, 1 RAM texts, 2 RAM DBs, 3 flags, 5 registers,
   14 texts, 17 DBs, 18 timers, 19 counters, ...), then the lowest and highest address of the area and the number of
   addresses used in it, e.g. "5 0 4000 150". At most 22 lines (blank lines are skipped); the records left over get
   type 255, which is no media type. Returns 0 (iPCDSYM_OK), -1 (iPCDSYM_CANTOPEN) when the file can't be opened and
   -2 (iPCDSYM_BADFILE) at a line it can't read. Built as a shared library named Sasm32.dll; exports.ld gives the call
   the name TalbeNor.dll imports, _PcdGetAutoSeg@8. */
#include <stdint.h>
#include <stdio.h>

#define AUTOSEG_RECORDS 22
#define PCD_LASTTYPE 26
#define PCDSYM_OK 0
#define PCDSYM_CANTOPEN -1
#define PCDSYM_BADFILE -2

typedef struct
{
    uint8_t Type;
    uint8_t Spare;
    uint16_t Start;
    uint16_t End;
    uint16_t Used;
} PCDAUTOSEGREC;

int PcdGetAutoSeg(const char *pcdFileName, PCDAUTOSEGREC *autoSeg)
{
    FILE *file = fopen(pcdFileName, "r");
    if (file == NULL)
        return PCDSYM_CANTOPEN;
    for (int i = 0; i < AUTOSEG_RECORDS; i++)
        autoSeg[i] = (PCDAUTOSEGREC){ 255, 0, 0, 0, 0 };
    char line[256], rest[2];
    int n = 0, result = PCDSYM_OK;
    while (result == PCDSYM_OK && fgets(line, sizeof line, file) != NULL)
    {
        unsigned type, start, end, used;
        if (sscanf(line, " %1s", rest) != 1)
            continue;
        if (n == AUTOSEG_RECORDS || sscanf(line, "%u %u %u %u %1s", &type, &start, &end, &used, rest) != 4
            || type > PCD_LASTTYPE || start > 0xFFFF || end > 0xFFFF || used > 0xFFFF)
            result = PCDSYM_BADFILE;
        else
            autoSeg[n++] = (PCDAUTOSEGREC){ (uint8_t)type, 0, (uint16_t)start, (uint16_t)end, (uint16_t)used };
    }
    fclose(file);
    return result;
}
