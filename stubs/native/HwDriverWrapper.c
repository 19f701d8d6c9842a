/* Stand-in for HwDriverWrapper.dll, the native host link of the driver-version query worker: the host's IPC
   channel is this process's stdin/stdout. Once both callbacks are registered, each stdin line
   "<dll path><TAB><driver name>" goes to the query callback and ReplyQueryResult writes the reply as one stdout
   line; at the end of input the quit callback runs. VerifyCaller accepts the caller; Log writes to stderr. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include "utf16.h"

typedef struct { const uint16_t *dllpath; const uint16_t *driverName; } QueryPara;
typedef void (*QueryDriverMessageCallback)(QueryPara para);
typedef void (*QuitMessageCallback)(void);

static QueryDriverMessageCallback on_query;
static QuitMessageCallback on_quit;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int host_started;

static void *host(void *unused)
{
    char line[4096];
    (void)unused;
    while (fgets(line, sizeof line, stdin)) {
        line[strcspn(line, "\r\n")] = 0;
        char *tab = strchr(line, '\t');
        if (!tab) continue;
        *tab = 0;
        uint16_t *path = utf8_to_utf16(line), *name = utf8_to_utf16(tab + 1);
        QueryPara para = { path, name };
        on_query(para);
        free(path);
        free(name);
    }
    on_quit();
    return NULL;
}

static int start_host_when_ready(void)
{
    pthread_t thread;
    int ok = 1;
    pthread_mutex_lock(&lock);
    if (on_query && on_quit && !host_started) {
        host_started = 1;
        ok = pthread_create(&thread, NULL, host, NULL) == 0;
        if (ok) pthread_detach(thread);
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int VerifyCaller(void)
{
    return 1;
}

int RegisterQueryDriverMessageCallback(QueryDriverMessageCallback callback)
{
    on_query = callback;
    return start_host_when_ready();
}

int RegisterQuitMessageCallback(QuitMessageCallback callback)
{
    on_quit = callback;
    return start_host_when_ready();
}

void ReplyQueryResult(const uint16_t *driverVersion)
{
    char *text = utf16_to_utf8(driverVersion);
    printf("%s\n", text);
    fflush(stdout);
    free(text);
}

void Log(int level, const uint16_t *message) { log_utf16(level, message); }

void StopLogger(void)
{
    fflush(stderr);
}
