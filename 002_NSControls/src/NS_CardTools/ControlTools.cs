/*
 * Static helpers for WPF views. They load and download images, walk the visual tree up and down
 * for elements of a given type, render an element to a bitmap, drive a window's visibility,
 * position and focus, and read the Windows version. The image and version helpers log failures and
 * return null or a fallback instead of throwing, so callers must check results. The tree searches
 * are extension methods on DependencyObject and search depth first.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using NS_Common;

namespace NS_CardTools
{
    public static class ControlTools
    {
        /// <summary>
        /// Loads an image from a pack or file URI, fully read and frozen so any thread can use it;
        /// null when it cannot be loaded.
        /// </summary>
        public static BitmapImage GetLocalImage(string uri)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read the source at once, so load errors surface inside this
                // try and the source is not held open afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                Log.sm_log.Error("GetLocalImage failed: " + uri + " " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The whole image in memory, or null when the download fails.
        /// </summary>
        public static Stream DownloadImage(string url)
        {
            try
            {
                using (WebClientEx client = new WebClientEx())
                {
                    // The bytes are fully downloaded before the client is disposed, so the
                    // returned stream stays readable after the using block, with its position at
                    // 0.
                    return new MemoryStream(client.DownloadData(url));
                }
            }
            catch (Exception ex)
            {
                Log.sm_log.Error("DownloadImage failed: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Walks up the visual tree from obj itself; the first element of type T, or of a subclass
        /// when isInheritance is set, else null.
        /// </summary>
        public static DependencyObject FindVisualParent<T>(this DependencyObject obj, bool isInheritance = false)
        {
            while (obj != null)
            {
                // Only UIElements count, and without isInheritance the runtime type must equal T
                // exactly, so a subclass of T is passed over and the walk continues upward.
                if (obj is UIElement && (obj.GetType() == typeof(T) || (isInheritance && obj is T)))
                {
                    return obj;
                }
                // Visuals step to their visual parent; other nodes, such as content elements
                // inside text, have no visual parent and step to their logical parent instead.
                obj = (obj is Visual) ? VisualTreeHelper.GetParent(obj) : LogicalTreeHelper.GetParent(obj);
            }
            return null;
        }

        public static T FindChild<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T;
                // Pre-order, depth first: each child is tested before its own subtree and the
                // first match wins. Here any subclass of T matches, unlike the other overload, and
                // a null or empty name accepts the first T found.
                if (found != null && (string.IsNullOrEmpty(name) || found.Name == name))
                {
                    return found;
                }
                found = FindChild<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first descendant of type T, or of a subclass when isInheritance is set.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, bool isInheritance) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // Exact type unless isInheritance; a child that does not match still has its
                // subtree searched.
                if (child.GetType() == typeof(T) || (isInheritance && child is T))
                {
                    return (T)child;
                }
                T found = FindChild<T>(child, isInheritance);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Renders the element at its actual size, less the given margins, into a bitmap at the
        /// screen's DPI.
        /// </summary>
        public static RenderTargetBitmap ToBitmapImage(this FrameworkElement element, double left, double top, double right, double bottom)
        {
            // Example: a 200×100 element with margins of 10 on every side and a scale of 1.5 gives
            // a 180×80 region, rendered into a 270×120 pixel bitmap at 144 DPI.
            double scale = GlobalTools.scale(element);
            // At least 1, so margins wider than the element still give a valid bitmap size.
            double width = Math.Max(1, element.ActualWidth - left - right);
            double height = Math.Max(1, element.ActualHeight - top - bottom);
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width * scale), (int)Math.Ceiling(height * scale),
                96 * scale, 96 * scale, PixelFormats.Pbgra32);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                // An absolute Viewbox cuts out the region starting at (left, top), width by
                // height, and maps it onto a rectangle of the same size, so the copy is 1:1.
                VisualBrush brush = new VisualBrush(element)
                {
                    Viewbox = new Rect(left, top, width, height),
                    ViewboxUnits = BrushMappingMode.Absolute
                };
                context.DrawRectangle(brush, null, new Rect(0, 0, width, height));
            }
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>
        /// Shows, hides, minimises, maximises or restores the window as cmd asks and brings a shown
        /// window to the front. False when there is no window.
        /// </summary>
        public static bool ShowWindow(Window window, CmdWindowShow cmd)
        {
            if (window == null)
            {
                return false;
            }
            switch (cmd)
            {
                case CmdWindowShow.SW_HIDE:
                    window.Hide();
                    return true;
                case CmdWindowShow.SW_SHOWMINIMIZED:
                case CmdWindowShow.SW_MINIMIZE:
                case CmdWindowShow.SW_SHOWMINNOACTIVE:
                case CmdWindowShow.SW_FORCEMINIMIZE:
                    // Minimising commands return here, so a minimised window is never activated.
                    window.Show();
                    window.WindowState = WindowState.Minimized;
                    return true;
                case CmdWindowShow.SW_SHOWMAXIMIZED:
                case CmdWindowShow.SW_MAX:
                    window.Show();
                    window.WindowState = WindowState.Maximized;
                    break;
                case CmdWindowShow.SW_SHOWNORMAL:
                case CmdWindowShow.SW_RESTORE:
                    window.Show();
                    window.WindowState = WindowState.Normal;
                    break;
                default:
                    window.Show();
                    // Any other command just shows the window and lifts it out of the minimised
                    // state.
                    if (window.WindowState == WindowState.Minimized)
                    {
                        window.WindowState = WindowState.Normal;
                    }
                    break;
            }
            // Maximise, restore and the default case bring the window to the front unless cmd is
            // one of these two no-activate commands.
            if (cmd != CmdWindowShow.SW_SHOWNOACTIVATE && cmd != CmdWindowShow.SW_SHOWNA)
            {
                window.Activate();
            }
            return true;
        }

        public static void MoveWindowWPF(Window window, double left, double top, double width, double height)
        {
            window.Left = left;
            window.Top = top;
            window.Width = width;
            window.Height = height;
        }

        public static void KillWindowFocus(Window window)
        {
            // Clears the window's logical focus scope first, then keyboard focus, so no element
            // keeps either.
            FocusManager.SetFocusedElement(window, null);
            Keyboard.ClearFocus();
        }

        public static void ForcedRecycling()
        {
            MemoryUtils.ReleaseMemory();
        }

        /// <summary>
        /// The real Windows version from the registry (Environment.OSVersion stops at 6.2 without
        /// a manifest), else the one the runtime reports.
        /// </summary>
        public static Version getOSversion()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    object major = key?.GetValue("CurrentMajorVersionNumber");
                    object minor = key?.GetValue("CurrentMinorVersionNumber");
                    object build = key?.GetValue("CurrentBuildNumber");
                    if (major != null && minor != null && build != null)
                    {
                        // Major and minor are read as integers, while the build number is stored
                        // as text and parsed. A missing key or value, or a parse error, falls back
                        // to the runtime's version below.
                        return new Version(Convert.ToInt32(major), Convert.ToInt32(minor), int.Parse(build.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.sm_log.Error("getOSversion failed: " + ex.Message);
            }
            return Environment.OSVersion.Version;
        }
    }
}
