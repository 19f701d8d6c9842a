/*
 * Builds the searchable list of control panel items from the registry. Each CLSID listed under the
 * control panel's NameSpace key is looked up under HKCR\CLSID for its names, its icon and how to
 * launch it. Keys that are missing or have no name are skipped instead of failing, so the result
 * can be empty but is never null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FenlaNor.Infrastructure.Helper;
using Microsoft.Win32;

namespace DFSSearchProgramPlugin.Programs
{
    /// <summary>
    /// Names a control-panel item is searched by. Pyin and PyinFirst (full pinyin and its
    /// initials) stay empty: no pinyin converter is at hand.
    /// </summary>
    public class LocalizedString
    {
        public string Name { get; set; }

        public string NickName { get; set; }

        public string Pyin { get; set; } = string.Empty;

        public string PyinFirst { get; set; } = string.Empty;

        public bool HasCN { get; set; }
    }

    public class ControlPanelItem
    {
        public LocalizedString LocalizedString { get; set; }

        /// <summary>
        /// The DefaultIcon location, e.g. "%SystemRoot%\system32\shell32.dll,-22".
        /// </summary>
        public string IconPath { get; set; }

        public ProcessStartInfo ExecutablePath { get; set; }

        public int Score { get; set; }
    }

    public static class ControlPanelList
    {
        private const string NameSpaceKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace";

        /// <summary>
        /// The items registered in the control panel's namespace: each opens through
        /// "control.exe /name" when it has a canonical name, otherwise through its shell folder.
        /// </summary>
        public static List<ControlPanelItem> Create()
        {
            var items = new List<ControlPanelItem>();
            using (RegistryKey nameSpace = Registry.LocalMachine.OpenSubKey(NameSpaceKey))
            {
                // Without the namespace key there is nothing to enumerate, so an empty list is
                // returned.
                if (nameSpace == null)
                {
                    return items;
                }
                foreach (string clsid in nameSpace.GetSubKeyNames())
                {
                    // Each subkey name is a CLSID such as "{…}". Ones with no class registration
                    // are silently skipped.
                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("CLSID\\" + clsid))
                    {
                        if (key == null)
                        {
                            continue;
                        }
                        // The key's default value is the plain name. It is the fallback when the
                        // localized string is absent or cannot be resolved.
                        string nickName = key.GetValue(string.Empty) as string;
                        string localized = key.GetValue("LocalizedString") as string;
                        // The LocalizedString value is an indirect reference. A null from
                        // resolving it drops back to nickName, and an item with neither name is
                        // left out.
                        string name = (localized == null ? null : NativeMethods.LoadIndirectString(localized)) ?? nickName;
                        if (string.IsNullOrEmpty(name))
                        {
                            continue;
                        }
                        string applicationName = key.GetValue("System.ApplicationName") as string;
                        string iconPath;
                        using (RegistryKey icon = key.OpenSubKey("DefaultIcon"))
                        {
                            // An item with no DefaultIcon gets an empty IconPath rather than null.
                            iconPath = icon?.GetValue(string.Empty) as string ?? string.Empty;
                        }
                        // HasCN is true when the name holds any character from U+4E00 to U+9FA5,
                        // the CJK unified ideographs block. A Chinese name like "系统" is true and
                        // "System" is false.
                        items.Add(new ControlPanelItem
                        {
                            LocalizedString = new LocalizedString
                            {
                                Name = name,
                                NickName = nickName,
                                HasCN = name.Any(c => c >= '\u4e00' && c <= '\u9fa5')
                            },
                            IconPath = iconPath,
                            ExecutablePath = string.IsNullOrEmpty(applicationName)
                                ? new ProcessStartInfo("explorer.exe", "shell:::" + clsid)
                                : new ProcessStartInfo("control.exe", "/name " + applicationName)
                        });
                    }
                }
            }
            // The count is logged once, after every key has been read.
            Logger.Debug($"Number of control panel items <{items.Count}>");
            return items;
        }
    }
}
