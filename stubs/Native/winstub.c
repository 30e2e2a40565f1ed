/* Stand-in for the two Windows calls the program makes (Shell32's SHGetKnownFolderPath,
 * kernel32's GlobalMemoryStatus), mapped to those DLL names by Assembly-CSharp.dll.config.
 * The folder asked for is always the Downloads folder ($HOME/Downloads); memory comes from
 * /proc/meminfo. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Answers $HOME/Downloads as a UTF-16 string allocated with malloc (Mono's FreeCoTaskMem is free). */
int SHGetKnownFolderPath(const void *rfid, uint32_t flags, void *token, uint16_t **path)
{
    const char *home = getenv("HOME");
    *path = NULL;
    if (home == NULL || *home == 0)
        return (int)0x80004005; /* E_FAIL */
    size_t len = strlen(home) + sizeof "/Downloads";
    char *s = malloc(len);
    uint16_t *out = malloc(len * sizeof(uint16_t));
    snprintf(s, len, "%s/Downloads", home);
    size_t n = 0;
    for (size_t i = 0; s[i]; n++)
    {
        uint32_t c = (unsigned char)s[i++];
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && s[i])
            c = (c << 6) | (s[i++] & 0x3F);
        if (c >= 0x10000)
        {
            c -= 0x10000;
            out[n++] = 0xD800 | (c >> 10);
            c = 0xDC00 | (c & 0x3FF);
        }
        out[n] = (uint16_t)c;
    }
    out[n] = 0;
    free(s);
    *path = out;
    return 0;
}

typedef struct
{
    uint32_t dwLength, dwMemoryLoad;
    uint64_t dwTotalPhys, dwAvailPhys, dwTotalPageFile, dwAvailPageFile, dwTotalVirtual, dwAvailVirtual;
} MEMORY_INFO;

static uint64_t meminfo(const char *name)
{
    char line[128];
    unsigned long long kb = 0;
    size_t n = strlen(name);
    FILE *f = fopen("/proc/meminfo", "r");
    if (f == NULL)
        return 0;
    while (fgets(line, sizeof line, f))
        if (strncmp(line, name, n) == 0 && line[n] == ':')
        {
            sscanf(line + n + 1, "%llu", &kb);
            break;
        }
    fclose(f);
    return (uint64_t)kb * 1024;
}

/* Physical memory: MemTotal and MemAvailable; the page file: memory and swap together. */
void GlobalMemoryStatus(MEMORY_INFO *mi)
{
    memset(mi, 0, sizeof *mi);
    mi->dwLength = sizeof *mi;
    mi->dwTotalPhys = meminfo("MemTotal");
    mi->dwAvailPhys = meminfo("MemAvailable");
    mi->dwTotalPageFile = mi->dwTotalPhys + meminfo("SwapTotal");
    mi->dwAvailPageFile = mi->dwAvailPhys + meminfo("SwapFree");
    if (mi->dwTotalPhys > 0)
        mi->dwMemoryLoad = (uint32_t)(100 - mi->dwAvailPhys * 100 / mi->dwTotalPhys);
}
