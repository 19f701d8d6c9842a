/*
 * Holds the state of one bottom button: label, drop-list options, size, margin, countdown and
 * visibility. Every property except ButtonTag and ButtonCommand raises a change notification
 * through DoNotify when set. BottomButtonViewModel creates it with its ButtonView, assigns the
 * command, and later fills in the text, options and sizes.
 */
using MessageTips.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UIcontrol = MessageTips.UIControl.BottomButton;

namespace MessageTips.ViewModels.BottomButton
{
    public class ButtonViewModel : NotifyBase
    {
        private String buttonText;

        private Thickness buttonMargin;

        private double maxWidth;

        private double width;

        private Visibility countDownVisibility;

        private String countDownText;

        private String buttonName;

        private Visibility buttonImageVisibility;

        private Visibility buttonVisibility;

        public string ButtonText
        {
            get => buttonText;
            set
            {
                buttonText = value;
                DoNotify("ButtonText");
            }
        }

        /// <summary>
        /// This is the model's margin; InitButton sets the view's own Margin separately, so both
        /// can hold values.
        /// </summary>
        public Thickness ButtonMargin
        {
            get => buttonMargin;
            set
            {
                buttonMargin = value;
                DoNotify("ButtonMargin");
            }
        }

        public double MaxWidth
        {
            get => maxWidth;
            set
            {
                maxWidth = value;
                DoNotify("MaxWidth");
            }
        }

        public double Width
        {
            get => width;
            set
            {
                width = value;
                DoNotify("Width");
            }
        }

        /// <summary>
        /// InitButton replaces this with the message's option list, without a change notification;
        /// the click command reads it only at click time.
        /// </summary>
        public List<string> ButtonTag { get; set; }

        public Visibility ButtonImageVisibility
        {
            get => buttonImageVisibility;
            set
            {
                buttonImageVisibility = value;
                DoNotify("ButtonImageVisibility");
            }
        }

        public CommandBase ButtonCommand { get; set; }

        public Visibility CountDownVisibility
        {
            get => countDownVisibility;
            set
            {
                countDownVisibility = value;
                DoNotify("CountDownVisibility");
            }
        }

        public string CountDownText
        {
            get => countDownText;
            set
            {
                countDownText = value;
                DoNotify("CountDownText");
            }
        }

        public string ButtonName
        {
            get => buttonName;
            set
            {
                buttonName = value;
                DoNotify("ButtonName");
            }
        }

        public Visibility ButtonVisibility
        {
            get => buttonVisibility;
            set
            {
                buttonVisibility = value;
                DoNotify("ButtonVisibility");
            }
        }

        /// <summary>
        /// Defaults before sizing runs: no width cap, zero margin, an empty option list so Count
        /// checks need no null test, and a hidden countdown. ButtonVisibility and
        /// ButtonImageVisibility start as Visible, the enum default.
        /// </summary>
        public ButtonViewModel()
        {
            MaxWidth = Double.MaxValue;
            ButtonMargin = new Thickness(0);
            ButtonTag = new List<string>();
            CountDownVisibility = Visibility.Collapsed;
        }
    }
}
