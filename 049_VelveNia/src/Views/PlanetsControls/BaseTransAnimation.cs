/*
 * Mutable holder of public fields linking one device's id, name, connection state, feature and
 * track to a WPF button and its view model; it has no logic of its own.
 */
using HwMdcClientW;
using VelveNia.ViewModels;
using System.Windows.Controls;

namespace VelveNia.Views.PlanetsControls
{
    public class BaseTransAnimation
    {
        public string                    devId;
        public string                    devName;
        /// <summary>
        /// A new instance starts as E_CONNECTING until a caller assigns another state.
        /// </summary>
        public DevConnStateW             connectStatus = DevConnStateW.E_CONNECTING;
        public Button                    basePlanet;
        public SuperDevVM                superDevVM;
        public DevFeatureW               devFeatureType;
        public FeatureStateW             featureState;
        public string                    trackName;
    }
}
