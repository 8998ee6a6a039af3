// Stands in for OpenNETCF.Desktop.Communication's CERegistry: the device's registry is the
// folder Registry/HKEY_LOCAL_MACHINE of the device folder, a folder a key, an empty file a value.
using System;
using System.IO;
using System.Linq;

namespace OpenNETCF.Desktop.Communication
{
    public class CERegistry
    {
        public static CERegistryKey LocalMachine
        {
            get { return new CERegistryKey(@"\Registry\HKEY_LOCAL_MACHINE"); }
        }
    }

    public class CERegistryKey
    {
        string devicePath;

        internal CERegistryKey(string devicePath)
        {
            this.devicePath = devicePath;
        }

        public CERegistryKey OpenSubKey(string name)
        {
            string subKey = devicePath + "\\" + name;
            return Directory.Exists(RAPI.DevicePath(subKey)) ? new CERegistryKey(subKey) : null;
        }

        public string[] GetValueNames()
        {
            return Directory.GetFiles(RAPI.DevicePath(devicePath)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
