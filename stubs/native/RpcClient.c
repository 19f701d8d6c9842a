/* Stand-in for RpcClient.dll, the client of the audio service (speaker, headphone and microphone modes,
   auditions, peer noise reduction, remote share, microphone auto volume, privacy consent). The service
   keeps each value it is sent; when STANDIN_STATE names a file the values are kept there as
   "name value" lines, so they outlive the process as the service's do and can be read back. Calls with a
   handle that RpcClientInitialize did not hand out answer ERROR_INVALID_HANDLE (6); 0 is success. Each
   call is appended to the file named by STANDIN_TRACE when that is set. */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "trace.h"

enum { ERROR_SUCCESS = 0, ERROR_INVALID_HANDLE = 6 };

static const char *names[] = { "SampleRate", "SpeakerMode", "MicrophoneMode", "HeadphoneMode", "PeerNrStatus",
                               "AudioRemoteShareStatus", "MicrophoneAutoVolumnStatus", "SpeakerAuditionMode",
                               "MicrophoneAuditionMode", "HeadphoneAuditionMode", "AuditionOver", "PrivacyStatus" };
enum { SAMPLE_RATE, SPEAKER, MICROPHONE, HEADPHONE, PEER_NR, REMOTE_SHARE, MIC_AUTO_VOLUMN, SPEAKER_AUDITION,
       MICROPHONE_AUDITION, HEADPHONE_AUDITION, AUDITION_OVER, PRIVACY, VALUE_COUNT };

static int32_t values[VALUE_COUNT];
static int loaded;
static int handles[64];

static void load_state(void)
{
    if (loaded) return;
    loaded = 1;
    const char *path = getenv("STANDIN_STATE");
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f) return;
    char name[64];
    int value;
    while (fscanf(f, "%63s %d", name, &value) == 2)
        for (int i = 0; i < VALUE_COUNT; i++)
            if (strcmp(name, names[i]) == 0) values[i] = value;
    fclose(f);
}

static void save_state(void)
{
    const char *path = getenv("STANDIN_STATE");
    FILE *f = path ? fopen(path, "w") : NULL;
    if (!f) return;
    for (int i = 0; i < VALUE_COUNT; i++) fprintf(f, "%s %d\n", names[i], values[i]);
    fclose(f);
}

STANDIN_TRACE_FUNCTION("RpcClient")

static int valid(void *client)
{
    intptr_t i = (intptr_t)client - 1;
    return i >= 0 && i < 64 && handles[i];
}

static int64_t set_value(const char *call, void *client, int index, int32_t value)
{
    int64_t ret = ERROR_INVALID_HANDLE;
    if (valid(client)) {
        load_state();
        values[index] = value;
        save_state();
        ret = ERROR_SUCCESS;
    }
    trace("%s(%d) = %lld", call, value, (long long)ret);
    return ret;
}

int64_t RpcClientInitialize(void **client)
{
    for (int i = 0; i < 64; i++)
        if (!handles[i]) {
            handles[i] = 1;
            *client = (void *)(intptr_t)(i + 1);
            load_state();
            trace("RpcClientInitialize() = 0");
            return ERROR_SUCCESS;
        }
    *client = NULL;
    trace("RpcClientInitialize() = %d", ERROR_INVALID_HANDLE);
    return ERROR_INVALID_HANDLE;
}

int64_t RpcClientClose(void *client)
{
    int64_t ret = ERROR_INVALID_HANDLE;
    if (valid(client)) {
        handles[(intptr_t)client - 1] = 0;
        ret = ERROR_SUCCESS;
    }
    trace("RpcClientClose() = %lld", (long long)ret);
    return ret;
}

int64_t RpcSetSampleRate(void *c, int32_t v) { return set_value("RpcSetSampleRate", c, SAMPLE_RATE, v); }
int64_t SetSpeakerMode(void *c, int32_t v) { return set_value("SetSpeakerMode", c, SPEAKER, v); }
int64_t SetMicrophoneMode(void *c, int32_t v) { return set_value("SetMicrophoneMode", c, MICROPHONE, v); }
int64_t SetHeadphoneMode(void *c, int32_t v) { return set_value("SetHeadphoneMode", c, HEADPHONE, v); }
int64_t SetPeerNrStatus(void *c, int32_t v) { return set_value("SetPeerNrStatus", c, PEER_NR, v); }
int64_t SetAudioRemoteShareStatus(void *c, int32_t v) { return set_value("SetAudioRemoteShareStatus", c, REMOTE_SHARE, v); }
int64_t SetMicrophoneAutoVolumnStatus(void *c, int32_t v) { return set_value("SetMicrophoneAutoVolumnStatus", c, MIC_AUTO_VOLUMN, v); }
int64_t SetSpeakerAuditionMode(void *c, int32_t v) { return set_value("SetSpeakerAuditionMode", c, SPEAKER_AUDITION, v); }
int64_t SetMicrophoneAuditionMode(void *c, int32_t v) { return set_value("SetMicrophoneAuditionMode", c, MICROPHONE_AUDITION, v); }
int64_t SetHeadphoneAuditionMode(void *c, int32_t v) { return set_value("SetHeadphoneAuditionMode", c, HEADPHONE_AUDITION, v); }
int64_t NotifyAuditionOver(void *c) { return set_value("NotifyAuditionOver", c, AUDITION_OVER, 1); }
int64_t SetPrivacyStatus(void *c, int32_t v) { return set_value("SetPrivacyStatus", c, PRIVACY, v); }
