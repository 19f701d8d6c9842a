/*
 * Turns tagged message text into a list of styled text runs for the message text control.
 * GetHTMLFromString works in three passes. First it strips each tag out of the string, recording
 * the tag and its position in the tag-free text and cutting the text into paragraphs at tag
 * positions. Then it pairs start tags with end tags into styled ranges. Finally it gives each
 * paragraph the styles of every range that fully spans it. All positions refer to the text with
 * tags already removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MessageTips.Common
{
    public class HTMLLanguageConvert
    {
        // Parse HTML language to text language display on message text control
        // Ridiculously complicated, but works for now
        public static List<HTML_FONT_STYLE> GetHTMLFromString(String src)
        {
            int open_index = 0;
            int close_index = 0;
            List<TAG_ITEM> all_tags = new List<TAG_ITEM>();
            List<PARAGRAPH_ITEM> all_paragraphs = new List<PARAGRAPH_ITEM>();

            // Start of the paragraph not yet closed. A paragraph only ends where a later tag
            // stood, so text after the final tag never becomes a paragraph.
            int last_paragraph_begin = 0;
            do
            {
                // Each pass looks at the first tag still left in the string, because earlier tags
                // have already been removed.
                open_index = src.IndexOf('<');
                close_index = src.IndexOf('>');

                int offset = 0;
                // A '>' before the first '<' is plain text, so close_index moves to each later '>'
                // until it passes open_index. If none is left, close_index becomes -1 and the loop
                // stops.
                while (open_index != -1 && close_index != -1 && close_index < open_index)
                {
                    var leftstr = src.Substring(close_index + 1);
                    offset = leftstr.IndexOf('>');
                    if (offset == -1)
                    {
                        close_index = -1;
                        break;
                    }
                    close_index += offset + 1;
                }

                if (open_index != -1 && close_index != -1 && close_index > open_index)
                {
                    TAG_ITEM item = new TAG_ITEM();
                    item.pos = open_index;
                    item.content = src.Substring(open_index, close_index - open_index + 1);
                    // Any '/' anywhere in the tag marks it as an end tag.
                    item.is_start = item.content.IndexOf('/') == -1;
                    item.is_matched = false;
                    all_tags.Add(item);

                    // Removing the tag keeps the positions of later tags in tag-free terms. For
                    // example, "<b>Hi</b> there" gives "<b>" at 0, then "</b>" at 2 once "<b>" is
                    // gone, so "Hi" becomes the paragraph 0 to 2.
                    src = src.Remove(open_index, close_index - open_index + 1);

                    // Back-to-back tags share one open_index, so no empty paragraph is added
                    // between them.
                    if (open_index > last_paragraph_begin)
                    {
                        PARAGRAPH_ITEM para = new PARAGRAPH_ITEM();
                        para.begin = last_paragraph_begin;
                        para.end = open_index;

                        para.content = src.Substring(last_paragraph_begin, open_index - last_paragraph_begin);
                        all_paragraphs.Add(para);
                        last_paragraph_begin = open_index;
                    }

                }
            } while (open_index != -1 && close_index != -1 && close_index > open_index);

            List<ANALYSE_ITEM> all_items = new List<ANALYSE_ITEM>();
            // Walking the tags from last to first lets inner start tags claim their end tags
            // before outer ones, so nested pairs line up.
            for (int oi = all_tags.Count() - 1; oi >= 0; oi--)
            {
                if (all_tags[oi].is_start == true)
                {
                    bool is_found = false;
                    int ci = oi + 1;
                    for (; ci < all_tags.Count(); ci++)
                    {
                        if (all_tags[ci].is_start == false && all_tags[ci].is_matched == false)
                        {
                            // A start tag pairs with an end tag when its second character equals
                            // the end tag's second-to-last character, such as 'b' in "<b>" and
                            // "</b>". The first unmatched end tag after the start tag is taken.
                            if (all_tags[oi].content[1] == all_tags[ci].content[all_tags[ci].content.Length - 2])
                            {
                                is_found = true;
                                break;
                            }
                        }
                    }

                    ANALYSE_ITEM item = new ANALYSE_ITEM();
                    item.begin = all_tags[oi].pos;

                    all_tags[oi].is_matched = true;
                    // With no end tag, the range stops at the tag position plus the tag length
                    // minus one.
                    if (is_found == false)
                    {
                        is_found = true;
                        item.end = all_tags[oi].pos + all_tags[oi].content.Length - 1;
                        item.content = all_tags[oi].content + "|";
                    }
                    else
                    {
                        // The range ends where the end tag stood, which is just after the enclosed
                        // text.
                        item.end = all_tags[ci].pos;
                        item.content = all_tags[oi].content + "|" + all_tags[ci].content;
                        all_tags[ci].is_matched = true;
                    }

                    // Tags are tested by substring in this order, so the first test that matches
                    // decides the style. A size range always gets 14 and reads no value from the
                    // tag.
                    if (all_tags[oi].content.ToLowerInvariant().IndexOf("<f") >= 0)
                    {
                        item.style = FONT_STYLE.FONT_STYLE_SIZE;
                        item.para = 14;
                    }
                    else if (all_tags[oi].content.ToLowerInvariant().IndexOf("<c") >= 0)
                    {
                        item.style = FONT_STYLE.FONT_STYLE_COLOR;
                        // The leading "<c" is dropped, every other '<', '>' and '#' is blanked,
                        // and what is left is parsed as hex, so "<c#ff0000>" gives 0xFF0000.
                        // Text that is not valid hex makes Convert.ToInt32 throw.
                        var nhex = all_tags[oi].content.ToLowerInvariant();
                        nhex = nhex.Substring(nhex.IndexOf("<c") + 2).Replace('<', ' ');
                        nhex = nhex.Replace('>', ' ');
                        nhex = nhex.Replace('#', ' ');
                        nhex = nhex.Trim();

                        item.para = Convert.ToInt32(nhex, 16);
                    }
                    else if (all_tags[oi].content.ToLowerInvariant().IndexOf("<b") >= 0)
                    {
                        item.style = FONT_STYLE.FONT_STYLE_BOLD;
                    }
                    else if (all_tags[oi].content.ToLowerInvariant().IndexOf("<i") >= 0)
                    {
                        item.style = FONT_STYLE.FONT_STYLE_ITALIC;
                    }
                    else if (all_tags[oi].content.ToLowerInvariant().IndexOf("<u") >= 0)
                    {
                        item.style = FONT_STYLE.FONT_STYLE_UNDERLINE;
                    }
                    else if (all_tags[oi].content.ToLowerInvariant().IndexOf("<a") >= 0)
                    {
                        item.style = FONT_STYLE.FONT_STYLE_HYPELINK;
                    }

                    all_items.Add(item);    // All content need add to html style list
                }
            }

            // make all paragraphes has corresponding html font style
            List<HTML_FONT_STYLE> al = new List<HTML_FONT_STYLE>();
            int hypelink_index = 0;
            // hypelink_index runs across all paragraphs, so linked paragraphs are numbered in text
            // order.
            for (int pi = 0; pi < all_paragraphs.Count(); pi++)
            {
                HTML_FONT_STYLE style = new HTML_FONT_STYLE();
                style.content = all_paragraphs[pi].content;
                for (int hi = 0; hi < all_items.Count; hi++)
                {
                    if(all_items[hi].begin <= all_paragraphs[pi].begin && all_items[hi].end >= all_paragraphs[pi].end)
                    {
                        switch(all_items[hi].style)
                        {
                            case (FONT_STYLE.FONT_STYLE_SIZE):
                                // Once a size is set, a range that encloses the stored one is
                                // skipped, so the innermost size range wins whatever order
                                // all_items has. A stored range of 0 to 0 counts as unset. The
                                // continue moves on to the next range.
                                if (
                                    (style.font_begin != 0 || style.font_end != 0)
                                    && (all_items[hi].begin <= style.font_begin && all_items[hi].end >= style.font_end)
                                ) continue;
                                style.font = all_items[hi].para;
                                style.font_begin = all_items[hi].begin;
                                style.font_end = all_items[hi].end;
                                break;
                            case (FONT_STYLE.FONT_STYLE_COLOR):
                                // Uses the same innermost-wins rule as the size case.
                                if(
                                    (style.color_begin != 0 || style.color_end != 0)
                                    && (all_items[hi].begin <= style.color_begin && all_items[hi].end >= style.color_end)
                                ) continue;

                                style.color = all_items[hi].para;
                                style.color_begin = all_items[hi].begin;
                                style.color_end = all_items[hi].end;
                                break;
                            case (FONT_STYLE.FONT_STYLE_BOLD):
                                style.bold = true;
                                break;
                            case (FONT_STYLE.FONT_STYLE_ITALIC):
                                style.italic = true;
                                break;
                            case (FONT_STYLE.FONT_STYLE_UNDERLINE):
                                style.underline = true;
                                break;
                            case (FONT_STYLE.FONT_STYLE_HYPELINK):
                                style.hypelink = true;
                                style.hypelink_index = hypelink_index;
                                // The counter rises for each link range that spans a paragraph.
                                hypelink_index++;
                                break;
                            default:
                                break;
                        }
                    }
                }
                al.Add(style);
            }

            return al;

        }
    }
}
