/*
 * Tracks in PreCount the count the card collection will have after each insert or remove. It
 * raises that property's change notice before the item change itself happens.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VelveNia.ViewModels
{
    class DevCardCollection : ObservableCollection<DevCardVM>
    {
        private int preCount;
        public int PreCount
        {
            get
            {
                return this.preCount;
            }
            set
            {
                this.preCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PreCount"));
            }
        }

        /// <summary>
        /// Add also routes through InsertItem. For example, with two cards PreCount becomes 3
        /// before the new item is inserted.
        /// </summary>
        protected override void InsertItem(int index, DevCardVM item)
        {
            //设置preCount
            this.PreCount = this.Count + 1;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Clear goes through ClearItems rather than here, so it leaves PreCount unchanged.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            //设置preCount
            this.PreCount = this.Count - 1;
            base.RemoveItem(index);
        }
    }
}
