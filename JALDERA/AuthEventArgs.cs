/*
 * Carries a sign-in update to the program: the verification address, the user code and the
 * status, 0 none, 1 pending, 2 success, 3 failure.
 */
using System;

namespace JALDERA
{
    public class AuthEventArgs : EventArgs
    {
        public string url { get; set; }

        public string code { get; set; }

        public ushort status { get; set; }

        public AuthEventArgs() { }

        public AuthEventArgs(string url, string code, ushort status)
        {
            this.url = url;
            this.code = code;
            this.status = status;
        }
    }
}
