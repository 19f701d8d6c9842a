/*
 * Contract for every tip control. A container inserts a tip into a panel at an index, updates its
 * bound context and timestamp text, reads its level and timestamp, toggles visibility and
 * clipping, and removes it. RenderCompleted reports the tip, its message and two doubles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MessageTips.Models
{
    // The base definetion of all tips control type
    public interface ITipsBase
    {
        // Asynch update data context
        void UpdateContext(object context, bool isAuto = true, Action action = null);

        void InsertIntoParent(Panel parent_container, Message data_context, bool animation, int index = 0);

        void RemoveTips(bool animation = true);

        ConstDefine.TIPS_LEVEL GetTipsLevel();

        Int64 GetTipsTimestamp();

        void UpdateTimestampDescription();

        void SetTipsVisibilityStatus(Visibility visible);

        RectangleGeometry ClipRect { get; set; }

        bool IsAutoRender { get; set; }

        Action<ITipsBase, Message, double, double> RenderCompleted { get; set; }
    }
}
