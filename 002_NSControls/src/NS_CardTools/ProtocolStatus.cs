/*
 * Signing states stored as ints. Many members are aliases, e.g. Agree, Used and UserAgree all
 * equal 1, Reject and Unused equal 0, and no member has the value 2.
 */
using System.Windows.Controls;

namespace NS_CardTools
{
    public enum ProtocolStatus
    {
        /// <summary>
        /// 拒绝签署
        /// </summary>
        RefusedToSign = 0,
        /// <summary>
        /// 签署成功
        /// </summary>
        AgreeToSign = 1,
        /// <summary>
        /// 未签署
        /// </summary>
        Unsigned=3,
        Agree = AgreeToSign,
        NeedUpdate = 4,
        Reject = RefusedToSign,
        Status_Uncheck = 5,
        Undone = Unsigned,
        Unused = RefusedToSign,
        Used = AgreeToSign,
        UserAgree = AgreeToSign,
        UserNOTAgree = RefusedToSign,
        UserWasSignedToTMS = 6
    }
}
