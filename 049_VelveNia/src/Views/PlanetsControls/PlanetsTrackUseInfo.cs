/*
 * Value type pairing a track name with a WPF Visibility, which defaults to Visible.
 */
using System.Windows;

namespace VelveNia.Views.PlanetsControls
{

    public struct PlanetsTrackUseInfo
    {
        public string       planetsTrackName;
        public Visibility   tarcksStatus;
    }
}
