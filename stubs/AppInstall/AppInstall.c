/*
 * Stand-in for the pen maker's native AppInstall.dll, built as libAppInstall.so: installs a
 * bundle onto a pen of the pens folder ($SMARTPENS_DIR/<handle>) by copying it to bundle.bnd,
 * with progress callbacks. Only the functions the program calls; layouts follow AppInstallAPI.cs.
 */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

enum
{
    LS_INS_SUCCESS = 0,
    LS_INS_FAILED = -1,
    LS_INS_ABORT = -2,
    LS_INS_FILE_OPEN_ERROR = -4,
    LS_INS_PENCOMM_ERROR = -6,
    LS_INS_NOT_FOUND = -7,
    LS_INS_BND_INVALID = -104
};

typedef struct
{
    unsigned int Version[4];
} InsVersion;

typedef struct
{
    const char *filePath;
    const char *name;
    const char *guid;
    const char *version;
    const char *action;
    const char *fileType;
    int transferOrder;
    void *properties;
    int propertyCount;
} BundleItemInfo;

typedef struct
{
    int errorCode;
    uint64_t penId;
    BundleItemInfo itemInfo;
    const char *bundle;
    const char *group;
    uint64_t progress;
    uint64_t total;
    uint64_t itemProgress;
    uint64_t itemTotal;
    uint64_t itemStartTime;
} PenUpdateProgressCallbackInfo;

typedef struct
{
    int installModes;
    void *certs;
    int certsLen;
    const char *groupName;
} PenUpdateCfg;

typedef int (*PenUpdateProgressCallback)(int penHandle, PenUpdateProgressCallbackInfo *progressInfo, void *userData);

#define STEPS 10
#define STEP_MS 300
#define MAX_INSTALLS 64

/* The running installs, so that insAbort and insAbortAll can reach them. */
static struct
{
    int used;
    uint64_t penId;
    volatile int aborted;
} installs[MAX_INSTALLS];

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char logFile[4096];

/* Backslashes in a path are read as separators. */
static void local_path(char *dst, size_t size, const char *src)
{
    snprintf(dst, size, "%s", src);
    for (char *p = dst; *p; p++)
        if (*p == '\\')
            *p = '/';
}

static void log_line(const char *format, ...)
{
    pthread_mutex_lock(&lock);
    FILE *f = logFile[0] ? fopen(logFile, "a") : NULL;
    if (f)
    {
        time_t now = time(NULL);
        char stamp[32];
        strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
        fprintf(f, "%s ", stamp);
        va_list args;
        va_start(args, format);
        vfprintf(f, format, args);
        va_end(args);
        fputc('\n', f);
        fclose(f);
    }
    pthread_mutex_unlock(&lock);
}

int insSetupLog(int enable, const char *file, uint64_t maxSize)
{
    (void)maxSize;
    pthread_mutex_lock(&lock);
    logFile[0] = 0;
    if (enable && file)
    {
        local_path(logFile, sizeof logFile, file);
        /* Make the log's folders. */
        for (char *p = logFile + 1; *p; p++)
        {
            if (*p == '/')
            {
                *p = 0;
                mkdir(logFile, 0755);
                *p = '/';
            }
        }
    }
    pthread_mutex_unlock(&lock);
    log_line("AppInstall log started");
    return LS_INS_SUCCESS;
}

int insGetVersion(InsVersion *version, char *verText, int verLen)
{
    static const unsigned int v[4] = { 1, 0, 0, 0 };
    if (version)
        memcpy(version->Version, v, sizeof v);
    if (verText && verLen > 0)
        snprintf(verText, (size_t)verLen, "%u.%u.%u.%u", v[0], v[1], v[2], v[3]);
    return LS_INS_SUCCESS;
}

/* A readable zip: starts with a local header and has an end-of-central-directory record. */
int insVerifyBundleFile(const char *bundleFile, PenUpdateCfg *config)
{
    (void)config;
    char path[4096];
    unsigned char buf[65536 + 22];
    local_path(path, sizeof path, bundleFile ? bundleFile : "");
    FILE *f = fopen(path, "rb");
    if (!f)
        return LS_INS_BND_INVALID;

    int valid = 0;
    if (fread(buf, 1, 4, f) == 4 && memcmp(buf, "PK\3\4", 4) == 0 && fseek(f, 0, SEEK_END) == 0)
    {
        long size = ftell(f);
        long tail = size < (long)sizeof buf ? size : (long)sizeof buf;
        if (fseek(f, size - tail, SEEK_SET) == 0 && fread(buf, 1, (size_t)tail, f) == (size_t)tail)
        {
            for (long i = tail - 22; i >= 0 && !valid; i--)
                valid = memcmp(buf + i, "PK\5\6", 4) == 0;
        }
    }
    fclose(f);
    log_line("Verify %s: %s", path, valid ? "valid" : "invalid");
    return valid ? LS_INS_SUCCESS : LS_INS_BND_INVALID;
}

