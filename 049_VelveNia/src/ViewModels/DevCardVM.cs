/*
 * Backs one device card in the UI. Its display properties raise PropertyChanged under their own
 * names for data binding. Two commands, wired only by the two-argument constructor, run the click
 * handlers on a thread-pool task. A card click either asks the card wrapper to launch the card's
 * sub-app by ModelId and CardId or, with no card wrapper, opens a manager page chosen by the type
 * of the device that SuperDevSetVM reports as connected. The operation button disconnects that
 * device while it reports a connected state.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using HwMdcClientW;

namespace VelveNia.ViewModels
{
    internal class DevCardVM : INotifyPropertyChanged
    {
        #region member
        /// <summary>
        /// Set only by the two-argument constructor; while null, OnClick takes the connected-device
        /// routing instead of a card operation.
        /// </summary>
        private HwMdcDevCardWraper cardMgr;
        private HwMdcClientWraper client;
        virtual public string CardId { get; set; } = "";

        virtual public string ModelId { get;set; } = "";

        /// <summary>
        /// Backing fields start empty or false, so bindings show blank, unchecked values until a
        /// setter runs.
        /// </summary>
        private string cardName = "";
        private string connState = "";
        private bool isShared = false;
        private bool isClicked = false;
        private Visibility statusTextVisibility = Visibility.Visible;
        private string imgPath = "";
        private bool canShowOpButton = false;
        private string oPButtonImgPath = "";

        #endregion

        #region interface

        /// <summary>
        /// Both commands get callbacks only in the two-argument constructor; after the
        /// parameterless one they stay as created here.
        /// </summary>
        public FuncCommand ClickCmd { get;set; } = new FuncCommand();

        public FuncCommand OPButtonClickCmd { get; set; } = new FuncCommand();

        /// <summary>
        /// Leaves cardMgr, client and the command callbacks unset.
        /// </summary>
        public DevCardVM()
        {
            StatusTextVisibility = Visibility.Visible;
        }

        virtual public string CardName
        {
            get { return cardName; }
            set { cardName = value; OnPropertyChanged("CardName"); }
        }
        virtual public string ConnState
        {
            get { return connState; }
            set { connState = value; OnPropertyChanged("ConnState"); }
        }

        virtual public bool IsShared
        {
            get { return isShared; }
            set { isShared = value; OnPropertyChanged("IsShared"); }
        }

        virtual public bool IsClicked
        {
            get { return isClicked; }
            set { isClicked = value; OnPropertyChanged("IsClicked"); }
        }
        public Visibility StatusTextVisibility
        {
            get { return statusTextVisibility; }
            set { statusTextVisibility = value; OnPropertyChanged("StatusTextVisibility"); }
        }

        virtual public string ImgPath
        {
            get { return imgPath; }
            set { imgPath = value; OnPropertyChanged("ImgPath"); }
        }

        virtual public bool CanShowOpButton
        {
            get { return canShowOpButton; }
            set { canShowOpButton = value; OnPropertyChanged("CanShowOpButton"); }
        }

        virtual public string OPButtonImgPath
        {
            get { return oPButtonImgPath; }
            set { oPButtonImgPath = value; OnPropertyChanged("OPButtonImgPath"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DevCardVM(HwMdcDevCardWraper wraper, HwMdcClientWraper clientWraper)
        {
            this.cardMgr = wraper;
            this.client = clientWraper;
            ClickCmd.SetFunc(() => { OnClick(); });
            OPButtonClickCmd.SetFunc(() => { OnOPButtonClick(); });
        }
        #endregion

        #region event handle
        /// <summary>
        /// The name passed must match the property name exactly, or bound views will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private void OnClick()
        {
            // The click handler returns at once; the work, including any native wrapper call, runs
            // on a pool thread, and its result or exception is not awaited here.
            Task.Run(() =>
            {
                if (this.cardMgr == null)
                {
                    Logger.Warn($"[DevCardVM] Card mgr is null.", "OnClick");
                    // Read once into a local so every type check below tests the same device
                    // object.
                    SuperDevVM devVM = SuperDevSetVM.GetInstance().CurrentConnDev;
                    if (null == devVM)
                    {
                        Logger.Warn("No connected dev.", "OnClick");

                        // With no connected device, the generic device page opens and no click is
                        // reported.
                        client.LaunchHwPcMgrPage("para /feature MyDevicePage");
                        return;
                    }
                    else if (DeviceTypeW.HWDEVICETYPE_Phone == devVM.DeviceType)
                    {
                        Logger.Warn("connected dev is Phone", "OnClick");

                        client.LaunchHwPcMgrPage("para /feature MyPhonePage");
                        Common.DataReporter.DeviceCardClick("Phone");
                        return;
                    }
                    else if (DeviceTypeW.HWDEVICETYPE_Tablet == devVM.DeviceType)
                    {
                        Logger.Warn("connected dev is Pad", "OnClick");

                        client.LaunchHwPcMgrPage("para /feature MyPadPage");
                        Common.DataReporter.DeviceCardClick("Pad");
                        return;
                    }
                    else if ((DeviceTypeW)156 == devVM.DeviceType)// smart TV
                    {
                        Logger.Warn("connected dev is Smart_TV", "OnClick");

                        client.LaunchHwPcMgrPage("para /feature MyScreenPage");
                        Common.DataReporter.DeviceCardClick("Screen");
                        return;
                    }
                    else
                    {
                        // Any other type, known or not, opens the generic device page and reports
                        // no click.
                        Logger.Warn("connected dev is " + devVM.DeviceType, "OnClick");

                        client.LaunchHwPcMgrPage("para /feature MyDevicePage");
                        return;
                    }                    
                }

                // Reached only when a card wrapper exists; a nonzero result is logged and nothing
                // else, so the card shows no failure.
                int ret = cardMgr.HandleDevCardOperation(ModelId, CardId, CardActCodeW.HwCardOp_Launch_SubApp);
				
                if (ret != 0)
                {
                    Logger.Warn($"[DevCardVM] Open card ret {ret}", "OnClick");
                }
            });
        }

        private void OnOPButtonClick()
        {
            Task.Run(() => 
            {
                // The disconnect runs only if a device is present and its status is
                // Conn_Status_Conned; otherwise the click has no effect.
                if (SuperDevSetVM.GetInstance().CurrentConnDev != null && SuperDevSetVM.GetInstance().CurrentConnDev.ConnStatus == DevConnStateW.Conn_Status_Conned)
                {
                    SuperDevSetVM.GetInstance().CurrentConnDev.DisConnectCurrentDev();
                }                
            });
        }

        #endregion
    }
}
