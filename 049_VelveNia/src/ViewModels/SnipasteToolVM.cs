/*
 * Screenshot tool. A click reads the chosen capture mode from the registry, reports it, runs the
 * optional hide action, then asks the tool proxy to capture in that mode. ClickCmd runs the same
 * click for bindings.
 */
using System;
using VelveNia.Utils;
using VelveNia.Common;

namespace VelveNia.ViewModels
{
    class SnipasteToolVM : LocalToolVMBase
    {
        private const string toolId = "SNIPASTE_TOOL_ID";
        private Action hideAction;

        /// <summary>
        /// The capture button's command (QuickButtonPage's btnSnipper), also run after a capture mode is picked.
        /// </summary>
        public FuncCommand ClickCmd { get; set; } = new FuncCommand();

        public SnipasteToolVM(Action action = null)
        {
            hideAction = action;
            ClickCmd.SetFunc(OnToolClick);
        }

        public override string ToolId
        {
            get { return toolId; }
        }

        public override void OnToolClick()
        {
            DataReporter.StartFunc("Screenshot");
            if (tool == null)
            {
                Logger.Error("Tool is null.", "OnToolClick");
                return;
            }
            string selectSnipper = "";
            CommonTools.ReadReg("VelveNia", "snipperSelection", "snipperSelection", out selectSnipper);
            // A stored "0" maps to SNIPPER_TYPE_RECT. Any other value is passed to the proxy
            // unchanged as the click parameter.
            if (selectSnipper == "0")
            {
                selectSnipper = "SNIPPER_TYPE_RECT";
            }
            DataReporter.ReportSnipper(selectSnipper);
            
            // The hide action runs before the capture request is sent.
            hideAction?.Invoke();
            tool.OnToolClick(ToolId, selectSnipper);
        }
    }
}
