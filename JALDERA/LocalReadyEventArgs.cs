/*
 * Event data carrying a ready flag as a ushort: 1 for true, 0 for false.
 */
using System;

namespace JALDERA
{
    public class LocalReadyEventArgs:EventArgs
    {
        public ushort Ready { get; set; }

        public LocalReadyEventArgs()
        {
        }
        public LocalReadyEventArgs(bool ready)
        {
            Ready = (ushort)(ready ? 1 : 0);
        }
    }
}
