/*
 * Collects desktop programs from two sources that settings can switch on separately. The first is
 * the user's and the all-users' Start menu folders, searched recursively for files whose extension
 * is listed in ProgramSuffixes. The second is the App Paths registry key under HKLM and HKCU.
 * Shortcuts resolve to their target, and a registry entry is added only if no program collected so
 * far runs the same executable. Each program can then be fuzzy-matched against a query to produce
 * a ProgramInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenlaNor;
using FenlaNor.Infrastructure.Helper;
using FenlaNor.ProgramType;
using Microsoft.Win32;

namespace DFSSearchProgramPlugin.Programs
{
    /// <summary>
    /// A desktop program found in the Start menu or under the registry's App Paths.
    /// </summary>
    [Serializable]
    public class Win32
    {
        /// <summary>
        /// Each subkey's default value is a path to an executable, sometimes quoted or containing
        /// environment variables.
        /// </summary>
        private const string AppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        public string Name { get; set; }

        public string FullPath { get; set; }

        public string ExecutablePath { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Null when the query matches neither the name nor the executable's name.
        /// </summary>
        public ProgramInfo Result(string query)
        {
            // Matches against both the display name and the executable's bare file name. A
            // shortcut named "Editor.lnk" targeting "notepad.exe" is found by "editor" and by
            // "notepad".
            MatchResult match = StringMatcher.FuzzySearch(query, Name, Path.GetFileNameWithoutExtension(ExecutablePath), string.Empty, string.Empty, false);
            if (match.Score <= 0)
            {
                return null;
            }
            return new ProgramInfo
            {
                FileName = Name,
                FilePath = FullPath,
                ExePath = ExecutablePath,
                Score = match.Score,
                ProgramType = ProgramTypeEnum.NORMAL
            };
        }

        public static Win32[] All(Settings settings)
        {
            var programs = new List<Win32>();
            if (settings.EnableStartMenuSource)
            {
                string[] folders = { Environment.GetFolderPath(Environment.SpecialFolder.Programs), Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) };
                // Folders that do not exist are filtered out before enumerating. An error inside
                // one folder is caught per folder, so the other folder is still indexed.
                foreach (string folder in folders.Where(Directory.Exists))
                {
                    try
                    {
                        // Extensions are compared without the dot and in lower case, so "App.LNK"
                        // is checked as "lnk".
                        programs.AddRange(Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                            .Where(path => settings.ProgramSuffixes.Contains(Path.GetExtension(path).TrimStart('.').ToLowerInvariant()))
                            .Select(Create));
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Index start menu <{folder}> failed: {e.Message}");
                    }
                }
            }
            if (settings.EnableRegistrySource)
            {
                // HKLM is read before HKCU, so when both list one executable, the machine-wide
                // entry is the one kept.
                foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
                {
                    using (RegistryKey appPaths = root.OpenSubKey(AppPaths))
                    {
                        if (appPaths == null)
                        {
                            continue;
                        }
                        foreach (string name in appPaths.GetSubKeyNames())
                        {
                            using (RegistryKey key = appPaths.OpenSubKey(name))
                            {
                                // Quotes are trimmed before expansion. For example,
                                // "\"%ProgramFiles%\\App\\app.exe\"" becomes that folder's
                                // app.exe. A key with no default value yields an empty path and
                                // fails the File.Exists check.
                                string path = Environment.ExpandEnvironmentVariables((key?.GetValue(string.Empty) as string ?? string.Empty).Trim('"'));
                                // The comparison uses ExecutablePath without case. A Start menu
                                // shortcut pointing at the same file therefore suppresses the
                                // registry entry, but Start menu items are not deduplicated among
                                // themselves.
                                if (File.Exists(path) && !programs.Any(p => string.Equals(p.ExecutablePath, path, StringComparison.OrdinalIgnoreCase)))
                                {
                                    programs.Add(Create(path));
                                }
                            }
                        }
                    }
                }
            }
            return programs.ToArray();
        }

        private static Win32 Create(string path)
        {
            // Only .lnk files are resolved. When no target comes back, the shortcut path itself is
            // used as the executable.
            string target = path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase) ? Recent.GetShortcutTargetFilePath(path) : path;
            return new Win32
            {
                Name = Path.GetFileNameWithoutExtension(path),
                FullPath = path,
                ExecutablePath = string.IsNullOrEmpty(target) ? path : target
            };
        }
    }
}
