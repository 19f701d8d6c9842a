/*
 * Holds one tool's attributes in private fields and exposes each through a Get method. Setters
 * only assign fields, with no checks or copying, so reference values such as the image path map
 * are shared with whoever passed them in. Disposal follows the standard pattern: the public
 * Dispose forwards to an empty virtual Dispose(bool) hook.
 */
using System;
using System.Runtime.InteropServices;
using MdcCore;
using System.Collections.Generic;

namespace HwMdcClientW
{
    /// <summary>
    /// Managed view of one tool. Tool id and extra info have public setters; name, position, state
    /// and image map are set by the service side inside this assembly.
    /// </summary>
    public class MdcToolInfoW : IDisposable
    {
        private string toolId;

        private bool isSupport;

        private int position;

        private string toolName;

        private bool isArabicReverse;

        private bool canClick;

        private MdcToolStateW toolState;

        private Dictionary<string, string> toolImagePathMap;

        private string enableAniImagePath;

        private string disableAniImagePath;

        private bool isPullDownMenu;

        private List<string> pullDownMenuVec;

        private string extInfo;

        public string GetToolId()
        {
            return this.toolId;
        }

        /// <summary>
        /// U1 marshals the bool return as a single byte for native callers, not the default
        /// four-byte form.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsSupport()
        {
            return this.isSupport;
        }

        public int GetPosition()
        {
            return this.position;
        }

        public string GetToolName()
        {
            return this.toolName;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsArabicReverse()
        {
            return this.isArabicReverse;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetCanClick()
        {
            return this.canClick;
        }

        public MdcToolStateW GetToolState()
        {
            return this.toolState;
        }

        /// <summary>
        /// Returns the stored instance itself, so changes the caller makes show up here; it is null
        /// until SetToolImagePathMap runs.
        /// </summary>
        public Dictionary<string, string> GetToolImagePathMap()
        {
            return this.toolImagePathMap;
        }

        public string GetEnableAniImagePath()
        {
            return this.enableAniImagePath;
        }

        public string GetDisableAniImagePath()
        {
            return this.disableAniImagePath;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsPullDownMenu()
        {
            return this.isPullDownMenu;
        }

        /// <summary>
        /// Null unless the field is set elsewhere, since the constructor clears it; callers should
        /// check before iterating.
        /// </summary>
        public List<string> GetPullDownMenuVec()
        {
            return this.pullDownMenuVec;
        }

        public string GetExtInfo()
        {
            return this.extInfo;
        }

        public void SetToolId(string toolId)
        {
            this.toolId = toolId;
        }

        public void SetExtInfo(string extInfo)
        {
            this.extInfo = extInfo;
        }

        internal void SetPosition(int position)
        {
            this.position = position;
        }

        internal void SetToolName(string toolName)
        {
            this.toolName = toolName;
        }

        internal void SetToolState(MdcToolStateW toolState)
        {
            this.toolState = toolState;
        }

        /// <summary>
        /// Keeps the caller's dictionary reference, so later edits to that dictionary change this
        /// tool's map as well.
        /// </summary>
        internal void SetToolImagePathMap(Dictionary<string, string> toolImagePathMap)
        {
            this.toolImagePathMap = toolImagePathMap;
        }

        /// <summary>
        /// Both collections start null, while extInfo starts non-null, so GetExtInfo returns null
        /// only after SetExtInfo(null).
        /// </summary>
        public MdcToolInfoW()
        {
            this.toolImagePathMap = null;
            this.pullDownMenuVec = null;
            this.extInfo = "";
        }

        /// <summary>
        /// Empty hook; a derived class overrides it to release resources, and receives true when
        /// called through Dispose().
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Stops the runtime from finalizing an object whose cleanup has already run.
            GC.SuppressFinalize(this);
        }
    }
}
