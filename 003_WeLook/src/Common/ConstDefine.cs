/*
 * Groups the enums, lookup tables and structs the recorder UI passes around. Enum values are fixed
 * integers because they are stored as ints or marshalled to native code, so their numbers must not
 * change. RecorderDevice, RecorderSetting (with its Device fields) and WeLookStartModeMsg use
 * sequential layout; their field order and sizes form the native binary interface. AspectRatio,
 * DeviceSelect and LiveServerParam are plain managed values.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WeLook
{
    /// <summary>
    /// Recorder modes, devices, settings and report values shared by the windows and the native
    /// WeLookUITrans.dll. The structs are passed to native code, so their layout must match it.
    /// </summary>
    public class ConstDefine
    {
        public enum RecorderType
        {
            SCREEN = 0,
            CAMERAS = 1,
            SCREEN_AND_CAMERAS = 2
        }

        public enum DevicesType
        {
            CAMERAS = 0,
            MICS = 1,
            SPEAKERS = 2
        }

        public enum RecordStatus
        {
            MAIN_WINDOW_UI = 0,
            SCREENRECORD_CONTROLBAR = 1,
            RECORD_THUMBNAIL = 2,
            EXCEPTION_WND = 3,
            TIP_VIEW_WND = 4
        }

        /// <summary>
        /// Stored as an int in RecordSetting.bkModel; InitWindow accepts 0 to 5.
        /// </summary>
        public enum BG_PICTURE_MODEL
        {
            BG_NONE_MODEL = 0,
            BG_BEACH_MODEL = 1,
            BG_SKY_MODEL = 2,
            BG_OFFICE_MODEL = 3,
            BG_PIC_OPTIC_MODEL = 4,
            BG_CUSTOM_MODEL = 5
        }

        /// <summary>
        /// A coarser background choice than BG_PICTURE_MODEL, carried in WeLookStartModeMsg.
        /// </summary>
        public enum BkMode
        {
            NO_BK = 0,
            PRESET_BK = 1,
            CUSTOM_BK = 2
        }

        /// <summary>
        /// MIC_AND_SYS_SOUND (3) equals MIC_SOUND | SYS_SOUND, though the enum is not marked Flags.
        /// </summary>
        public enum AudioMode
        {
            NO_SOUND = 0,
            MIC_SOUND = 1,
            SYS_SOUND = 2,
            MIC_AND_SYS_SOUND = 3
        }

        public enum ImageType
        {
            CAMERA = 0,
            THUMBNAIL = 1
        }

        public enum ACCESSFILES
        {
            THUMBNAIL = 0,
            WELOOK_SETTING = 1
        }

        public enum AppEntryMode
        {
            SMARTQUICKRECORD_ENTRANCE_AND_SETTING = 0,
            OEM_ENTRANCE = 1
        }

        public enum CameraSelect
        {
            SYSTEM_CAMERA = 0,
            EXTERN_CAMERA = 1
        }

        /// <summary>
        /// Background tile names in the main window, as CameraBkChange expects them.
        /// </summary>
        public static readonly Dictionary<BG_PICTURE_MODEL, string> cameraBkMap = new Dictionary<BG_PICTURE_MODEL, string>()
        {
            { BG_PICTURE_MODEL.BG_NONE_MODEL, "noneModel" },
            { BG_PICTURE_MODEL.BG_BEACH_MODEL, "beachModel" },
            { BG_PICTURE_MODEL.BG_SKY_MODEL, "skyModel" },
            { BG_PICTURE_MODEL.BG_OFFICE_MODEL, "officeModel" },
            { BG_PICTURE_MODEL.BG_PIC_OPTIC_MODEL, "picOpticModel" },
            { BG_PICTURE_MODEL.BG_CUSTOM_MODEL, "customModel" }
        };

        /// <summary>
        /// Lower-case names of built-in cameras; any other camera is reported as external.
        /// </summary>
        public static readonly List<string> systemCameraName = new List<string>()
        {
            "integrated camera",
            "integrated webcam"
        };

        public struct AspectRatio
        {
            public double widthRatio;
            public double heightRatio;
            public int cameraFps;

            public AspectRatio(double widthRatio, double heightRatio, int cameraFps)
            {
                this.widthRatio = widthRatio;
                this.heightRatio = heightRatio;
                this.cameraFps = cameraFps;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct Device
        {
            public string id;
            public string name;
            public bool isDefault;
        }

        /// <summary>
        /// One entry of the native device list: the id as text, the name as UTF-8 bytes padded
        /// with NULs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RecorderDevice
        {
            /// <summary>
            /// An inline buffer of 256 UTF-16 characters; a longer id is cut to 255 characters plus
            /// the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string id;
            /// <summary>
            /// 256 inline bytes, so Marshal.SizeOf gives 512 + 256 + 4 = 772 bytes per entry.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] name;
            public bool isDefault;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RecorderSetting
        {
            public int vLeft;
            public int vTop;
            public int vWidth;
            public int vHeight;
            public int vQb;
            public int vBitRate;
            public int vFrameRate;
            public int vEncId;
            /// <summary>
            /// The marshaller builds these strings for the duration of the call only, so native
            /// code has to copy any text it keeps.
            /// </summary>
            public string output;
            public int recorderModel;
            public Device aMic;
            public Device aSpeaker;
            public Device camera;
            public string model;
        }

        /// <summary>
        /// The choices the main window saves and restores through the registry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RecordSetting
        {
            public int bkModel;
            public int recordModel;
            public bool selectMic;
            public bool selectSpeaker;
        }

        public struct DeviceSelect
        {
            public bool micSelect;
            public bool speakerSelect;
            public bool cameraSelect;
        }

        public struct LiveServerParam
        {
            public string iPv4Addr;
            public int port;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WeLookStartModeMsg
        {
            /// <summary>
            /// Each enum field marshals as a 4-byte int, so the struct passed by value is five
            /// ints, 20 bytes.
            /// </summary>
            public RecorderType recordType;
            public AudioMode audioMode;
            public CameraSelect cameraSelect;
            public BkMode bkMode;
            public AppEntryMode entryMode;
        }
    }
}
