/*
 * Describes a synced device to the program: identity, name, poll rate, and colour-temperature and
 * transition limits.
 */
using System.Linq;

namespace JALDERA
{
    public class SyncEventArgs
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Nickname { get; set; }

        public ushort PollRate { get; set; }

        public ushort TemperatureMax { get; set; }

        public ushort TemperatureMin { get; set; }

        public ushort TransitionMax { get; set; }

        public ushort TransitionMin { get; set; }

        public SyncEventArgs() { }

        public SyncEventArgs(Device dev, int pollRate)
        {
            ID = dev.id;
            Name = dev.name.name;
            // Takes the first nickname; a device with none, as nicknames are optional, gets an
            // empty one.
            Nickname = dev.name.nicknames?.FirstOrDefault() ?? "";
            // The cast keeps only the low 16 bits, so a value above 65535 wraps; for example,
            // 70000 becomes 4464.
            PollRate = (ushort)pollRate;
            // If the attributes or a range are missing, the value falls back to 0 instead of
            // throwing.
            TemperatureMax = (ushort)(dev.attributes?.colorTemperatureRange?.temperatureMaxK ?? 0);
            TemperatureMin = (ushort)(dev.attributes?.colorTemperatureRange?.temperatureMinK ?? 0);
            TransitionMax = (ushort)(dev.attributes?.transitionRange?.transitionMax ?? 0);
            TransitionMin = (ushort)(dev.attributes?.transitionRange?.transitionMin ?? 0);
        }
    }
}
