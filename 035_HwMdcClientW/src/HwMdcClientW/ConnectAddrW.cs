using System;

namespace HwMdcClientW
{
    /// <summary>
	/// Connect parameters
	/// </summary>
    public class ConnectAddrW : IDisposable
    {
        private SoftBusConnTypeW type;
        private string addr;
        private string port;

        /// <summary>
        /// Get the connect type of device
        /// </summary>
        /// <returns> Connect type </returns>
        public SoftBusConnTypeW GetDevConnectType()
        {
            return type;
        }

        /// <summary>
        /// Get the device IP of device
        /// </summary>
        /// <returns> Connect ip </returns>
        public string GetAddr()
        {
            return addr;
        }

        /// <summary>
        /// Get the port of device
        /// </summary>
        /// <returns> Connect port </returns>
        public string GetPort()
        {
            return port;
        }

        /// <summary>
        /// Set connect type of device
        /// </summary>
        /// <param name="connType"> Connect type </param>
        public void SetDevConnectType(SoftBusConnTypeW connType)
        {
            type = connType;
        }

        /// <summary>
        /// Set device ip of device
        /// </summary>
        /// <param name="connAddr"> Connect ip </param>
        public void SetAddr(string connAddr)
        {
            addr = connAddr;
        }

        /// <summary>
        /// Set port of device
        /// </summary>
        /// <param name="connPort"> Connect port </param>
        public void SetPortW(string connPort)
        {
            port = connPort;
        }

        /// <summary>
        /// Values are stored as given with no validation, so null or empty address and port are
        /// accepted; the port stays a string and is never parsed.
        /// </summary>
        public ConnectAddrW(SoftBusConnTypeW connType, string connAddr, string connPort)
        {
            addr = connAddr;
            port = connPort;
            type = connType;
        }

        /// <summary>
        /// This class holds nothing to release; a subclass can override this to free its own
        /// resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared here, so this call only matters for a subclass that adds
            // one.
            GC.SuppressFinalize(this);
        }
    }
}
