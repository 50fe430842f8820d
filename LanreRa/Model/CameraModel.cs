/*
 * One camera row for the list: device id, name, network address and a selection flag.
 */
using System;

namespace LanreRa.Model
{
    public class CameraModel
    {
        public Guid DeviceId { get; set; }
        public string CameraName { get; set; }
        public string NetworkAddress { get; set; }
        public bool IsSelected { get; set; }
    }
}
