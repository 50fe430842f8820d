// Stand-in for the Bosch BVMS SDK: the device and export types that the
// programs call.
using System;
using System.Collections.Generic;

namespace Bosch.Vms.SDK
{
    public class Camera
    {
        public Guid Id { get; set; }
    }

    public class DeviceInfo<T>
    {
        public T Device { get; set; }
        public string Name { get; set; }
        public string NetworkAddress { get; set; }
    }

    public enum ExportFormat
    {
        Native,
        Mp4,
        Mov
    }

    public class ExportParameters
    {
        public string Name { get; set; }
        public ExportFormat ExportFormat { get; set; }
        public IList<Camera> Cameras { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string TargetDirectory { get; set; }
        public string EncryptionPassword { get; set; }
        public bool ExcludeAudio { get; set; }
    }
}
