/*
 * Reads the device registry over RAPI to learn which .NET Compact Framework builds are installed.
 * GetBuildNumbers lists the value names under the framework key, and
 * IsCFVersionFoundOnTargetDevice tests them for a version prefix. The two instance methods wrap
 * these calls in their own connect and disconnect.
 */
using System;
using OpenNETCF.Desktop.Communication;
using System.IO;

namespace Sybase.Mobile.CadDeployer
{
    class RegistryReader
    {
        RAPI m_rapi;

        string output;

        public string Output
        {
            get { return output; }
            set { output = value; }
        }

        string cfVersion;

        public string CFVersion
        {
            get { return cfVersion; }
            set { cfVersion = value; }
        }

        void m_rapi_RAPIConnected()
        {
        }

        void m_rapi_RAPIDisconnected()
        {
        }

        public bool IsCFVersionFound()
        {
            this.m_rapi = new RAPI();
            this.m_rapi.RAPIConnected += new RAPIConnectedHandler(m_rapi_RAPIConnected);
            this.m_rapi.RAPIDisconnected += new RAPIDisconnectedHandler(m_rapi_RAPIDisconnected);
            this.m_rapi.Connect(true);

            bool found = IsCFVersionFoundOnTargetDevice(this.cfVersion);

            this.m_rapi.Disconnect();

            return found;
        }

        public void DumpBuildNumbersToFile()
        {
            this.m_rapi = new RAPI();
            this.m_rapi.RAPIConnected += new RAPIConnectedHandler(m_rapi_RAPIConnected);
            this.m_rapi.RAPIDisconnected += new RAPIDisconnectedHandler(m_rapi_RAPIDisconnected);
            this.m_rapi.Connect(true);

            string[] names = GetBuildNumbers();

            // FileMode.Create overwrites any existing output file; each build name goes on its own
            // line.
            StreamWriter sw = new StreamWriter(new FileStream(this.output, FileMode.Create));

            for (int i = 0; i < names.Length; i++)
            {
                sw.WriteLine(names[i]);
            }
            sw.Flush();
            sw.Close();

            this.m_rapi.Disconnect();
        }

        /// <summary>
        /// Returns the value names of HKLM\Software\Microsoft\.NETCompactFramework on the device,
        /// or an empty array when the key is absent, so callers see no builds rather than null.
        /// </summary>
        public static string[] GetBuildNumbers()
        {
            CERegistryKey ceLocal = CERegistry.LocalMachine;

            CERegistryKey dotNETCF = ceLocal.OpenSubKey(@"Software\Microsoft\.NETCompactFramework");

            if (dotNETCF == null)
            {
                return new string[0];
            }

            return dotNETCF.GetValueNames();
        }

        /// <summary>
        /// Maps the two known labels to the prefixes 3.5. and 2.0. and returns true on the first
        /// value name with that prefix, such as 3.5.7283.0. Any other label leaves the prefix null
        /// and yields false; a null label throws NullReferenceException.
        /// </summary>
        public static bool IsCFVersionFoundOnTargetDevice(string cfVersion)
        {
            string[] names = GetBuildNumbers();

            string cfPrefix = null;
            if (cfVersion.Equals(".NET Compact Framework 3.5"))
            {
                cfPrefix = "3.5.";
            }
            else if (cfVersion.Equals(".NET Compact Framework 2.0"))
            {
                cfPrefix = "2.0.";
            }

            bool found = false;

            for (int i = 0; i < names.Length; i++)
            {
                if (cfPrefix != null && names[i].StartsWith(cfPrefix))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }
    }
}
