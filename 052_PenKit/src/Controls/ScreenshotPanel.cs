/*
 * Lets the user draw a freehand stroke over a captured image of the primary screen, then turns
 * that stroke into a screenshot region. OnApplyTemplate must run first: it looks up the template
 * parts, sets the captured image as the background and hooks the mouse handlers. The mouse
 * handlers add stroke segments to penGeometry, and on release FinishDrawRect takes the stroke's
 * bounding box. It makes that box at least 50×50, positions the screenshot layer over it and cuts
 * the bitmap. When Resizeable is true, dragging the frame's corners or edges resizes
 * screenshotRect, and releasing cuts the image again. Drawing, resizing and the image's
 * drag-and-drop raise bubbling routed events on the panel.
 */
using PenKit.EventArgs;
using PenUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace PenKit.Controls
{
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    [TemplatePart(Name = "PART_RootLayout", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_OpcityLayerGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_BackgroundCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Pen", Type = typeof(Path))]
    [TemplatePart(Name = "PART_ScreenshotViewBox", Type = typeof(ScreenshotViewBox))]
    [TemplatePart(Name = "PART_ScreenshotArea", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_ScreenshotCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_FirstRow_Ractangle", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_SecondRow_FirstColumn_Ractangle", Type = typeof(Rectangle))]
    public class ScreenshotPanel : UserControl
    {
        /// <summary>
        /// Which corner or edge of the selection frame a resize drag acts on. DetectResizingArrow
        /// returns one of the eight corner or edge values, or None. Move is never returned there,
        /// and CalculateScreenshotViewboxRect has no branch for it.
        /// </summary>
        internal enum ResizeArrow
        {
            TopLeft,
            Top,
            TopRight,
            Right,
            BottomRight,
            Bottom,
            Left,
            BottomLeft,
            Move,
            None
        };

        /// <summary>
        /// Smallest selection size: a shorter drawn stroke is widened to this, and edge drags
        /// cannot shrink the area below it.
        /// </summary>
        private const double MinScreenshotAreaWidth = 50;
        private const double MinScreenshotAreaHeight = 50;
        private const double ScreenshotBorderThickness = 5;

        /// <summary>
        /// Set on a mouse-down that hits a frame handle and cleared on mouse-up; it picks the
        /// branch in CalculateScreenshotViewboxRect.
        /// </summary>
        private ResizeArrow resizeArrow = ResizeArrow.None;
        /// <summary>
        /// Lets OnScreenshotMouseMove resize only between a handle hit and the next button release.
        /// </summary>
        private bool isResizingScreenshot = false;
        /// <summary>
        /// True from a background mouse-down until release, or until the pointer leaves the panel,
        /// while a stroke is being drawn.
        /// </summary>
        private bool isMouseDown;
        /// <summary>
        /// The previous pointer position while drawing. Each new segment starts here, and at
        /// release it holds the last point. A resize release sets it back to (0,0).
        /// </summary>
        private Point startPoint;
        private Cursor dragCursor = Cursors.None;
        /// <summary>
        /// The stroke being drawn; each mouse move adds one single-segment figure, and
        /// FinishDrawRect clears it.
        /// </summary>
        private PathGeometry penGeometry = new PathGeometry();
        private Path pen;

        private Canvas backgroundCanvas;
        private Grid opacityGrid;
        private Rectangle screenshotArea;
        private Rectangle topCanvas;
        private Rectangle leftCanvas;
        private Canvas screenshotCanvas;
        /// <summary>
        /// The eight frame handles in the order of bordersName; Resizeable shows or hides them
        /// together with gridLines.
        /// </summary>
        private Viewbox[] borders;
        private Rectangle[] gridLines;
        private DragableImage screenshotImage;
        private Grid screenshotGrid;
        private Grid screenshotViewGrid;
        /// <summary>
        /// The current selection in screenshotCanvas coordinates. SetScreenshotPosition sets it,
        /// and both resize hit-testing and recutting read it.
        /// </summary>
        private Rect screenshotRect;
        private CroppedBitmap screenshot;
        /// <summary>
        /// Setting this also sets the image part's Source, so the template must already be applied.
        /// A non-null value blocks new strokes until Reset clears it.
        /// </summary>
        public CroppedBitmap Screenshot
        {
            get { return screenshot; }
            set
            {
                screenshot = value;
                screenshotImage.Source = value;
            }
        }

        #region PenThickness

        /// <summary>
        /// 画笔的粗细
        /// </summary>
        public static readonly DependencyProperty PenThicknessProperty =
               DependencyProperty.Register("PenThickness",
                                           typeof(double),
                                           typeof(ScreenshotPanel),
                                           new FrameworkPropertyMetadata(2.0,
                                                                          FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                                                          OnPenThicknessChanged),
                                           OnValidateThickness);

        /// <summary>
        /// The value is copied to the pen's StrokeThickness on change and at each stroke start.
        /// </summary>
        public double PenThickness
        {
            get { return (double)GetValue(PenThicknessProperty); }
            set { SetValue(PenThicknessProperty, value); }
        }

        /// <summary>
        /// Negative values are rejected, so setting one makes WPF throw instead of storing it. NaN
        /// is not below zero and passes.
        /// </summary>
        private static bool OnValidateThickness(object value)
        {
            if (value == null)
                return false;

            double thickness = (double)value;
            if (thickness < 0.0)
                return false;

            return true;
        }

        /// <summary>
        /// Before the template gives a pen the change is skipped; the next mouse-down still applies
        /// PenThickness.
        /// </summary>
        private static void OnPenThicknessChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as ScreenshotPanel) is ScreenshotPanel screenshot && screenshot.pen != null)
            {
                double newValue = (double)e.NewValue;
                if (newValue >= 0.0)
                {
                    screenshot.pen.StrokeThickness = newValue;
                }
            }
        }

        #endregion PenThickness

        #region PenBrush

        /// <summary>
        ///  画笔的画刷
        /// </summary>
        public static readonly DependencyProperty PenBrushProperty =
            DependencyProperty.Register("PenBrush",
                                        typeof(Brush),
                                        typeof(ScreenshotPanel),
                                        new FrameworkPropertyMetadata(Brushes.Black,
                                                                       FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                       FrameworkPropertyMetadataOptions.AffectsRender,
                                                                       OnPenBrushChanged));

        public Brush PenBrush
        {
            get { return (Brush)GetValue(PenBrushProperty); }
            set { SetValue(PenBrushProperty, value); }
        }

        /// <summary>
        /// Values that are not a Brush, such as null, leave the pen's current stroke unchanged.
        /// </summary>
        private static void OnPenBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as ScreenshotPanel) is ScreenshotPanel screenshot && screenshot.pen != null)
            {
                if (e.NewValue is Brush newPenBrush)
                {
                    screenshot.pen.Stroke = newPenBrush;
                }
            }
        }

        #endregion PenBrush

        #region DragAndDropWay

        /// <summary>
        ///  拖拽屏幕快照的方式
        /// </summary>
        public static readonly DependencyProperty DragAndDropWayProperty =
            DependencyProperty.Register("DragAndDropWay",
                                        typeof(DragAndDropWay),
                                        typeof(ScreenshotPanel),
                                        new FrameworkPropertyMetadata(DragAndDropWay.LongPress,
                                                                       FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                       FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to LongPress; no code in this class reads it.
        /// </summary>
        public DragAndDropWay DragAndDropWay
        {
            get { return (DragAndDropWay)GetValue(DragAndDropWayProperty); }
            set { SetValue(DragAndDropWayProperty, value); }
        }

        #endregion DragAndDropWay

        #region Resizeable

        /// <summary>
        ///  能否改变屏幕快照的大小
        /// </summary>
        public static readonly DependencyProperty ResizeableProperty =
            DependencyProperty.Register("Resizeable",
                                        typeof(bool),
                                        typeof(ScreenshotPanel),
                                        new FrameworkPropertyMetadata(true,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                      FrameworkPropertyMetadataOptions.AffectsRender,
                                                                      OnResizeablePropertyChanged));

        public bool Resizeable
        {
            get { return (bool)GetValue(ResizeableProperty); }
            set { SetValue(ResizeableProperty, value); }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the handles' and lines' layout space while they are
        /// invisible. Before the template is applied both arrays are null, and the change does not
        /// reach the parts.
        /// </summary>
        private static void OnResizeablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as ScreenshotPanel) is not ScreenshotPanel screenshot ||
                screenshot.gridLines == null ||
                screenshot.borders == null)
                return;

            bool newValue = (bool)e.NewValue;
            foreach (var rect in screenshot.gridLines)
            {
                rect.Visibility = newValue ? Visibility.Visible : Visibility.Hidden;
            }
            foreach (var viewbox in screenshot.borders)
            {
                viewbox.Visibility = newValue ? Visibility.Visible : Visibility.Hidden;
            }
        }

        #endregion Resizeable

        #region Route Events Definition

        /// <summary>
        /// Raised when a stroke begins on the background, before the mouse is captured.
        /// </summary>
        public static readonly RoutedEvent PenStartEvent =
            EventManager.RegisterRoutedEvent("PenStart", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ScreenshotPanel));

        public event RoutedEventHandler PenStart
        {
            add { AddHandler(PenStartEvent, value); }
            remove { RemoveHandler(PenStartEvent, value); }
        }

        /// <summary>
        /// Carries the selected rect, or Rect.Empty when the stroke was too small.
        /// </summary>
        public static readonly RoutedEvent PenEndEvent =
            EventManager.RegisterRoutedEvent("PenEnd", RoutingStrategy.Bubble, typeof(PenEndRoutedEventHandler), typeof(ScreenshotPanel));

        public event PenEndRoutedEventHandler PenEnd
        {
            add { AddHandler(PenEndEvent, value); }
            remove { RemoveHandler(PenEndEvent, value); }
        }

        /// <summary>
        /// Raised by SetScreenshotPosition with the image part as source, once after drawing and on
        /// every resize move.
        /// </summary>
        public static readonly RoutedEvent ScreenshotViewRectChangedEvent =
            EventManager.RegisterRoutedEvent("ScreenshotViewSizeChanged", RoutingStrategy.Bubble, typeof(RectChangedEventHandler), typeof(ScreenshotPanel));

        public event RectChangedEventHandler ScreenshotViewRectChanged
        {
            add { AddHandler(ScreenshotViewRectChangedEvent, value); }
            remove { RemoveHandler(ScreenshotViewRectChangedEvent, value); }
        }

        /// <summary>
        /// Re-raises the image part's DragStart with this panel as source and the same data object
        /// and effects.
        /// </summary>
        public static readonly RoutedEvent DragStartEvent =
            EventManager.RegisterRoutedEvent("DragStart", RoutingStrategy.Bubble, typeof(DragStartRoutedEventHandler), typeof(ScreenshotPanel));

        public event DragStartRoutedEventHandler DragStart
        {
            add { AddHandler(DragStartEvent, value); }
            remove { RemoveHandler(DragStartEvent, value); }
        }

        /// <summary>
        /// Re-raises the image part's DragEnd with this panel as source, passing on the actual
        /// effects and the target process name.
        /// </summary>
        public static readonly RoutedEvent DragEndEvent =
            EventManager.RegisterRoutedEvent("DragEnd", RoutingStrategy.Bubble, typeof(DragEndRoutedEventHandler), typeof(ScreenshotPanel));

        public event DragEndRoutedEventHandler DragEnd
        {
            add { AddHandler(DragEndEvent, value); }
            remove { RemoveHandler(DragEndEvent, value); }
        }

        #endregion Route Events Definition

        /// <summary>
        /// Points the default style key at this type, so the theme style for ScreenshotPanel
        /// supplies the template and its PART_ elements.
        /// </summary>
        static ScreenshotPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScreenshotPanel), new FrameworkPropertyMetadata(typeof(ScreenshotPanel)));
        }

        /// <summary>
        /// Ignored while a cut screenshot exists, so only one region is drawn until Reset. The
        /// pen's stroke and thickness are refreshed from the properties each time. The mouse is
        /// captured on the event source so moves and the release still arrive if the pointer leaves
        /// that element.
        /// </summary>
        protected void OnScreenShotPanelPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Screenshot != null)
                return;
            isMouseDown = true;
            pen.Stroke = PenBrush;
            pen.StrokeThickness = PenThickness;
            pen.Data = penGeometry;
            startPoint = e.GetPosition(this);
            pen.Data = penGeometry;
            RaiseEvent(new RoutedEventArgs(PenStartEvent, this));
            (e.Source as UIElement).CaptureMouse();
        }

        /// <summary>
        /// Exceptions from FinishDrawRect are logged rather than thrown, and the finally block
        /// always releases the capture taken on mouse-down.
        /// </summary>
        protected void OnScreenShotPanelPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isMouseDown)
                return;
            isMouseDown = false;
            try
            {
                FinishDrawRect();
            }
            catch (Exception exception)
            {
                Logger.LoggerError($"{exception.GetType().Name} thrown in OnScreenShotPanelPreviewMouseLeftButtonUp, exception message:\n{exception.Message}");
            }
            finally
            {
                (e.Source as UIElement).ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// The stroke is cleared whether or not a region results, so the drawn line disappears on
        /// release. PenEnd is raised in both cases; rc is Rect.Empty when the stroke was too small.
        /// </summary>
        private void FinishDrawRect()
        {
            bool shouldScreenshot = CalculateSelectedRect(penGeometry, MinScreenshotAreaWidth, MinScreenshotAreaHeight, out Rect rc);
            penGeometry.Figures.Clear();
            pen.Data = penGeometry;
            if (shouldScreenshot)
            {
                SetScreenshotPosition(rc);
                CutScreenshot(rc);
            }
            RaiseEvent(new PenEndRoutedEventArgs(PenEndEvent, this, rc));
        }

        /// <summary>
        /// Each move adds a figure from the previous point to the current one, so the figures'
        /// start points plus the final startPoint cover every point sampled. If Width or Height is
        /// unset (NaN), the bounds comparisons are all false and the stroke lasts until button
        /// release.
        /// </summary>
        protected void OnScreenShotPanelPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                try
                {
                    PathFigure pathFigure = new PathFigure();
                    pathFigure.StartPoint = startPoint;
                    pathFigure.Segments.Add(new LineSegment(e.GetPosition(this), true));
                    penGeometry.Figures.Add(pathFigure);
                    startPoint = e.GetPosition(this);
                    // Leaving the panel's Width×Height box ends the stroke at once, just as a
                    // release would.
                    if (startPoint.X > Width || startPoint.X < 0 || startPoint.Y > Height || startPoint.Y < 0)
                    {
                        isMouseDown = false;
                        FinishDrawRect();
                    }
                }
                catch (Exception exception)
                {
                    Logger.LoggerError($"{exception.GetType().Name} thrown in OnScreenShotPanelPreviewMouseMove, exception message:\n{exception.Message}");
                }
                finally
                {
                    // Capture is released only when the stroke has ended here, and an ongoing
                    // stroke keeps it.
                    if (!isMouseDown)
                    {
                        (e.Source as UIElement).ReleaseMouseCapture();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the bounding box of every figure's start point together with startPoint. Example:
        /// points (100,100), (130,120), (160,110), last (170,125) give X 100, Y 100, width 70,
        /// height 25. The height is raised to the minimum 50. On a canvas 140 high, Y+H = 150
        /// exceeds 140, so Y moves to 90. Only the right and bottom overflows are corrected.
        /// </summary>
        protected bool CalculateSelectedRect(PathGeometry pathGeometry, double width, double height, out Rect rc)
        {
            if (pathGeometry == null)
            { rc = Rect.Empty; return false; }
            rc = new Rect();
            rc.X = startPoint.X;
            rc.Y = startPoint.Y;
            double rightX = rc.X;
            double rightY = rc.Y;
            for (int i = 0; i < pathGeometry.Figures.Count; i++)
            {
                rc.X = pathGeometry.Figures[i].StartPoint.X < rc.X ? pathGeometry.Figures[i].StartPoint.X : rc.X;
                rc.Y = pathGeometry.Figures[i].StartPoint.Y < rc.Y ? pathGeometry.Figures[i].StartPoint.Y : rc.Y;
                rightX = pathGeometry.Figures[i].StartPoint.X > rightX ? pathGeometry.Figures[i].StartPoint.X : rightX;
                rightY = pathGeometry.Figures[i].StartPoint.Y > rightY ? pathGeometry.Figures[i].StartPoint.Y : rightY;
            }
            rc.Width = rightX - rc.X;
            rc.Height = rightY - rc.Y;
            // A stroke 3 units or less across in either direction, such as a click, makes no
            // region.
            if (rc.Width <= 3 || rc.Height <= 3)
            {
                rc = Rect.Empty; return false;
            }
            rc.Width = rc.Width < width ? width : rc.Width;
            rc.Height = rc.Height < height ? height : rc.Height;
            if (rc.Width + rc.X > backgroundCanvas.ActualWidth)
            {
                rc.X = backgroundCanvas.ActualWidth - rc.Width;
            }
            if (rc.Y + rc.Height > backgroundCanvas.ActualHeight)
            {
                rc.Y = backgroundCanvas.ActualHeight - rc.Height;
            }
            return true;
        }

        /// <summary>
        /// Sets the panel back to drawing mode with the frame handles visible. Clearing Screenshot
        /// lets mouse-down start a stroke again. The template must already be applied.
        /// </summary>
        public void Reset()
        {
            backgroundCanvas.Visibility = Visibility.Visible;
            opacityGrid.Visibility = Visibility.Collapsed;
            Resizeable = true;
            screenshotCanvas.Visibility = Visibility.Collapsed;
            Screenshot = null;
        }

        /// <summary>
        /// The mouse handlers are attached to the bubbling events of the background canvas, despite
        /// the Preview names. The screen is captured once per template application, and the using
        /// block disposes the bitmap after its ImageSource is built.
        /// </summary>
        private void InitializeBackground()
        {
            pen = GetTemplateChild("PART_Pen") as Path;
            backgroundCanvas = GetTemplateChild("PART_BackgroundCanvas") as Canvas;
            backgroundCanvas.MouseLeftButtonDown += OnScreenShotPanelPreviewMouseLeftButtonDown;
            backgroundCanvas.MouseLeftButtonUp += OnScreenShotPanelPreviewMouseLeftButtonUp;
            backgroundCanvas.MouseMove += OnScreenShotPanelPreviewMouseMove;

            using (var bitmap = ScreenshotHelper.CapturePrimaryScreen())
            {
                backgroundCanvas.Background = new ImageBrush(ScreenshotHelper.ToImageSource(bitmap));
            }
        }

        /// <summary>
        /// The opacity layer starts hidden; ShowOpacityLayer and HideOpacityLayer toggle it.
        /// </summary>
        private void InitializeOpacityLayer()
        {
            opacityGrid = GetTemplateChild("PART_OpcityLayerGrid") as Grid;
            screenshotArea = GetTemplateChild("PART_ScreenshotArea") as Rectangle;
            topCanvas = GetTemplateChild("PART_FirstRow_Ractangle") as Rectangle;
            leftCanvas = GetTemplateChild("PART_SecondRow_FirstColumn_Ractangle") as Rectangle;

            HideOpacityLayer();
        }

        /// <summary>
        /// Hooks Preview events so resize handling on the canvas runs before the image part and its
        /// frame handles see the mouse. Each named border and line part must exist, because the
        /// Resizeable handler sets Visibility on every array entry.
        /// </summary>
        private void InitializeScreenshotLayer()
        {
            screenshotCanvas = GetTemplateChild("PART_ScreenshotCanvas") as Canvas;
            screenshotCanvas.Visibility = Visibility.Collapsed;
            screenshotCanvas.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnScreenshotMouseLeftButtonDown);
            screenshotCanvas.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(OnScreenshotMouseLeftButtonUp);
            screenshotCanvas.PreviewMouseMove += new MouseEventHandler(OnScreenshotMouseMove);
            string[] bordersName = new string[]
            {
                "PART_TopLeftImage","PART_TopImage","PART_TopRightImage",
                "PART_LeftImage","PART_RightImage",
                "PART_BottomLeftImage","PART_BottomImage","PART_BottomRightImage"
            };
            System.Collections.Generic.List<Viewbox> viewboxes = new System.Collections.Generic.List<Viewbox>();
            foreach (var item in bordersName)
            {
                viewboxes.Add(GetTemplateChild(item) as Viewbox);
            }
            borders = viewboxes.ToArray();

            string[] gridLinesName = new string[]
            {
                "PART_HorizontalLine0","PART_HorizontalLine1","PART_HorizontalLine2","PART_HorizontalLine3",
                "PART_VerticalLine0","PART_VerticalLine1","PART_VerticalLine2","PART_VerticalLine3"
            };
            var listLine = new System.Collections.Generic.List<Rectangle>();
            foreach (var item in gridLinesName)
            {
                listLine.Add(GetTemplateChild(item) as Rectangle);
            }
            gridLines = listLine.ToArray();

            screenshotGrid = GetTemplateChild("PART_ScreenshotGrid") as Grid;
            screenshotViewGrid = GetTemplateChild("PART_ScreenshotView") as Grid;
            screenshotImage = GetTemplateChild("PART_ScreenshotImage") as DragableImage;
            screenshotImage.DragStart += (sender, e) =>
            {
                RaiseEvent(new DragStartRountedEventArgs(DragStartEvent, this, e.DataObject, e.Effects));
            };
            screenshotImage.DragEnd += (sender, e) =>
            {
                RaiseEvent(new DragEndRoutedEventArgs(DragEndEvent, this, e.ActualEffects, e.TargetProcessName));
            };
        }

        /// <summary>
        /// Order matters: the background sets pen and backgroundCanvas, used by drawing.
        /// HideOpacityLayer runs before screenshotImage is assigned on the first pass, which is why
        /// it checks for null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            InitializeBackground();
            InitializeOpacityLayer();
            InitializeScreenshotLayer();
        }

        /// <summary>
        /// Cuts from backgroundCanvas, which holds the captured screen. Both the image and the
        /// canvas are made visible, because a resize drag hides the image.
        /// </summary>
        private void CutScreenshot(Rect rect)
        {
            Screenshot = ScreenshotHelper.CutBitmap(rect, backgroundCanvas);
            screenshotImage.Source = screenshot;
            screenshotImage.Visibility = Visibility.Visible;
            screenshotCanvas.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Also restores the image's opacity to 1 on every call.
        /// </summary>
        private void UpdateOpcityLayerVisible(bool isVisible)
        {
            opacityGrid.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            if (screenshotImage != null)
                screenshotImage.Opacity = 1;
        }

        public void ShowOpacityLayer()
        {
            UpdateOpcityLayerVisible(true);
        }

        public void HideOpacityLayer()
        {
            UpdateOpcityLayerVisible(false);
        }

        /// <summary>
        /// The grid is the selection plus 6 units on each side (5 for the frame and 1 more), placed
        /// 6 up and left of the rect. Example: rect X 1000, width 300 gives grid width 312 and left
        /// 994. In a window 1280 wide that is 26 too far, so left becomes 968. A negative left or
        /// top is set to 0 only when there is no overflow on that axis.
        /// </summary>
        private void SetScreenshotPosition(Rect rect)
        {
            screenshotCanvas.Visibility = Visibility.Visible;
            screenshotGrid.Width = rect.Width + 2 * (5 + 1);
            screenshotGrid.Height = rect.Height + 2 * (5 + 1);
            double left = rect.X - 5 - 1;
            double top = rect.Y - 5 - 1;
            var window = FrameworkElementHelper.RetrieveCurrentWindow(this);
            if (screenshotGrid.Width + left > window.ActualWidth)
            {
                left -= screenshotGrid.Width + left - window.ActualWidth;
            }
            else if (left < 0)
            {
                left = 0;
            }
            if (screenshotGrid.Height + top > window.ActualHeight)
            {
                top -= screenshotGrid.Height + top - window.ActualHeight;
            }
            else if (top < 0)
            {
                top = 0;
            }

            Canvas.SetLeft(screenshotGrid, left);
            Canvas.SetTop(screenshotGrid, top);

            // These two rectangles take the selection's top and left offsets, with the sign
            // dropped, so the area rectangle lines up with the selection.
            topCanvas.Height = Math.Abs(rect.Y);
            leftCanvas.Width = Math.Abs(rect.X);

            screenshotArea.Width = rect.Width;
            screenshotArea.Height = rect.Height;
            screenshotRect = rect;

            RaiseEvent(new RectChangedRoutedEventArgs(ScreenshotViewRectChangedEvent, screenshotImage, rect));
        }

        private bool IsPointHitRect(Point point, Rect rect)
        {
            if (point.X >= rect.X && point.Y >= rect.Y && point.X <= rect.BottomRight.X && point.Y <= rect.BottomRight.Y)
                return true;
            return false;
        }

        /// <summary>
        /// Uses squares 20 wide centred on each corner and 20-wide bands along each edge between
        /// them, with corners tested first. Example: for rect (100,100,200,100), point (105,95) is
        /// TopLeft, (200,95) is Top, and (200,150) inside is None.
        /// </summary>
        private ResizeArrow DetectResizingArrow(Point mousePoint)
        {
            const int radius = 10;
            Rect rectLeftTop = new Rect(screenshotRect.TopLeft.X - radius, screenshotRect.TopLeft.Y - radius, 2 * radius, 2 * radius);
            if (IsPointHitRect(mousePoint, rectLeftTop)) { return ResizeArrow.TopLeft; }
            Rect rectTop = new Rect(screenshotRect.TopLeft.X + radius, screenshotRect.TopLeft.Y - radius, screenshotRect.Width - 2 * radius, 2 * radius);
            if (IsPointHitRect(mousePoint, rectTop)) { return ResizeArrow.Top; }
            Rect rectRightTop = new Rect(screenshotRect.TopRight.X - radius, screenshotRect.TopRight.Y - radius, 2 * radius, 2 * radius);
            if (IsPointHitRect(mousePoint, rectRightTop)) { return ResizeArrow.TopRight; }
            Rect rectRight = new Rect(screenshotRect.TopRight.X - radius, screenshotRect.TopRight.Y + radius, 2 * radius, screenshotRect.Height - 2 * radius);
            if (IsPointHitRect(mousePoint, rectRight)) { return ResizeArrow.Right; }
            Rect rectRightBottom = new Rect(screenshotRect.BottomRight.X - radius, screenshotRect.BottomRight.Y - radius, 2 * radius, 2 * radius);
            if (IsPointHitRect(mousePoint, rectRightBottom)) { return ResizeArrow.BottomRight; }
            Rect rectBottom = new Rect(screenshotRect.BottomLeft.X + radius, screenshotRect.BottomLeft.Y - radius, screenshotRect.Width - 2 * radius, 2 * radius);
            if (IsPointHitRect(mousePoint, rectBottom)) { return ResizeArrow.Bottom; }
            Rect rectBottomLeft = new Rect(screenshotRect.BottomLeft.X - radius, screenshotRect.BottomLeft.Y - radius, 2 * radius, 2 * radius);
            if (IsPointHitRect(mousePoint, rectBottomLeft)) { return ResizeArrow.BottomLeft; }
            Rect rectLeft = new Rect(screenshotRect.TopLeft.X - radius, screenshotRect.TopLeft.Y + radius, 2 * radius, screenshotRect.Height - 2 * radius);
            if (IsPointHitRect(mousePoint, rectLeft)) { return ResizeArrow.Left; }
            return ResizeArrow.None;
        }

        /// <summary>
        /// With Resizeable false the press is left alone. A handle hit hides the image while
        /// resizing and marks the event handled, so handlers on the image below do not get it.
        /// </summary>
        private void OnScreenshotMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Resizeable)
                return;

            Point mousePoint = e.GetPosition(screenshotCanvas);
            var arrow = DetectResizingArrow(mousePoint);
            if (arrow != ResizeArrow.None)
            {
                resizeArrow = arrow;
                isResizingScreenshot = true;
                screenshotImage.Visibility = Visibility.Hidden;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any release after a handle hit cuts the bitmap again from the final screenshotRect and
        /// leaves resize mode.
        /// </summary>
        private void OnScreenshotMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (resizeArrow is not ResizeArrow.None)
            {
                isResizingScreenshot = false;
                startPoint = default(Point);
                resizeArrow = ResizeArrow.None;
                CutScreenshot(screenshotRect);
            }
        }

        /// <summary>
        /// Edges being dragged follow the mouse, and the others stay where screenshotRect has them.
        /// Left and top edges stay at least 5 from the origin and 50 short of the opposite edge.
        /// Right and bottom edges stay inside the canvas's actual size and at least 50 past the
        /// opposite edge. Example: BottomRight on rect (100,100,200,100) with mouse (120,400) gives
        /// (100,100,50,300). None or Move leave both corners at (0,0).
        /// </summary>
        private Rect CalculateScreenshotViewboxRect(Point mousePosition, ResizeArrow arrow)
        {
            var topLeft = new Point(0, 0);
            var bottomRight = new Point(0, 0);
            if(arrow == ResizeArrow.TopLeft)
            {
                topLeft.X = Math.Min(Math.Max(5, mousePosition.X), screenshotRect.BottomRight.X - MinScreenshotAreaWidth);
                topLeft.Y = Math.Min(Math.Max(5, mousePosition.Y), screenshotRect.BottomRight.Y - MinScreenshotAreaHeight);
                bottomRight.X = screenshotRect.BottomRight.X;
                bottomRight.Y = screenshotRect.BottomRight.Y;
            }
            if (arrow is ResizeArrow.Top)
            {
                topLeft.X = screenshotRect.TopLeft.X;
                topLeft.Y = Math.Min(Math.Max(5, mousePosition.Y), screenshotRect.BottomRight.Y - MinScreenshotAreaHeight);
                bottomRight.X = screenshotRect.BottomRight.X;
                bottomRight.Y = screenshotRect.BottomRight.Y;
            }
            if (arrow is ResizeArrow.TopRight)
            {
                topLeft.X = screenshotRect.TopLeft.X;
                topLeft.Y = Math.Min(Math.Max(5, mousePosition.Y), screenshotRect.BottomRight.Y - MinScreenshotAreaHeight);
                bottomRight.X = Math.Max(Math.Min(screenshotCanvas.ActualWidth, mousePosition.X), topLeft.X + MinScreenshotAreaWidth);
                bottomRight.Y = screenshotRect.BottomRight.Y;
            }
            if (arrow is  ResizeArrow.Right)
            {
                topLeft.X = screenshotRect.TopLeft.X;
                topLeft.Y = screenshotRect.TopLeft.Y;
                bottomRight.X = Math.Max(Math.Min(screenshotCanvas.ActualWidth, mousePosition.X), topLeft.X + MinScreenshotAreaWidth);
                bottomRight.Y = screenshotRect.BottomRight.Y;
            }
            if (arrow is ResizeArrow.BottomRight)
            {
                topLeft.X = screenshotRect.TopLeft.X;
                topLeft.Y = screenshotRect.TopLeft.Y;
                bottomRight.X = Math.Max(Math.Min(screenshotCanvas.ActualWidth, mousePosition.X), topLeft.X + MinScreenshotAreaWidth);
                bottomRight.Y = Math.Max(Math.Min(screenshotCanvas.ActualHeight, mousePosition.Y), topLeft.Y + MinScreenshotAreaHeight);
            }
            if (arrow is ResizeArrow.Bottom)
            {
                topLeft.X = screenshotRect.TopLeft.X;
                topLeft.Y = screenshotRect.TopLeft.Y;
                bottomRight.X = screenshotRect.BottomRight.X;
                bottomRight.Y = Math.Max(Math.Min(screenshotCanvas.ActualHeight, mousePosition.Y), topLeft.Y + MinScreenshotAreaHeight);
            }
            if (arrow is ResizeArrow.BottomLeft)
            {
                topLeft.X = Math.Min(Math.Max(5, mousePosition.X), screenshotRect.BottomRight.X - MinScreenshotAreaWidth);
                topLeft.Y = screenshotRect.TopLeft.Y;
                bottomRight.X = screenshotRect.BottomRight.X;
                bottomRight.Y = Math.Max(Math.Min(screenshotCanvas.ActualHeight, mousePosition.Y), topLeft.Y + MinScreenshotAreaHeight);
            }
            if (arrow is ResizeArrow.Left)
            {
                topLeft.X = Math.Min(Math.Max(5, mousePosition.X), screenshotRect.BottomRight.X - MinScreenshotAreaWidth);
                topLeft.Y = screenshotRect.TopLeft.Y;
                bottomRight.X = screenshotRect.BottomRight.X;
                bottomRight.Y = screenshotRect.BottomRight.Y;
            }
            return new Rect(topLeft, bottomRight);
        }

        /// <summary>
        /// Each move is computed from the current screenshotRect, which SetScreenshotPosition then
        /// replaces, so fixed edges hold through the drag. Handling the event stops other handlers
        /// from acting on it while resizing.
        /// </summary>
        private void OnScreenshotMouseMove(object sender, MouseEventArgs e)
        {
            if (!isResizingScreenshot)
                return;

            Point mousePoint = e.GetPosition(screenshotCanvas);
            Rect rectResult = CalculateScreenshotViewboxRect(mousePoint, resizeArrow);
            if (rectResult != Rect.Empty)
            {
                SetScreenshotPosition(rectResult);
            }
            e.Handled = true;
        }
    }
}
