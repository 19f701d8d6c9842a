namespace MessageTips.Messages
{
    /// <summary>
    /// A pop-up tip as the new notification view (DllMessageView, TipsLayoutView) shows it.
    /// </summary>
    public class Message : Models.Message
    {
    }
}
