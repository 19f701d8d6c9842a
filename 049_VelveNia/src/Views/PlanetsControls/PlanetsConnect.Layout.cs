/*
 * Layout helpers for the PlanetsConnect control: they set the control's flow direction from the
 * current UI language and resize the area under an explanatory label as the label's height
 * changes. The three static lock objects declared here are shared by all instances.
 */
using System.Globalization;
using System;
using System.Windows;
using System.Windows.Controls;
using HwMdcClientW;
using VelveNia.Utils;
using VelveNia.Properties.Langs;
using VelveNia.ViewModels;
using System.Windows.Media.Animation;
using static VelveNia.Utils.CommonTools;

namespace VelveNia.Views.PlanetsControls
{
    public partial class PlanetsConnect 
    {
        private static object updateStatus = new object();

        private static readonly object pursueAniLocker = new object();

        private static object listObj = new object();

        public void RefreshUiDirection()
        {
            // Underscores become hyphens, so zh_CN becomes the culture name zh-CN; a name that
            // CultureInfo does not recognise throws.
            string lang = GetCurrentLanguage().Replace('_', '-');
            var info = new CultureInfo(lang, false);
            if (info.TextInfo.IsRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Listens to label size change events.
        /// </summary>
        /// <param name="sender">Label size change object</param>
        /// <param name="e">Label size change event</param>
        private void ExplainLabelSizeChanged(object sender, EventArgs e)
        {
            Logger.Debug("Planets ExplainLabelSizeChanged height:" + this.ExplainLabel.ActualHeight, "ExplainLabelSizeChanged");
            Logger.Debug("Planets underContentControl height:" + this.underContentControl.Height, "ExplainLabelSizeChanged");
            // A taller label leaves a shorter area: heights above 20 and below 50 give 96, 50 or
            // more give 76, and 20 or less give 116; for example 30 gives 96 and 15 gives 116.
            if (this.ExplainLabel.ActualHeight > 20.0 && this.ExplainLabel.ActualHeight < 50.0)
            {
                this.underContentControl.Height = 96;
            }
            else
            if (this.ExplainLabel.ActualHeight >= 50.0)
            {
                this.underContentControl.Height = 76;
            }
            else
            if (this.ExplainLabel.ActualHeight <= 20.0)
            {
                this.underContentControl.Height = 116;
            }
        }
    }
}
