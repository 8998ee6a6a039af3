/*
 * Command-line entry point that picks one action from the first argument and the exact argument
 * count. It runs that action against the device through Connection, RegistryReader, Deployer or
 * AppLauncher. Failure is reported by printing a message and setting the exit code to -1. An
 * unrecognized command or a wrong argument count prints the usage lines and leaves the exit code
 * at 0.
 */
using System;

namespace Sybase.Mobile.CadDeployer
{
    class Program
    {
        /// <summary>
        /// In the deploy examples, the number before the last argument is the timeout in minutes,
        /// and the final 1 turns on silent installation.
        /// </summary>
        static void PrintUsage() 
        {
            Console.WriteLine("usage testForConnectedDevice");
            Console.WriteLine("usage scanCERegistry C:\\test.out");
            Console.WriteLine("usage isCFVersionFound \".NET Compact Framework 3.5\"");
            Console.WriteLine("usage deployCFCAB \"\\Temp\" \".NET Compact Framework 3.5\" \"Windows Mobile 5.0 Pocket PC\" \"C:\\Program Files\\Microsoft.NET\\SDK\\CompactFramework\\v3.5\\\" 2 1");
            Console.WriteLine("usage deployAppCAB C:\\SmartDeviceCab1.CAB \"\\Temp\" 2 1");
            Console.WriteLine("usage launchApp \"\\Program Files\\SmartDeviceProjectDemo\\SmartDeviceProjectDemo.exe\"");
        }

        static void Main(string[] args)
        {
            if (args.Length == 1 && args[0].Equals("testForConnectedDevice"))
            {
                Connection conn = new Connection();
                if (conn.TestConnection())
                {
                    Console.WriteLine("Found a cradled and Microsoft ActiveSync connected device");
                }
                else
                {
                    Console.WriteLine("No cradled and Microsoft ActiveSync connected devices found");
                    Environment.ExitCode = -1;
                }
            }
            else if (args.Length == 2 && args[0].Equals("scanCERegistry"))
            {
                RegistryReader rr = new RegistryReader();
                // args[1] is the desktop file that receives one build number per line; if it
                // already exists, it is overwritten.
                rr.Output = args[1];
                rr.DumpBuildNumbersToFile();
            }
            else if (args.Length == 2 && args[0].Equals("isCFVersionFound"))
            {
                RegistryReader rr = new RegistryReader();
                rr.CFVersion = args[1];
                // The exit code is 0 when the device registry lists a build with the matching
                // version prefix, and -1 otherwise.
                if (rr.IsCFVersionFound())
                {
                    Console.WriteLine(args[1] + " is found on the target device.");
                    Environment.ExitCode = 0;
                }
                else
                {
                    Console.WriteLine(args[1] + " is not found on the target device.");
                    Environment.ExitCode = -1;
                }
            }
            else if (args.Length == 7 && args[0].Equals("deployCAB"))
            {
                // deployCAB installs the framework CAB if needed and then the application CAB;
                // args[6] is the timeout in minutes, and silent mode stays off because no argument
                // sets it.
                try
                {
                    Deployer d = new Deployer();
                    d.FileToBeDeployed = args[1];
                    d.TempDeviceLocation = args[2];
                    d.CFVersion = args[3];
                    d.TargetPlatform = args[4];
                    d.CFCabLocation = args[5];
                    // Int16.Parse throws on non-numeric or out-of-range text; the catch below
                    // turns that into a printed message and exit code -1 before any connection is
                    // made.
                    d.Timeout = Int16.Parse(args[6]);
                    d.ConnectRAPI();
                    d.Deploy();
                    d.DisconnectRAPI();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Environment.ExitCode = -1;
                }
            }
            else if (args.Length == 7 && args[0].Equals("deployCFCAB"))
            {
                try
                {
                    // deployCFCAB takes the device folder, version label, platform, local
                    // framework folder, timeout in minutes and silent flag.
                    Deployer d = new Deployer();
                    d.TempDeviceLocation = args[1];
                    d.CFVersion = args[2];
                    d.TargetPlatform = args[3];
                    d.CFCabLocation = args[4];
                    d.Timeout = Int16.Parse(args[5]);
                    // Only the exact text 1 enables silent installation; anything else, including
                    // true, leaves it off.
                    d.IsSilentDeployment = args[6].Equals("1") ? true : false;
                    d.ConnectRAPI();
                    d.DeployCFCAB();
                    d.DisconnectRAPI();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Environment.ExitCode = -1;
                }
            }
            else if (args.Length == 5 && args[0].Equals("deployAppCAB"))
            {
                try
                {
                    // deployAppCAB takes the local CAB, device folder, timeout in minutes and
                    // silent flag, and performs no registry check.
                    Deployer d = new Deployer();
                    d.FileToBeDeployed = args[1];
                    d.TempDeviceLocation = args[2];
                    d.Timeout = Int16.Parse(args[3]);
                    d.IsSilentDeployment = args[4].Equals("1") ? true : false;
                    d.ConnectRAPI();
                    d.DeployAppCAB();
                    d.DisconnectRAPI();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Environment.ExitCode = -1;
                }
            }
            else if (args.Length == 2 && args[0].Equals("launchApp"))
            {
                try
                {
                    Console.WriteLine("Launching {0}", args[1]);
                    AppLauncher al = new AppLauncher();
                    al.AppToBeLaunched = args[1];
                    al.Launch();
                }
                catch (Exception ex)
                {
                    // Unlike the deploy commands, a failure here prints the stack trace rather
                    // than the message.
                    Console.WriteLine(ex.StackTrace);
                    Console.WriteLine("Failed launching {0}", args[1]);
                    Environment.ExitCode = -1;
                }
            }
            else
            {
                PrintUsage();
            }
        }
    }
}
