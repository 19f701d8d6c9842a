/*
 * Carries a vertical scroll offset, zero by default, with HtmlScroll events.
 */
using System;

namespace NS_Controls
{
    /// <summary>
    /// 网页滚动参数
    /// </summary>
    class HtmlScrollArgs : EventArgs
    {
        public double VerticalOffset { get; set; } = 0;
    }
}
