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

namespace ITS_Studio
{
}
