using System.Collections.Generic;
using HwMdcClientW;

namespace MdcCore
{
    /// <summary>
    /// The multi-device service client the wrappers call. A wrapper hands itself in with
    /// AddListener, and the service raises that wrapper's events back through its raise_ methods.
    /// Results are MdcError codes, 0 for MDC_OK.
    /// </summary>
    internal interface IMdcClient
    {
        void AddListener(object wraper, string toolId);

        void RemoveListener(object wraper);

        bool GetMdcServiceState();

        bool GetHwMdcCenterState();

        bool GetClauseStatus();

        bool GetPcHotSpotStatus();

        string GetClickStartTime();

        void Launch(string action, params string[] args);

        int StartFindDev(string findType);

        int StopFindDev(string findType);

        int ConnectDev(string devId);

        int DisconnectDev(string devId);

        int SetFeature(string devId, DevFeatureStateInfoW info, bool enable);

        int GetAllDeviceCard(List<MdcAccessoriesCardDataInfoW> cards);

        int HandleDevCardOperation(string modelId, string cardId, CardActCodeW actCode);

        void GetToolInfo(object wraper);

        void GetToolState(object wraper, string toolId);

        void ToolClick(string toolId, string param);

        bool GetCapability(string name);

        byte GetDeviceType();

        void DataReport(string id, params string[] keyValues);
    }
}
