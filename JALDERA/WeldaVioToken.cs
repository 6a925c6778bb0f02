/*
 * Holds a token response whose property names match the device-authorisation JSON keys, so it
 * deserialises without attributes. expires_in and interval are counts of seconds.
 */
namespace JALDERA
{
    public class WeldaVioToken
    {

        public string device_code { get; set; } = default(string);

        public string user_code { get; set; } = default(string);

        public string verification_uri { get; set; } = default(string);

        public int expires_in { get; set; } = default(int);

        public int interval { get; set; } = default(int);

        public string verification_uri_complete { get; set; } = default(string);

    }
}
