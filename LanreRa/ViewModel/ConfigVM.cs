/*
 * Exposes the settings fields for editing, and each property reads and writes straight through to
 * one private PageModel. The constructor fills that model with built-in defaults when the config
 * JSON is absent, or otherwise with the values parsed from it. In both branches it assigns through
 * the properties, so each property fires its notification once during construction. Edits are held
 * only in this model, and nothing in this class writes them back to the file.
 */
using LanreRa.Model;
using LanreRa.Utilities;
using System.IO;
using System.Text.Json;

namespace LanreRa.ViewModel
{
    class ConfigVM : ViewModelBase
    {
        /// <summary>
        /// The reference is readonly, so the instance is fixed after construction, while its fields
        /// stay mutable through the properties below.
        /// </summary>
        private readonly PageModel _pageModel;

        /// <summary>
        /// Every property follows the same pattern with no equality check, so a binding that sets
        /// the same text still raises a notification.
        /// </summary>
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


        /// <summary>
        /// The path is the same one that CameraVM reads, so the settings shown here are the ones
        /// the camera view connects with.
        /// </summary>
        public ConfigVM()
        {
            string filePath = @"C:\ProgramData\BackupRecording\Config.json";
            // Only existence is checked, so an unreadable or malformed file throws out of the
            // constructor, which NavigationVM calls when switching to this view.
            if (!File.Exists(filePath))
            {
                this._pageModel = new PageModel();
                // These are first-run defaults, and the two times cover a full day, from midnight
                // to the last second.
                this.ServerAddress = "127.0.0.1";
                this.Port = "5390";
                this.User = "BVMS_User_Admin";
                this.Password = "";
                this.SourceName = "Backup Recording";
                this.TargetDirectory = @"G:\Exports";
                this.ExportFormat = "Native";
                this.StartTime = "00:00:00";
                this.EndTime = "23:59:59";
                this.ServerDirectory = "";
                this.ClientDirectory = "";
            }
            else
            {
                string json = File.ReadAllText(filePath);
                // Names are matched case-sensitively by default, so any JSON property that is
                // absent or named differently stays null and is copied into the new model as null.
                PageModel pageModel =JsonSerializer.Deserialize<PageModel>(json);
                // A fresh model is filled field by field instead of keeping the parsed one, so
                // every property raises its notification.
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
