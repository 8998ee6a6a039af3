/*
 * Starts a program on the connected device: Launch opens a fresh RAPI connection, asks the device
 * to create the process named by AppToBeLaunched, and then closes the connection again.
 */
using OpenNETCF.Desktop.Communication;

namespace Sybase.Mobile.CadDeployer
{
    class AppLauncher
    {
        RAPI m_rapi;

        string appToBeLaunched;

        public string AppToBeLaunched
        {
            get { return appToBeLaunched; }
            set { appToBeLaunched = value; }
        }

        void m_rapi_RAPIConnected()
        {
        }

        void m_rapi_RAPIDisconnected()
        {
        }

        /// <summary>
        /// Disconnect sits in finally, so the connection is closed even when CreateProcess throws;
        /// the exception still reaches the caller.
        /// </summary>
        public void Launch()
        {
            m_rapi = new RAPI();
            m_rapi.RAPIConnected += new RAPIConnectedHandler(m_rapi_RAPIConnected);
            m_rapi.RAPIDisconnected += new RAPIDisconnectedHandler(m_rapi_RAPIDisconnected);
            m_rapi.Connect(true);
            try
            {
                m_rapi.CreateProcess(appToBeLaunched);
            }
            finally
            {
                m_rapi.Disconnect();
            }
        }
    }
}
