/*
 * Configures one device entry in the shared GBV.Globe_M table by filling its five role slots:
 * protocol, device main, CDC tool, firmware upgrade and sensor test tool. Each chip-and-bus method
 * first calls the default method, which builds new default objects. It then overwrites all five
 * slots with objects already held on the same entry, picked by family (V3 or V6) and by bus (HID
 * or I2C). Within a family, the methods differ only in the protocol object and the
 * firmware-upgrade field they pick. No method checks the index, so the entry chosen at
 * construction must exist before any method runs.
 */
using DevInterface;
using GlobeVariable;
using System.Windows.Forms;
using ThirdPartyTools;

namespace ITS_Studio
{
    public class MainICFuntion
    {
        /// <summary>
        /// Index of the global device entry that every method reads and writes; it stays -1 until
        /// the constructor sets it, and the constructor is the only place that assigns it.
        /// </summary>
        int iDev = -1;
        public MainICFuntion(int inIndex)
        {
            iDev = inIndex;
        }

        /// <summary>
        /// Builds five new default objects, each given the same index, and stores them in the
        /// entry's role slots; a new set is created on every call, replacing whatever the slots
        /// held.
        /// </summary>
        public void _MainFunction_IXBENIXDefault_ANY()
        {
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = new DrariTra.Protocol.PROTOCOL_DEFAULT(iDev);
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = new DevInterface.DeviceMain(iDev);
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = new DevInterface.CDCTool(iDev);
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = new DevInterface.FirmwareUpgrade(iDev);
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = new DevInterface.SensorTestTool(iDev);
        }

        #region IXBENIX2312
        /// <summary>
        /// Calls the default method first, then replaces all five slots with the V3 HID protocol
        /// and the V3 objects held on the same entry, so none of the default objects made by that
        /// call stays in a slot.
        /// </summary>
        public void _MainFunction_IXBENIX2312_HID()
        {
            _MainFunction_IXBENIXDefault_ANY();
            // The value is copied from another field of the same entry, so if that field is null
            // the slot ends up null instead of holding the default object.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_HID;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            // 2312 and 2315 take _V3_Old_FWUpgrade, while 2510, 2511 and 2712 take
            // _V3_New_FWUpgrade; this is the only slot that differs between those groups.
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_Old_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        /// <summary>
        /// Same as the HID method above, except that the protocol slot gets V3_I2C.
        /// </summary>
        public void _MainFunction_IXBENIX2312_I2C()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_I2C;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_Old_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }

        #endregion IXBENIX2312
        #region IXBENIX2315
        /// <summary>
        /// Assigns exactly the same objects as the 2312 method for the same bus.
        /// </summary>
        public void _MainFunction_IXBENIX2315_HID()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_HID;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_Old_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        /// <summary>
        /// Assigns the same objects as the 2312 I2C method.
        /// </summary>
        public void _MainFunction_IXBENIX2315_I2C()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_I2C;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_Old_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        #endregion IXBENIX2315

        #region IXBENIX2510
        /// <summary>
        /// Differs from the 2312 and 2315 methods only in the firmware-upgrade slot, which gets
        /// _V3_New_FWUpgrade.
        /// </summary>
        public void _MainFunction_IXBENIX2510_HID()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_HID;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_New_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        /// <summary>
        /// I2C counterpart of the method above, with V3_I2C as the protocol.
        /// </summary>
        public void _MainFunction_IXBENIX2510_I2C()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_I2C;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_New_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        #endregion IXBENIX2510

        #region IXBENIX2511
        /// <summary>
        /// Assigns the same objects as the 2510 methods for the same bus.
        /// </summary>
        public void _MainFunction_IXBENIX2511_HID()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_HID;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_New_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        /// <summary>
        /// Assigns the same objects as the 2510 I2C method.
        /// </summary>
        public void _MainFunction_IXBENIX2511_I2C()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_I2C;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_New_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        #endregion IXBENIX2511

        #region IXBENIX2712
        /// <summary>
        /// Assigns the same objects as the 2510 and 2511 methods for the same bus.
        /// </summary>
        public void _MainFunction_IXBENIX2712_HID()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_HID;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_New_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        /// <summary>
        /// Assigns the same objects as the 2510 and 2511 I2C methods.
        /// </summary>
        public void _MainFunction_IXBENIX2712_I2C()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V3_I2C;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V3_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V3_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V3_New_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._NewV3_SensorTestTool_;
        }
        #endregion IXBENIX2712

        #region V6
        /// <summary>
        /// Switches the entry to the V6 objects: the V6 I2C protocol, plus the V6 device main, CDC
        /// tool, firmware upgrade and sensor test tool.
        /// </summary>
        public void _MainFunction_V6_I2C()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V6_I2C;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V6_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V6_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V6_FirmwareUpgrade_;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._V6_SensorTestTool_;
        }
        /// <summary>
        /// HID counterpart of the method above; the four non-protocol slots get the same V6
        /// objects.
        /// </summary>
        public void _MainFunction_V6_HID()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V6_HID;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V6_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V6_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._V6_FirmwareUpgrade_;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._V6_SensorTestTool_;
        }
        #endregion
        #region IXBENIX2326 I2C
        /// <summary>
        /// Uses the V6 protocol, device main, CDC tool and sensor test tool, but takes the
        /// firmware-upgrade object from the 2326-specific I2C field instead of the V6 one.
        /// </summary>
        public void _MainFunction_IXBENIX2326_I2C()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V6_I2C;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V6_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V6_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._2326_I2C_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._V6_SensorTestTool_;
        }
        #endregion IXBENIX2326 I2C
        #region IXBENIX2326 HID
        /// <summary>
        /// Same as the 2326 I2C method, except that it uses V6_HID and the 2326 HID
        /// firmware-upgrade field.
        /// </summary>
        public void _MainFunction_IXBENIX2326_HID()
        {
            _MainFunction_IXBENIXDefault_ANY();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_ = GlobeVariable.GBV.Globe_M[iDev].V6_HID;
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_ = GlobeVariable.GBV.Globe_M[iDev]._V6_DeviceMain_;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_ = GlobeVariable.GBV.Globe_M[iDev]._V6_CDCTool_;
            GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_ = GlobeVariable.GBV.Globe_M[iDev]._2326_HID_FWUpgrade;
            GlobeVariable.GBV.Globe_M[iDev]._SensorTestTool_ = GlobeVariable.GBV.Globe_M[iDev]._V6_SensorTestTool_;
        }
        #endregion IXBENIX2326 HID
    }
}
