/*
 * Event data for one received local datagram: its raw bytes and the sender's address as text.
 */
namespace JALDERA{
    public class LocalRxEventArgs
    {
        public byte[] Data {get;set;}
        public string From {get;set;}

        public LocalRxEventArgs()
        {

        }
        public LocalRxEventArgs(byte[] data, string from)
        {
            Data = data;
            From = from;
        }
    }
}
