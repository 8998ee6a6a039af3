using System.IO;
using Xunit;

namespace CabDeployer.Tests
{
    // One test a command of Program.Main, and the rules its jobs rest on.
    public class JobTests
    {
        const string CF35 = ".NET Compact Framework 3.5";
        /// <summary>
        /// Ends in a space: each logged line is this prefix, then "/silent " for CF CABs, then the
        /// CAB's device path.
        /// </summary>
        const string Wceload = @"\Windows\wceload.exe /delete 1 ";

        [Theory]
        [InlineData(true, 0, "Found a cradled and Microsoft ActiveSync connected device")]
        [InlineData(false, 255, "No cradled and Microsoft ActiveSync connected devices found")]
        public void TestForConnectedDevice(bool cradled, int exitCode, string message)
        {
            using var device = new Device();
            if (!cradled)
            {
                // With the folder gone, DevicePresent is false.
                Directory.Delete(device.Folder, true);
            }
            // Expected output ends in a bare "\n", so these tests assume a platform whose newline
            // is "\n".
            Assert.Equal((exitCode, message + "\n"), device.Run("testForConnectedDevice"));
        }

        [Fact]
        public void ScanCERegistryWritesTheCFBuildNumbers()
        {
            using var device = new Device();
            device.AddFile(Device.CFKey + "3.5.7283.0");
            device.AddFile(Device.CFKey + "2.0.7045.0");
            Assert.Equal(0, device.Run("scanCERegistry", "builds.out").ExitCode);
            // The builds were added 3.5 first. They come back in ordinal order because the stub
            // registry sorts value names.
            Assert.Equal(new[] { "2.0.7045.0", "3.5.7283.0" }, File.ReadAllLines(Path.Combine(device.Root, "builds.out")));
        }

        /// <summary>
        /// A 2.0 build does not satisfy a request for 3.5. A 1.0 request is reported missing even
        /// when its build is present.
        /// </summary>
        [Theory]
        [InlineData(CF35, "3.5.7283.0", 0, " is found on the target device.")]
        [InlineData(CF35, "2.0.7045.0", 255, " is not found on the target device.")]
        [InlineData(CF35, null, 255, " is not found on the target device.")]
        [InlineData(".NET Compact Framework 1.0", "1.0.4292.0", 255, " is not found on the target device.")]
        public void IsCFVersionFound(string cfVersion, string build, int exitCode, string message)
        {
            using var device = new Device();
            if (build != null)
            {
                device.AddFile(Device.CFKey + build);
            }
            Assert.Equal((exitCode, cfVersion + message + "\n"), device.Run("isCFVersionFound", cfVersion));
        }

