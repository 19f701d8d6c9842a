/*
 * Holds bindable row types for pop-up item lists. DataItemType2 raises PropertyChanged on every
 * set, even when the value is unchanged.
 */
using MessageTips.Common;

namespace MessageTips.Models
{
    public class DataItemType1 : NotifyBase
    {
    }

    /// <summary>
    /// One checkbox row of a pop-up's item list (ITEM_DATA_TXT).
    /// </summary>
    public class DataItemType2 : NotifyBase
    {
        /// <summary>
        /// Strings start empty rather than null, so a row without text binds as blank.
        /// </summary>
        private string title = "";
        private string description = "";
        private bool selected;

        public string Title { get { return title; } set { title = value; DoNotify("Title"); } }

        public string Description { get { return description; } set { description = value; DoNotify("Description"); } }

        public bool Selected { get { return selected; } set { selected = value; DoNotify("Selected"); } }
    }
}
