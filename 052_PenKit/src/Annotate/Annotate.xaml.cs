/*
 * Shows a full-screen window whose ink canvas has a screenshot of the primary screen as its
 * background, so the user can draw over the current screen. Saving renders the canvas (screenshot
 * plus strokes) to a bitmap, crops it to the canvas size and writes it to a file, then closes with
 * a toast. The closeEventEnable flag is shared by the exit paths: explicit exits clear it before
 * Close, so only closes from elsewhere run the save check in Window_Closed.
 */
using PenKit.Controls;
using PenKit.Utils;
using PenUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenKit.Annotate
{
    /// <summary>
    /// 全屏批注功能
    /// </summary>
    public partial class Annotate : Window
    {
        /// <summary>
        /// Stays true until WindowExit or WindowExitWithSave runs, so a close from any other source
        /// makes Window_Closed run SaveFuncWithCheck.
        /// </summary>
        private bool closeEventEnable = true;

        public Annotate()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 批注窗体加载功能
        /// </summary>
        /// <param name="sender">Sender对象</param>
        /// <param name="e">e对象</param>
        private void AnnotateWindowLoaded(object sender, RoutedEventArgs e)
        {
            Logger.LoggerInfo("AnnotateWindowLoaded Start");
            // The screenshot is taken once on load, so anything that changes on screen later is
            // not reflected in the background or the saved image.
            annotateFullScreenCanvas.Background = new ImageBrush(CaptureScreen());
        }

        /// <summary>
        /// 捕获当前屏幕
        /// </summary>
        /// <returns></returns>
        private ImageSource CaptureScreen()
        {
            return ScreenshotHelper.ToImageSource(ScreenshotHelper.CapturePrimaryScreen());
        }

        /// <summary>
        /// 判断当前批注画布是否为空
        /// </summary>
        /// <returns>
        /// True为空画布
        /// False为有笔记
        /// </returns>
        private bool IsInkCanvasEmpty()
        {
            // True only when no strokes have been drawn.
            return annotateFullScreenCanvas.Strokes.Count <= 0;
        }

        /// <summary>
        /// 图片裁剪
        /// </summary>
        /// <returns>属于该图片大小的局部图片</returns>
        private CroppedBitmap CutAnnotateBitmap()
        {
            // 获取当前设备屏幕大小
            int screenMaxW = (int)SystemParameters.PrimaryScreenWidth;
            // These are device-independent units truncated to int; with the bitmap at 96 DPI, each
            // unit maps to one pixel.
            int screenMaxH = (int)SystemParameters.PrimaryScreenHeight;
            // 屏幕截图
            RenderTargetBitmap screenBitmap = new RenderTargetBitmap(screenMaxW, screenMaxH, 96, 96, PixelFormats.Default);
            // Rendering the canvas captures both its screenshot background and its strokes; the
            // result is then cropped from the top-left corner to the canvas Width and Height.
            screenBitmap.Render(annotateFullScreenCanvas);

            // 按画布大小裁剪
            return new CroppedBitmap(screenBitmap,
                new Int32Rect(0,
                    0,
                    (int)annotateFullScreenCanvas.Width,
                    (int)annotateFullScreenCanvas.Height));
        }

        /// <summary>
        /// 保存批注照片到文件中
        /// </summary>
        private bool SavePicture()
        {
            // A failed save is logged and returns false, so the caller keeps the window and its ink.
            if (!FileOperation.Save(CutAnnotateBitmap(), FileOperationTypeEx.GetFileName(FileOperateType.Annotate)))
            {
                Logger.LoggerError("Save picture failed.");
                return false;
            }
            return true;
        }


        /// <summary>
        /// 关闭窗口按钮
        /// </summary>
        /// <param name="sender">Sender对象</param>
        /// <param name="e">e对象</param>
        private void OnCloseBtnClik(object sender, RoutedEventArgs e)
        {
            // With no ink there is nothing to keep, so the window exits without asking.
            if (IsInkCanvasEmpty())
            {
                WindowExit();
                return;
            }
            var result =
                CustomMessageBox.Show(LanguageManager.GetString("Whether_save_annotate"));

            // Only a true result exits, through WindowExit, which does not save; any other result
            // leaves the window open with its ink.
            if (result == true)
            {
                WindowExit();
            }
        }

        /// <summary>
        /// 现在保存功能的检查逻辑
        /// </summary>
        private void SaveFuncWithCheck()
        {
            // Reached only from Window_Closed; a canvas with ink is saved rather than discarded.
            if (IsInkCanvasEmpty())
            {
                WindowExit();
                return;
            }
            WindowExitWithSave();            
        }



        /// <summary>
        /// 退出窗体功能
        /// </summary>
        private void WindowExit()
        {
            Logger.LoggerDebug("The current window exit.");
            // 关闭以后不存储
            closeEventEnable = false;
            // The flag is cleared before Close so Window_Closed does not run the save check; the
            // whole application is then closed.
            Close();

            NavigationBar.CloseApplication();
        }

        /// <summary>
        /// 保存退出
        /// </summary>
        private void WindowExitWithSave()
        {
            // 隐藏后保存
            if (!SavePicture())
            {
                // On failure the flag and the window are left as they were.
                return;
            }

            // Cleared before Close for the same reason as in WindowExit; unlike that path, this
            // one does not close the application.
            closeEventEnable = false;

            Hide();

            Close();

            CustomToastWindow.ShowToastWindow(LanguageManager.GetString("Saved_gallery"), true);
            Logger.LoggerDebug("savePicture is true");
        }

        /// <summary>
        /// 保存并关闭按钮
        /// </summary>
        /// <param name="sender">Sender对象</param>
        /// <param name="e">e对象</param>
        private void OnSaveBtnClik(object sender, RoutedEventArgs e)
        {
            // The button is enabled only after a stroke is collected, so no emptiness check is
            // made here.
            WindowExitWithSave();
        }

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (closeEventEnable)
            {
                SaveFuncWithCheck();
            }
        }

        /// <summary>
        /// 绘图批注之后启用保存按钮
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">InkCanvasStrokeCollectedEventArgs</param>
        private void AnnotateFullScreenCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // 判断是否可以使用保存功能
            if (!(sender is PenInkCanvas penInkCanvas))
            {
                return;
            }
            // Nothing here disables the button again, so it stays enabled once the first stroke
            // arrives.
            if (penInkCanvas.Strokes != null && penInkCanvas.Strokes.Count > 0)
            {
                saveButton.IsEnabled = true;
            }
        }
    }
}