        /// <summary>
        /// Platforms with "Windows Mobile" or "Pocket PC" map to "wm" and Windows CE to "wce"
        /// ("wce5" for CF 2.0). StrongARM maps to armv4i, ARM920 to armv4, SH4 to sh4, MIPS R4000
        /// to mipsiv and Intel 386 to x86.
        /// </summary>
        [Theory]
        [InlineData(CF35, "Windows Mobile 5.0 Pocket PC", "PROCESSOR_STRONGARM", "NETCFv35.wm.armv4i.cab")]
        [InlineData(".NET Compact Framework 2.0", "Windows CE", "PROCESSOR_INTEL_386", "NETCFv2.wce5.x86.cab")]
        [InlineData(CF35, "Windows CE", "PROCESSOR_SHx_SH4", "NETCFv35.wce.sh4.cab")]
        [InlineData(CF35, "Windows Mobile 6.0 Professional", "PROCESSOR_MIPS_R4000", "NETCFv35.wm.mipsiv.cab")]
        [InlineData(".NET Compact Framework 2.0", "Pocket PC 2003", "PROCESSOR_ARM920", "NETCFv2.wm.armv4.cab")]
        public void DeployCFCABDeploysTheCABOfTheDevice(string cfVersion, string platform, string processor, string cab)
        {
            using var device = new Device(processor);
            device.AddFile("cabs/other.cab");
            // The CAB sits two folders deep beside an unrelated CAB, so the search must go into
            // subfolders and pick by name.
            string cabFile = device.AddFile("cabs/WindowsCE/sub/" + cab);
            var (exitCode, output) = device.Run("deployCFCAB", @"\Temp", cfVersion, platform, "cabs", "1", "1");
            Assert.Equal(0, exitCode);
            Assert.Contains("Finished deploying " + cabFile, output);
            Assert.Equal(Wceload + @"/silent \Temp\" + cab + "\n", device.Log);
            // The CAB is copied to the device and deleted again after wceload runs.
            Assert.False(File.Exists(Path.Combine(device.Folder, "Temp", cab)));
        }

        [Fact]
        public void DeployCFCABFallsBackOnTheDefaultCAB()
        {
            using var device = new Device();
            // Only the armv4 CAB exists, so the armv4i CAB the device asks for is missing. The
            // test pins the warning and the cabs\WindowsCE path printed for it, not the exit code.
            device.AddFile("cabs/NETCFv35.wm.armv4.cab");
            var (_, output) = device.Run("deployCFCAB", @"\Temp", CF35, "Windows Mobile 5.0 Pocket PC", "cabs", "1", "1");
            Assert.Contains("Warning: could not locate file NETCFv35.wm.armv4i.cab under specified directory", output);
            Assert.Contains(@"Deploying cabs\WindowsCE\NETCFv35.wm.armv4i.cab to target device", output);
        }

        [Fact]
        public void DeployCFCABDeploysNothingWhenTheCFIsThere()
        {
            using var device = new Device();
            device.AddFile(Device.CFKey + "3.5.7283.0");
            device.AddFile("cabs/NETCFv35.wm.armv4i.cab");
            // With the CF already present, nothing is printed, copied or run.
            Assert.Equal((0, ""), device.Run("deployCFCAB", @"\Temp", CF35, "Windows Mobile 5.0 Pocket PC", "cabs", "1", "1"));
            Assert.Equal("", device.Log);
        }

        [Fact]
        public void DeployAppCAB()
        {
            using var device = new Device();
            device.AddFile("app.cab", "cab");
            var (exitCode, output) = device.Run("deployAppCAB", "app.cab", @"\Temp", "1", "0");
            Assert.Equal(0, exitCode);
            Assert.Contains("Finished deploying app.cab", output);
            Assert.Equal(Wceload + @"\Temp\app.cab" + "\n", device.Log);
        }

        [Theory]
        [InlineData(5, "1", "Insufficient space in target device!")]
        [InlineData(1 << 20, "0", "Specified timeout has been reached!")]
        public void DeployAppCABFails(int freeSize, string timeout, string message)
        {
            using var device = new Device(freeSize: freeSize);
            device.AddFile("app.cab", "cab");
            var (exitCode, output) = device.Run("deployAppCAB", "app.cab", @"\Temp", timeout, "0");
            Assert.Equal(255, exitCode);
            // The failure message must be the last line printed.
            Assert.EndsWith("\n" + message + "\n", output);
        }

        [Fact]
        public void DeployCABDeploysTheCFAndTheApp()
        {
            using var device = new Device();
            device.AddFile("cabs/NETCFv35.wm.armv4i.cab");
            device.AddFile("app.cab");
            var (exitCode, _) = device.Run("deployCAB", "app.cab", @"\Temp", CF35, "Windows Mobile 5.0 Pocket PC", "cabs", "1");
            Assert.Equal(0, exitCode);
            // The CF CAB is installed before the application CAB.
            Assert.Equal(Wceload + @"\Temp\NETCFv35.wm.armv4i.cab" + "\n" + Wceload + @"\Temp\app.cab" + "\n", device.Log);
        }

        [Theory]
        [InlineData(true, 0, "")]
        [InlineData(false, 255, @"Failed launching \Program Files\Demo.exe")]
        public void LaunchApp(bool onDevice, int exitCode, string message)
        {
            using var device = new Device();
            if (onDevice)
            {
                device.AddFile("device/Program Files/Demo.exe");
            }
            var (code, output) = device.Run("launchApp", @"\Program Files\Demo.exe");
            Assert.Equal(exitCode, code);
            Assert.Contains(message, output);
            // A missing program leaves the process log empty.
            Assert.Equal(onDevice ? @"\Program Files\Demo.exe" + "\n" : "", device.Log);
        }

        [Fact]
        public void UnknownCommandPrintsUsage()
        {
            using var device = new Device();
            // Too few arguments for a command print the usage and still exit with 0.
            var (exitCode, output) = device.Run("deployCAB", "too few");
            Assert.Equal(0, exitCode);
            Assert.StartsWith("usage testForConnectedDevice\n", output);
            Assert.Contains("usage launchApp", output);
        }
    }
}
