/*
 * Observable device collection that also publishes PreCount, the count an insert or removal is
 * about to produce. PreCount is set and announced before the base collection changes. For example,
 * inserting into a list of 2 first sets PreCount to 3.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VelveNia.ViewModels
{
    public class SuperDevVMCollection : ObservableCollection<SuperDevVM>
    {
        private int preCount = 0;
        public int PreCount
        {
            get { return preCount; }
            set
            {
                preCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PreCount"));
            }
        }
        protected override void InsertItem(int index, SuperDevVM item)
        {
            this.PreCount = Count + 1;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {            
            this.PreCount = Count - 1;
            base.RemoveItem(index);
        }
    }
}
