/*
 * Offers a parameterless constructor and two UI methods, all with empty bodies, so calling any of
 * them has no effect.
 */
using DevInterface;
using GlobeVariable;
using System.Windows.Forms;

using ThirdPartyTools;


namespace ITS_Studio
{
    public class MainOption
    {
        public MainOption()
        {
        }

        public void _MainUIShow_NoSensorSimple()
        {
        }

        public void _MainUIShow_NoTuning()
        {
        }
    }
}
