/*
 * Turns a menu id into a WPF control. CreateItem picks the display text key, icon and kind for the
 * id, and ItemInfo resolves a TitleItem or SelectItem through the container. It then initializes
 * the control with name, id and position, plus the icon path for select items. Display names
 * beginning with "IDS" are looked up as localized strings, falling back to the key itself.
 */
using Prism.Ioc;
using System.Windows.Controls;

namespace WeltaVio.Common
{
    public class MenuItemFactory
    {
        enum ItemType
        {
            TITLE,
            SELECT,
        }

        /// <summary>
        /// Plain holder for one item's settings between CreateItem and ToControl.
        /// </summary>
        class ItemInfo
        {
            private ItemType Type { get; set; }
            private string Name { get; set; }
            private string Icon { get; set; }
            private string Id { get; set; }
            private int Index { get; set; }
            /// <summary>
            /// An empty name is logged and leaves Name null. An "IDS" key that the language lookup
            /// cannot resolve to text keeps the raw key as the name.
            /// </summary>
            private void SetName(string name)
            {
                if (string.IsNullOrEmpty(name))
                {
                    BelvaRel.Util.Logger.Error("item name is empty");
                    return;
                }

                if (name.StartsWith("IDS"))
                {
                    Name = BelvaRel.LanguageHelper.GetNodeName(CastViweUtil.DLL_NAME, name);
                }

                if(string.IsNullOrEmpty(Name))
                {
                    Name = name;
                }
            }

            public ItemInfo(string name, string id, int index, string icon = "", ItemType type = ItemType.TITLE)
            {
                SetName(name);
                Id = id;
                Index = index;
                Icon = CastViweUtil.BASE_PATH + icon;
                Type = type;
            }

            /// <summary>
            /// Title entries use the default icon and TITLE type, so only the name key, id and
            /// position differ.
            /// </summary>
            public static ItemInfo ModelExchange(int index)
            {
                return new ItemInfo(
                    "IDS_MCU_MULTISC_MODE_EXCHANGE", CastViweUtil.TITLE_ID_MODEL, index);
            }

            public static ItemInfo AudioExchange(int index)
            {
                return new ItemInfo(
                    "IDS_MCU_MULTISC_AUDIO_OUTPUT_EXCHANGE", CastViweUtil.TITLE_ID_AUDIO, index);
            }

            /// <summary>
            /// Picks the control class from Type and hands it the stored fields; title controls
            /// take no icon.
            /// </summary>
            public UserControl ToControl(IContainerExtension container)
            {
                switch (this.Type)
                {
                    case ItemType.TITLE:
                        {
                            var tmpItem = container.Resolve<Views.TitleItem>();
                            tmpItem.Init(this.Name, this.Id, this.Index);
                            return tmpItem;
                        }
                    case ItemType.SELECT:
                        {
                            var tmpItem = container.Resolve<Views.SelectItem>();
                            tmpItem.Init(this.Name, this.Id, this.Index, this.Icon);
                            return tmpItem;
                        }
                }
                return null;
            }
        }

        /// <summary>
        /// Unknown ids give null, which AddItem in CastViewBase skips. The device audio item gets
        /// an empty name, so its text comes later from SetDevName.
        /// </summary>
        public static UserControl CreateItem(string id, int index, IContainerExtension container)
        {
            UserControl result = null;
            switch (id)
            {
                case CastViweUtil.TITLE_ID_MODEL:
                    result = ItemInfo.ModelExchange(index).ToControl(container);
                    break;
                case CastViweUtil.ITEM_ID_MODEL_MIRROR:
                    result = new ItemInfo("IDS_MCU_MULTISC_MODE_MIRROR", id, index,
                        "ic_mirror@2x.png", ItemType.SELECT).ToControl(container);
                    break;
                case CastViweUtil.ITEM_ID_MODEL_EXPAND:
                    result = new ItemInfo("IDS_MCU_MULTISC_MODE_EXPAND", id, index,
                        "ic_an@2x.png", ItemType.SELECT).ToControl(container);
                    break;
                case CastViweUtil.ITEM_ID_MODEL_SHARE:
                    result = new ItemInfo("IDS_MCU_MULTISC_MODE_SHARE", id, index,
                        "ic_shared@2x.png", ItemType.SELECT).ToControl(container);
                    break;
                case CastViweUtil.TITLE_ID_AUDIO:
                    result = ItemInfo.AudioExchange(index).ToControl(container);
                    break;
                case CastViweUtil.ITEM_ID_AUDIO_PC:
                    result = new ItemInfo("IDS_MCU_MULTISC_AUDIO_OUTPUT_PC", id, index,
                        "ic_synergy_matebook@2x.png", ItemType.SELECT).ToControl(container);
                    break;
                case CastViweUtil.ITEM_ID_AUDIO_DEV:
                    result = new ItemInfo("", id, index,
                        "ic_synergy_pad@2x.png", ItemType.SELECT).ToControl(container);
                    break;

            }
            return result;
        }
    }
}
