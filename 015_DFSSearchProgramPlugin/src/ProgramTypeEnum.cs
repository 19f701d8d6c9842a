/*
 * Declares the two program categories, APP and SYSTEM_TOOL.
 */
using DFSSearchPluginCommonModle;
using Microsoft.Win32;

namespace DFSSearchProgramPlugin
{
    /// <summary>
    /// Underlying values follow declaration order: APP is 0, SYSTEM_TOOL is 1.
    /// </summary>
    public enum ProgramTypeEnum { APP, SYSTEM_TOOL};
}
