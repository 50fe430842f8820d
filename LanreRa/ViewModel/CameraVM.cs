/*
 * Loads the camera list for the camera view. The constructor reads the connection settings from
 * the config JSON, connects to the server, sorts the cameras by name and builds one CameraModel
 * per camera. Each camera is marked selected when its id appears in the separate selection JSON.
 * Any exception in that sequence leaves HasCameraData false and puts the exception message in
 * HasMessage for display.
 */
using Bosch.Vms.SDK;
using LanreRa.Model;
using LanreRa.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace LanreRa.ViewModel
{
    class CameraVM : ViewModelBase
    {
        IServerApi ServerApi;
        private bool hasCameraData;
        private string hasMessage;
        private ObservableCollection<CameraModel> selectedCamera;
        private bool? selectAll;

        public string HasMessage
        {
            get { return hasMessage; }
            set
            {
                if (hasMessage != value)
                {
                    hasMessage = value;
                    OnPropertyChanged(nameof(HasMessage));
                }
            }
        }

        public bool HasCameraData
        {
            get { return hasCameraData; }
            set
            {
                if (hasCameraData != value)
                {
                    hasCameraData = value;
                    OnPropertyChanged(nameof(HasCameraData));
                }
            }
        }
        /// <summary>
        /// Starts as an empty collection, so it is not null even when loading throws before the
        /// constructor replaces it.
        /// </summary>
        public ObservableCollection<CameraModel> Cameras
        {
            get;
            set;
        } = new ObservableCollection<CameraModel>();

        public CameraVM()
        {

            try
            {
                string filePath = @"C:\ProgramData\BackupRecording\Config.json";

                string json = File.ReadAllText(filePath);

                PageModel pageModel = JsonSerializer.Deserialize<PageModel>(json);

                this.ServerApi = new RemoteServerApi(pageModel.ServerAddress, pageModel.User, pageModel.Password);

                ICameraManager cameraManager = ServerApi.CameraManager;
                IList<DeviceInfo<Camera>> allCamera = cameraManager.GetCameraInfoList();
                // Sorting by name lists the cameras alphabetically, and OrderBy is stable, so
                // cameras with equal names keep the server's order.
                allCamera = allCamera.OrderBy(x => x.Name).ToList();
                Cameras = new ObservableCollection<CameraModel>();
                foreach (var data in allCamera)
                {
                    Cameras.Add(new CameraModel
                    {
                        DeviceId = data.Device.Id,
                        CameraName = data.Name,
                        NetworkAddress = data.NetworkAddress,
                        IsSelected = IsCameraSelected(data.Device.Id)
                    });
                }

                // This is reached only after every camera was added, because an exception anywhere
                // above skips it.
                HasCameraData = true;
            }
            catch (Exception e)
            {
                // A missing config file, a failed connection or a parse error all end up here, and
                // Cameras keeps any rows added before the throw.
                HasCameraData = false;
                HasMessage = e.Message;
            }

        }

        public ObservableCollection<CameraModel> SelectedCamera
        {
            get { return selectedCamera; }
            set
            {
                selectedCamera = value;
                OnPropertyChanged(nameof(SelectedCamera));
            }
        }

        /// <summary>
        /// Projects the selected cameras to their names in collection order, so SelectedCamera must
        /// have been assigned first.
        /// </summary>
        public string[] SelectedCameraNamesArray
        {
            get
            {
                return selectedCamera.Select(c => c.CameraName).ToArray();
            }
        }

        /// <summary>
        /// Reads and parses the selection file on each call, which is once per camera. A missing
        /// file, a null list or an absent id each give false. The id is compared as Guid.ToString()
        /// text, the lowercase hyphenated form, so the stored ids must match that form exactly.
        /// </summary>
        private bool IsCameraSelected(Guid Id)
        {
            string filePath = @"C:\ProgramData\BackupRecording\Camera.json";
            if (!File.Exists(filePath))
            {
                return false;
            }
            string json = File.ReadAllText(filePath);

            CameraData cameraData = JsonSerializer.Deserialize<CameraData>(json);

            if (cameraData?.Camera?.Contains(Id.ToString()) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assigns the new value and returns true only when it differs by Equals. Unlike the other
        /// setters, it raises no change notification itself.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!Equals(field, newValue))
            {
                field = newValue;

                return true;
            }
            return false;
        }

        public bool? SelectAll
        {
            get => this.selectAll;
            set => this.SetProperty(ref this.selectAll, value);
        }
    }
}
