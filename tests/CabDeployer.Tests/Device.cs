using System;
using System.Diagnostics;
using System.IO;

namespace CabDeployer.Tests
{
    // A device folder laid out in a temporary directory, and the built CabDeployer run against it.
    public sealed class Device : IDisposable
    {
        /// <summary>
        /// Relative to Root, for AddFile; the trailing slash lets callers append a subkey or value
        /// name.
        /// </summary>
        public const string CFKey = "device/Registry/HKEY_LOCAL_MACHINE/Software/Microsoft/.NETCompactFramework/";

        public readonly string Root = Directory.CreateTempSubdirectory("cabdeployer").FullName;

        public Device(string processor = "PROCESSOR_STRONGARM", int freeSize = 1 << 20)
        {
            AddFile("device/Windows/wceload.exe");
            // An empty file so that the Temp folder exists, since AddFile only creates the folders
            // of the files it writes.
            AddFile("device/Temp/.keep");
            AddFile("device/system.txt", "ProcessorType=" + processor + "\nFreeSize=" + freeSize + "\n");
        }

        public string Folder => Path.Combine(Root, "device");

        public string Log => File.Exists(Path.Combine(Folder, "processes.log")) ? File.ReadAllText(Path.Combine(Folder, "processes.log")) : "";

        public string AddFile(string path, string text = "")
        {
            string file = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        public (int ExitCode, string Output) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = Root };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CabDeployer.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            start.Environment["RAPI_DEVICE"] = Folder;
            using var process = Process.Start(start);
            // Reading all output before waiting keeps a full pipe from blocking the child process.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        public void Dispose() => Directory.Delete(Root, true);
    }
}
