/*
 * Entry point that configures log4net, loads Config.json into ConfigParameters, checks that the
 * server and client directories exist, and runs CameraExport, which performs the whole backup from
 * its constructor. Any exception, including those wrapped by BackupExport, is shown on the console
 * and logged. Both the success and failure paths wait for Enter before exiting.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Text.Json;

namespace AutoBackup
{
    public class Program
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(Program));

        static void Main()
        {
            // Reads log4net settings from the application configuration file, so it runs before
            // the first log call.
            XmlConfigurator.Configure();
            Console.Title = "Backup Recording Automatic";
            Console.WriteLine($"BVMS Backup Recording [Version 1.0.0.1]\r\n(c) Northwind Solutions. All rights reserved.");
            Console.WriteLine("");
            Console.WriteLine("===================== START =====================");
            log.Info("Start Program Automatic Backup Recording.");

            try
            {
                string filePath = $"C:\\ProgramData\\BackupRecording\\Config.json";

                if (!File.Exists(filePath))
                {
                    throw new Exception("File config is not found.");
                }

                string json = File.ReadAllText(filePath);
                // Property names in the JSON must match ConfigParameters exactly, since the
                // serializer is called without options and is case-sensitive by default.
                ConfigParameters Config = JsonSerializer.Deserialize<ConfigParameters>(json);

                // A null directory becomes an empty string, which Directory.Exists reports as
                // missing, so the check throws instead of passing null onward.
                string serverDirectory = Config.ServerDirectory ?? "";
                if (!Directory.Exists(serverDirectory))
                {
                    throw new Exception($"Directory or Path Folder {serverDirectory} is not found.");
                }

                string clientDirectory = Config.ClientDirectory ?? "";
                if (!Directory.Exists(clientDirectory))
                {
                    throw new Exception($"Directory or Path Folder {clientDirectory} is not found.");
                }

                //Executed Command.
                new CameraExport(Config);

                //Finished Program.
                Console.WriteLine("");
                Console.WriteLine("===================== END =======================");
                Console.WriteLine("");
                Console.WriteLine("> Press Enter to close this program.");
                Console.ReadLine();

            }
            catch(Exception ex)
            {
                Console.WriteLine("[ERROR]: " + ex.Message);
                log.Error(ex.Message);

                Console.WriteLine("===================== END =======================");
                Console.WriteLine("");
                Console.WriteLine("> Press Enter to close this program.");
                Console.ReadLine();
            }
        }
    }
}
