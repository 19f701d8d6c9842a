/*
 * An Image that renders its CodeResource string as a QR code. When the dependency property
 * changes, the callback encodes the new text with ZXing into a 48 by 48 bitmap and converts it
 * into a WPF image source. It then stretches the image to fill the control. Encoding errors are
 * caught and logged instead of being thrown.
 */
using ZXing;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using NS_CardTools;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace NS_Controls
{
    public class QRCodeImage : System.Windows.Controls.Image
    {
        /// <summary>
        /// The property is registered under the name CodeResource, and its callback runs only when
        /// the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty =
           DependencyProperty.Register("CodeResource",  //  属性的名称
                                       typeof(string),  //  属性的类型
                                       typeof(QRCodeImage),//  属性拥有者的类型
                                       new PropertyMetadata(CodeResourceChangedCallback)   //  属性发生变化后，要执行的方法
           );

        /// <summary>
        /// 二维码内容字段
        /// </summary>
        public string CodeResource
        {
            get { return (string)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }
        /// <summary>
        /// CodeResource 改变时的回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void CodeResourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // If the value is set to null, the ToString call below throws inside this try and
                // only an error is logged.
                QRCodeImage image = d as QRCodeImage;
                image.Stretch = Stretch.Fill;
                image.Source = createQRCode(e.NewValue.ToString(), 48, 48);
            }
            catch (Exception ex)
            {
                var errStr = ex.Message;
                // The message is passed through GlobalTools.StripNonEnglish before it is written
                // to the log.
                GlobalTools.StripNonEnglish(ref errStr);
                Log.sm_log.Error("CreateQR failed: " + errStr);
            }

        }

        /// <summary>
        /// 生成指定大小的QR图片
        /// </summary>
        /// <param name="content"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private static ImageSource createQRCode(string content, int width, int height)
        {
            // ECI is disabled and the text is encoded as UTF-8, with a two-module quiet-zone
            // margin around the code.
            ZXing.Common.EncodingOptions encodingOptions = new ZXing.QrCode.QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = width,
                Height = height,
                Margin = 2,
            };

            ZXing.BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = encodingOptions
            };
            Bitmap bitmap = writer.Write(content);
            // GetHbitmap returns an unmanaged GDI handle, so it is released with DeleteObject once
            // the BitmapSource has been built from it.
            IntPtr ptr = bitmap.GetHbitmap();
            var source = Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ptr);
            return source;
        }
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
    }
}
