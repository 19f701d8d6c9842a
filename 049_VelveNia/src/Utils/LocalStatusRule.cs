namespace VelveNia.Utils
{
    /// <summary>
    /// The local status MainWindow hands to the search pages: sign-in first, then Wi-Fi and
    /// Bluetooth, then the device list. With everything on and no device the pages search:
    /// SEARCH_DEVICE while discovery runs, FIRST_SEARCH_DEVICE before it.
    /// </summary>
    internal static class LocalStatusRule
    {
        public static LocalStatus Compute(bool hasAccount, bool wifiOn, bool bleOn, bool haveDevice, bool devFindOpen)
        {
            if (!hasAccount)
            {
                return LocalStatus.NO_ACCOUNT;
            }
            if (!wifiOn && !bleOn)
            {
                return LocalStatus.NO_WIFI_BLE;
            }
            if (!wifiOn)
            {
                return LocalStatus.NO_WIFI;
            }
            if (!bleOn)
            {
                return LocalStatus.NO_BLE;
            }
            if (haveDevice)
            {
                return LocalStatus.HAVE_DEVICE;
            }
            return devFindOpen ? LocalStatus.SEARCH_DEVICE : LocalStatus.FIRST_SEARCH_DEVICE;
        }
    }
}
