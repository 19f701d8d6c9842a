/*
 * Tracks whether any network connection is available. The one instance, created on first use,
 * reads the current state and then keeps it up to date from the system's availability-changed
 * event. While listening, getNetConnected answers from that cached flag. After Stop it asks the
 * system directly on each call, so callers get a current answer either way.
 */
using System;
using System.Net.NetworkInformation;

namespace NS_CardTools
{
    /// <summary>
    /// Keeps the machine's network availability, updated by the system's change events until
    /// Stop.
    /// </summary>
    public class CheckNetworkState
    {
        /// <summary>
        /// Created once under sm_locker by GetInstance; Stop does not clear it, so a stopped
        /// instance stays the one returned.
        /// </summary>
        private static CheckNetworkState sm_instance = null;
        private static readonly object sm_locker = new object();
        private bool m_connected;
        private bool m_listening;

        private CheckNetworkState()
        {
            m_connected = NetworkInterface.GetIsNetworkAvailable();
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            m_listening = true;
        }

        public static CheckNetworkState GetInstance()
        {
            lock (sm_locker)
            {
                if (sm_instance == null)
                {
                    sm_instance = new CheckNetworkState();
                }
                return sm_instance;
            }
        }

        public static bool getNetConnected()
        {
            CheckNetworkState state = GetInstance();
            if (!state.m_listening)
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
            return state.m_connected;
        }

        public void Stop()
        {
            if (m_listening)
            {
                NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
                m_listening = false;
            }
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            m_connected = e.IsAvailable;
        }
    }
}
