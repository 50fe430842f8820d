/*
 * Entry point: configures log4net, loads the settings from a fixed JSON path, and checks that the
 * server and client directories exist. It then runs the export and backup by constructing
 * CameraExport. Any exception, including ones from the export, is printed and logged, and either
 * way the console waits for Enter before closing.
 */
using log4net;
using System;
using System.IO;
using System.Text.Json;

namespace ManualBackup
{
    public class Program
    {
        public static readonly log4net.ILog log = LogManager.GetLogger(typeof(Program));

        static void Main()
        {
            log4net.Config.XmlConfigurator.Configure();
            Console.Title = "Backup Recording Manual";
            Console.WriteLine("BVMS Backup Recording [Version 1.0.0.1]\r\n(c) PT Sample Vendor. All rights reserved.");
            Console.WriteLine("");
            Console.WriteLine("===================== START =====================");
            log.Info("Start Program Manual Backup Recording.");
            try
            {
                string filePath = @"C:\ProgramData\BackupRecording\ManualBackupConfig.json";
                if (!File.Exists(filePath))
                {
                    throw new Exception("File config for Manual Backup Recording is not found.");
                }
                string jsonData = File.ReadAllText(filePath);
                // If the file holds only "null", Config is null and the next line throws
                // NullReferenceException, which the catch reports like any other error.
                ConfigParameters Config = JsonSerializer.Deserialize<ConfigParameters>(jsonData);
                // A missing value becomes "", which Directory.Exists treats as not found, so the
                // message names an empty path.
                string ServerDirectory = Config.ServerDirectory ?? "";
                if (!Directory.Exists(ServerDirectory))
                {
                    throw new Exception("Directory or Path Folder " + ServerDirectory + " is not found.");
                }
                string ClientDirectory = Config.ClientDirectory ?? "";
                if (!Directory.Exists(ClientDirectory))
                {
                    throw new Exception("Directory or Path Folder " + ClientDirectory + " is not found.");
                }

                // The constructor does all the work, and no object is kept.
                new CameraExport(Config);
                Console.WriteLine("");
                Console.WriteLine("===================== END =======================");
                Console.WriteLine("");
                Console.WriteLine("> Press Enter to close this program.");
                Console.ReadLine();
            }
            catch (Exception errException)
            {
                Console.WriteLine("[ERROR]: " + errException.Message);
                // Only the message is logged, not the stack trace or inner exception.
                log.Error(errException.Message);
                Console.WriteLine("===================== END =======================");
                Console.WriteLine("");
                Console.WriteLine("> Press Enter to close this program.");
                Console.ReadLine();
            }
        }
    }
}
