/*
 * Sets only the protocol slot of one GBV.Globe_M entry, leaving the entry's other role slots as
 * they are.
 */
using GlobeVariable;
using System.Windows.Forms;
using ThirdPartyTools;

namespace ITS_Studio
{
    public class MainPortocol
    {
        int inDev = -1;
        public MainPortocol(int inIndex)
        {
            inDev = inIndex;
        }

        /// <summary>
        /// Builds a new default protocol object on every call; the other four methods reuse the V3
        /// or V6 HID or I2C objects already stored on the same entry.
        /// </summary>
        public void vfProtocol_DEF_ANY()
        {
            GBV.Globe_M[inDev]._Protocol_ = new DrariTra.Protocol.PROTOCOL_DEFAULT(inDev);
        }
        public void vfProtocol_V3_I2C()
        {
            GBV.Globe_M[inDev]._Protocol_ = GlobeVariable.GBV.Globe_M[inDev].V3_I2C;
        }
        public void vfProtocol_V3_HID()
        {
            GBV.Globe_M[inDev]._Protocol_ = GlobeVariable.GBV.Globe_M[inDev].V3_HID;
        }
        public void vfProtocol_V6_I2C()
        {
            GBV.Globe_M[inDev]._Protocol_ = GlobeVariable.GBV.Globe_M[inDev].V6_I2C;
        }
        public void vfProtocol_V6_HID()
        {
            GBV.Globe_M[inDev]._Protocol_ = GlobeVariable.GBV.Globe_M[inDev].V6_HID;
        }
    }
}
