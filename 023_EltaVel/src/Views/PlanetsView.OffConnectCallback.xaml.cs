/*
 * Runs an action on a window's UI thread once an off-connect animation signals completion or a
 * wait time runs out, whichever comes first. StartListen starts a thread-pool task that blocks on
 * an auto-reset event for the wait time, and Completed sets that event. The task then marks the
 * instance completed and queues the action on the view's dispatcher.
 */
using EltaVel.ViewModels;
using BelvaRel.Util;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Unity;
using Prism.Events;
using BelvaRel;
using VelveNia.Core;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Prism.Ioc;
using System.Web;
using HwMdcClientW;

namespace EltaVel.Views
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView : Window
    {
        private static object updateStatus = new object();
        private static string dllName = "EltaVel";
        private static readonly object pursueAniLocker = new object();

        private static object listObj = new object();

        private class OffConnectAnimatCompleteCallBack
        {
            private System.Action callback;
            private EventWaitHandle ev;
            private PlanetsView planetsView;
            private int waitTime;
            private bool isCompeleted;
            public OffConnectAnimatCompleteCallBack(System.Action action, int time, PlanetsView view)
            {
                Logger.Debug("Init OffConnectAnimatCompleteCallBack", ".ctor");
                callback = action;
                waitTime = time;
                // Auto-reset keeps a Set made before the task starts waiting, so Completed called
                // right after StartListen still releases the wait.
                ev = new EventWaitHandle(false, EventResetMode.AutoReset);
                planetsView = view;
            }

            public void StartListen()
            {
                Logger.Debug("OffConnectAnimatCompleteCallBack StartListen", nameof(StartListen));
                Task.Run(() =>
                {
                    Logger.Debug($"OffConnectAnimatCompleteCallBack Wait {waitTime} ms", nameof(StartListen));
                    if (ev == null)
                    {
                        Logger.Error($"EventWaitHandle is null", nameof(StartListen));
                        return;
                    }
                    // Returns on either Set or timeout, and the result is ignored, so both paths
                    // reach the callback. With waitTime 3000 and Completed at 1000 ms, the
                    // callback is queued at about 1000 ms; without Completed it is queued at 3000
                    // ms.
                    ev.WaitOne(waitTime);
                    Logger.Debug($"OffConnectAnimatCompleteCallBack isCompleted {isCompeleted}", nameof(StartListen));
                    if (isCompeleted)
                    {
                        Logger.Debug($"OffConnectAnimatCompleteCallBack animation isCompleted, do not need hand callback", nameof(StartListen));
                        return;
                    }
                    // Set only here, so a later StartListen on the same instance returns without
                    // running the action again.
                    isCompeleted = true;
                    // The wait runs on a pool thread, so the action is handed to the view's UI
                    // thread.
                    planetsView.Dispatcher.InvokeAsync(() =>
                    {
                        Logger.Debug($"OffConnectAnimatCompleteCallBack callback invoke", nameof(StartListen));
                        callback?.Invoke();
                    });
                });
            }

            public void Completed()
            {
                if (ev == null)
                {
                    Logger.Error($"EventWaitHandle is null", nameof(Completed));
                    return;
                }
                ev.Set();
            }
        }
    }
}
