/*
 * Defines four argument layouts for right-side text, and a payload that pairs a text with a chosen
 * layout, a current device name and a list of other device names.
 */
using EltaVel.Common;
using EltaVel.Views;
using BelvaRel;
using BelvaRel.Util;
using System.Collections.Generic;
using System.Windows.Threading;

namespace EltaVel.ViewModels
{
    public enum RightTextType
    {
        NO_PARA = 0,
        ONLY_CURDEVNAME = 1,
        DEVNAME_CURDEVNAME = 2,
        CURDEVNAME_DEVNAME = 3
    }

    public class UpdateRightTextInfo
    {
        /// <summary>
        /// Typed with the RightTextType from the Views namespace, not the enum declared above.
        /// </summary>
        public Views.RightTextType rightType;
        public string curDevName = "";
        public string translateText = "";
        public List<string> otherCenterDevList;
        /// <summary>
        /// Leaving out the optional arguments stores a null list and an empty current device name.
        /// </summary>
        public UpdateRightTextInfo(Views.RightTextType rightType, string translateText, List<string> otherCenterDevList = null, string curDevName = "")
        {
            this.rightType = rightType;
            this.otherCenterDevList = otherCenterDevList;
            this.curDevName = curDevName;
            this.translateText = translateText;
        }
    }
}
