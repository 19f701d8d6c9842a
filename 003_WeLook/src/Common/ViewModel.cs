/*
 * ViewModel holds an observable list of ComboBoxData items for a combo box. ComboBoxData is a
 * plain record whose name DataListConvert turns into display text.
 */
using System;
using System.Collections.ObjectModel;

namespace WeLook.Common
{
    public class ViewModel : NotifyBase
    {
        private ObservableCollection<ComboBoxData> comboBoxData;

        public ObservableCollection<ComboBoxData> ComboBoxData
        {
            get { return comboBoxData; }
            set
            {
                comboBoxData = value;
                //通知UI更新，需要调用之前定义的Notify方法  
                DoNotify("ComboBoxData");
            }
        }

        public ViewModel()
        {
            // The collection is set through the property, so the list starts empty but never null
            // and bound views are notified.
            this.ComboBoxData = new ObservableCollection<ComboBoxData>();
        }
    }

    public class ComboBoxData
    {
        /// <summary>
        /// This is an auto-property with no change notification, so renaming an item that is
        /// already in the list does not refresh the UI.
        /// </summary>
        public String ComboBoxName { get; set; }
    }
}