static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb");
    if (!in)
        return -1;
    FILE *out = fopen(to, "wb");
    if (!out)
    {
        fclose(in);
        return -1;
    }
    char buf[65536];
    size_t n;
    int rc = 0;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0)
        if (fwrite(buf, 1, n, out) != n)
            rc = -1;
    if (ferror(in))
        rc = -1;
    fclose(in);
    if (fclose(out) != 0)
        rc = -1;
    return rc;
}

/* The id= value of the pen's pen.txt; -1 when it can't be read. */
static int read_pen_id(const char *penDir, uint64_t *penId)
{
    char path[4096 + 32], line[512];
    snprintf(path, sizeof path, "%s/pen.txt", penDir);
    FILE *f = fopen(path, "r");
    if (!f)
        return -1;
    int found = 0;
    while (!found && fgets(line, sizeof line, f))
        if (strncmp(line, "id=", 3) == 0)
            found = sscanf(line + 3, "%llu", (unsigned long long *)penId) == 1;
    fclose(f);
    return found ? 0 : -1;
}

int insStartInstallFile(int *penHandle, const char *bundleFile, PenUpdateCfg *config,
                        PenUpdateProgressCallback progressCallback, void *userData)
{
    char bundle[4096], penDir[4096 + 16], target[4096 + 32];
    local_path(bundle, sizeof bundle, bundleFile ? bundleFile : "");
    FILE *f = fopen(bundle, "rb");
    if (!f)
    {
        log_line("Install: cannot open bundle %s", bundle);
        return LS_INS_FILE_OPEN_ERROR;
    }
    fclose(f);

    const char *root = getenv("SMARTPENS_DIR");
    uint64_t penId = 0;
    char rootPath[4096];
    local_path(rootPath, sizeof rootPath, root ? root : "");
    snprintf(penDir, sizeof penDir, "%s/%d", rootPath, *penHandle);
    if (!root || !*root || read_pen_id(penDir, &penId) != 0)
    {
        log_line("Install: pen %d is not docked", *penHandle);
        return LS_INS_PENCOMM_ERROR;
    }

    pthread_mutex_lock(&lock);
    int slot = 0;
    while (slot < MAX_INSTALLS && installs[slot].used)
        slot++;
    if (slot < MAX_INSTALLS)
    {
        installs[slot].used = 1;
        installs[slot].penId = penId;
        installs[slot].aborted = 0;
    }
    pthread_mutex_unlock(&lock);
    if (slot == MAX_INSTALLS)
        return LS_INS_FAILED;

    const char *name = strrchr(bundle, '/') ? strrchr(bundle, '/') + 1 : bundle;
    PenUpdateProgressCallbackInfo info;
    memset(&info, 0, sizeof info);
    info.errorCode = LS_INS_SUCCESS;
    info.penId = penId;
    info.itemInfo.filePath = bundle;
    info.itemInfo.name = name;
    info.itemInfo.guid = "";
    info.itemInfo.version = "";
    info.itemInfo.action = "install";
    info.itemInfo.fileType = "bundle";
    info.bundle = bundle;
    info.group = config && config->groupName ? config->groupName : "";
    info.total = STEPS;
    info.itemTotal = STEPS;
    info.itemStartTime = (uint64_t)time(NULL);
    log_line("Install %s on pen %llu (handle %d)", bundle, (unsigned long long)penId, *penHandle);

    int rc = LS_INS_SUCCESS;
    for (int step = 1; step <= STEPS; step++)
    {
        if (installs[slot].aborted)
        {
            rc = LS_INS_ABORT;
            break;
        }
        usleep(STEP_MS * 1000);
        info.progress = step;
        info.itemProgress = step;
        if (progressCallback)
            progressCallback(*penHandle, &info, userData);
    }

    if (rc == LS_INS_SUCCESS && installs[slot].aborted)
        rc = LS_INS_ABORT;
    if (rc == LS_INS_SUCCESS)
    {
        snprintf(target, sizeof target, "%s/bundle.bnd", penDir);
        if (copy_file(bundle, target) != 0)
            rc = LS_INS_PENCOMM_ERROR;
    }
    log_line("Install on pen %llu: result %d", (unsigned long long)penId, rc);

    pthread_mutex_lock(&lock);
    installs[slot].used = 0;
    pthread_mutex_unlock(&lock);
    return rc;
}

/* Aborts the running installs of a pen id; LS_INS_NOT_FOUND when none runs. */
int insAbort(uint64_t penId)
{
    int found = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_INSTALLS; i++)
    {
        if (installs[i].used && installs[i].penId == penId)
        {
            installs[i].aborted = 1;
            found = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    log_line("Abort pen %llu%s", (unsigned long long)penId, found ? "" : ": no install running");
    return found ? LS_INS_SUCCESS : LS_INS_NOT_FOUND;
}

int insAbortAll(void)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_INSTALLS; i++)
        if (installs[i].used)
            installs[i].aborted = 1;
    pthread_mutex_unlock(&lock);
    log_line("Abort all");
    return LS_INS_SUCCESS;
}
