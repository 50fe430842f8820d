/*
 * Runs AutoBackup and ManualBackup as separate processes in a fresh Workspace and checks the
 * folders and log they leave. A successful run must move the server's export (a Daily folder of
 * camera files plus Daily.info) into one new folder in the client directory. The failure tests
 * delete one file or folder, or point the client directory at one that takes no new folder, and
 * expect an [ERROR] line on standard output.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace BackupRecording.Tests
{
    public class BackupProgramTests
    {
        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")] // writes dates as 10.12.2026
        public void AutoBackupMovesYesterdaysExportOfTheSelectedCamerasToTheClient(string culture)
        {
            using (var workspace = new Workspace())
            {
                workspace.WriteConfig("Config.json", "MP4");

                // LC_ALL takes the POSIX form, so en-US becomes en_US.UTF-8; the expected name
                // below is formatted in that same culture.
                workspace.Run("AutoBackup", culture.Replace('-', '_') + ".UTF-8");

                // Yesterday at the config's 08:00:00 and 17:30:00 in the dd-MMM-yyyy_hh.mm.ss_tt
                // form, so 17.5 hours gives 05.30.00 with the afternoon mark.
                string Time(double hours) => DateTime.Today.AddDays(-1).AddHours(hours).ToString("dd-MMM-yyyy_hh.mm.ss_tt", new CultureInfo(culture));
                // The config says MP4, but the export file records the enum name Mp4, so the
                // program has to map the text onto ExportFormat.Mp4.
                AssertBackedUp(workspace, $"Daily_from_{Time(8)}_to_{Time(17.5)}_backup_at_", "Mp4");
                string log = File.ReadAllText(Workspace.LogFile("AutoBackup"));
                // Parking is one of the two cameras Camera.json selects, and the export step logs
                // it.
                Assert.Contains("INFO  AutoBackup.CameraExport - Parking", log);
                Assert.Contains("INFO  AutoBackup.BackupExport - Backup export recording [FINISHED]", log);
            }
        }

        [Fact]
        public void ManualBackupMovesTheExportOfTheConfiguredDateToTheClient()
        {
            using (var workspace = new Workspace())
            {
                workspace.WriteConfig("ManualBackupConfig.json", "Native", "25/11/2026");

                workspace.Run("ManualBackup");

                // Times are fixed by the config, so 08:00:00 and 17:30:00 become 08.00.00_AM and
                // 05.30.00_PM; only the day comes from its dd/MM/yyyy Date.
                string day = new DateTime(2026, 11, 25).ToString("dd-MMM-yyyy");
                AssertBackedUp(workspace, $"Daily_from_{day}_08.00.00_AM_to_{day}_05.30.00_PM_backup_at_", "Native");
                Assert.Contains("Backup export recording [FINISHED]", File.ReadAllText(Workspace.LogFile("ManualBackup")));
            }
        }

        [Theory]
        [InlineData("AutoBackup", @"C:\ProgramData\BackupRecording\Config.json", "File config is not found.")]
        [InlineData("ManualBackup", @"C:\ProgramData\BackupRecording\ManualBackupConfig.json", "File config for Manual Backup Recording is not found.")]
        [InlineData("AutoBackup", "server", "Directory or Path Folder {0} is not found.")]
        [InlineData("ManualBackup", "client", "Directory or Path Folder {0} is not found.")]
        [InlineData("AutoBackup", @"C:\ProgramData\BackupRecording\Camera.json", "Could not find file")]
        [InlineData("ManualBackup", "cameras.json", "No BVMS server answers at 127.0.0.1:5390.")]
        public void ProgramsEndInAnErrorLineWhenSomethingIsMissing(string program, string missing, string message)
        {
            using (var workspace = new Workspace())
            {
                workspace.WriteConfig("Config.json", "MP4");
                workspace.WriteConfig("ManualBackupConfig.json", "MP4", "25/11/2026");
                // Off Windows a name like C:\ProgramData\BackupRecording\Config.json is not
                // rooted, so Path.Combine keeps it as one file name in Root, the name WriteSetting
                // wrote.
                string path = Path.Combine(workspace.Root, missing);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                // A folder is already gone by now, and File.Delete ignores a path that does not
                // exist, so both kinds of entry go through these two steps.
                File.Delete(path);

                string output = workspace.Run(program);

                // Messages with {0} get the deleted path, and the others pass through
                // string.Format unchanged; the cameras.json case shows the server as
                // ServerAddress:Port.
                Assert.Contains("[ERROR]: " + string.Format(message, path), output);
                // Nothing may reach the client, whether its folder was the one deleted or is still
                // there and empty.
                Assert.False(Directory.Exists(workspace.ClientDirectory) && Directory.EnumerateFileSystemEntries(workspace.ClientDirectory).Any());
            }
        }

        [Theory]
        [InlineData("AutoBackup", "Config.json", null)]
        [InlineData("ManualBackup", "ManualBackupConfig.json", "25/11/2026")]
        public void ProgramsEndInAnErrorLineWhenTheBackupCannotBeWritten(string program, string config, string date)
        {
            using (var workspace = new Workspace())
            {
                // A client directory that takes no new folder, even from root.
                workspace.WriteConfig(config, "MP4", date, "/proc");

                string output = workspace.Run(program);

                Assert.Contains("[ERROR]: An error occurred: ", output);
                // The same failure must also reach the log, through a logger named after the
                // program's Program class.
                Assert.Contains("ERROR " + program + ".Program - An error occurred: ", File.ReadAllText(Workspace.LogFile(program)));
            }
        }

        private static void AssertBackedUp(Workspace workspace, string namePrefix, string format)
        {
            // Assert.Single fails on no backup folder and on several.
            string backup = Assert.Single(Directory.GetDirectories(workspace.ClientDirectory));
            Assert.StartsWith(namePrefix, Path.GetFileName(backup));
            Assert.True(File.Exists(Path.Combine(backup, "Daily.info")));
            // Sorted so the check does not depend on enumeration order; Lobby, absent from
            // Camera.json, must not be exported.
            string[] cameras = Directory.GetFiles(Path.Combine(backup, "Daily")).Select(Path.GetFileName).OrderBy(name => name).ToArray();
            Assert.Equal(new[] { "Entrance", "Parking" }, cameras);
            Assert.Contains("ExportFormat: " + format, File.ReadAllText(Path.Combine(backup, "Daily", "Entrance")));
            // An empty server directory shows that the export was moved, not copied.
            Assert.Empty(Directory.GetFileSystemEntries(workspace.ServerDirectory));
        }
    }
}
