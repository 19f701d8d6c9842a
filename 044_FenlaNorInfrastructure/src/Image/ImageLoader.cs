/*
 * Caches images by path in a case-insensitive ConcurrentDictionary, so two paths that differ only
 * in letter case share one entry. A file whose extension is in ImageExtensions is decoded as a
 * bitmap, and any other file uses the icon Windows associates with it. Frozen images can be shared
 * across threads. The error image is a 16 by 16 square built in memory.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FenlaNor.Infrastructure.Image
{
    /// <summary>
    /// Loads icons for result lists: image files as bitmaps, any other file as its associated icon.
    /// Loaded images are frozen and cached by path. Load throws when the file cannot be read.
    /// </summary>
    public static class ImageLoader
    {
        private const int ErrorImageSize = 16;
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tiff", ".ico" };
        private static readonly ConcurrentDictionary<string, ImageSource> Cache = new ConcurrentDictionary<string, ImageSource>(StringComparer.OrdinalIgnoreCase);
        private static ImageSource errorImage;

        public static void Initialize()
        {
            // The buffer holds 16 × 16 × 4 = 1024 bytes, with every B, G, R and A byte set to
            // 0x80, and the stride is 16 × 4 = 64 bytes per row.
            byte[] pixels = Enumerable.Repeat((byte)0x80, ErrorImageSize * ErrorImageSize * 4).ToArray();
            var image = BitmapSource.Create(ErrorImageSize, ErrorImageSize, 96, 96, PixelFormats.Bgra32, null, pixels, ErrorImageSize * 4);
            image.Freeze();
            errorImage = image;
        }

        public static ImageSource GetErrorImage()
        {
            if (errorImage == null)
            {
                // The image is built on first use if Initialize has not been called.
                Initialize();
            }
            return errorImage;
        }

        public static ImageSource Load(string path)
        {
            // Under concurrent calls LoadFromFile may run more than once for the same path, but
            // only one result is stored, and a load that throws stores nothing, so a later call
            // tries again.
            return Cache.GetOrAdd(path, LoadFromFile);
        }

        private static ImageSource LoadFromFile(string path)
        {
            ImageSource image;
            // The extension is lowercased first, so ".PNG" matches, while a path with no extension
            // gives "" and takes the icon branch.
            if (ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not kept open
                // afterwards and read errors are raised here.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // Uri needs an absolute path, and a relative one throws UriFormatException.
                bitmap.UriSource = new Uri(path);
                bitmap.EndInit();
                image = bitmap;
            }
            else
            {
                // The Icon is disposed once the BitmapSource has been created from its handle.
                using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
                {
                    image = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
            }
            image.Freeze();
            return image;
        }
    }
}
