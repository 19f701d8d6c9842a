/*
 * Abstract base for the tool view models. ToolName, Uninit and OnToolClick must be implemented.
 * ToolId and ClickParams return empty strings, and Init and OnToolStateEvent do nothing unless
 * overridden. The other properties are plain settable values that raise no change notification.
 */
using HwMdcClientW;
using VelveNia.Core;
using System.Windows;

namespace ZalneLio.ViewModels
{
    /// <summary>
    /// Base of the tool bar tools: the button's look and template style, and the tool proxy that
    /// Init creates and OnToolClick uses.
    /// </summary>
    public abstract class ToolViewModelBase
    {
        /// <summary>
        /// Stays null until a derived class assigns it; the base never sets it.
        /// </summary>
        protected ZalneLioMgrWraper tool;

        public abstract string ToolName { get; set; }

        public virtual string ToolId
        {
            get { return ""; }
        }

        public virtual string ClickParams
        {
            get { return ""; }
        }

        public virtual bool DisableTag { get; set; }

        public virtual bool MultiScCanDropDown { get; set; }

        public string NormalImagePath { get; set; }

        public string PressImagePath { get; set; }

        public string HoverImagePath { get; set; }

        public string DisableImagePath { get; set; }

        public string DisableBkPath { get; set; }

        public ToolsItemStyle ButtonTempleStyle { get; set; }

        /// <summary>
        /// Plain flag: setting it raises no event and changes no other property.
        /// </summary>
        public bool IsOpen { get; set; }

        public string TipsText { get; set; }

        public Visibility IsToolsCommonButton { get; set; }

        public Visibility IsToolsPullDownButton { get; set; }

        public Visibility IsSnipperPullVisible { get; set; }

        public Visibility IsMultiScPullVisible { get; set; }

        public virtual void Init()
        {
        }

        public abstract bool Uninit();

        public abstract void OnToolClick();

        public virtual void OnToolStateEvent(ToolStateW state)
        {
        }
    }
}
