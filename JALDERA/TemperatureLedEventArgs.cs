/*
 * Flattens a colour light's white-temperature report into ushort fields the program can read.
 */
using System;

namespace JALDERA
{
    public class TemperatureLedEventArgs : EventArgs
    {
        public string ID { get; set; }

        public ushort On { get; set; }

        public ushort Level { get; set; }

        public ushort Temperature { get; set; }

        public TemperatureLedEventArgs() { }

        /// <summary>
        /// On becomes 1 when the light is on and 0 otherwise; a missing temperature gives 0.
        /// </summary>
        public TemperatureLedEventArgs(string id, LedSettings led)
        {
            ID = id;
            On = (ushort)(led.On ? 1 : 0);
            Level = (ushort)led.Intensity;
            Temperature = (ushort)(led.Temperature ?? 0);
        }
    }
}
