namespace HwMdcClientW
{
    public enum DevConnStateW
        {
     /// <summary>
     /// Values are fixed explicitly, so they must stay in step with the numbers the native side
     /// reports; reordering or inserting members would misread states.
     /// </summary>
     CONN_STATE_CONNECTED = 0,
        CONN_STATE_CONNECTING = 1,
        CONN_STATE_CONNECT_FAILED = 2,
     CONN_STATE_DISCONNECTED=3,
    CONN_STATE_DISCONNECTING=4,
    CONN_STATE_DISCONNECT_FAILED=5
    }

        public enum DevFindStateW
        {
            FIND_STATE_LOST = 0,
            /// <summary>
            /// Implicitly 1, one past FIND_STATE_LOST.
            /// </summary>
            FIND_STATE_FIND
    }
 
    public delegate void OnDevConnStateChangedEvent(string devId ,DevConnStateW state);


}
