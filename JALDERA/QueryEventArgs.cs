/*
 * Carries a device id and its level from a query back to the program.
 */
namespace JALDERA
{
    public class QueryEventArgs
    {
        public string id { get; set; }

        public ushort level { get; set; }

        public QueryEventArgs() {}

        public QueryEventArgs(string id, ushort level)
        {
            this.id = id;
            this.level = level;
        }

    }
}
