/*
 * Holds a token response whose property names match the device-authorisation JSON keys, so it
 * deserialises without attributes. expires_in and interval are counts of seconds.
 */
namespace JALDERA
{
    public class WeldaVioToken
    {

        public string device_code { get; set; }

        public string user_code { get; set; }

        public string verification_uri { get; set; }

        public int expires_in { get; set; }

        public int interval { get; set; }

        public string verification_uri_complete { get; set; }

    }
}
