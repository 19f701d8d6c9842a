namespace OobeMain.Common
{
    /// <summary>
    /// WTS_INFO_CLASS of WTSQuerySessionInformation.
    /// </summary>
    public enum WTSInfoClass
    {
        WTSUserName = 5,
    }
}
