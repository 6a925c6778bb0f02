/*
 * Flattens an RGBLedDevice into ushort fields the program can read.
 */
using System;

namespace JALDERA
{
    public class RGBLedEventArgs : EventArgs
    {
        public string ID { get; set; }

        public ushort On { get; set; }

        public ushort Level { get; set; }

        public ushort Red { get; set; }

        public ushort Green { get; set; }

        public ushort Blue { get; set; }


        public RGBLedEventArgs() { }

        /// <summary>
        /// On becomes 1 when led.on is true and 0 otherwise; intensity and each colour channel are
        /// cast to ushort.
        /// </summary>
        public RGBLedEventArgs(string id, RGBLedDevice led)
        {
            ID = id;
            On = (ushort)(led.on ? 1 : 0);
            Level = (ushort)led.intensity;
            Red = (ushort)led.red;
            Green = (ushort)led.green;
            Blue = (ushort)led.blue;

        }

    }
}
