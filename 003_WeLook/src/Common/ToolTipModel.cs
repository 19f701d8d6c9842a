/*
 * A bindable model for a tooltip's text, its placement rectangle and its placement mode. Each
 * setter raises PropertyChanged with its own property name so bound popups update.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace WeLook.Common
{ 
    class ToolTipModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private String toolTip = "";
        public String ToolTipText
        {
            get
            {
                return toolTip;
            }
            set
            {
                // The event is raised on every set, even when the new value is the same as the old
                // one.
                toolTip = value;
                OnPropertyChanged("ToolTipText");
            }
        } 

        /// <summary>
        /// By default the placement rectangle has zero size and sits 8 units left of the target's
        /// origin.
        /// </summary>
        Rect tipPlacementRectangle = new Rect(-8, 0, 0, 0);
        public Rect TipPlacementRectangle
        {
            get 
            {
                return tipPlacementRectangle;
            }
            set 
            {
                tipPlacementRectangle = value;
                OnPropertyChanged("TipPlacementRectangle");
            }
        }

        /// <summary>
        /// By default the tooltip opens above its target.
        /// </summary>
        PlacementMode tipPlacement = PlacementMode.Top;
        public PlacementMode TipPlacement 
        {
            get 
            {
                return tipPlacement;
            }
            set 
            {
                tipPlacement = value;
                OnPropertyChanged("TipPlacement");
            }
        }
    }
}
