/*
 * Turns a small XML-like markup string into rich inline content. TranslatString parses the string
 * into bold runs, hyperlinks, line breaks and plain runs on a throwaway TextBlock, and the Text
 * property callback moves those inlines into this control. Hyperlinks receive NavigateUri values
 * from the uris list in order of appearance. Clicking a link passes its address to
 * GlobalTools.browse unless GlobalTools.IsWhiteLogoMachineType is set.
 */
using NS_CardTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;

namespace NS_Controls
{
    public class EMUI_TextBlock:TextBlock
    {
        public EMUI_TextBlock()
        {
        }

        /// <summary>
        /// Read only when Text changes, so the list must be filled before Text is set; later edits
        /// do not reach existing links.
        /// </summary>
        public List<Uri> uris { get; set; } = new List<Uri>();




        /// <summary>
        /// Registered as Text with this class as owner, so it is separate from TextBlock.Text;
        /// setting it replaces all Inlines.
        /// </summary>
        public static readonly DependencyProperty NewTextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(EMUI_TextBlock), new PropertyMetadata(callback));

        public static string GetText(DependencyObject obj)
        {
            return (string)obj.GetValue(NewTextProperty);
        }

        public static void SetText(DependencyObject obj, string value)
        {
            obj.SetValue(NewTextProperty, value);
        }

        private static void callback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EMUI_TextBlock eMUI_TextBlock = d as EMUI_TextBlock;
            // Inlines are cleared before the null check, so setting Text to null empties the
            // control. The target must be an EMUI_TextBlock, because the cast is used unchecked.
            eMUI_TextBlock.Inlines.Clear();
            if (e.NewValue == null)
            {
                return;
            }
            TextBlock t_TextBlock = TranslatString((string)e.NewValue);

            int index = 0;

            // Adding an inline to the control takes it out of the temporary TextBlock; that is
            // what shrinks Inlines.Count and ends the loop.
            while (t_TextBlock.Inlines.Count > 0)
            {
                Inline inline = t_TextBlock.Inlines.FirstInline;

                if (inline is Hyperlink)
                {
                    Hyperlink link = inline as Hyperlink;

                    // Links take uris in order; once the list runs out the last uri is reused, and
                    // an empty list leaves NavigateUri null. With two uris A and B, three links
                    // get A, B, B.
                    if (index < eMUI_TextBlock.uris.Count)
                    {
                        link.NavigateUri = eMUI_TextBlock.uris[index];
                        index++;

                    }
                    else if (eMUI_TextBlock.uris.Count > 0)
                    {
                        link.NavigateUri = eMUI_TextBlock.uris.Last();
                    }
                    link.Click += HyperlinkClick;
                }

                eMUI_TextBlock.Inlines.Add(inline);
            }
        }

        private static void HyperlinkClick(object sender, RoutedEventArgs e)
        {
           Hyperlink _hyperlink = sender as Hyperlink;

            if (GlobalTools.IsWhiteLogoMachineType)
            {
                return;
            }

            // A null NavigateUri throws inside the try and is swallowed by the empty catch, so
            // such links do nothing when clicked.
            try
            {
                GlobalTools.browse(_hyperlink.NavigateUri.ToString(),false);
            }
            catch { }
        }

        public static TextBlock TranslatString(string str)
        {
            TextBlock textblock = new TextBlock();
            // The two characters backslash and n become a LineBreak element before parsing.
            str = str.Replace("\\n", "<LineBreak/>");
            try
            {
                // Parsing needs a single root element; for example, "<t>Hi
                // <b>all</b><link>docs</link></t>" yields a run "Hi ", a bold run "all" and a
                // hyperlink "docs". Only the root's direct children are read.
                XElement xml = XElement.Parse(str);

                foreach (XNode node in xml.Nodes())
                {
                    if (node is XElement)
                    {
                        XElement element = node as XElement;
                        // Element content is taken through Value, which flattens nested tags to
                        // their text; elements named anything other than b, link or LineBreak are
                        // dropped along with their content.
                        if (element.Name == "b")
                        {
                            Run newbold = new Run(element.Value);
                            newbold.FontWeight = FontWeights.Bold;
                            textblock.Inlines.Add(newbold);
                        }
                        else if (element.Name == "link")
                        {
                            Run run = new Run(element.Value);

                            Hyperlink link = new Hyperlink(run);
                            textblock.Inlines.Add(link);
                        }
                        else if (element.Name == "LineBreak")
                        {
                            LineBreak lineBreak = new LineBreak();
                            textblock.Inlines.Add(lineBreak);
                        }
                    }
                    else
                    {
                        Run normaltext = new Run(node.ToString());

                        textblock.Inlines.Add(normaltext);
                    }

                }
            }
            catch
            {
                // On any parse failure the whole string, after the backslash-n substitution,
                // becomes one plain run.
                Run normaltext = new Run(str);
                textblock.Inlines.Add(normaltext);
            }
            return textblock;
        }
    }
}
