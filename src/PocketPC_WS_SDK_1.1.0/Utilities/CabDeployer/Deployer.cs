/*
 * Copies CAB files from the desktop to a connected device over RAPI and installs them with
 * wceload. Callers set the properties, call ConnectRAPI, then Deploy, DeployCFCAB or DeployAppCAB,
 * and finally DisconnectRAPI; m_rapi is shared by all of these and is null until ConnectRAPI runs.
 * DeployCFCAB first checks the device registry through RegistryReader. Only when the framework is
 * absent does it build a CAB name from version, platform and processor and search CFCabLocation
 * for it. Both paths end in DeployFile, which copies the CAB, starts the installer and waits for
 * the CAB to disappear.
 */
using System;
using System.Text;
using OpenNETCF.Desktop.Communication;
using System.IO;
using System.Threading;

namespace Sybase.Mobile.CadDeployer
{
    class Deployer
    {
        RAPI m_rapi;
        string fileToBeDeployed;
        /// <summary>
        /// Milliseconds; this 90-second default applies only if the Timeout setter is never called.
        /// </summary>
        int timeout = 90000;
        string targetPlatform;
        public string FileToBeDeployed
        {
            get { return fileToBeDeployed; }
            set { fileToBeDeployed = value; }
        }

        string tempDeviceLocation;

        public string TempDeviceLocation
        {
            get { return tempDeviceLocation; }
            set { tempDeviceLocation = value; }
        }

        string cfVersion;

        public string CFVersion
        {
            get { return cfVersion; }
            set { cfVersion = value; }
        }

        public string TargetPlatform
        {
            get { return targetPlatform; }
            set { targetPlatform = value; }
        }
        string cfCabLocation;

        public string CFCabLocation
        {
            get { return cfCabLocation; }
            set { cfCabLocation = value; }
        }

