/* Stand-in for the Windows system DLLs kernel32, shell32 and shlwapi, which do not exist on Linux: the calls that
   024 SCommWrapper makes, mapped to this library by Mono's dllmap (ElveRoSCommWrapper.dll.config) and doing their
   work with Linux means: LoadLibrary/GetProcAddress with dlopen/dlsym, Get/WritePrivateProfileString on an .ini
   file (UTF-16 strings, as CharSet.Unicode passes them), SHGetFolderPath, PathCombine and PathIsRoot on '/' paths. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

void *LoadLibrary(const char *lpFileName) { return dlopen(lpFileName, RTLD_NOW); }

void *GetProcAddress(void *hModule, const char *lpProcName) { return dlsym(hModule, lpProcName); }

/* ---- .ini files ---- */

static char *toUtf8(const uint16_t *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(3 * n + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint16_t c = s[i];
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* copies s into the UTF-16 buffer of size chars, cut to fit; returns the chars copied */
static int toUtf16(const char *s, uint16_t *out, int size)
{
    int n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && n < size - 1) {
        if (*p < 0x80) out[n++] = *p++;
        else if ((*p & 0xE0) == 0xC0 && p[1]) { out[n++] = (*p & 0x1F) << 6 | (p[1] & 0x3F); p += 2; }
        else if ((*p & 0xF0) == 0xE0 && p[1] && p[2]) { out[n++] = (*p & 0x0F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F); p += 3; }
        else p++;
    }
    if (size > 0) out[n] = 0;
    return n;
}

static char *trim(char *s)
{
    while (*s == ' ' || *s == '\t') s++;
    char *e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n')) *--e = 0;
    return s;
}

/* the section name of a "[name]" line (in place), or NULL */
static char *sectionOf(char *line)
{
    char *s = trim(line), *e;
    if (*s != '[' || !(e = strchr(s, ']'))) return NULL;
    *e = 0;
    return trim(s + 1);
}

/* the value of a "key=value" line (in place) when its key is key, or NULL */
static char *valueOf(char *line, const char *key)
{
    char *eq = strchr(line, '=');
    if (!eq) return NULL;
    *eq = 0;
    int match = strcasecmp(trim(line), key) == 0;
    *eq = '=';
    return match ? trim(eq + 1) : NULL;
}

int GetPrivateProfileString(const uint16_t *lpAppName, const uint16_t *lpKeyName, const uint16_t *lpDefault,
                            uint16_t *lpReturnedString, int nSize, const uint16_t *lpFileName)
{
    char *app = toUtf8(lpAppName), *key = toUtf8(lpKeyName), *def = toUtf8(lpDefault), *file = toUtf8(lpFileName);
    char line[1024], *found = NULL;
    int inSection = 0;
    FILE *f = file && app && key ? fopen(file, "r") : NULL;
    while (f && !found && fgets(line, sizeof line, f)) {
        char copy[1024], *name;
        strcpy(copy, line);
        if ((name = sectionOf(copy)) != NULL) inSection = strcasecmp(name, app) == 0;
        else if (inSection) found = valueOf(line, key);
    }
    int n = toUtf16(found ? found : def ? def : "", lpReturnedString, nSize);
    if (f) fclose(f);
    free(app); free(key); free(def); free(file);
    return n;
}

/* sets key=value in the section (a NULL value removes the key, a NULL key the whole section) */
int WritePrivateProfileString(const uint16_t *lpAppName, const uint16_t *lpKeyName, const uint16_t *lpString,
                              const uint16_t *lpFileName)
{
    char *app = toUtf8(lpAppName), *key = toUtf8(lpKeyName), *value = toUtf8(lpString), *file = toUtf8(lpFileName);
    char line[1024], copy[1024], *lines[4096], *name;
    int n = 0, start = -1, end = -1, at = -1, ok = 0;
    FILE *f = app && file ? fopen(file, "r") : NULL;
    while (f && n < 4096 && fgets(line, sizeof line, f)) {
        strcpy(copy, line);
        if ((name = sectionOf(copy)) != NULL) {
            if (start >= 0 && end < 0) end = n;
            if (start < 0 && strcasecmp(name, app) == 0) start = n;
        } else if (start >= 0 && end < 0 && key && at < 0 && valueOf(copy, key)) at = n;
        lines[n++] = strdup(trim(line));
    }
    if (f) fclose(f);
    if (start >= 0 && end < 0) end = n;
    FILE *out = app && file ? fopen(file, "w") : NULL;
    for (int i = 0; out && i <= n; i++) {
        if (i == end && key && value && at < 0) fprintf(out, "%s=%s\n", key, value);
        if (i == n) break;
        if (start >= 0 && !key && i >= start && i < end) continue;
        if (i == at) { if (value) fprintf(out, "%s=%s\n", key, value); continue; }
        fprintf(out, "%s\n", lines[i]);
    }
    if (out && start < 0 && key && value) fprintf(out, "[%s]\n%s=%s\n", app, key, value);
    if (out) ok = fclose(out) == 0;
    for (int i = 0; i < n; i++) free(lines[i]);
    free(app); free(key); free(value); free(file);
    return ok;
}

/* ---- shell folders and paths ---- */

#define CSIDL_LOCAL_APPDATA 0x001c
#define CSIDL_COMMON_APPDATA 0x0023
#define CSIDL_COMMON_DOCUMENTS 0x002e

uint32_t SHGetFolderPath(void *hwndOwner, int nFolder, void *hToken, uint32_t dwFlags, char *pszPath)
{
    const char *home = getenv("HOME");
    switch (nFolder & 0xff) {
    case CSIDL_COMMON_APPDATA: strcpy(pszPath, "/usr/share"); return 0;
    case CSIDL_COMMON_DOCUMENTS: strcpy(pszPath, "/usr/share/Documents"); return 0;
    case CSIDL_LOCAL_APPDATA: snprintf(pszPath, 260, "%s/.local/share", home ? home : ""); return 0;
    }
    pszPath[0] = 0;
    return 0x80004005; /* E_FAIL */
}

int PathIsRoot(const char *path) { return path && strcmp(path, "/") == 0; }

/* joins the two paths (the second alone when it is absolute) and resolves "." and ".." parts */
int PathCombine(char *outPath, const char *file1, const char *file2)
{
    char joined[4096], *parts[512], *save;
    int n = 0;
    if (!file1 && !file2) return 0;
    if (file2 && file2[0] == '/') snprintf(joined, sizeof joined, "%s", file2);
    else snprintf(joined, sizeof joined, "%s/%s", file1 ? file1 : "", file2 ? file2 : "");
    int absolute = joined[0] == '/';
    for (char *p = strtok_r(joined, "/", &save); p; p = strtok_r(NULL, "/", &save)) {
        if (strcmp(p, ".") == 0) continue;
        if (strcmp(p, "..") == 0) { if (n > 0 && strcmp(parts[n - 1], "..") != 0) n--; else if (!absolute) parts[n++] = p; }
        else if (n < 512) parts[n++] = p;
    }
    char result[4096] = "";
    if (absolute) strcpy(result, "/");
    for (int i = 0; i < n; i++) {
        if (i) strncat(result, "/", sizeof result - strlen(result) - 1);
        strncat(result, parts[i], sizeof result - strlen(result) - 1);
    }
    if (!*result) strcpy(result, ".");
    snprintf(outPath, 260, "%s", result);
    return 1;
}
