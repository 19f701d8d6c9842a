/*
 * Picks the WPF style for each tool item by reading its ButtonTempleStyle and returning the
 * matching Style property, which is set from outside.
 */
using ZalneLio.ViewModels;
using VelveNia.Core;
using BelvaRel.Util;
using System.Windows;
using System.Windows.Controls;

namespace ZalneLio.Views
{
    public class SelectOfStyle : StyleSelector
    {
        public Style CommonStyle { get; set; }

        public Style PullDownStyle { get; set; }

        public Style HotspotStyle { get; set; }

        public Style DMCSStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The direct cast throws if an item is not a ToolViewModelBase, and a null item fails
            // when the log line reads its ButtonTempleStyle.
            ToolViewModelBase tool = (ToolViewModelBase)item;
            Logger.Debug(string.Format("ToolSetView selectStyle:{0}", tool.ButtonTempleStyle), "SelectStyle");
            Style result;
            switch (tool.ButtonTempleStyle)
            {
                case ToolsItemStyle.Common:
                    result = this.CommonStyle;
                    break;
                case ToolsItemStyle.PullDown:
                    result = this.PullDownStyle;
                    break;
                case ToolsItemStyle.Hotspot:
                    result = this.HotspotStyle;
                    break;
                // Any style value without its own case falls back to CommonStyle.
                default:
                    result = this.CommonStyle;
                    break;
            }
            return result;
        }
    }
}
