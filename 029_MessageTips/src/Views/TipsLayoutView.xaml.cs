/*
 * Lays out one message tip and keeps the message it currently shows. The constructor builds the
 * view model, which reports success through result, and marks the tip as new. Hovering swaps the
 * close icon by file name, and every height change is reported through RenderCompleted with the
 * current message. UpdateContext swaps in a new message for both this control and its view model,
 * and the level and timestamp helpers return fallback values when no message is present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageTips.Messages;
using DataStruct;
using MessageTips.ViewModels;
using static MessageTips.ConstDefine;

namespace MessageTips.Views
{
    /// <summary>
    /// TipsLayoutView.xaml 的交互逻辑
    /// </summary>

    public partial class TipsLayoutView : UserControl
    {
        public Message Message
        {
            get;set;
        }
        /// <summary>
        /// 是否是新加入控件
        /// </summary>
        public bool IsNewTip
        {
            get;set;
        }
        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead
        {
            get; set;
        }

        /// <summary>
        /// 支持页面大小变化后进行调整
        /// </summary>
        public Action<TipsLayoutView,Message,double> RenderCompleted { get; set; }

        public TipsLayoutView(Message tips, out bool result)
        {
            InitializeComponent();
            Message = tips;
            // The view model constructor fills result, which the caller receives unchanged.
            ViewModel = new TipsLayoutViewModel(tips, out result);

            this.DataContext = ViewModel;

            // This class only ever sets the flag to true and never resets it.
            IsNewTip = true;
        }

        private TipsLayoutViewModel ViewModel;

        
        /// <summary>
        /// 鼠标离开，关闭按钮显示关闭图标
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Handled is set on every leave without a source check, unlike the child views that
            // filter by source.
            ViewModel?.MouseStatusChange("ic_notification_close_normal.png");
            e.Handled = true;
        }

        /// <summary>
        /// 鼠标进入,关闭按钮图标变化
        /// </summary>
        /// <param name="e"></param>

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Swaps to the hover icon on any enter into the control, not just into the close
            // button.
            ViewModel?.MouseStatusChange("ic_notification_close_hover.png");
            e.Handled = true;
        }


        protected override void OnRenderSizeChanged(SizeChangedInfo e)
        {
            double height = e.NewSize.Height;

            // A width-only change is ignored. For example, a height going from 120 to 120 fires
            // nothing, while 120 to 160 fires with 160.
            if (height != e.PreviousSize.Height)
            {
                // Passes the message current at resize time, which UpdateContext may have replaced
                // since construction.
                RenderCompleted?.Invoke(this, Message, height);
            }
        }

        /// <summary>
        /// 插入新数据的情况下
        /// </summary>
        /// <param name="message"></param>
        public void UpdateContext(Message message,Action action)
        {
            // The message is stored first, so GetTipsLevel and later resize callbacks already
            // report the new one.
            Message = message;

            ViewModel.UpdateContext(message,action);
        }
        /// <summary>
        /// 获取tips等级
        /// </summary>
        /// <returns></returns>
        public TIPS_LEVEL GetTipsLevel()
        {
            // With no message stored, the level falls back to TIPS_LEVEL_NONE instead of throwing.
            return Message == null ? TIPS_LEVEL.TIPS_LEVEL_NONE : Message.Level;
        }
        /// <summary>
        /// 获取tips时间
        /// </summary>
        /// <returns></returns>
        public long GetTipsTimestamp(Message tips)
        {
            // Reads the argument rather than the stored Message, and a null argument yields -1.
            return tips == null ? -1 : tips.Timestamp;
        }

        public void UpdateTimestampDescription()
        {
            // The message recomputes its own description first, and then the view model is told to
            // refresh its time text.
            Message?.UpdateTimestampDescription();

            ViewModel?.UpdateTimeDesc();
        }
    }
}
