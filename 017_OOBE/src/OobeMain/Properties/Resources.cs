/*
 * Reads three icons from the embedded resource table by name. The ResourceManager is created on
 * first use and reused afterwards. Each getter looks its icon up in Culture and casts the result
 * to Icon. Culture stays null unless it is set, and then the current UI culture applies.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace OobeMain.Properties
{
    /// <summary>
    /// The icons embedded as OobeMain.Properties.Resources.resources, read by name.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("OobeMain.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Icon office
        {
            get { return (Icon)ResourceManager.GetObject("office", Culture); }
        }

        internal static Icon tips_manual
        {
            get { return (Icon)ResourceManager.GetObject("tips_manual", Culture); }
        }

        internal static Icon penApps
        {
            get { return (Icon)ResourceManager.GetObject("penApps", Culture); }
        }
    }
}
