/*
 * Holds a FlowDirection that starts left to right and raises PropertyChanged under the name
 * isRightToLeft on every set, even when the value is unchanged, so bound windows flip their layout
 * direction.
 */
using System.ComponentModel;
using System.Windows;

namespace OobeMain.Common
{
    /// <summary>
    /// Binding source for a window's FlowDirection.
    /// </summary>
    public class ChangeDirection : INotifyPropertyChanged
    {
        private FlowDirection direction = FlowDirection.LeftToRight;

        public FlowDirection isRightToLeft
        {
            get { return direction; }
            set
            {
                direction = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isRightToLeft"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
