// Stands in for OpenNETCF.Desktop.Communication's RAPI and the cradled device: the device is
// the folder named by RAPI_DEVICE (see README.md). Nothing is run on it.
using System;
using System.IO;

namespace OpenNETCF.Desktop.Communication
{
    public delegate void RAPIConnectedHandler();

    public delegate void RAPIDisconnectedHandler();

    public class RAPI
    {
        // as with the real RAPI, the connection belongs to the process
        static int connections;

        public event RAPIConnectedHandler RAPIConnected;

        public event RAPIDisconnectedHandler RAPIDisconnected;

        static string DeviceFolder
        {
            get { return Environment.GetEnvironmentVariable("RAPI_DEVICE"); }
        }

        public bool DevicePresent
        {
            get { return Directory.Exists(DeviceFolder); }
        }

        /// <summary>
        /// waitForInit is ignored: with no device folder this throws at once, while the real
        /// Connect(true) waits for a device to be cradled.
        /// </summary>
        public void Connect(bool waitForInit)
        {
            if (!DevicePresent)
            {
                throw new InvalidOperationException("No cradled device found: RAPI_DEVICE names no folder");
            }
            connections++;
            if (RAPIConnected != null)
            {
                RAPIConnected();
            }
        }

        public void Disconnect()
        {
            connections--;
            if (RAPIDisconnected != null)
            {
                RAPIDisconnected();
            }
        }

        // the file on this machine that stands for a device path such as \Temp\app.cab
        internal static string DevicePath(string devicePath)
        {
            if (connections <= 0)
            {
                throw new InvalidOperationException("RAPI is not connected");
            }
            return Path.Combine(DeviceFolder, devicePath.TrimStart('\\').Replace('\\', '/'));
        }

        static string SystemValue(string name)
        {
            foreach (string line in File.ReadAllLines(DevicePath("system.txt")))
            {
                if (line.StartsWith(name + "="))
                {
                    return line.Substring(name.Length + 1).Trim();
                }
            }
            throw new InvalidOperationException("The device does not tell its " + name);
        }

        public void CreateProcess(string applicationName)
        {
            CreateProcess(applicationName, "");
        }

        /// <summary>
        /// Only appends the program and its trimmed arguments as one line to processes.log in the
        /// device folder, where the real call starts the program on the device.
        /// </summary>
        public void CreateProcess(string applicationName, string commandLine)
        {
            if (!DeviceFileExists(applicationName))
            {
                throw new FileNotFoundException("No such program on the device", applicationName);
            }
            File.AppendAllText(DevicePath("processes.log"), (applicationName + " " + commandLine.Trim()).Trim() + Environment.NewLine);
        }

        public void GetDeviceVersion(ref OSVERSIONINFO versionInfo)
        {
            // CabDeployer reads none of its fields: only the connection is checked
            DevicePath("");
        }

        public void GetDeviceSystemInfo(ref SYSTEM_INFO systemInfo)
        {
            systemInfo.dwProcessorType = Enum.Parse<ProcessorType>(SystemValue("ProcessorType"));
        }

        public void GetDeviceStoreInformation(ref STORE_INFORMATION storeInformation)
        {
            storeInformation.dwFreeSize = int.Parse(SystemValue("FreeSize"));
        }

        public bool DeviceFileExists(string remoteFileName)
        {
            return File.Exists(DevicePath(remoteFileName));
        }

        public void DeleteDeviceFile(string remoteFileName)
        {
            File.Delete(DevicePath(remoteFileName));
        }

        public void CopyFileToDevice(string localFileName, string remoteFileName)
        {
            File.Copy(localFileName, DevicePath(remoteFileName));
        }
    }
}
