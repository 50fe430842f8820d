/*
 * Deserialized shape of the camera selection JSON: a list of device id strings.
 */
using System.Collections.Generic;

namespace LanreRa.Model
{
    public class CameraData
    {
        public List<string> Camera { get; set; }
    }
}
