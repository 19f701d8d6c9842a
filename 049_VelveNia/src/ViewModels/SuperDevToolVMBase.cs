/*
 * Base for settings-center tool items that act on the connected super device. OnToolClick gates
 * each click: it continues only when the singleton SuperDevSetVM has a current device in CONNECTED
 * state and the subclass's IsSupport returns true, and then calls the subclass's TriggerFeature.
 * The remaining members are bindable properties that raise PropertyChanged when set.
 */
using HwMdcClientW;
using System.Windows;

namespace VelveNia.ViewModels
{
    /// <summary>
    /// 设置中心SuperDevVMbase基类
    /// </summary>
    internal abstract class SuperDevToolVMBase : ToolVMBase, System.ComponentModel.INotifyPropertyChanged
    {
        #region override methods

        public abstract bool IsSupport();

        public abstract void TriggerFeature();
        public abstract void RefreshState();

        /// <summary>
        /// No setup or teardown is needed at this level, so both methods report success.
        /// </summary>
        public override bool Init()
        {
            return true;
        }

        public override bool Uninit()
        {
            return true;
        }

        /// <summary>
        /// 点击事件被触发的操作，
        /// </summary>
        public override void OnToolClick()
        {
            // Connection is checked before support, so with no connected device the click stops
            // here without asking the subclass.
            if (!CheckConnectState())
            {
                Logger.Warn("No connected device.", "OnToolClick");
                return;
            }

            if (!IsSupport())
            {
                Logger.Warn("Device not support dfs.", "OnToolClick");
                return;
            }

            TriggerFeature();
        }

        /// <summary>
        /// 检查是否有连接设备
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckConnectState()
        {
            // Returns false when no device is current, or when the current one's ConnStatus is
            // anything other than CONNECTED, for example DISCONNECTING.
            SuperDevSetVM superDevSetVM = SuperDevSetVM.GetInstance();

            if (null == superDevSetVM.CurrentConnDev ||
                superDevSetVM.CurrentConnDev.ConnStatus != DevConnStateW.CONNECTED)
            {
                return false;
            }

            return true;
        }


        #endregion
        /// <summary>
        /// 开关
        /// </summary>
        private bool isEnabled;

        public bool IsEnabled
        {
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
            get
            {
                return isEnabled;
            }
        }

        /// <summary>
        /// 可见性
        /// </summary>
        private Visibility visibility = Visibility.Visible;

        /// <summary>
        /// Hides the inherited Visibility with new, so code that holds this object as a ToolVMBase
        /// reads the inherited member instead of this notifying one.
        /// </summary>
        public new Visibility Visibility
        {
            set
            {
                visibility = value;
                OnPropertyChanged("Visibility");
            }
            get
            {
                return visibility;
            }
        }

        /// <summary>
        /// 鼠标悬浮显示
        /// </summary>
        private bool isOpen = false;

        public bool IsOpen
        {
            set
            {
                isOpen = value;
                OnPropertyChanged("IsOpen");
            }
            get
            {
                return isOpen;
            }
        }

        /// <summary>
        /// 文字显示
        /// </summary>
        private string tipsText;

        public string TipsText
        {
            set
            {
                tipsText = value;
                OnPropertyChanged("TipsText");
            }
            get
            {
                return tipsText;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性通知函数：MDC UI尽量使用OnPropertyChanged来通知。
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no view is bound.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
