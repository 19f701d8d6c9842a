/*
 * Declares an empty internal class in the card container namespace.
 */
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;
using NS_CardTools;
using log4net;
using Microsoft.Win32;

namespace NS_CardContainer
{
    class IPC_Privacy
    {
    }
}
