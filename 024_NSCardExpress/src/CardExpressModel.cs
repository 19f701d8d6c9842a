/*
 * Defines a row for the track-detail list and a plain express record. TrackDetailListItem stacks
 * the detail text above a time label. It reformats that label from a compact timestamp into the
 * local long date and time, and shows the raw text if parsing fails. On unload it detaches its
 * handler and drops its children and text blocks. ExpressInfo only holds a company name and a
 * courier number.
 */
namespace NS_CardExpress
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using NS_CardTools;
    using Prism.Ioc;

    public class TrackDetailListItem : StackPanel
    {
        public TextBlock contextBlock;
        public TextBlock timeBlock;

        public TrackDetailListItem(TrackDetail d)
        {
            contextBlock = new TextBlock();
            timeBlock = new TextBlock();

            contextBlock.Text = d.context;
            contextBlock.TextWrapping = TextWrapping.Wrap;

            string timeLabel = d.time;

            try
            {
                DateTime dt = DateTime.ParseExact(d.time, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                // The parsed time is treated as UTC and shifted by local minus UTC in whole
                // seconds. At UTC+8 the offset is 28800, so 01:30:00 is shown as 09:30:00.
                int zone = (int)((DateTime.Now - DateTime.UtcNow).TotalSeconds);
                dt = dt.AddSeconds(zone);
                timeLabel = dt.ToLongDateString() + " " + dt.ToLongTimeString();
            }
            catch { }

            timeBlock.Text = timeLabel;
            Children.Add(contextBlock);
            Children.Add(timeBlock);

            this.Unloaded += new RoutedEventHandler(this.onThisUnloaded);
        }

        private void onThisUnloaded(Object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so this cleanup runs once. Afterwards the panel is empty
            // and both block fields are null.
            this.Unloaded -= new RoutedEventHandler(onThisUnloaded);
            this.Children.Clear();
            if (contextBlock != null)
            {
                contextBlock.Text = null;
                contextBlock = null;
            }
            if (timeBlock != null)
            {
                timeBlock.Text = null;
                timeBlock = null;
            }
        }
    }

    public class ExpressInfo
    {
        public string ExpressCompany { get; set; }

        public string courierNumber { get; set; }

        public ExpressInfo() { }
    }
}
