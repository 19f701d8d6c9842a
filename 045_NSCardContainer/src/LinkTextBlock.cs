/*
 * Lets a LinkTextBlock show a XAML inline fragment given as a string, with hyperlinks that open
 * their target. Setting the attached Inlines property runs a callback that wraps and parses the
 * string, moves the parsed inlines into the control and wires click handling on each Hyperlink.
 * Handlers are detached on unload and reattached on load, so a link that leaves and rejoins the
 * visual tree keeps a single click handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace NS_CardContainer
{
    public class LinkTextBlock : TextBlock
    {
        /// <summary>
        /// 设置一个LinkTextBlock控件可以在代码中添加或删除显示链接的属性
        /// 例如：
        /// <LinkTextBlock ui:LinkTextBlockExtensions.Inlines="{Binding Inline}" TextWrapping="Wrap"></LinkTextBlock>
        /// </summary>
        public static readonly DependencyProperty myInlinesProperty =
            DependencyProperty.RegisterAttached("Inlines", typeof(string), typeof(LinkTextBlock),
                new PropertyMetadata(callback));

        public static string GetInlines(DependencyObject obj)
        {
            return (string)obj.GetValue(myInlinesProperty);
        }
        public static void SetInlines(DependencyObject obj, string value)
        {
            obj.SetValue(myInlinesProperty, value);
        }

        /// <summary>
        /// Runs on each change of the Inlines value; a null value leaves the current inlines in
        /// place. Inlines are cleared before parsing, so a fragment that fails to parse leaves the
        /// control empty and only logs the text.
        /// </summary>
        private static void callback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as LinkTextBlock;
            var value = (string)e.NewValue;
            if (value == null)
            {
                return;
            }
            try
            {
                textBlock.Inlines.Clear();
                //前后添加元素是为了字符串能正确的解析。
                value = value.Insert(0, "<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">");
                value = value.Insert(value.Length, "</TextBlock>");
                var myText = XamlReader.Parse(value) as TextBlock;

                // The loop relies on each Add moving the inline out of the parsed TextBlock, which
                // lowers Count and makes FirstInline the next element.
                while (myText.Inlines.Count > 0)
                {
                    var item = myText.Inlines.FirstInline;
                    if (item is Hyperlink)
                    {
                        var hyper = item as Hyperlink;
                        hyper.Click += HyperlinkClick;
                        hyper.Unloaded += Link_Unloaded;
                    }
                    textBlock.Inlines.Add(item);
                }
            }
            catch
            {
                ServiceMarket.sm_log.Error("LinkTextBlock callback failed and text is " + value);
            }
        }

        /// <summary>
        /// When a link leaves the tree, its Click and Unloaded handlers are removed and a Loaded
        /// handler is set; removing before adding keeps it attached once.
        /// </summary>
        private static void Link_Unloaded(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            link.Click -= HyperlinkClick;
            link.Unloaded -= Link_Unloaded;
            link.Loaded -= Link_Loaded;
            link.Loaded += Link_Loaded;
        }

        /// <summary>
        /// Restores Click and Unloaded once the link is back and drops itself, so each load and
        /// unload cycle swaps the handlers without stacking them.
        /// </summary>
        private static void Link_Loaded(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            link.Loaded -= Link_Loaded;
            link.Click -= HyperlinkClick;
            link.Click += HyperlinkClick;
            link.Unloaded -= Link_Unloaded;
            link.Unloaded += Link_Unloaded;
        }

        /// <summary>
        /// Opens the link's NavigateUri through GlobalTools.browse, passing false as the second
        /// argument.
        /// </summary>
        static void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            NS_CardTools.GlobalTools.browse(link.NavigateUri.ToString(), false);
        }
    }
}
