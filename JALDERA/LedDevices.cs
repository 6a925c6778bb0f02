/*
 * Turns a light's reported state into event data, with on as ushort 1 or 0 and intensity as a
 * ushort level. It also holds the JSON shape of a light report, keyed by deviceId.
 */
using System;
using System.Collections.Generic;

namespace JALDERA
{
    public class LedEventArgs:EventArgs
    {
        public string ID { get; set; }
        public ushort On { get; set; }
        public ushort Level { get; set; }
        public LedEventArgs()
        {

        }

        public LedEventArgs(string id, LedDevice led)
        {
            ID = id;
            On = (ushort)(led.on ? 1 : 0);
            // The int intensity is cast to ushort, so the level carries a ushort value.
            Level = (ushort)led.intensity;
        }


    }

    public class LedJson
    {
        
        public string deviceId { get; set; }
        public Led led { get; set; }
        public int timestamp { get; set; }
    }

    public class Led
    {
        /// <summary>
        /// Lists, so one report can carry several values of on and intensity.
        /// </summary>
        public List<bool> on { get; set; }
        public List<int> intensity { get; set; }
    }

}
