/*
 * Exception type the deployment code throws for failures such as lack of device space or a
 * timeout.
 */
using System;

namespace Sybase.Mobile.CadDeployer
{
    class CabException : Exception
    {
        public CabException(string msg) : base(msg)
        { }

        public CabException(string msg, Exception ex) : base(msg, ex)
        { }
    }
}
