/*
 * Extends TipsMessage with a level, which starts as TIPS_LEVEL_NONE, and a list of close-option
 * strings. Each property raises PropertyChanged on every set, even when the value is unchanged.
 */
using RecentClipboard.Common;
using System.Collections.Generic;
using UIControl.Common;
using static RecentClipboard.ConstDefine;

namespace RecentClipboard.Model
{
    public class TipsBase : TipsMessage
    {
        private TIPS_LEVEL level = TIPS_LEVEL.TIPS_LEVEL_NONE;
        /// <summary>
        /// Null until assigned. ClipboardMessage.CopyFromClipboardMessage_IPC always assigns a new
        /// list.
        /// </summary>
        private List<string> closeOption;

        public TIPS_LEVEL Level 
        {
            get { return this.level; }
            set
            {
                this.level = value;
                this.OnPropertyChanged("Level");
            }
        }
        public List<string> CloseOption
        {
            get { return this.closeOption; }
            set
            {
                this.closeOption = value;
                this.OnPropertyChanged("CloseOption");
            }
        }
    }
}
