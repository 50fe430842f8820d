using LanreRa.Model;
using LanreRa.Utilities;
using System.IO;
using System.Text.Json;

namespace LanreRa.ViewModel
{
    class ConfigVM : ViewModelBase
    {
        private readonly PageModel _pageModel;

        public string ServerAddress
        {
            get { return _pageModel.ServerAddress; }
            set
            {
                _pageModel.ServerAddress = value;
                OnPropertyChanged(nameof(ServerAddress));
            }
        }

        public string Port
        {
            get { return _pageModel.Port; }
            set
            {
                _pageModel.Port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        public string User
        {
            get { return _pageModel.User; }
            set
            {
                _pageModel.User = value;
                OnPropertyChanged(nameof(User));
            }
        }

        public string Password
        {
            get { return _pageModel.Password; }
            set
            {
                _pageModel.Password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string SourceName
        {
            get { return _pageModel.SourceName; }
            set
            {
                _pageModel.SourceName = value;
                OnPropertyChanged(nameof(SourceName));
            }
        }

        public string TargetDirectory
        {
            get { return _pageModel.TargetDirectory; }
            set
            {
                _pageModel.TargetDirectory = value;
                OnPropertyChanged(nameof(TargetDirectory));
            }
        }

        public string ExportFormat
        {
            get { return _pageModel.ExportFormat; }
            set
            {
                _pageModel.ExportFormat = value;
                OnPropertyChanged(nameof(ExportFormat));
            }
        }

        public string StartTime
        {
            get { return _pageModel.StartTime; }
            set
            {
                _pageModel.StartTime = value;
                OnPropertyChanged(nameof(StartTime));
            }
        }

        public string EndTime
        {
            get { return _pageModel.EndTime; }
            set
            {
                _pageModel.EndTime = value;
                OnPropertyChanged(nameof(EndTime));
            }
        }

        public string ServerDirectory
        {
            get { return _pageModel.ServerDirectory; }
            set
            {
                _pageModel.ServerDirectory = value;
                OnPropertyChanged(nameof(ServerDirectory));
            }
        }

        public string ClientDirectory
        {
            get { return _pageModel.ClientDirectory; }
            set
            {
                _pageModel.ClientDirectory = value;
                OnPropertyChanged(nameof(ClientDirectory));
            }
        }


        public ConfigVM()
        {
            string filePath = @"C:\ProgramData\BackupRecording\Config.json";
            if (!File.Exists(filePath))
            {
                string ServerAddress = "127.0.0.1";
                string port = "5390";
                string user = "BVMS_User_Admin";
                string password = "";
                string SourceName = "Backup Recording";
                string targetDir = @"G:\Exports";
                string exportFormat = "Native";
                string startTime = "00:00:00";
                string endTime = "23:59:59";
                string serverDir = "";
                string ClientDir = "";

                this._pageModel = new PageModel();
                this.ServerAddress = ServerAddress;
                this.Port = port;
                this.User = user;
                this.Password = password;
                this.SourceName = SourceName;
                this.TargetDirectory = targetDir;
                this.ExportFormat = exportFormat;
                this.StartTime = startTime;
                this.EndTime = endTime;
                this.ServerDirectory = serverDir;
                this.ClientDirectory = ClientDir;
            }
            else
            {
                string json = File.ReadAllText(filePath);
                PageModel pageModel =JsonSerializer.Deserialize<PageModel>(json);
                this._pageModel = new PageModel();
                this.ServerAddress = pageModel.ServerAddress;
                this.Port = pageModel.Port;
                this.User = pageModel.User;
                this.Password = pageModel.Password;
                this.SourceName = pageModel.SourceName;
                this.TargetDirectory = pageModel.TargetDirectory;
                this.ExportFormat = pageModel.ExportFormat;
                this.StartTime = pageModel.StartTime;
                this.EndTime = pageModel.EndTime;
                this.ServerDirectory = pageModel.ServerDirectory;
                this.ClientDirectory = pageModel.ClientDirectory;
            }
        }

    }
}
