/*
 * Declares an empty news helper class with only a parameterless constructor.
 */
using Microsoft.Web.WebView2.Wpf;
using NS_CardTools;
using System.Windows;
using System.Windows.Interop;

namespace NS_CardNews
{
    public class NewsTool
    {
        public NewsTool()
        {
           
        }
    }
}
