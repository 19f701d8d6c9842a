using DevInterface;
using FundamentalLib.CoreFunction;
using GlobeVariable;
using ILIPTKitLib;
using IXBENIXUart;
using ILIUART_Transmission.Protocol;
using WelroVikDbLib.FormTools;
using WelroVikDbLib.TableFunction;
using ILIUART_Transmission.Packet;
using PublicToolKit.ToolKit;
using System.Windows.Forms;

using ThirdPartyTools;
using WelroVikDbLib.DataTypeClass;

using somatic.Helper;
using ILIPTKitLib.DataStruct;
using static ILIPTKitLib.DataStruct.DS_IDrawingObj;

namespace ITS_Studio
{
    /// <summary>
    /// The UI option hooks have empty bodies, so calling them changes nothing.
    /// </summary>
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
