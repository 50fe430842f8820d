/*
 * Runs one export from the video management server and hands its result to BackupExport. The
 * constructor prints the settings and connects with the configured address, user and password. It
 * keeps only the cameras whose IDs are listed in a JSON selection file, maps the format text to an
 * ExportFormat, and asks the server to export the chosen time range under a generated name. It
 * then blocks in BackupExport until the export is copied to the client folder, and disposes the
 * connection afterwards.
 */
using Bosch.Vms.SDK;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace ManualBackup
{
    internal class CameraExport
    {
        private ExportFormat exportFormat;
        private BackupExport backupExport;
        private ExportParameters exportParameters;
        public static readonly log4net.ILog log = LogManager.GetLogger(typeof(CameraExport));

        public CameraExport(ConfigParameters Config)
        {
            exportParameters = new ExportParameters();
            DateTime nowDate = DateTime.Now;
            string addr = ServerAddressPort(Config.ServerAddress, Config.Port);
            string user = Config.User;
            string password = Config.Password;
            string inputFrom = Config.Date + " " + Config.StartTime;
            string inputTo = Config.Date + " " + Config.EndTime;
            // The name joins the source name, the start and end times and the current time. Each
            // time is formatted as day-month-year plus 12-hour time with an AM/PM marker.
            // BackupExport later looks for a folder and ".info" file with exactly this name.
            string resultName = Config.SourceName
                               + "_from_" + ConvertDateTime(inputFrom).ToString("dd-MMM-yyyy_hh.mm.ss_tt")
                               + "_to_" + ConvertDateTime(inputTo).ToString("dd-MMM-yyyy_hh.mm.ss_tt")
                               + "_backup_at_" + nowDate.ToString("dd-MMM-yyyy_hh.mm.ss_tt");

            Console.WriteLine("BVMS INFORMATION:");
            Console.WriteLine("[*] Server BVMS             : " + addr);
            Console.WriteLine("[*] User                    : " + user);
            Console.WriteLine("[*] Password                : ************");
            Console.WriteLine("[*] Target Export Directory : " + Config.TargetDirectory);
            Console.WriteLine("[*] Name                    : " + Config.SourceName);
            Console.WriteLine("[*] Format Video            : " + Config.ExportFormat);
            Console.WriteLine("[*] Date                    : " + Config.Date);
            Console.WriteLine("[*] Recording Time          : " + Config.StartTime + " To " + Config.EndTime);

            Console.WriteLine("");
            Console.WriteLine("BACKUP STORAGE LOCATION:");
            Console.WriteLine("[*] From Directory   : " + Config.ServerDirectory);
            Console.WriteLine("[*] To Directory     : " + Config.ClientDirectory);

            log.Info("Connecting to BVMS Server [START]");
            RemoteServerApi remoteServerApi = new RemoteServerApi(addr, user, password);

            log.Info("Connection to BVMS Server [CONNECTED]");
            ICameraManager cameraManager = remoteServerApi.CameraManager;
            IList<DeviceInfo<Camera>> cameraInfoList = cameraManager.GetCameraInfoList();
            List<Camera> cameraList = new List<Camera>();

            log.Info("List of Camera to backup:");
            for (int index = 0; index < cameraInfoList.Count; ++index)
            {
                if (IsCameraSelected(cameraInfoList[index].Device.Id))
                {
                    cameraList.Add(cameraInfoList[index].Device);
                    log.Info(cameraInfoList[index].Name);
                }
            }

            // This is an exact, case-sensitive match. Any other text, including null, selects Mov.
            if (Config.ExportFormat == "Native")
            {
                exportFormat = ExportFormat.Native;
            }
            else if (Config.ExportFormat == "MP4")
            {
                exportFormat = ExportFormat.Mp4;
            }
            else
            {
                exportFormat = ExportFormat.Mov;
            }
            exportParameters.Name = resultName;
            exportParameters.ExportFormat = exportFormat;
            exportParameters.Cameras = cameraList;
            exportParameters.StartTime = ConvertDateTime(inputFrom);
            exportParameters.EndTime = ConvertDateTime(inputTo);
            exportParameters.TargetDirectory = Config.TargetDirectory ?? "";
            exportParameters.EncryptionPassword = null;
            exportParameters.ExcludeAudio = false;

            log.Info("Export recording by BVMS Server [START]");
            cameraManager.ExportRecordings(exportParameters);
            // Blocks until the server writes the export and the copy finishes. Exceptions from it
            // propagate up to Main.
            backupExport = new BackupExport(Config.ServerDirectory, Config.ClientDirectory, resultName, Config.SourceName);

            remoteServerApi.Dispose();
        }

        /// <summary>
        /// Expects the form day/month/year hour:minute:second. The string is split on '/', ' ' and
        /// ':', and the parts are taken in order as day, month, year, hour, minute and second. A
        /// part that is not a number stays 0, which DateTime rejects for day or month, and fewer
        /// than six parts throws IndexOutOfRangeException.
        /// </summary>
        private DateTime ConvertDateTime(string inputString)
        {
            string[] parts = inputString.Split(new[] { '/', ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
            int[] numbers = new int[parts.Length];

            for (int i = 0; i < parts.Length; i++)
            {
                if (int.TryParse(parts[i], out int num))
                {
                    numbers[i] = num;
                }
            }

            return new DateTime(numbers[2], numbers[1], numbers[0], numbers[3], numbers[4], numbers[5]);
        }

        /// <summary>
        /// Shape of the selection file: an object whose "Camera" key holds camera ID strings.
        /// </summary>
        public class CameraData
        {
            public List<string> Camera { get; set; }
        }

        /// <summary>
        /// Compares against Guid.ToString(), the lowercase hyphenated form, using exact string
        /// matching, so IDs in the file must use that form. A missing key or null list gives false,
        /// and a missing file throws.
        /// </summary>
        private bool IsCameraSelected(Guid Id)
        {
            string jsonFilePath = @"C:\ProgramData\BackupRecording\Camera.json";
            string jsonData = File.ReadAllText(jsonFilePath);
            CameraData cameraData = JsonSerializer.Deserialize<CameraData>(jsonData);

            if (cameraData?.Camera?.Contains(Id.ToString()) == true)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Joins host and port as host:port for the server API.
        /// </summary>
        private string ServerAddressPort(string ip, string port)
        {
            return ip + ":" + port;

        }
    }
}
