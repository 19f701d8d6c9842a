/*
 * A toolbar button that starts Notepad and records the launch for usage reporting. It has no tool
 * proxy and no state to track, so all four image paths point at the same icon and the button's
 * appearance never changes.
 */
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using ZalneLio.Common;
using System.ComponentModel;
using System.Diagnostics;

namespace ZalneLio.ViewModels
{
    public class NotebookViewModel : ToolViewModelBase, INotifyPropertyChanged
    {
        private static string dllName = "ZalneLio";
        public override string ToolName
        {
            get
            {
                return LanguageHelper.GetNodeName(dllName, "IDS_MCU_OPEN_NOTEBOOK");
            }
            // The assigned value is discarded. Only a change notification is raised, so bindings
            // fetch the localized name from the getter again.
            set
            {
                OnPropertyChanged("ToolName");
            }
        }

        public NotebookViewModel()
        {
            Logger.Warn("[Tool] NotebookViewModel ctor", ".ctor");
            NormalImagePath = "/res/drawable/hwmdc/ic_notebook_Click.png";
            PressImagePath = "/res/drawable/hwmdc/ic_notebook_Click.png";
            HoverImagePath = "/res/drawable/hwmdc/ic_notebook_Click.png";
            DisableImagePath = "/res/drawable/hwmdc/ic_notebook_Click.png";
            ButtonTempleStyle = ToolsItemStyle.Image;
        }

        public override void OnToolClick()
        {
            Logger.Warn("[NotebookViewModel] onclick", "OnToolClick");
            // A bare name is resolved through the system search path. If Process.Start throws, the
            // usage report on the next line never runs.
            Process.Start("notepad");
            DataReporter.StartFunc("notepad");
        }

        public override bool Uninit()
        {
            // Nothing is held, so there is nothing to release.
            return true;
        }

        protected virtual internal void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
