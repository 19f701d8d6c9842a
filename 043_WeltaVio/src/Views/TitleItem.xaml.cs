/*
 * Makes a menu header that shows text and carries an Id and an Index. Init sets the text
 * synchronously, while SetContent and SetContentColor queue their changes on the dispatcher.
 */
using System.Windows.Controls;
using System.Windows.Media;
using WeltaVio.Common;
using BelvaRel.Util;

namespace WeltaVio.Views
{
    public partial class TitleItem : UserControl
    {
        public TitleItem()
        {
            InitializeComponent();
        }

        public string Id { get; set; }

        public int Index { get; set; }

        public void Init(string content, string id, int index)
        {
            Logger.Warn("set menuItem content : " + content, nameof(Init));
            Content.Text = content;
            Id = id;
            Index = index;
        }

        public void SetContent(string content)
        {
            Dispatcher.InvokeAsync(() =>
            {
                Content.Text = content;
            });
        }

        /// <summary>
        /// The colour string is parsed by ColorConverter, for example "#0A59F7"; a string it cannot
        /// parse fails when the queued delegate runs, not in the caller.
        /// </summary>
        public void SetContentColor(string str)
        {
            Dispatcher.InvokeAsync(() =>
            {
                Color color = (Color)ColorConverter.ConvertFromString(str);
                Brush brush = new SolidColorBrush(color);
                // The brush is set on both the control and the inner text block, so inherited and
                // explicit foregrounds match.
                Foreground = Content.Foreground = brush;
            });
        }
    }
}
