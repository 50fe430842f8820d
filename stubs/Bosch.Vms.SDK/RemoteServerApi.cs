// Stand-in for the Bosch BVMS SDK and the BVMS Management Server behind it.
// The server's cameras come from the JSON file named by the environment
// variable BVMS_CAMERAS (a list of Id, Name, NetworkAddress); without it no
// server answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Bosch.Vms.SDK
{
    public interface IServerApi
    {
        ICameraManager CameraManager { get; }
    }

    public interface ICameraManager
    {
        IList<DeviceInfo<Camera>> GetCameraInfoList();
        void ExportRecordings(ExportParameters exportParameters);
    }

    public class RemoteServerApi : IServerApi, IDisposable
    {
        public RemoteServerApi(string address, string user, string password)
        {
            string camerasFile = Environment.GetEnvironmentVariable("BVMS_CAMERAS");
            if (string.IsNullOrEmpty(camerasFile) || !File.Exists(camerasFile))
            {
                throw new Exception($"No BVMS server answers at {address}.");
            }

            var cameras = JsonSerializer.Deserialize<List<CameraEntry>>(File.ReadAllText(camerasFile));
            CameraManager = new CameraManager(cameras.Select(c => new DeviceInfo<Camera>
            {
                Device = new Camera { Id = c.Id },
                Name = c.Name,
                NetworkAddress = c.NetworkAddress
            }).ToList());
        }

        public ICameraManager CameraManager { get; }

        public void Dispose()
        {
        }

        private class CameraEntry
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public string NetworkAddress { get; set; }
        }
    }

    internal class CameraManager : ICameraManager
    {
        private readonly IList<DeviceInfo<Camera>> cameraInfos;

        public CameraManager(IList<DeviceInfo<Camera>> cameraInfos)
        {
            this.cameraInfos = cameraInfos;
        }

        public IList<DeviceInfo<Camera>> GetCameraInfoList()
        {
            return cameraInfos;
        }

        // Writes the export as the server does: a folder Name with a file for
        // each camera, then Name.info to tell that the export is complete.
        public void ExportRecordings(ExportParameters exportParameters)
        {
            string exportDirectory = Path.Combine(exportParameters.TargetDirectory, exportParameters.Name);
            Directory.CreateDirectory(exportDirectory);
            foreach (Camera camera in exportParameters.Cameras)
            {
                string name = cameraInfos.First(c => c.Device.Id == camera.Id).Name;
                File.WriteAllText(Path.Combine(exportDirectory, name),
                    $"Camera: {name}\nStartTime: {exportParameters.StartTime:s}\nEndTime: {exportParameters.EndTime:s}\nExportFormat: {exportParameters.ExportFormat}\n");
            }
            File.WriteAllText(exportDirectory + ".info", exportParameters.Name);
        }
    }
}
