/*
 * Holds the connection and discovery state codes for a device, and the callback type that passes a
 * device id with its new connection state. Most connection names are aliases of the six base
 * values 0 to 5, so several names compare equal.
 */
namespace HwMdcClientW
{
    public enum DevConnStateW
        {
     CONN_STATE_CONNECTED = 0,
        CONN_STATE_CONNECTING = 1,
        CONN_STATE_CONNECT_FAILED = 2,
     CONN_STATE_DISCONNECTED=3,
    CONN_STATE_DISCONNECTING=4,
    CONN_STATE_DISCONNECT_FAILED=5,
        /// <summary>
        /// Aliases share a base value, so a switch can take only one label per value, and ToString
        /// may print any of the equal names.
        /// </summary>
        CONNECTING = CONN_STATE_CONNECTING,
        CONNECTED = CONN_STATE_CONNECTED,
        CONNECT_FAIL = CONN_STATE_CONNECT_FAILED,
        Conn_Status_Conned = CONN_STATE_CONNECTED,
        Connecting = CONN_STATE_CONNECTING,
        DEV_CONN_STATE_CONNECTING = CONN_STATE_CONNECTING,
        DEV_CONN_STATE_DISCONNECTED = CONN_STATE_DISCONNECTED,
        DEV_CONN_STATE_DISCONNECTING = CONN_STATE_DISCONNECTING,
        DEV_STATE_CONNED = CONN_STATE_CONNECTED,
        DEV_STATE_CONNING = CONN_STATE_CONNECTING,
        DEV_STATE_DISCONN = CONN_STATE_DISCONNECTED,
        DISCONNECTED = CONN_STATE_DISCONNECTED,
        DISCONNECTING = CONN_STATE_DISCONNECTING,
        DevStateConnected = CONN_STATE_CONNECTED,
        DevStateDisconnected = CONN_STATE_DISCONNECTED,
        DisConnecting = CONN_STATE_DISCONNECTING,
        E_CONNECTING = CONN_STATE_CONNECTING,
        /// <summary>
        /// Numbering picks up after 5: DevStateRejected is 6, DevStateStreaming is 7 and
        /// IntelligentMultiScreenConnFail is 8.
        /// </summary>
        DevStateRejected = 6,
        DevStateStreaming,
        IntelligentMultiScreenConnFail
    }

        public enum DevFindStateW
        {
            FIND_STATE_LOST = 0,
            FIND_STATE_FIND
    }
 
    public delegate void OnDevConnStateChangedEvent(string devId ,DevConnStateW state);


}
