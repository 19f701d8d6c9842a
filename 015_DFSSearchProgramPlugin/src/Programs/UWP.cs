/*
 * Collects the current user's installed store apps. The per-user package repository in the
 * registry gives each package's install folder, and every Application in that folder's
 * AppxManifest.xml becomes an entry with a resolved display name, an app user model id and a logo
 * path. Each entry can then be fuzzy-matched against a query to produce a ProgramInfo whose
 * ProgramID is that model id. A package that fails to load is logged and skipped, so one bad
 * manifest never stops the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FenlaNor;
using FenlaNor.Infrastructure.Helper;
using FenlaNor.ProgramType;
using Microsoft.Win32;

namespace DFSSearchProgramPlugin.Programs
{
    /// <summary>
    /// Store apps of the current user, read from the installed packages' AppxManifest.xml.
    /// </summary>
    public class UWP
    {
        /// <summary>
        /// Each subkey name here is a package full name, and its PackageRootFolder value is where
        /// the package is installed.
        /// </summary>
        private const string PackagesKey = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages";
        private const string MsResource = "ms-resource:";

        public static Application[] All()
        {
            var applications = new List<Application>();
            using (RegistryKey packages = Registry.CurrentUser.OpenSubKey(PackagesKey))
            {
                if (packages == null)
                {
                    return applications.ToArray();
                }
                foreach (string fullName in packages.GetSubKeyNames())
                {
                    // Per-package try, so a malformed manifest or an unresolvable value only loses
                    // that package.
                    try
                    {
                        using (RegistryKey package = packages.OpenSubKey(fullName))
                        {
                            string root = package?.GetValue("PackageRootFolder") as string;
                            if (!string.IsNullOrEmpty(root) && File.Exists(Path.Combine(root, "AppxManifest.xml")))
                            {
                                applications.AddRange(FromManifest(fullName, root));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Index UWP package <{fullName}> failed: {e.Message}");
                    }
                }
            }
            return applications.ToArray();
        }

        /// <summary>
        /// A package full name is Name_Version_Architecture_ResourceId_PublisherId; the app user
        /// model id is Name_PublisherId!ApplicationId.
        /// </summary>
        private static IEnumerable<Application> FromManifest(string fullName, string root)
        {
            string[] parts = fullName.Split('_');
            string packageName = parts[0];
            string familyName = packageName + "_" + parts[parts.Length - 1];
            XDocument manifest = XDocument.Load(Path.Combine(root, "AppxManifest.xml"));
            // Elements are matched by local name, so the manifest's XML namespaces do not matter.
            foreach (XElement app in manifest.Descendants().Where(e => e.Name.LocalName == "Application"))
            {
                XElement visual = app.Elements().FirstOrDefault(e => e.Name.LocalName == "VisualElements");
                // An Application without VisualElements, or one marked AppListEntry="none" and so
                // kept off the app list, is not offered.
                if (visual == null || string.Equals((string)visual.Attribute("AppListEntry"), "none", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string displayName = ResolveResource(fullName, packageName, (string)visual.Attribute("DisplayName"));
                // Apps whose display name is missing or cannot be resolved are skipped, since the
                // name is what a query matches.
                if (string.IsNullOrEmpty(displayName))
                {
                    continue;
                }
                // The 44x44 logo is preferred, then the 30x30 one. Neither gives a null LogoPath.
                string logo = (string)visual.Attribute("Square44x44Logo") ?? (string)visual.Attribute("Square30x30Logo");
                // The id becomes "Pkg.Name_pubid!App" for an Application with Id "App", matching
                // the existing summary's format.
                yield return new Application
                {
                    DisplayName = displayName,
                    UserModelId = familyName + "!" + (string)app.Attribute("Id"),
                    Location = root,
                    LogoPath = logo == null ? null : ScaledLogo(Path.Combine(root, logo))
                };
            }
        }

        private static string ResolveResource(string fullName, string packageName, string value)
        {
            // A plain display name is returned as is. A null stays null and leads the caller to
            // skip the app.
            if (value == null || !value.StartsWith(MsResource, StringComparison.OrdinalIgnoreCase))
            {
                return value;
            }
            string key = value.Substring(MsResource.Length);
            string uri = key.StartsWith("//") ? MsResource + key
                : key.StartsWith("/") ? MsResource + "//" + packageName + key
                : MsResource + "//" + packageName + "/resources/" + key;
            // The package-qualified "@{fullName?uri}" form lets the shell look the string up in
            // that package's resources. The result is null when it cannot.
            return NativeMethods.LoadIndirectString("@{" + fullName + "?" + uri + "}");
        }

        /// <summary>
        /// Logos are installed with a scale or size qualifier (Logo.scale-100.png), so the first
        /// qualified file stands in for a missing plain one.
        /// </summary>
        private static string ScaledLogo(string path)
        {
            // A missing directory or an existing exact file returns the path unchanged, so
            // GetFiles is only called on a folder that exists.
            string directory = Path.GetDirectoryName(path);
            if (File.Exists(path) || !Directory.Exists(directory))
            {
                return path;
            }
            // For "Assets\Logo.png" the pattern is "Logo.*.png", which matches
            // "Logo.scale-100.png". With no match, the original path is kept.
            return Directory.GetFiles(directory, Path.GetFileNameWithoutExtension(path) + ".*" + Path.GetExtension(path)).FirstOrDefault() ?? path;
        }

        [Serializable]
        public class Application
        {
            public string DisplayName { get; set; }

            public string UserModelId { get; set; }

            public string Location { get; set; }

            public string LogoPath { get; set; }

            /// <summary>
            /// New entries start enabled.
            /// </summary>
            public bool Enabled { get; set; } = true;

            /// <summary>
            /// Null when the query does not match the display name.
            /// </summary>
            public ProgramInfo Result(string query)
            {
                // Only DisplayName is matched.
                MatchResult match = StringMatcher.FuzzySearch(query, DisplayName, string.Empty, string.Empty, string.Empty, false);
                if (match.Score <= 0)
                {
                    return null;
                }
                // FilePath and ExePath both hold the install folder. ProgramID holds the app user
                // model id, the form ActivateApplication takes.
                return new ProgramInfo
                {
                    FileName = DisplayName,
                    FilePath = Location,
                    ExePath = Location,
                    ProgramID = UserModelId,
                    LogoPath = LogoPath,
                    Score = match.Score,
                    ProgramType = ProgramTypeEnum.UWP
                };
            }
        }
    }
}
