/*
 * Lays out and animates a vertical stack of message bubbles held in this panel's first child, a
 * Canvas, moving each bubble by animating its Canvas.Top. The stack is either expanded, with each
 * bubble placed below the ones before it, or folded, with one bubble in front, up to two more
 * peeking out below it at reduced width and opacity, and the rest faded out. RemoveTipCanvas picks
 * the folded or expanded reflow from isFold, while callers choose between AddTipCanvas and
 * AddFoldTipCanvas. All of these build on shared helpers that start PowerEase animations for top,
 * scale, opacity and the clip rectangle. The static isFold flag and currentFoldHeight total are
 * shared by every instance and updated by the layout methods.
 */
using MessageTips.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MessageTips.Models
{
    public class TipsPanel : Canvas
    {
        /// <summary>
        /// Static, so one fold flag and one folded height are shared by every TipsPanel;
        /// FoldTipsCanvas sets the flag, and RecoveryTipsCanvas, RefreshCanvas and AddTipCanvas
        /// clear it.
        /// </summary>
        public static bool isFold = false;
        /// <summary>
        /// Holds the front bubble's height plus FOLD_HEIGHT for each of up to two bubbles showing
        /// behind it, e.g. 100 + 8 + 8 = 116 for a front bubble 100 high with two or more behind.
        /// </summary>
        public static double currentFoldHeight = 0;

        /// <summary>
        /// Reassigned from Children[0] at the start of each layout method except RemoveTipCanvas,
        /// so the panel's first child must be a Canvas holding the bubbles.
        /// </summary>
        private Canvas list;
        /// <summary>
        /// Vertical step by which the second folded bubble sticks out below the front one; the
        /// third uses DOUBLE_FOLD_HEIGHT.
        /// </summary>
        private const int FOLD_HEIGHT = 8;
        private const int DOUBLE_FOLD_HEIGHT = 16;
        /// <summary>
        /// X scales for the first, second and third folded places.
        /// </summary>
        private const double FIRST_TIP_SACL = 1;
        private const double SECOND_TIP_SACL = 0.95;
        private const double THIRD_TIP_SACL = 0.9;
        private const double TIPS_NOMAL_SACL = 1;
        /// <summary>
        /// Power of every PowerEase used here, always in EaseOut mode, so each motion starts fast
        /// and slows near its end.
        /// </summary>
        private const double TIPS_POWER = 3;
        /// <summary>
        /// Used for both axes of RenderTransformOrigin, so scaling happens about the bubble's
        /// centre.
        /// </summary>
        private const double TIPS_POINT = 0.5;
        private const double TIPS_OPACITY = 1;
        private const int SECOND_TIP = 1;
        private const int THIRD_TIP = 2;
        private const int TIP_INDEX = 3;
        /// <summary>
        /// Opacities of the second and third folded bubbles; the front one stays at 1.
        /// </summary>
        private const double SECOND_TIPS_OPACITY = 0.6;
        private const double THIRD_TIPS_OPACITY = 0.3;
        private const int TIPS_NOCONTENT_HIGHT = 104;
        private const int TIPS_HIGHT = 156;
        /// <summary>
        /// 折叠气泡
        /// </summary>
        /// <param name="time"></param>
        public void FoldTipsCanvas(double time)
        {
            // ZIndex counts down from the child count, so index 0 is drawn in front, and each
            // bubble animates its top, its X scale from 1 and its opacity from 1 over time
            // seconds.
            list = Children[0] as Canvas;
            int maxLayer = list.Children.Count;
            // Reset before the empty check, so folding an empty list leaves the height at 0 and
            // isFold unchanged.
            currentFoldHeight = 0;
            double tipHeight = 0;
            if (maxLayer < 1)
            {
                return;
            }
            for (int i = 0; i < list.Children.Count; i++)
            {
                FrameworkElement frame = list.Children[i] as FrameworkElement;
                ITipsBase tipsBase = frame as ITipsBase;
                SetZIndex(frame, maxLayer);
                double opacity = TIPS_NOMAL_SACL;
                double scal = 0;
                double toTopMargin = 0;
                double tipsFrameTop = 0;
                double tipsFrameBottom = frame.ActualHeight;
                double tipsFrameRight = frame.ActualWidth;
                double tipsFrameLeft = 0;
                double clipFromY = 0;
                if (i == 0)
                {
                    scal = FIRST_TIP_SACL;
                    opacity = TIPS_NOMAL_SACL;
                    tipHeight = frame.ActualHeight;
                    currentFoldHeight += tipHeight;
                    tipsFrameBottom = frame.ActualHeight;
                }
                else if (i == 1)
                {
                    scal = SECOND_TIP_SACL;
                    opacity = SECOND_TIPS_OPACITY;
                    currentFoldHeight += FOLD_HEIGHT;
                    // Puts the second bubble's bottom FOLD_HEIGHT below the front one's: with a
                    // front bubble 100 high and this one 120, its top is 8 + 100 - 120 = -12 and
                    // its bottom is 108.
                    toTopMargin = FOLD_HEIGHT + tipHeight - frame.ActualHeight;
                    // With those numbers the clip starts 20 into this bubble, so only its lower
                    // part shows; it is 0 when this bubble is no taller than the front one.
                    clipFromY = Math.Max(frame.ActualHeight - tipHeight, 0);
                }
                else if (i == 2)
                {
                    scal = THIRD_TIP_SACL;
                    opacity = THIRD_TIPS_OPACITY;
                    currentFoldHeight += FOLD_HEIGHT;
                    // Same as the second bubble but DOUBLE_FOLD_HEIGHT lower, so its bottom sits
                    // 16 below the front bubble's bottom.
                    toTopMargin = DOUBLE_FOLD_HEIGHT + tipHeight - frame.ActualHeight;
                    clipFromY = Math.Max(frame.ActualHeight - tipHeight, 0);
                }
                else
                {
                    // Fourth and later bubbles keep top 0 and clip start 0 but fade to fully
                    // transparent.
                    scal = THIRD_TIP_SACL;
                    opacity = 0;
                }
                tipsFrameTop = GetTop(frame);
                SetThicknessAnimation(frame, tipsFrameTop, toTopMargin, time);
                SetScalAnimation(frame, scal, TIPS_NOMAL_SACL, time);
                SetOpacityAnimation(frame, opacity, TIPS_OPACITY, time);
                // The clip height is the bubble's full ActualHeight even when clipFromY is above
                // 0, so the rectangle reaches past the bottom edge and only the top is cut.
                SetTipsClipAnimation(tipsBase, time, tipsFrameLeft, clipFromY, tipsFrameRight, tipsFrameBottom);
                maxLayer--;
            }
            isFold = true;
        }
        /// <summary>
        /// 展开气泡
        /// </summary>
        /// <param name="time"></param>
        public void RecoveryTipsCanvas(double time)
        {
            // Each bubble's top animates to the summed heights of the bubbles before it, e.g.
            // heights 100, 120 and 80 give tops 0, 100 and 220, while opacity and X scale go back
            // to 1 and the clip covers the whole bubble.
            list = Children[0] as Canvas;
            double topToMargin = 0;
            for (int i = 0; i < list.Children.Count; i++)
            {
                FrameworkElement frame = list.Children[i] as FrameworkElement;
                ITipsBase tipsBase = frame as ITipsBase;
                double toTopMargin = 0;
                double oriOpacity = 0;
                double height = frame.ActualHeight;
                double width = frame.ActualWidth;
                if (i == 0)
                {
                    // In this method toTopMargin holds the starting X scale for the scale
                    // animation below; every bubble from index 2 on uses the third-place values.
                    oriOpacity = TIPS_NOMAL_SACL;
                    toTopMargin = TIPS_NOMAL_SACL;
                }
                else if (i == 1)
                {
                    oriOpacity = SECOND_TIPS_OPACITY;
                    toTopMargin = SECOND_TIP_SACL;
                }
                else
                {
                    oriOpacity = THIRD_TIPS_OPACITY;
                    toTopMargin = THIRD_TIP_SACL;
                }
                // Folded bubbles can sit at a negative top, so the slide starts from 0 at least; a
                // NaN top from an unset Canvas.Top passes through Math.Max and becomes 0 in
                // SetThicknessAnimation.
                double oriTopMargin = Math.Max(GetTop(frame), 0);
                SetThicknessAnimation(frame, oriTopMargin, topToMargin, time);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>RecoveryTipsCanvas=>
                list.Children.Count=[{list.Children.Count}],i=[{i}],topToMargin=[{topToMargin}],oriTopMargin=[{oriTopMargin}]");
                SetOpacityAnimation(frame, TIPS_NOMAL_SACL, oriOpacity, time);
                SetScalAnimation(frame, TIPS_NOMAL_SACL, toTopMargin, time);
                SetTipsClipAnimation(tipsBase, time, 0, 0, width, height);
                double h = frame.ActualHeight;
                LogTools.LOGGER_DEBUG($@"TipsPanel=>RecoveryTipsCanvas=>
                i=[{i}],frame.ActualHeight=[{ActualHeight}]");
                topToMargin += h;
            }
            isFold = false;
        }
        /// <summary>
        /// 节点退场动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="time"></param>
        /// <param name="currentCount"></param>
        /// <param name="action"></param>
        public void RemoveTipCanvas(FrameworkElement element, double time, int currentCount, Action action)
        {
            // The leaving bubble is taken out of list only when its storyboard completes, so both
            // reflow paths below run while it still holds its index.
            if (isFold)
            {
                currentFoldHeight = 0;
                // When currentCount is 1 or less no reflow runs, and only the exit animation below
                // plays.
                if (currentCount > 1)
                {
                    LogTools.LOGGER_DEBUG($@"TipsPanel=>RemoveTipCanvas=>FoldChangedCanvas is start ......");
                    FoldChangedCanvas(time);
                }
            }
            else
            {
                // Moves the bubbles after element up by its height and clears isFold.
                RefreshCanvas(element, time);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>RemoveTipCanvas=>RefreshCanvas is start ......");
            }
            // Exit animation: X and Y scale shrink from 1 to 0.8 about the centre, top slides up
            // by the bubble's own height and opacity goes from 1 to 0, e.g. top 100 and height 80
            // ends at top 20.
            Storyboard story = new Storyboard();
            var oriMargin = Canvas.GetTop(element);
            ITipsBase tipsBase = element as ITipsBase;
            SetTransAnimal(element, TIPS_NOMAL_SACL, 0.8, time);
            var margin1 = GetFrames(oriMargin, oriMargin - element.ActualHeight, 0, time);
            LogTools.LOGGER_DEBUG($@"TipsPanel=>RemoveTipCanvas=>TopProperty=>
            oriMargin=[{oriMargin}],oriMargin - element.ActualHeight=[{oriMargin - element.ActualHeight}] ");
            Storyboard.SetTarget(margin1, element);
            Storyboard.SetTargetProperty(margin1, new PropertyPath(Canvas.TopProperty));
            story.Children.Add(margin1);
            var opacity1 = GetFrames(TIPS_NOMAL_SACL, 0, 0, time);
            Storyboard.SetTarget(opacity1, element);
            Storyboard.SetTargetProperty(opacity1, new PropertyPath(OpacityProperty));
            story.Children.Add(opacity1);
            // list is read when the storyboard completes; in the folded path with currentCount of
            // 1 or less nothing in this call sets it, so an earlier layout call must have.
            story.Completed += delegate
            {
                LogTools.LOGGER_DEBUG($@"TipsPanel=>RemoveTipCanvas=>story is Completed ......");
                list.Children.Remove(element);
                // Runs after element is removed, so action sees the list without it.
                action?.Invoke();
            };
            story.Begin();
            LogTools.LOGGER_DEBUG($@"TipsPanel=>RemoveTipCanvas=>story is start ......");
        }
        /// <summary>
        /// 折叠状态删除气泡
        /// </summary>
        /// <param name="time"></param>
        private void FoldChangedCanvas(double time)
        {
            // Re-folds after removal of the bubble at index 0: that bubble is skipped and every
            // other bubble moves one place forward, so index 1 becomes the front bubble at top 0.
            list = Children[0] as Canvas;
            // With fewer than two bubbles, none remains behind the leaving one to move.
            if (list.Children.Count < 2)
            {
                return;
            }
            double height = 0;
            currentFoldHeight = 0;
            int maxLayer = list.Children.Count;
            for (int i = 0; i < list.Children.Count; i++)
            {
                FrameworkElement frame = list.Children[i] as FrameworkElement;
                ITipsBase tipsBase = frame as ITipsBase;
                double scal = 0;
                double toMargin = 0;
                double oriOpacity = TIPS_NOMAL_SACL;
                double toTopMargin = TIPS_NOMAL_SACL;
                // tipsFrameRight holds the height and tipsFrameBottom the width; the clip call
                // below passes tipsFrameBottom as width and tipsFrameRight as height.
                double tipsFrameRight = frame.ActualHeight;
                double tipsFrameBottom = frame.ActualWidth;
                double tipsFrameLeft = 0;
                double tipsFrameTop = 0;
                double clipFromY = 0;
                SetZIndex(frame, maxLayer);
                // continue skips maxLayer--, so index 1 gets the same ZIndex as index 0, and with
                // equal ZIndex the later child, index 1, is drawn over the leaving bubble.
                if (i == 0)
                {
                    continue;
                }
                else if (i == 1)
                {
                    scal = TIPS_NOMAL_SACL;
                    oriOpacity = SECOND_TIPS_OPACITY;
                    toTopMargin = TIPS_NOMAL_SACL;
                    // height is the new front bubble's height, which sets the offsets of the two
                    // bubbles behind it.
                    height = frame.ActualHeight;
                    currentFoldHeight += height;
                    tipsFrameBottom = frame.ActualWidth;
                    tipsFrameRight = frame.ActualHeight;
                }
                else if (i == 2)
                {
                    scal = SECOND_TIP_SACL;
                    oriOpacity = THIRD_TIPS_OPACITY;
                    // In this method toTopMargin is the target opacity and oriOpacity the start,
                    // so this bubble goes from 0.3 to 0.6 as it takes the second place.
                    toTopMargin = SECOND_TIPS_OPACITY;
                    // E.g. new front bubble 100 high and this one 120: top goes to 100 + 8 - 120 =
                    // -12, so its bottom shows 8 below the front one.
                    toMargin = height + FOLD_HEIGHT - frame.ActualHeight;
                    clipFromY = Math.Max(frame.ActualHeight - height, 0);
                    currentFoldHeight += FOLD_HEIGHT;
                }
                else if (i == 3)
                {
                    // Opacity goes from 0 to 0.3 and X scale from 1 to 0.9 as this bubble takes
                    // the third place.
                    scal = THIRD_TIP_SACL;
                    oriOpacity = 0;
                    toTopMargin = THIRD_TIPS_OPACITY;
                    toMargin = height + DOUBLE_FOLD_HEIGHT - frame.ActualHeight;
                    clipFromY = Math.Max(frame.ActualHeight - height, 0);
                    currentFoldHeight += FOLD_HEIGHT;
                }
                else
                {
                    // Fifth and later bubbles go to top 0 and stay at opacity 0.
                    scal = THIRD_TIP_SACL;
                    toTopMargin = 0;
                    oriOpacity = 0;
                }
                tipsFrameTop = Canvas.GetTop(frame);

                LogTools.LOGGER_DEBUG($@"TipsPanel=>FoldChangedCanvas=>SetTipsClipAnimation=>
                clipFromX=[{tipsFrameLeft}],clipFromY=[{clipFromY}],clipWidth=[{tipsFrameBottom}],clipHeight=[{tipsFrameRight}]");
                SetTipsClipAnimation(tipsBase, time, tipsFrameLeft, clipFromY, tipsFrameBottom, tipsFrameRight);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>FoldChangedCanvas=>SetThicknessAnimation=>
                oriTopMargin=[{tipsFrameTop}],topMargin=[{toMargin}]");
                SetThicknessAnimation(frame, tipsFrameTop, toMargin, time);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>FoldChangedCanvas=>SetThicknessAnimation=>
                scal=[{scal}],TIPS_NOMAL_SACL=[{TIPS_NOMAL_SACL}]");
                // Every bubble's X scale animates from 1, whatever scale it had before.
                SetScalAnimation(frame, scal, TIPS_NOMAL_SACL, time);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>FoldChangedCanvas=>SetThicknessAnimation=>
                opacity=[{toTopMargin}],OriOpacity=[{oriOpacity}]");
                SetOpacityAnimation(frame, toTopMargin, oriOpacity, time);
                maxLayer--;
            }
        }
        /// <summary>
        /// 列表刷新
        /// </summary>
        /// <param name="element"></param>
        /// <param name="time"></param>
        private void RefreshCanvas(FrameworkElement element, double time)
        {
            // Closes the gap left by element: each later bubble's top animates up by element's
            // height, e.g. height 80 moves a bubble at 180 to 100.
            list = Children[0] as Canvas;
            // If element is not in list, IndexOf returns -1 and every bubble shifts up.
            int i = list.Children.IndexOf(element);
            double topMoveMargin = element.ActualHeight;
            for (int j = i + 1; j < list.Children.Count; j++)
            {
                FrameworkElement frame = list.Children[j] as FrameworkElement;
                double oriMargin = Canvas.GetTop(frame);
                ITipsBase tipsBase = frame as ITipsBase;
                LogTools.LOGGER_DEBUG($@"TipsPanel=>RefreshCanvas=>SetThicknessAnimation=>
                oriMargin=[{oriMargin}],oriMargin - topMoveMargin=[{oriMargin - topMoveMargin}]");
                SetThicknessAnimation(frame, oriMargin, oriMargin - topMoveMargin, time);
            }
            isFold = false;
        }
        /// <summary>
        /// 新增气泡
        /// </summary>
        /// <param name="element"></param>
        /// <param name="index"></param>
        /// <param name="time"></param>
        /// <param name="action"></param>
        public void AddTipCanvas(FrameworkElement element, int index, double time, Action action = null)
        {
            // The new bubble's top is the summed heights of children 0 to index - 1, so index must
            // not exceed list.Children.Count.
            list = Children[0] as Canvas;
            double toMargin = 0;
            for (int i = 0; i < index; i++)
            {
                double height = (list.Children[i] as FrameworkElement).ActualHeight;
                LogTools.LOGGER_DEBUG($@"TipsPanel=>AddTipCanvas=>
                index=[{index}],i=[{i}],list.Children[i].ActualHeight=[{height}]");
                toMargin += height;
            }
            // The new bubble slides down from one own height above its slot and grows from 0.8 to
            // 1 scale, e.g. children 100 and 80 before index 2 and a 60-high bubble give a slide
            // from 120 to 180.
            ExecuteAddTips(element, toMargin - element.ActualHeight, toMargin, time);
            LogTools.LOGGER_DEBUG($@"TipsPanel=>AddTipCanvas=>ExecuteAddTips=>
            index=[{index}],topToMargin=[{toMargin}]");
            double oriMargin = 0;
            double topMoveMargin = element.ActualHeight;
            // If element already sits at index in list, it gets the same slide again here and each
            // later bubble moves down by its height: with the numbers above, the next bubble goes
            // from 180 to 240. With no child at or after index, action never runs.
            for (int i = 0; i < list.Children.Count; i++)
            {
                FrameworkElement frame = list.Children[i] as FrameworkElement;
                ITipsBase tipsBase = frame as ITipsBase;
                if (i < index)
                {
                    oriMargin += frame.ActualHeight;
                    continue;
                }
                LogTools.LOGGER_DEBUG($@"TipsPanel=>AddTipCanvas=>SetThicknessAnimation=>
                oriMargin=[{oriMargin}],topMoveMargin=[{topMoveMargin}]");
                // Each bubble from index on animates from its stacked top minus the new bubble's
                // height to its stacked top, and the callback runs once per such bubble.
                SetThicknessAnimation(frame, oriMargin - topMoveMargin, oriMargin, time, action);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>AddTipCanvas=>SetTipsClipAnimation=>
                list.Children.Count=[{list.Children.Count}],i=[{i}],frame.ActualHeight=[{frame.ActualHeight}]");
                // Also sets each of these bubbles' clip back to its full size.
                SetTipsClipAnimation(tipsBase, time, 0, 0, frame.ActualWidth, frame.ActualHeight);
                oriMargin += frame.ActualHeight;
            }
            isFold = false;
        }
        /// <summary>
        /// 折叠状态新增气泡
        /// </summary>
        /// <param name="element"></param>
        /// <param name="time"></param>
        /// <param name="action"></param>
        public void AddFoldTipCanvas(FrameworkElement element, double time, Action action = null)
        {
            // The new bubble gets the highest ZIndex, slides from one own height above 0 down to 0
            // and grows from 0.8 to 1 scale, while the bubbles after it take the folded places
            // behind it.
            list = Children[0] as Canvas;
            int maxLayer = list.Children.Count;
            SetZIndex(element, maxLayer);
            maxLayer--;
            ExecuteAddTips(element, -element.ActualHeight, 0, time);
            double height = element.ActualHeight;
            currentFoldHeight = height;
            // The loop starts at 1, treating the child at index 0 as the new bubble; action is
            // attached to each of these bubbles' top animations, so it runs once per bubble and
            // never when list has only one child.
            for (int i = 1; i < list.Children.Count; i++)
            {
                FrameworkElement frame = list.Children[i] as FrameworkElement;
                double frameHeight = frame.ActualHeight;
                ITipsBase tipsBase = frame as ITipsBase;
                double scal = 0;
                double opacity = TIPS_NOMAL_SACL;
                double toTopMargin = 0;
                double tipsFrameBottom = frame.ActualHeight;
                double tipsFrameRight = 0;
                double tipsFrameLeft = 0;
                double tipsFrameTop = 0;
                SetZIndex(frame, maxLayer);
                double oriMargin = Canvas.GetTop(frame);
                if (i == 1)
                {
                    scal = SECOND_TIP_SACL;
                    opacity = SECOND_TIPS_OPACITY;
                    oriMargin = 0;
                    // E.g. new bubble 100 high and this one 120: top goes from 0 to 8 + 100 - 120
                    // = -12, with the clip starting 20 down and 0.95 of the width.
                    toTopMargin = FOLD_HEIGHT + height - frame.ActualHeight;
                    tipsFrameTop = Math.Max(frame.ActualHeight - height, 0);
                    tipsFrameRight = SECOND_TIP_SACL * frame.ActualWidth;
                    currentFoldHeight += FOLD_HEIGHT;
                }
                else if (i == 2)
                {
                    scal = THIRD_TIP_SACL;
                    opacity = THIRD_TIPS_OPACITY;
                    toTopMargin = DOUBLE_FOLD_HEIGHT + height - frame.ActualHeight;
                    tipsFrameTop = Math.Max(frame.ActualHeight - height, 0);
                    tipsFrameRight = SECOND_TIP_SACL * frame.ActualWidth;
                    currentFoldHeight += FOLD_HEIGHT;
                }
                else
                {
                    // Fourth and later bubbles shrink to X scale 0 and fade out; tipsFrameRight
                    // stays 0, so their clip is 0 wide too, and their top slides to 0.
                    scal = 0;
                    opacity = 0;
                }
                LogTools.LOGGER_DEBUG($@"TipsPanel=>AddFoldTipCanvas=>SetTipsClipAnimation=>
                clipFromX=[{tipsFrameLeft}],clipFromY=[{tipsFrameTop}],clipWidth=[{tipsFrameRight}],clipHeight=[{tipsFrameBottom}]");
                SetTipsClipAnimation(tipsBase, time, tipsFrameLeft, tipsFrameTop, tipsFrameRight, tipsFrameBottom);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>AddFoldTipCanvas=>SetThicknessAnimation=>
                topFromMargin=[{oriMargin}],topToMargin=[{toTopMargin}]");
                SetThicknessAnimation(frame, oriMargin, toTopMargin, time, action);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>AddFoldTipCanvas=>SetScalAnimation=>
                scal=[{scal}],TIPS_NOMAL_SACL=[{TIPS_NOMAL_SACL}]");
                SetScalAnimation(frame, scal, TIPS_NOMAL_SACL, time);
                LogTools.LOGGER_DEBUG($@"TipsPanel=>SetOpacityAnimation=>SetScalAnimation=>
                opacity=[{opacity}],TIPS_OPACITY=[{TIPS_NOMAL_SACL}]");
                SetOpacityAnimation(frame, opacity, TIPS_NOMAL_SACL, time);
                maxLayer--;
            }
        }
        private void ExecuteAddTips(FrameworkElement element, double oriTopMargin, double topMargin, double time)
        {
            // Shared entry animation: top moves from oriTopMargin to topMargin by key frames,
            // opacity is animated from 1 to 1 so it reads 1 during the storyboard, X and Y scale
            // grow from 0.8 to 1, and the clip covers the whole bubble.
            Storyboard story = new Storyboard();
            var margin = GetFrames(oriTopMargin, topMargin, 0, time);
            Storyboard.SetTarget(margin, element);
            Storyboard.SetTargetProperty(margin, new PropertyPath(Canvas.TopProperty));
            story.Children.Add(margin);
            LogTools.LOGGER_DEBUG($@"TipsPanel=>ExecuteAddTips=>TopProperty=>
            oriTopMargin=[{oriTopMargin}],topMargin=[{topMargin}]");
            var opacity = GetFrames(TIPS_NOMAL_SACL, TIPS_NOMAL_SACL, 0, time);
            Storyboard.SetTarget(opacity, element);
            Storyboard.SetTargetProperty(opacity, new PropertyPath(OpacityProperty));
            story.Children.Add(opacity);
            story.Begin();
            SetTransAnimal(element, 0.8, TIPS_NOMAL_SACL, time);
            ITipsBase tipsBase = element as ITipsBase;
            SetTipsClipAnimation(tipsBase, time, 0, 0, element.ActualWidth, element.ActualHeight);
            LogTools.LOGGER_DEBUG($@"TipsPanel=>ExecuteAddTips=>SetTipsClipAnimation=>
            element.ActualWidth=[{element.ActualWidth}],element.ActualHeight=[{element.ActualHeight}]");
        }
        /// <summary>
        /// 元素弹跳动画
        /// </summary>
        /// <param name="element"></param>
        private void SetTransAnimal(FrameworkElement element, double fromValue, double toValue, double time)
        {
            // Replaces the element's whole RenderTransform with a new group, so any scale from an
            // earlier call on it stops applying; one animation drives both X and Y.
            var scal = new ScaleTransform();
            TransformGroup group = new TransformGroup();
            group.Children.Add(scal);
            element.RenderTransform = group;
            element.RenderTransformOrigin = new Point(TIPS_POINT, TIPS_POINT);
            var animalX = new DoubleAnimation
            {
                From = fromValue,
                To = toValue,
                EasingFunction = new PowerEase
                {
                    EasingMode = EasingMode.EaseOut,
                    Power = TIPS_POWER
                },
                Duration = TimeSpan.FromSeconds(time)
            };
            scal.BeginAnimation(ScaleTransform.ScaleXProperty, animalX);
            scal.BeginAnimation(ScaleTransform.ScaleYProperty, animalX);
        }
        /// <summary>
        /// 生成关键帧
        /// </summary>
        /// <param name="fromValue"></param>
        /// <param name="toValue"></param>
        /// <param name="fromTime"></param>
        /// <param name="toTime"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames GetFrames(double fromValue, double toValue, double fromTime, double toTime)
        {
            // Canvas.GetTop returns NaN when Canvas.Top was never set, so NaN ends become 0; the
            // two key frames sit at fromTime and toTime seconds.
            fromValue = double.IsNaN(fromValue) ? 0 : fromValue;
            toValue = double.IsNaN(toValue) ? 0 : toValue;
            var anim = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = new DoubleKeyFrameCollection
                {
                    new EasingDoubleKeyFrame
                    {
                        KeyTime = TimeSpan.FromSeconds(fromTime),
                        Value = fromValue, //最初值，可以是隐式
                        EasingFunction = new PowerEase //缓动函数类型
                        {
                            Power = TIPS_POWER, //动画因子，越大动画越明显
                            EasingMode = EasingMode.EaseOut //缓动模式
                        }
                    },
                    new EasingDoubleKeyFrame
                    {
                        KeyTime = TimeSpan.FromSeconds(toTime),
                        Value = toValue,
                        EasingFunction = new PowerEase
                        {
                            Power = TIPS_POWER,
                            EasingMode = EasingMode.EaseOut
                        }
                    }
                }
            };
            return anim;
        }
        /// <summary>
        /// 设置margin动画
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="fromValue"></param>
        /// <param name="toValue"></param>
        /// <param name="time"></param>
        /// <param name="action"></param>
        private void SetThicknessAnimation(FrameworkElement ui, double fromValue, double toValue, double time, Action action = null)
        {
            // Animates Canvas.Top through its own Storyboard, so Completed calls action once when
            // this animation ends; NaN ends become 0.
            fromValue = double.IsNaN(fromValue) ? 0 : fromValue;
            toValue = double.IsNaN(toValue) ? 0 : toValue;
            DoubleAnimation animation = new DoubleAnimation(fromValue, toValue, TimeSpan.FromSeconds(time));
            animation.EasingFunction = new PowerEase
            {
                Power = TIPS_POWER,
                EasingMode = EasingMode.EaseOut
            };
            Storyboard.SetTarget(animation, ui);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.TopProperty));
            Storyboard story = new Storyboard();
            story.Children.Add(animation);
            story.Completed += delegate
            {
                action?.Invoke();
            };
            story.Begin();
        }
        /// <summary>
        /// 设置缩放动画
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="toScalX"></param>
        /// <param name="fromScalX"></param>
        /// <param name="time"></param>
        private void SetScalAnimation(FrameworkElement ui, double toScalX, double fromScalX, double time)
        {
            // The target scale comes first and the start scale second; NaN becomes 1, the unscaled
            // value.
            toScalX = double.IsNaN(toScalX) ? 1 : toScalX;
            fromScalX = double.IsNaN(fromScalX) ? 1 : fromScalX;
            var scal = new ScaleTransform();
            TransformGroup group = new TransformGroup();
            group.Children.Add(scal);
            // Only ScaleX is animated and ScaleY of the new transform stays 1, so bubbles narrow
            // but keep their height; any earlier transform on ui is replaced.
            ui.RenderTransform = group;
            ui.RenderTransformOrigin = new Point(TIPS_POINT, TIPS_POINT);
            EasingFunctionBase easingFunction = new PowerEase
            {
                EasingMode = EasingMode.EaseOut,
                Power = TIPS_POWER
            };
            var animalX = new DoubleAnimation
            {
                From = fromScalX,
                To = toScalX,
                EasingFunction = easingFunction,
                Duration = TimeSpan.FromSeconds(time)
            };
            scal.BeginAnimation(ScaleTransform.ScaleXProperty, animalX);
        }
        /// <summary>
        /// 设置透明动画
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="toValue"></param>
        /// <param name="fromValue"></param>
        /// <param name="time"></param>
        private void SetOpacityAnimation(FrameworkElement ui, double toValue, double fromValue, double time)
        {
            // Arguments are target then start, e.g. (frame, 0.6, 1, t) fades from 1 to 0.6;
            // BeginAnimation replaces any opacity animation running on ui.
            var animation = new DoubleAnimation
            {
                From = fromValue,
                To = toValue,
                EasingFunction = new PowerEase
                {
                    Power = TIPS_POWER,
                    EasingMode = EasingMode.EaseOut
                },
                Duration = TimeSpan.FromSeconds(time)
            };
            ui.BeginAnimation(Canvas.OpacityProperty, animation);
        }
        /// <summary>
        /// 设置裁剪区域动画
        /// </summary>
        /// <param name="tips"></param>
        /// <param name="time"></param>
        /// <param name="fromX"></param>
        /// <param name="fromY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetTipsClipAnimation(ITipsBase tips, double time, double fromX, double fromY, double width, double height)
        {
            // tips must not be null, so each child given here must implement ITipsBase; a null
            // ClipRect is skipped.
            var animation = new RectAnimation();
            animation.EasingFunction = new PowerEase
            {
                EasingMode = EasingMode.EaseOut,
                Power = TIPS_POWER
            };
            animation.Duration = TimeSpan.FromSeconds(time);
            Rect rect = new Rect(fromX, fromY, width, height);
            // From and To are the same rectangle, so the clip moves straight to rect and stays
            // there, and the easing and duration change nothing visible.
            animation.From = rect;
            animation.To = rect;
            tips.ClipRect?.BeginAnimation(RectangleGeometry.RectProperty, animation);
        }
    }
}
