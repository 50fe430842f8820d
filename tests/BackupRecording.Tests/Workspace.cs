/*
 * Gives each test a private folder under the temp directory. It holds a server folder, a client
 * folder, the camera list named by BVMS_CAMERAS, Camera.json and any settings files, and Dispose
 * removes it. In-process view model tests call Enter to make the folder the current directory.
 * Program tests call Run, which starts an .exe there and returns its output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

// Tests move the current directory and set BVMS_CAMERAS: none may run beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackupRecording.Tests
{
    // A working directory of the test's own. Under Mono the programs read
    // C:\ProgramData\BackupRecording\*.json as files of those literal names in it.
    public sealed class Workspace : IDisposable
    {
        /// <summary>
        /// Ids of the two cameras Camera.json selects; tests compare them with DeviceId text.
        /// </summary>
        public const string Entrance = "11111111-1111-1111-1111-111111111111";
        public const string Parking = "33333333-3333-3333-3333-333333333333";

        /// <summary>
        /// Set only by Enter, so Dispose can tell whether there is anything to undo.
        /// </summary>
        private string previousDirectory;

        public Workspace()
        {
            // Root is a property initializer, so it is set before this body runs; creating server
            // also creates Root.
            Directory.CreateDirectory(ServerDirectory);
            Directory.CreateDirectory(ClientDirectory);
            // Three cameras, not in name order, with Lobby the one Camera.json leaves out.
            File.WriteAllText(CamerasFile, "[" +
                $"{{\"Id\":\"{Parking}\",\"Name\":\"Parking\",\"NetworkAddress\":\"10.0.0.13\"}}," +
                $"{{\"Id\":\"{Entrance}\",\"Name\":\"Entrance\",\"NetworkAddress\":\"10.0.0.11\"}}," +
                "{\"Id\":\"22222222-2222-2222-2222-222222222222\",\"Name\":\"Lobby\",\"NetworkAddress\":\"10.0.0.12\"}]");
            WriteSetting("Camera.json", $"{{\"Camera\":[\"{Entrance}\",\"{Parking}\"]}}");
        }

        /// <summary>
        /// A random name, so each Workspace starts empty.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public string ServerDirectory => Path.Combine(Root, "server");
        public string ClientDirectory => Path.Combine(Root, "client");
        public string CamerasFile => Path.Combine(Root, "cameras.json");

        public void WriteSetting(string fileName, string json)
        {
            // Off Windows this part is not rooted, so the backslashes stay inside one file name in
            // Root; on Windows Path.Combine would return the absolute path alone.
            File.WriteAllText(Path.Combine(Root, @"C:\ProgramData\BackupRecording\" + fileName), json);
        }

        public void WriteConfig(string fileName, string exportFormat, string date = null, string clientDirectory = null)
        {
            // The anonymous object's member names become the JSON keys, and a null Date is written
            // as null.
            WriteSetting(fileName, JsonSerializer.Serialize(new
            {
                ServerAddress = "127.0.0.1", Port = "5390", User = "admin", Password = "secret",
                SourceName = "Daily", TargetDirectory = ServerDirectory, ExportFormat = exportFormat,
                StartTime = "08:00:00", EndTime = "17:30:00", ServerDirectory, ClientDirectory = clientDirectory ?? ClientDirectory, Date = date
            }));
        }

        // Makes this the current directory, with the stand-in's cameras, until Dispose.
        public Workspace Enter()
        {
            previousDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Root);
            // Set for this whole process, so SDK calls made by the view models find the camera
            // list.
            Environment.SetEnvironmentVariable("BVMS_CAMERAS", CamerasFile);
            return this;
        }

        // The log that the program's App.config names, beside its .exe.
        public static string LogFile(string program)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program + ".log");
        }

        // Starts the program's .exe under Mono here, standard input closed, on a
        // new log, in the locale lang if given; returns what it printed.
        public string Run(string program, string lang = null)
        {
            // Deleted first, so the log holds only this run's lines.
            File.Delete(LogFile(program));
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program)}.exe\"")
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // The child gets the camera list whether or not Enter was called.
            start.EnvironmentVariables["BVMS_CAMERAS"] = CamerasFile;
            if (lang != null)
            {
                start.EnvironmentVariables["LC_ALL"] = lang;
            }
            using (Process process = Process.Start(start))
            {
                // Closed so that any read of the console finds end of input instead of waiting.
                process.StandardInput.Close();
                // Reading starts before the wait, so a full output pipe cannot stall the child
                // until the timeout.
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                // 60000 ms is one minute; Assert.Fail throws, so nothing is returned after a kill.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    Assert.Fail(program + " did not finish within a minute.");
                }
                return output.Result;
            }
        }

        public void Dispose()
        {
            if (previousDirectory != null)
            {
                // Leaves Root before deleting it, so later tests do not run from a removed folder.
                Directory.SetCurrentDirectory(previousDirectory);
                Environment.SetEnvironmentVariable("BVMS_CAMERAS", null);
            }
            Directory.Delete(Root, true);
        }
    }
}
