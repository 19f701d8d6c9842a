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
        public TextBlock tb1;
        public TextBlock tb2;

        public TrackDetailListItem(TrackDetail d)
        {
            tb1 = new TextBlock();
            tb2 = new TextBlock();

            tb1.Text = d.context;
            tb1.TextWrapping = TextWrapping.Wrap;

            string voicelabel = d.time;

            try
            {
                // d.time is a 14-digit stamp such as 20240105083000. If it does not parse, the
                // exception is swallowed and the raw string is shown unchanged.
                DateTime dt = DateTime.ParseExact(d.time, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                // The stamp is treated as UTC and moved by the machine's current offset. At UTC+8
                // the offset is 28800 s, so 08:30:00 shows as 16:30:00. The offset is taken now,
                // not at the stamp's date, so a daylight-saving change in between is not accounted
                // for.
                int zone = (int)((DateTime.Now - DateTime.UtcNow).TotalSeconds);
                dt = dt.AddSeconds(zone);
                voicelabel = dt.ToLongDateString() + " " + dt.ToLongTimeString();
            }
            catch { }

            tb2.Text = voicelabel;
            Children.Add(tb1);
            Children.Add(tb2);

            this.Unloaded += new RoutedEventHandler(this.onThisUnloaded);
        }

        private void onThisUnloaded(Object sender, RoutedEventArgs e)
        {
            // Detaches the handler and drops the text blocks so an unloaded list item keeps no
            // references. Both fields are null afterwards, so the item cannot be shown again.
            this.Unloaded -= new RoutedEventHandler(onThisUnloaded);
            this.Children.Clear();
            if (tb1 != null)
            {
                tb1.Text = null;
                tb1 = null;
            }
            if (tb2 != null)
            {
                tb2.Text = null;
                tb2 = null;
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
