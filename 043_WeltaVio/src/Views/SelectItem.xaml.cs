/*
 * Builds a radio-style menu entry showing text, an icon and a selection image. The image follows
 * four states: enabled, active, pressed and hovered. StatusToFlag packs these states into a bit
 * field, and ChangeSelectImg maps that number to one of eight image paths. Every state setter and
 * mouse handler runs the mapping again. When the entry is enabled, releasing the mouse reports its
 * Id through the ButtonStateChangeEvent singleton.
 */
using System.Windows.Controls;
using WeltaVio.Common;
using BelvaRel.Util;

namespace WeltaVio.Views
{
    public partial class SelectItem : UserControl
    {
        private bool isPress;

        public bool IsPress
        {
            get => isPress;
            set
            {
                isPress = value;
                ChangeSelectImg();
            }
        }

        private bool isHover;

        public bool IsHover
        {
            get => isHover;
            set
            {
                isHover = value;
                ChangeSelectImg();
            }
        }

        /// <summary>
        /// When this is true, ChangeSelectImg picks from the "Selected" image set; SetActive is the
        /// only code that changes it.
        /// </summary>
        private bool IsActivity { get; set; } = false;

        public SelectItem()
        {
            InitializeComponent();
            ChangeSelectImg();
        }

        /// <summary>
        /// Init writes the text directly, so it must be called on the UI thread, while the icon
        /// load goes through the dispatcher.
        /// </summary>
        public void Init(string _content, string id, int index, string iconPath)
        {
            Content.Text = _content;
            Id = id;
            Index = index;
            SetIcon(iconPath);
        }

        /// <summary>
        /// The update is queued with InvokeAsync, so the method returns before the text changes and
        /// can be called from any thread.
        /// </summary>
        public void SetContent(string content)
        {
            Dispatcher.InvokeAsync(() =>
            {
                Content.Text = content;
            });
        }

        public void SetIcon(string iconPath)
        {
            Dispatcher.InvokeAsync(() =>
            {
                icon.Source = CastViweUtil.GetImage(iconPath);
            });
        }

        public int Index { get; set; }
        public string Id { get; set; }

        //选择图切换
        private static readonly string SELECTED_ENABLED = "/res/drawable/hwmdc/ic_Radio_Selected_enabled@2x.png";
        private static readonly string SELECTED_DISABLED = "/res/drawable/hwmdc/ic_Radio_Selected_disabled@2x.png";
        private static readonly string SELECTED_HOVER = "/res/drawable/hwmdc/ic_Radio_Selected_Hover@2x.png";
        private static readonly string SELECTED_PRESS = "/res/drawable/hwmdc/ic_Radio_Selected_Pressed@2x.png";
        private static readonly string UN_SELECTED_ENABLED = "/res/drawable/hwmdc/ic_Radio_Unselected_enabled@2x.png";
        private static readonly string UN_SELECTED_DISABLED = "/res/drawable/hwmdc/ic_Radio_Unselected_disabled@2x.png";
        private static readonly string UN_SELECTED_HOVER = "/res/drawable/hwmdc/ic_Radio_Unselected_Hover@2x.png";
        private static readonly string UN_SELECTED_PRESS = "/res/drawable/hwmdc/ic_Radio_Unselected_Pressed@2x.png";

        /// <summary>
        /// These are the bit weights for StatusToFlag, so a flag is always between 0 and 15.
        /// </summary>
        private static readonly int ENABLED = 8;
        private static readonly int ACTIVE = 4;
        private static readonly int PRESS = 2;
        private static readonly int HOVER = 1;

        public void SetActive(bool isActivity = false)
        {
            IsActivity = isActivity;
            ChangeSelectImg();
        }

        /// <summary>
        /// Both the enabled change and the image refresh are queued, so the new state only takes
        /// effect when the dispatcher runs them.
        /// </summary>
        public void SetIsEnable(bool enabled = true)
        {
            Dispatcher?.InvokeAsync(() =>
            {
                this.IsEnabled = enabled;
                ChangeSelectImg();
            });
        }

        /// <summary>
        /// Example: an enabled, active, hovered item gives 8 + 4 + 1 = 13.
        /// </summary>
        private int StatusToFlag()
        {
            Logger.Debug(
                $"item state, isEnable : {this.IsEnabled}," +
                $" IsActivity : {IsActivity}, IsPress : {IsPress}, IsHover : {IsHover}", nameof(StatusToFlag));
            int flag = 0;
            if (IsEnabled) flag |= ENABLED;
            if (IsActivity) flag |= ACTIVE;
            if (IsPress) flag |= PRESS;
            if (IsHover) flag |= HOVER;
            return flag;
        }

        private void ChangeSelectImg()
        {
            Logger.Debug("ChangeSelectImg ", nameof(ChangeSelectImg));
            // The flag is computed before dispatching, so the image shows the state at call time,
            // but the opacity check inside the delegate reads IsEnabled when the delegate runs.
            int result = StatusToFlag();
            Logger.Debug($"status to flag : {result}", nameof(ChangeSelectImg));
            Dispatcher?.InvokeAsync(() =>
            {
                // A disabled item drops to 0.4 opacity, which is dimmer than CastView's 0.7.
                if (!IsEnabled)
                {
                    Opacity = 0.4;
                }
                else
                {
                    Opacity = 1;
                }

                // The checks run in sequence and later ones overwrite earlier ones. 14 and 15
                // (enabled, active and pressed) give the selected-pressed image. Pressing an
                // unselected item gives 10, or 11 when it is also hovered. For values below 8
                // (disabled), press and hover are ignored: 4–7 give selected-disabled, which the
                // last check then overrides to unselected-disabled for 0–3.
                string result_status = "";
                if (result > 13) result_status = SELECTED_PRESS;
                if (result == 13) result_status = SELECTED_HOVER;
                if (result == 12) result_status = SELECTED_ENABLED;
                if (result == 11 || result == 10) result_status = UN_SELECTED_PRESS;
                if (result == 9) result_status = UN_SELECTED_HOVER;
                if (result == 8) result_status = UN_SELECTED_ENABLED;
                if (result < 8) result_status = SELECTED_DISABLED;
                if (result < 4) result_status = UN_SELECTED_DISABLED;
                selectPic.Source = CastViweUtil.GetImage(result_status);
            });
        }

        private void ButtonMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsHover = true;
        }

        private void ButtonMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsHover = false;
        }

        private void ButtonMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsPress = true;
        }

        /// <summary>
        /// The pressed state is cleared even when the item is disabled, so the image does not stay
        /// pressed; only the click report is skipped.
        /// </summary>
        private void ButtonMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsPress = false;
            if (!IsEnabled)
            {
                return;
            }
            Singleton<ButtonStateChangeEvent>.GetInstance.NotifyClick(Id);
        }
    }
}
