/*
 * Declares the user32 FlashWindowEx import, its flag enum and the FLASHWINFO structure it takes by
 * reference. The struct's fields follow the native layout in declared order, so they must not be
 * reordered. Callers set cbSize to the struct's marshalled size.
 */
using System;
using System.Runtime.InteropServices;

namespace ScreenSnipper.Common
{
    //闪烁窗口类
    public class FlashWindow
    {
        //FlashWindow其实也是paint函数，所以它的作用范围限于窗口的可绘制范围
        [DllImport("user32")]
        public static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        //枚举绘制方式
        public enum flashType : uint
        {
            /// <summary>
            /// These values are bit flags for dwFlags; FLASHW_ALL equals FLASHW_CAPTION |
            /// FLASHW_TRAY, since 1 | 2 = 3.
            /// </summary>
            FLASHW_STOP = 0,//停止闪烁,绘制窗口为原始状态

            //标题栏,注意有时候只有这个无效,需要使用FLASHW_ALL
            FLASHW_CAPTION = 0x00000001,

            //任务栏按钮,上一个无效的时候可以试试这个
            //注意没有激活窗口的情况下,该窗口对应的任务栏按钮的颜色闪烁明显
            FLASHW_TRAY = 0x00000002,

            //两个都
            FLASHW_ALL = 0x00000003,

            FLASHW_PARAM1 = 0x00000004,
            FLASHW_PARAM2 = 0x0000000C,
            FLASHW_TIMER = 0x00000006,
            FLASHW_TIMERNOFG = 0x0000000E,
        }
        //结构体
        public struct FLASHWINFO
        {
            public uint cbSize;         //结构的大小，字节数 
            public IntPtr hwnd;         //要被闪烁的窗口的句柄 
            public uint dwFlags;        //闪烁类型,就是上面一段的枚举
            public uint uCount;         //闪烁的次数 
            public uint dwTimeout;      //闪烁的频度，毫秒为单位；如果该值为零，函数使用默认的指针插入频度 
        }
    }
}
