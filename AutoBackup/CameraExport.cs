/*
 * Runs one backup of yesterday's recordings. The constructor builds a time window and export name
 * from the configuration, connects to the BVMS server through the Bosch SDK, picks the cameras
 * whose IDs appear in a JSON list, and asks the server to export them. It then hands off to
 * BackupExport to wait for and move the result. The export name ties the two steps together, since
 * BackupExport looks for a folder and .info file with that name. The connection is disposed only
 * after BackupExport returns.
 */
using log4net;
using System;
using Bosch.Vms.SDK;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace AutoBackup
{
    internal class CameraExport
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(CameraExport));
        private ExportFormat exportFormat;
        private BackupExport backupExport;
        private ExportParameters exportParameters;

        public CameraExport(ConfigParameters Config)
        {
            exportParameters = new ExportParameters();

            DateTime currentTime = DateTime.Now;
            DateTime yesterday = DateTime.Now.AddDays(-1);

            string ServerAddress = ServerAddressPort(Config.ServerAddress, Config.Port);
            string User = Config.User;
            string Password = Config.Password;
            // Both ends of the window use yesterday's date with the configured time appended,
            // giving the day/month/year-then-time order that ConvertDateTime reads by position.
            string startTime = $"{yesterday.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}" + " " + $"{Config.StartTime}";
            string endTime = $"{yesterday.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}" + " " + $"{Config.EndTime}";
            // The name embeds the source, window start, window end and current time, formatted
            // with a 12-hour clock and AM/PM designator in the current culture.
            string Name = $"{Config.SourceName}" + "_from_" + $"{ConvertDateTime(startTime).ToString("dd-MMM-yyyy_hh.mm.ss_tt")}" + "_to_" + $"{ConvertDateTime(endTime).ToString("dd-MMM-yyyy_hh.mm.ss_tt")}" + "_backup_at_" + $"{currentTime.ToString("dd-MMM-yyyy_hh.mm.ss_tt")}";

            Console.WriteLine("BVMS INFORMATION:");
            Console.WriteLine($"[*] BVMS Server             : {ServerAddress}");
            Console.WriteLine($"[*] User                    : {User}");
            Console.WriteLine($"[*] Password                : ************");
            Console.WriteLine($"[*] Target Export Directory : {Config.TargetDirectory}");
            Console.WriteLine($"[*] Name                    : {Config.SourceName}");
            Console.WriteLine($"[*] Format Video            : {Config.ExportFormat}");
            Console.WriteLine($"[*] Date                    : {yesterday.ToString("dd-MM-yyyy")}");
            Console.WriteLine($"[*] Recording Time          : {Config.StartTime} To {Config.EndTime}");

            Console.WriteLine("");

            Console.WriteLine("BACKUP STORAGE LOCATION:");
            Console.WriteLine($"[*] From Directory          : {Config.ServerDirectory}");
            Console.WriteLine($"[*] To Directory            : {Config.ClientDirectory}");

            //Connect BVMS Server via SDK
            log.Info("Open Connection With BVMS Server [START]");
            var remoteServerApi = new RemoteServerApi(ServerAddress, User, Password);
            log.Info("Connection to BVMS Server [CONNECTED]");

            //Selected camera via Json
            var cameraManager = remoteServerApi.CameraManager;
            var cameraInfos = cameraManager.GetCameraInfoList();
            var selectedCameras = new List<Camera>();

            log.Info("List of Camera to backup:");

            for (int i = 0; i < cameraInfos.Count; i++)
            {
                // IsCameraSelected rereads and parses Camera.json on every call, once for each
                // camera on the server.
                if (IsCameraSelected(cameraInfos[i].Device.Id))
                {
                    selectedCameras.Add(cameraInfos[i].Device);
                    log.Info(cameraInfos[i].Name);
                }
            }

            // Matching is case-sensitive, and any value other than exactly Native or MP4 falls
            // through to MOV.
            if (Config.ExportFormat == "Native")
            {
                exportFormat = ExportFormat.Native;
            }
            else if(Config.ExportFormat == "MP4")
            {
                exportFormat = ExportFormat.Mp4;
            }
            else
            {
                exportFormat = ExportFormat.Mov;
            }

            //Set export parameter
            exportParameters.Name = Name;
            exportParameters.ExportFormat = exportFormat;
            exportParameters.Cameras = selectedCameras;
            exportParameters.StartTime = ConvertDateTime(startTime);
            exportParameters.EndTime = ConvertDateTime(endTime);
            exportParameters.TargetDirectory = Config.TargetDirectory ?? "";
            exportParameters.EncryptionPassword = null;
            exportParameters.ExcludeAudio = false;

            //Export recordings by BVMS Server
            log.Info("Export recording by BVMS Server [START]");
            // BackupExport waits for Name.info under ServerDirectory, so the next step ends only
            // if this export appears there.
            cameraManager.ExportRecordings(exportParameters);

            //Backup Data Via Local
            backupExport = new BackupExport(Config.ServerDirectory, Config.ClientDirectory, Name, Config.SourceName);

            remoteServerApi.Dispose();
        }

        /// <summary>
        /// Splits on '/', space and ':' and reads the parts by position as day, month, year, hour,
        /// minute and second. Fewer than six parts throws IndexOutOfRangeException, and a
        /// non-numeric part stays 0, which the DateTime constructor rejects for day or month.
        /// </summary>
        private DateTime ConvertDateTime(string inputString)
        {
            string[] dateParts = inputString.Split(new char[] { '/', ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
            int[] dateValues = new int[dateParts.Length];

            for (int i = 0; i < dateParts.Length; i++)
            {
                if (int.TryParse(dateParts[i], out int dateValue))
                {
                    dateValues[i] = dateValue;
                }
            }

            return new DateTime(dateValues[2], dateValues[1], dateValues[0], dateValues[3], dateValues[4], dateValues[5]);
        }

        /// <summary>
        /// Shape of Camera.json: a Camera array of camera ID strings.
        /// </summary>
        public class CameraData
        {
            public List<string> Camera { get; set; }
        }

        private bool IsCameraSelected(Guid Id)
        {
            string filePath = $"C:\\ProgramData\\BackupRecording\\Camera.json";

            string json = File.ReadAllText(filePath);
            CameraData data = JsonSerializer.Deserialize<CameraData>(json);

            // IDs are compared in the Guid's default string form (lowercase, hyphenated) by exact,
            // case-sensitive match. A missing file throws, while a null document or absent Camera
            // list gives false.
            if (data?.Camera?.Contains($"{Id}") == true)
            {
                return true;
            }

            return false;
            
        }

        /// <summary>
        /// Joins the two with a colon, so RemoteServerApi receives host:port.
        /// </summary>
        private string ServerAddressPort(string ip, string port)
        {
            return ip + ":" + port;
        }
    }
}
