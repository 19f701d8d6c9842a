using System;
using System.Drawing;
using System.Windows.Media.Imaging;
using Prism.Events;

namespace PenKit.Event
{
    /// <summary>
    /// Pen events of the THP (touch host processor) service.
    /// </summary>
    public enum ThpEventTypes
    {
        Enter,
        Disconnect,
        Erase,
        DoubleClick,
        TouchDown,
        Move,
        Out
    }

    /// <summary>
    /// Why a window was closed: Butt by its own button, SnippetClose and AnnotateClose when a
    /// switch to the other function forced it.
    /// </summary>
    public enum ForceCloseWin
    {
        Butt,
        SnippetClose,
        AnnotateClose
    }

    public class ThpEvent : PubSubEvent<ThpEventTypes>
    {
    }

    public class MessageForceCloseWindow : PubSubEvent<ForceCloseWin>
    {
    }

    public class MessageShowSaveWindow : PubSubEvent<SaveMsg>
    {
    }

    public class MessageShowToppingWindow : PubSubEvent<CroppedBitmap>
    {
    }

    public class MessageShowPromptWindow : PubSubEvent<string>
    {
    }

    /// <summary>
    /// A saved picture for the thumbnail. Disposing it disposes the bitmap.
    /// </summary>
    public class SaveMsg : IDisposable
    {
        public Bitmap bitmap;
        public string path;
        public ForceCloseWin forcedCLosedType;

        public SaveMsg(Bitmap bitmap, string path, ForceCloseWin forcedCLosedType)
        {
            this.bitmap = bitmap;
            this.path = path;
            this.forcedCLosedType = forcedCLosedType;
        }

        public void Dispose()
        {
            bitmap?.Dispose();
        }
    }
}
