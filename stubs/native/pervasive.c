/* Stand-in for the Pervasive DTI client library (w3dbav78.dll): the engine of this machine,
   whose databases are the folders of $PSQL_STANDIN_DIR (one folder per database, named in lower
   case; names are reported in upper case). */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

#if defined(__i386__)
#define API __attribute__((stdcall))
#else
#define API
#endif

#define FAIL 1
static char **names;
static unsigned count;

/* $PSQL_STANDIN_DIR/<name in lower case> */
static int db_folder(const char *db, char *out, size_t n)
{
    const char *root = getenv("PSQL_STANDIN_DIR");
    if (!root || !db || !*db || snprintf(out, n, "%s/%s", root, db) >= (int)n) return 0;
    for (char *p = out + strlen(root); *p; p++) *p = tolower((unsigned char)*p);
    return 1;
}

/* Copies s into buf of *size bytes; *size becomes the length s needs. */
static short give(const char *s, uint32_t *size, char *buf)
{
    uint32_t need = strlen(s) + 1, have = *size;
    *size = need;
    if (need > have) return FAIL;
    memcpy(buf, s, need);
    return 0;
}

API short PvStart(int reserved) { return 0; }
API short PvStop(int reserved) { return 0; }

API short PvConnectServer(const char *server, const char *user, const char *pwd, intptr_t *hCon)
{
    char host[256] = "";
    gethostname(host, sizeof host - 1);
    if (!server || (strcasecmp(server, "localhost") && strcasecmp(server, host))) return FAIL; /* not reachable */
    *hCon = 1;
    return 0;
}

API short PvDisconnect(intptr_t hCon) { return 0; }

static int by_name(const void *a, const void *b) { return strcmp(*(char **)a, *(char **)b); }

API short PvFreeDbNamesData(intptr_t hCon)
{
    while (count) free(names[--count]);
    free(names);
    names = NULL;
    return 0;
}

API short PvGetDbNamesData(intptr_t hCon, uint32_t *pCount)
{
    const char *root = getenv("PSQL_STANDIN_DIR");
    DIR *d = root ? opendir(root) : NULL;
    struct dirent *e;
    char path[4096];
    struct stat st;
    if (!d) return FAIL;
    PvFreeDbNamesData(hCon);
    while ((e = readdir(d)))
    {
        snprintf(path, sizeof path, "%s/%s", root, e->d_name);
        if (e->d_name[0] == '.' || stat(path, &st) || !S_ISDIR(st.st_mode)) continue;
        names = realloc(names, (count + 1) * sizeof *names);
        names[count] = strdup(e->d_name);
        for (char *p = names[count++]; *p; p++) *p = toupper((unsigned char)*p);
    }
    closedir(d);
    qsort(names, count, sizeof *names, by_name);
    *pCount = count;
    return 0;
}

API short PvGetDbName(intptr_t hCon, uint32_t sequence, uint32_t *pBufSize, char *dbName)
{
    if (sequence < 1 || sequence > count) return FAIL;
    return give(names[sequence - 1], pBufSize, dbName);
}

API short PvGetDbDictionaryPath(intptr_t hCon, const char *dbName, uint32_t *pBufSize, char *dictPath)
{
    char path[4096];
    struct stat st;
    if (!db_folder(dbName, path, sizeof path) || stat(path, &st) || !S_ISDIR(st.st_mode)) return FAIL;
    return give(path, pBufSize, dictPath);
}

API short PvGetServerName(intptr_t hCon, uint32_t *pBufSize, char *serverName)
{
    char host[256] = "";
    gethostname(host, sizeof host - 1);
    return give(host, pBufSize, serverName);
}

/* The client runs on the engine's machine and reads its paths as they are, so the engine reports
   itself as a server ('S') of a type other than Unix (4), whose paths would be taken for shares. */
API short PvGetEngineInformation(intptr_t hCon, char *sc, uint32_t *apiVer, uint32_t *major, uint32_t *minor, uint32_t *serverClientType)
{
    *sc = 'S'; /* first byte only: the managed char may be one or two bytes */
    *apiVer = 1;
    *major = 1;
    *minor = 0;
    *serverClientType = 1;
    return 0;
}

/* Registers dbName for the data folder dictPath: the database folder is made, or links to dictPath. */
API short PvCreateDatabase(intptr_t hCon, const char *dbName, const char *dictPath, const char *dataPath, uint32_t dbFlags)
{
    char path[4096];
    if (!db_folder(dbName, path, sizeof path)) return FAIL;
    if (!dictPath || !*dictPath || !strcmp(dictPath, path)) return mkdir(path, 0777) ? FAIL : 0;
    return symlink(dictPath, path) ? FAIL : 0;
}

/* No ODBC here: a data source name has nothing to register with. */
API short PvCreateDSN(intptr_t hCon, const char *dsnName, const char *dsnDesc, const char *dsnDBQ, uint32_t openMode) { return 0; }
API short PvDeleteDSN(intptr_t hCon, const char *dsnName) { return 0; }
