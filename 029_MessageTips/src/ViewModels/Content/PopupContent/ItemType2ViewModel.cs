/*
 * Builds one DataItemTypeView2 row for each entry in the message's ItemsTxt list and reads back
 * which rows are selected. The list is hidden when ItemsTxt is empty. Updating clears and refills
 * the existing collection rather than replacing it, so bound views keep the same collection
 * instance.
 */
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.UIControl.DataItem;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace MessageTips.ViewModels.Content.PopupContent
{
    public class ItemType2ViewModel : NotifyBase
    {
        private Visibility itemTypeVisibility;
        public Visibility ItemTypeVisibility
        {
            get { return itemTypeVisibility; }
            set
            {
                itemTypeVisibility = value;
                DoNotify("ItemTypeVisibility");
            }
        }
        private ObservableCollection<UserControl> itemType2List ;
        public ObservableCollection<UserControl> ItemType2List
        {
            get
            {
                return itemType2List;
            }
            set
            {
                itemType2List = value;
                DoNotify("ItemType2List");
            }
        }
        public ItemType2ViewModel(Message tips)
        {
            // ItemsTxt must be non-null here, because its Count is read directly. Each row
            // receives the whole message plus its own index.
            ItemTypeVisibility = tips.ItemsTxt.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            ItemType2List = new ObservableCollection<UserControl>();
            for (int i = 0; i < tips.ItemsTxt.Count; i++)
            {
                ItemType2List.Add(new DataItemTypeView2(tips, i));
            }
        }

        public void ItemType2Update(Message tips)
        {
            ItemTypeVisibility = tips.ItemsTxt.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            ItemType2List.Clear();
            for (int i = 0; i < tips.ItemsTxt.Count; i++)
            {
                ItemType2List.Add(new DataItemTypeView2(tips, i));
            }
        }

        /// <summary>
        /// 获取选中下标
        /// </summary>
        /// <returns></returns>
        public string GetCheckParam()
        {
            string param = string.Empty;
            if (itemType2List == null)
            {
                return param;
            }
            // Every item is cast to DataItemTypeView2, which matches how both the constructor and
            // ItemType2Update fill the list.
            foreach (UserControl item in itemType2List)
            {
                if ((item as DataItemTypeView2).Model.Selected)
                {
                    param += string.Format("{0},", (item as DataItemTypeView2).Model.Index);
                }
            }
            // Each selected index is written with a trailing comma and the last comma is trimmed.
            // With rows 0 and 2 selected this gives "0,2"; with none selected it gives an empty
            // string.
            param = param.TrimEnd(',');
            return param;
        }
    }
}