        /// <summary>
        /// Set in minutes but stored and read back in milliseconds: setting 2 makes the getter
        /// return 120000. The largest Int16 input, 32767, gives 1966020000, which still fits in an
        /// int.
        /// </summary>
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value * 60000; }
        }

        bool isSilentDeployment;

        public bool IsSilentDeployment
        {
            get { return isSilentDeployment; }
            set { isSilentDeployment = value; }
        }

        void m_rapi_RAPIConnected()
        {
        }

        void m_rapi_RAPIDisconnected()
        {
        }

        /// <summary>
        /// Depth-first search for the first file matching fileName, which GetFiles treats as a
        /// pattern. Files in the current directory win over any subdirectory, and subdirectories
        /// are tried in the order GetDirectories returns. An empty string means there is no match
        /// anywhere below dirInfo.
        /// </summary>
        private static string FindFile(DirectoryInfo dirInfo, string fileName)
        {
            string result = "";

            FileInfo[] fileInfo = dirInfo.GetFiles(fileName);

            if (fileInfo.Length > 0)
            {
                return fileInfo[0].FullName;
            }

            DirectoryInfo[] subDirInfo = dirInfo.GetDirectories();

            if (subDirInfo.Length > 0)
            {
                foreach (DirectoryInfo subSubDirInfo in subDirInfo)
                {
                    result = FindFile(subSubDirInfo, fileName);

                    if (result.Length > 0)
                    {
                        return result;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Builds the framework CAB file name from cfVersion, targetPlatform and the device
        /// processor read over RAPI, then looks it up under cfCabLocation. Example: version 3.5,
        /// platform Windows Mobile 5.0 Pocket PC and an ARM920 processor give
        /// NETCFv35.wm.armv4.cab.
        /// </summary>
        private string LocateRightCFCab() 
        {
            SYSTEM_INFO pSystemInfo = new SYSTEM_INFO();
            OSVERSIONINFO pVersionInfo = new OSVERSIONINFO();


            this.m_rapi.GetDeviceVersion(ref pVersionInfo);
            this.m_rapi.GetDeviceSystemInfo(ref pSystemInfo);

            StringBuilder cabFile = new StringBuilder();

            cabFile.Append("NETCF");
            
            // Only the exact 3.5 and 2.0 labels add a version segment; any other label adds none,
            // and a null cfVersion throws NullReferenceException here.
            if (this.cfVersion.Equals(".NET Compact Framework 3.5"))
            {
                cabFile.Append("v35.");
            }
            else if (this.cfVersion.Equals(".NET Compact Framework 2.0"))
            {
                cabFile.Append("v2.");
            }

            // The Windows Mobile 5.0 and 6.0 names and any unmatched platform string get wm.;
            // Windows CE gets wce. for 3.5, wce5. for 2.0, and nothing for other labels.
            if (this.targetPlatform.Equals("Windows Mobile 5.0 Pocket PC") 
                || this.targetPlatform.Equals("Windows Mobile 5.0 Smartphone")
                || this.targetPlatform.Equals("Windows Mobile 6.0 Standard")
                || this.targetPlatform.Equals("Windows Mobile 6.0 Professional"))
            {
                cabFile.Append("wm.");
            }
            else if (targetPlatform.Equals("Windows CE"))
            {
                if (cfVersion.Equals(".NET Compact Framework 3.5"))
                {
                    cabFile.Append("wce.");
                }
                else if (cfVersion.Equals(".NET Compact Framework 2.0"))
                {
                    cabFile.Append("wce5.");
                }
            }
            else
            {
                cabFile.Append("wm.");
            }

            // Maps the device processor to an architecture segment; a processor type with no case
            // adds nothing, giving a name such as NETCFv35.wm.cab.
            switch (pSystemInfo.dwProcessorType)
            {
                case ProcessorType.PROCESSOR_SHx_SH3:
                case ProcessorType.PROCESSOR_SHx_SH4:
                case ProcessorType.PROCESSOR_HITACHI_SH3:
                case ProcessorType.PROCESSOR_HITACHI_SH3E:
                case ProcessorType.PROCESSOR_HITACHI_SH4:
                    cabFile.Append("sh4.");
                    break;
                case ProcessorType.PROCESSOR_INTEL_386:
                case ProcessorType.PROCESSOR_INTEL_486:
                case ProcessorType.PROCESSOR_INTEL_PENTIUM:
                case ProcessorType.PROCESSOR_INTEL_PENTIUMII:
                case ProcessorType.PROCESSOR_INTEL_IA64:
                    cabFile.Append("x86.");
                    break;
                case ProcessorType.PROCESSOR_MIPS_R4000:
                    cabFile.Append("mipsiv.");
                    break;
                case ProcessorType.PROCESSOR_ARM920:
                case ProcessorType.PROCESSOR_ARM720:
                case ProcessorType.PROCESSOR_ARM820:
                case ProcessorType.PROCESSOR_ARM_7TDMI:
                case ProcessorType.PROCESSOR_ALPHA_21064:
                    cabFile.Append("armv4.");
                    break;
                case ProcessorType.PROCESSOR_MOTOROLA_821:
                case ProcessorType.PROCESSOR_STRONGARM:
                case ProcessorType.PROCESSOR_PPC_403:
                case ProcessorType.PROCESSOR_PPC_601:
                case ProcessorType.PROCESSOR_PPC_603:
                case ProcessorType.PROCESSOR_PPC_604:
                case ProcessorType.PROCESSOR_PPC_620:
                    cabFile.Append("armv4i.");
                    break;
            }

            cabFile.Append("cab");

            // in order to avoid unnecssary long wait time, check the existence of the file
            string result = FindFile(new DirectoryInfo(cfCabLocation), cabFile.ToString());

            // When the search finds nothing, a fixed armv4i path under cfCabLocation is
            // substituted; for labels other than 3.5 and 2.0, the empty result is returned.
            if (result.Length == 0)
            {
                Console.WriteLine("Warning: could not locate file {0} under specified directory, will continue using default file.", cabFile.ToString());
                if (cfVersion.Equals(".NET Compact Framework 3.5"))
                {
                    result = cfCabLocation + "\\WindowsCE\\NETCFv35.wm.armv4i.cab";
                }
                else if (cfVersion.Equals(".NET Compact Framework 2.0"))
                {
                    result = cfCabLocation + "\\WindowsCE\\wce500\\armv4i\\NETCFv2.wm.armv4i.cab"; 
                }
            }

            return result;
        }

        /// <summary>
        /// Returns without doing anything when the device registry already lists a build of
        /// cfVersion. Otherwise it locates the matching CAB, installs it through DeployFile and
        /// prints the elapsed seconds. ConnectRAPI must run first, because LocateRightCFCab and
        /// DeployFile use m_rapi.
        /// </summary>
        public void DeployCFCAB()
        {
            if (!RegistryReader.IsCFVersionFoundOnTargetDevice(cfVersion))
            {
                DateTime before = DateTime.Now;

                string cfCabFileToBeDeployed = LocateRightCFCab();

                Console.WriteLine("Deploying {0} to target device", cfCabFileToBeDeployed);

                FileInfo fi = new FileInfo(cfCabFileToBeDeployed);

                // The device path is the folder plus the CAB's file name; for example, \Temp and
                // NETCFv35.wm.armv4i.cab give \Temp\NETCFv35.wm.armv4i.cab.
                Deployer.DeployFile(m_rapi, cfCabFileToBeDeployed, tempDeviceLocation + "\\" + fi.Name, this.timeout, this.isSilentDeployment);

                DateTime after = DateTime.Now;
                TimeSpan ts = after - before;

                Console.WriteLine("Finished deploying {0}, time used: {1} seconds", cfCabFileToBeDeployed, ts.TotalSeconds);
            }
        }

        /// <summary>
        /// Installs FileToBeDeployed the same way but with no registry check, so it copies and
        /// installs on every call.
        /// </summary>
        public void DeployAppCAB()
        {
            DateTime before = DateTime.Now;

            Console.WriteLine("Deploying {0} to target device", fileToBeDeployed);

            FileInfo fi = new FileInfo(fileToBeDeployed);

            Deployer.DeployFile(m_rapi, fileToBeDeployed, tempDeviceLocation + "\\" + fi.Name, this.timeout, this.isSilentDeployment);

            DateTime after = DateTime.Now;
            TimeSpan ts = after - before;

            Console.WriteLine("Finished deploying {0}, time used: {1} seconds", fileToBeDeployed, ts.TotalSeconds);

        }

        /// <summary>
        /// The framework goes first, then the application CAB; if DeployCFCAB throws, the
        /// application CAB is not deployed.
        /// </summary>
        public void Deploy()
        {
            DeployCFCAB();

            DeployAppCAB();
        }

        /// <summary>
        /// Each call replaces m_rapi with a new RAPI object, and DisconnectRAPI later closes that
        /// same object.
        /// </summary>
        public void ConnectRAPI()
        {
            this.m_rapi = new RAPI();
            this.m_rapi.RAPIConnected += new RAPIConnectedHandler(m_rapi_RAPIConnected);
            this.m_rapi.RAPIDisconnected += new RAPIDisconnectedHandler(m_rapi_RAPIDisconnected);
            this.m_rapi.Connect(true);
        }

        public void DisconnectRAPI() 
        {
            this.m_rapi.Disconnect();
        }

        /// <summary>
        /// Copies one file to tempDeviceLocation on the device, runs wceload on it, then polls
        /// until the file is gone or timeout milliseconds pass. Throws CabException when space is
        /// short or the wait times out.
        /// </summary>
        private static void DeployFile(RAPI rapi, string fileToBeDeployed, string tempDeviceLocation, int timeout, bool isSilentDeployment)
        {
            // Any leftover file at the target path is removed first; a failed delete is ignored
            // and the copy goes ahead.
            if (rapi.DeviceFileExists(tempDeviceLocation))
            {
                try
                {
                    rapi.DeleteDeviceFile(tempDeviceLocation);
                }
                catch (Exception)
                { }
            }

            STORE_INFORMATION si = new STORE_INFORMATION();
            rapi.GetDeviceStoreInformation(ref si);

            FileInfo fiToBeDeployed = new FileInfo(fileToBeDeployed);
            // The file must fit in half of the store's free space: with 10 MB free, a 6 MB CAB is
            // rejected before any copying.
            if (fiToBeDeployed.Length > (si.dwFreeSize / 2))
            {
                throw new CabException("Insufficient space in target device!");
            }

            rapi.CopyFileToDevice(fileToBeDeployed, tempDeviceLocation);

            string wceLoadLocation = @"\Windows\wceload.exe";
            // The arguments are /delete 1, then /silent when requested, then the CAB path, for
            // example /delete 1 /silent \Temp\app.cab.
            string wceLoadParam = " /delete 1 ";

            if (isSilentDeployment)
            {
                wceLoadParam += "/silent ";
            }

            wceLoadParam += tempDeviceLocation;

            rapi.CreateProcess(wceLoadLocation, wceLoadParam);
            // The CAB's disappearance is taken as the end of installation. While the file exists,
            // the loop waits one second, counts 1000 ms and tries to delete it, ignoring failures.
            // With the default 90000 ms, that allows at most 90 checks.
            int elapsedTime = 0;
            while (elapsedTime < timeout)
            {
                if (rapi.DeviceFileExists(tempDeviceLocation))
                {
                    Thread.Sleep(1000);
                    elapsedTime += 1000;
                    try
                    {
                        rapi.DeleteDeviceFile(tempDeviceLocation);
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    break;
                }
            }

            // Reached whenever the loop runs out of time; a timeout of zero or less skips the loop
            // entirely and throws right after wceload starts.
            if (elapsedTime >= timeout)
            {
                throw new CabException("Specified timeout has been reached!");
            }
        }
    }
}
