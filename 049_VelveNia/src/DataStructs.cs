/*
 * Declares delegate types: several parameterless callbacks, plus one that returns a LocalStatus
 * and one that accepts a LocalStatus.
 */
using System.Windows;
using VelveNia.Models;

namespace VelveNia
{
    public delegate void ChangedPlanetsRightText();
    public delegate void DelegateDragUpHWAccountUI();
    public delegate void DelegateOpenWifiAndBlt();
    public delegate LocalStatus DelegateGetLocalStatus();
    public delegate void DelegateRefreshLocalStatus();
    public delegate void DelegateSetLocalStatus(LocalStatus localStatus);
    public delegate void DelegateUpdateLocalStatus();
}
