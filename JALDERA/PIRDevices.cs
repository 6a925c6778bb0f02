/*
 * Converts a motion-sensor report into event data: the device id, on as ushort 1 or 0, and the
 * Unix-seconds timestamp turned into date text.
 */
using System;

namespace JALDERA
{
    public class PirEventArgs : EventArgs
    {
        public string ID { get; set; }
        public string TimeStamp { get; set; }
        public ushort On { get; set; }

        public PirEventArgs()
        {

        }

        public PirEventArgs(PIRJson pir)
        {
            // The timestamp counts seconds since the Unix epoch; for example, 60 becomes
            // 1970-01-01 00:01:00 UTC.
            var utcTime = DateTime.UnixEpoch.AddSeconds(pir.timestamp);

            ID = pir.deviceId;
            // The time stays in UTC and is written in the current culture's default format.
            TimeStamp = utcTime.ToString();
            On = (ushort)(pir.pir.on ? 1 : 0);
        }


    }

    public class PIRJson
    {
        public string deviceId { get; set; }
        public Pir pir { get; set; }
        public int timeout { get; set; }
        public int timestamp { get; set; }
    }

    public class Pir
    {
        public bool on { get; set; }
    }
   

}
