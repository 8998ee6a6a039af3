/*
 * Holds a fixed table that pairs .NET Compact Framework release labels with their build number
 * strings, filled once by the static constructor.
 */
using System.Collections.Generic;

namespace Sybase.Mobile.CadDeployer
{
    class CFVersions
    {
        /// <summary>
        /// Keys are release labels and values are four-part build strings; each key must appear
        /// only once, since Dictionary.Add throws on a duplicate.
        /// </summary>
        static Dictionary<string, string> dict = null;

        /// <summary>
        /// Runs once per process, before any static member of the class is first used, so the table
        /// is complete whenever it is read.
        /// </summary>
        static CFVersions()
        {
            dict = new Dictionary<string, string>();

            dict.Add("1.0 RTM", "1.0.2268.0");
            dict.Add("1.0 SP1", "1.0.3111.0");
            dict.Add("1.0 SP2 (Recalled)", "1.0.3226.0");
            dict.Add("1.0 SP2 Beta", "1.0.3227.0");
            dict.Add("1.0 SP2 RTM", "1.0.3316.0");
            dict.Add("1.0 SP3 Beta", "1.0.4177.0");
            dict.Add("1.0 SP3 RTM", "1.0.4292.0");

            dict.Add("2.0 May CTP", "2.0.4037.0");
            dict.Add("2.0 Beta 1", "2.0.4135.0");
            dict.Add("2.0 November CTP", "2.0.4317.0");
            dict.Add("2.0 December CTP", "2.0.4278.0");
            dict.Add("2.0 Beta 2", "2.0.5056.0");
            dict.Add("2.0 RTM", "2.0.5238.0");
            dict.Add("2.0 SP1 Beta", "2.0.6103.0");
            dict.Add("2.0 SP1 RTM", "2.0.6129.0");
            dict.Add("2.0 SP2 RTM", "2.0.7045.0");

            dict.Add("3.5 Beta 1", "3.5.7066.0");
            dict.Add("3.5 Beta 2", "3.5.7121.0");
            dict.Add("3.5 RTM", "3.5.7283.0");
        }

    }
}
