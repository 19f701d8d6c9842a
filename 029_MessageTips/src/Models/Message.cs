using System.Linq;
using System.Reflection;

namespace MessageTips.Models
{
    /// <summary>
    /// A pop-up tip as the tips queue handles it: what to do with it, where it goes and when it is done.
    /// </summary>
    public class Message : PopupMessage
    {
        public ConstDefine.TipsType MsgType { get; set; }

        public int Index { get; set; }

        public volatile bool IsCompleted;

        /// <summary>
        /// Takes over every setting of the received pop-up.
        /// </summary>
        public Message GetMessage(PopupMessage message)
        {
            foreach (PropertyInfo property in typeof(PopupMessage).GetProperties().Where(p => p.CanWrite))
            {
                property.SetValue(this, property.GetValue(message));
            }
            return this;
        }
    }
}
