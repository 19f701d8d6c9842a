/* Stand-in for PriteRaTrans.dll, the sound features' link to the audio driver and the message center:
   the machine's answers come from settings: sound feature support IsSupportBridaFen = STANDIN_SOUND_SUPPORT
   (0 none, 1 full, other values the substitute feature set; default 1), China model IsSupportChina =
   STANDIN_CHINA_MODEL (default 0), no headphone jack IsNoHeadphoneJack = STANDIN_NO_HEADPHONE_JACK
   (default 0); the privacy statement link is STANDIN_PRIVACY_LINK (else "about:blank"). Messages
   sent with SendDataToSmartSound reach the callback registered in this process; the message center
   never asks to quit. Each call is appended to the file named by STANDIN_TRACE when that is set. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "trace.h"

typedef void (*recv_data_callback)(const char *message);
typedef void (*quit_callback)(void);

static recv_data_callback recv_data;
static quit_callback quit;

STANDIN_TRACE_FUNCTION("PriteRaTrans")

static int setting(const char *call, const char *name, int fallback)
{
    const char *v = getenv(name);
    int value = v && *v ? atoi(v) : fallback;
    trace("%s() = %d", call, value);
    return value;
}

int IsSupportBridaFen(void) { return setting("IsSupportBridaFen", "STANDIN_SOUND_SUPPORT", 1); }
int IsSupportChina(void) { return setting("IsSupportChina", "STANDIN_CHINA_MODEL", 0); }
int IsNoHeadphoneJack(void) { return setting("IsNoHeadphoneJack", "STANDIN_NO_HEADPHONE_JACK", 0); }

char *GetPrivacyStatementLink(void)
{
    const char *link = getenv("STANDIN_PRIVACY_LINK");
    trace("GetPrivacyStatementLink()");
    return strdup(link ? link : "about:blank");
}

void DeletePrivacyLink(char *link) { free(link); }

void RegisterRecvBridaFenDataCallback(recv_data_callback callback)
{
    recv_data = callback;
    trace("RegisterRecvBridaFenDataCallback()");
}

void SendDataToSmartSound(const char *message)
{
    trace("SendDataToSmartSound(%s)", message);
    if (recv_data) recv_data(message);
}

void SmartSoundUnRegisterAllMessage(void)
{
    recv_data = NULL;
    trace("SmartSoundUnRegisterAllMessage()");
}

void RegisterMessageCenterQuitCallback(quit_callback callback)
{
    quit = callback;
    trace("RegisterMessageCenterQuitCallback()");
}

void OpenUseMachineSkills(void) { trace("OpenUseMachineSkills()"); }

void UnRegisterAllMessage(void)
{
    quit = NULL;
    trace("UnRegisterAllMessage()");
}
