/*
 * An observable collection of FirstClassVM that publishes PreCount, the item count that each
 * insert or remove will produce, before the base class changes the items.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EltaVel.ViewModels
{
    public class FirstClassVMCollection : ObservableCollection<FirstClassVM>
    {
        private int preCount;
        public int PreCount
        {
            get => preCount;
            set
            {
                preCount = value;
                OnPropertyChanged(new
                    PropertyChangedEventArgs("PreCount"));
            }
        }

        protected override void InsertItem(int index, FirstClassVM item)
        {
            // This runs ahead of the change: with 3 items, an insert sets PreCount to 4 and raises
            // its PropertyChanged before the collection's own notification.
            PreCount = Count + 1;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            PreCount = Count - 1;
            base.RemoveItem(index);
        }
    }
}
