/*
 * Holds the text of one drop-list option, set when BottomButtonViewModel builds the popup items.
 */
using MessageTips.Common;
using System;
using System.Windows;

namespace MessageTips.ViewModels.BottomButton
{
    public class DropListItemViewModel : NotifyBase
    {

        private String text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                DoNotify("Text");
            }
        }
    }
}
