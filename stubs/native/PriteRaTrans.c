/* Stand-in for PriteRaTrans.dll, the sound features' link to the audio driver and the message center:
   the machine supports the sound features (IsSupportBridaFen = 1), is not a China model and has a
   headphone jack; the privacy statement link is STANDIN_PRIVACY_LINK (else "about:blank"). Messages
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

int IsSupportBridaFen(void) { trace("IsSupportBridaFen() = 1"); return 1; }
int IsSupportChina(void) { trace("IsSupportChina() = 0"); return 0; }
int IsNoHeadphoneJack(void) { trace("IsNoHeadphoneJack() = 0"); return 0; }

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
