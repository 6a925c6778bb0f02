/*
 * A device as the cloud's SYNC answer lists it: its id, its names, and the limits in its
 * attributes. LedDevice and RGBLedDevice hold a light's reported state.
 */
using System.Collections.Generic;

namespace JALDERA
{
    public class Device
    {
        public string id { get; set; }
        public DeviceName name { get; set; }
        public DeviceAttributes attributes { get; set; }
    }

    public class DeviceName
    {
        public string name { get; set; }
        public List<string> nicknames { get; set; }
    }

    public class DeviceAttributes
    {
        public ColorTemperatureRange colorTemperatureRange { get; set; }
        public TransitionRange transitionRange { get; set; }
    }

    public class ColorTemperatureRange
    {
        public int temperatureMinK { get; set; }
        public int temperatureMaxK { get; set; }
    }

    public class TransitionRange
    {
        public int transitionMin { get; set; }
        public int transitionMax { get; set; }
    }

    public class LedDevice
    {
        public bool on { get; set; }
        public int intensity { get; set; }
    }

    public class RGBLedDevice
    {
        public bool on { get; set; }
        public int intensity { get; set; }
        public int red { get; set; }
        public int green { get; set; }
        public int blue { get; set; }
    }
}
