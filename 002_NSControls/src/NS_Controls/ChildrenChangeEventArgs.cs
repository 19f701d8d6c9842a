/*
 * Event data naming one visual that was added and one that was removed.
 */
using System;
using System.Windows;

namespace NS_Controls
{
    public class ChildrenChangeEventArgs : EventArgs
    {
        public DependencyObject visualAdded;
        public DependencyObject visualRemoved;
    }
}
