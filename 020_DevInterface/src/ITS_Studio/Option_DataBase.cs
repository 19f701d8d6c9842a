using DevInterface;
using GlobeVariable;
using System.Windows.Forms;
using ThirdPartyTools;

namespace ITS_Studio
{
}
