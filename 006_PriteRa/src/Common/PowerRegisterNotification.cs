/*
 * Subscribes to system suspend and resume notifications through Powrprof.dll. It raises
 * PowerRegister, with null event args, only when a suspend (PBT_APMSUSPEND) arrives and ignores
 * other types. Start registers and stores the handle, and Dispose unregisters with that handle.
 * Both log success or failure from the returned code, where 0 means success.
 */
using System;
using System.Runtime.InteropServices;

namespace PriteRa.Common
{
    class PowerRegisterNotification
    {
        public event EventHandler PowerRegister;
        private const int PBT_APMSUSPEND = 0x0004;
        /// <summary>
        /// Tells the power API that the recipient is a callback rather than a window handle.
        /// </summary>
        private const int DEVICE_NOTIFY_CALLBACK = 2;

        /// <summary>
        /// Keeps the callback delegate reachable while the registration lasts, so the garbage
        /// collector cannot reclaim it while Windows may still call it.
        /// </summary>
        private PowerRegisterNotification.DeviceNotifyCallbackRoutine recipient;
        private IntPtr registrationHandle;

        private delegate int DeviceNotifyCallbackRoutine(IntPtr context, int type, IntPtr setting);

        [DllImport("Powrprof.dll", SetLastError = true)]
        private static extern uint PowerRegisterSuspendResumeNotification(uint flags, ref PowerRegisterNotification.DeviceNotifyCallbackRoutine receipient, ref IntPtr registrationHandle);

        [DllImport("Powrprof.dll", SetLastError = true)]
        private static extern uint PowerUnregisterSuspendResumeNotification(IntPtr registrationHandle);

        public void Start()
        {
            recipient = new DeviceNotifyCallbackRoutine(DeviceNotifyCallback);
            uint result = PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref this.recipient, ref registrationHandle);
            if (result != 0)
            {
                Logger.Error("[PowerRegister]PowerRegister Error", "Start");
                return;
            }
            Logger.Warn("[PowerRegister]PowerRegister Start", "Start");
        }

        public void Dispose()
        {
            uint result = PowerUnregisterSuspendResumeNotification(registrationHandle);
            if (result != 0)
            {
                Logger.Error("[PowerUnregister]PowerUnregister Error", "Dispose");
                return;
            }
            Logger.Warn("[PowerUnregister]PowerUnregister Success", "Dispose");
        }

        private int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
        {
            if (type == PBT_APMSUSPEND)
            {
                Logger.Warn("[PowerRegister]Callback", "DeviceNotifyCallback");
                PowerRegister?.Invoke(this, null);
            }
            return 0;
        }
    }
}
