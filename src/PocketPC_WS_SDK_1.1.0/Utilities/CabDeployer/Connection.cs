/*
 * Reports whether a device is present by reading DevicePresent on a new RAPI object, without
 * calling Connect.
 */
using OpenNETCF.Desktop.Communication;

namespace Sybase.Mobile.CadDeployer
{
    class Connection
    {
        RAPI m_rapi;

        public bool TestConnection()
        { 
            m_rapi = new RAPI();
            return m_rapi.DevicePresent;
        }
    }
}
