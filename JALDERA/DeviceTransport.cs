/*
 * Carries the library's traffic on two paths: cloud commands go out as one HTTPS POST per call
 * through SendCommand, and local device messages go out and come back over a pair of UDP multicast
 * groups. EnableUDP must run before SendLocalCommand can send, because it creates both servers,
 * starts the receive loop and raises LocalReady. Each datagram that arrives is handed to LocalRx
 * subscribers along with the sender's address. Both events are invoked directly, so they need
 * subscribers before EnableUDP runs.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronSockets;
using Crestron.SimplSharp.Net.Https;

namespace JALDERA
{
    public class DeviceTransport
    {
        /// <summary>
        /// Sending side of the local link; it stays null until EnableUDP runs, and SendLocalCommand
        /// checks for that.
        /// </summary>
        private UDPServer _command;
        /// <summary>
        /// Static, so every instance shares one feedback server; creating a second transport
        /// replaces it for all of them.
        /// </summary>
        private static UDPServer _feedback;
        private Log _log;

        public event LocalRxEventHandler LocalRx;
        public event LocalReadyEventHandler LocalReady;
        /// <summary>
        /// Both multicast groups use this one port; only the group address tells command traffic
        /// from feedback.
        /// </summary>
        private int _port = 1234;

        public DeviceTransport(Log log)
        {
            _log = log;
        }

        public void EnableUDP()
        {
            _command = new UDPServer("224.3.156.190", _port, 512);
            _feedback = new UDPServer("224.3.156.191", _port, 512);

            // UDP CMD
            var res = _command.EnableUDPServer();
            // The status is only logged, so LocalReady is still raised if enabling fails.
            _log.Notice("UDP_CMD_STATE: {0}", res);

            // UDP FEEDBACK RX
            SocketErrorCodes status = _feedback.EnableUDPServer();
            _log.Notice("UDP_FB_STATE: {0}", status);
            // Starts the first asynchronous receive; StateRxCallback keeps the loop going after
            // that.
            _feedback.ReceiveDataAsync(StateRxCallback);

            LocalReady(new LocalReadyEventArgs(true));
        }

        private void StateRxCallback(UDPServer serv, int length)
        {
            // The incoming buffer may hold bytes of an earlier, longer datagram past length, so
            // subscribers get a copy of this datagram's bytes alone, with the sender as text.
            var rxBuffer = new byte[length];
            Array.Copy(serv.IncomingDataBuffer, rxBuffer, length);
            var addr = serv.IPAddressLastMessageReceivedFrom;

            LocalRx(new LocalRxEventArgs(rxBuffer, addr));

            //async = muliple responses are possible
            _feedback.ReceiveDataAsync(StateRxCallback);
        }

        /// <summary>
        /// Each call builds and disposes its own client with keep-alive off, so no connection state
        /// carries over between commands. Headers may be null. A null body throws at its Length,
        /// and that is caught, so the call still returns the default response.
        /// </summary>
        public SendCommandResponse SendCommand(string url, string body, Dictionary<string, string> Headers)
        {
            using (HttpsClient httpsClient = new HttpsClient())
            {
                try
                {

                    HttpsClientRequest req = new HttpsClientRequest();

                    if (Headers != null)
                    {
                        foreach (var header in Headers)
                        {
                            req.Header.AddHeader(new HttpsHeader(header.Key, header.Value));
                        }
                    }

                    req.ContentString = body;
                    req.Header.AddHeader(new HttpsHeader("Content-Length", body.Length.ToString()));

                    req.RequestType = RequestType.Post;
                    req.Url.Parse(url);
                    httpsClient.TimeoutEnabled = true;
                    httpsClient.KeepAlive = false;

                    _log.Trace("HEADERS: {0}", req.Header.ToString());
                    _log.Trace("URL: {0}", url);
                    _log.Trace("BODY: {0}", body);

                    HttpsClientResponse res = httpsClient.Dispatch(req);

                    // A non-2xx code is only logged; the response is still returned with its code
                    // and content, so callers must check the code themselves.
                    if (res.Code < 200 || res.Code > 299)
                    {
                        _log.Warn("SendCommand: CODE: {0}", res.Code);
                    }
                    else
                    {
                        _log.Debug("Code: {0}", res.Code);
                    }

                    _log.Trace("Response({0}): {1}", res.ContentLength, res.ContentString);

                    return new SendCommandResponse(res.Code, res.ContentString);

                }
                catch (Exception e)
                {
                    _log.Exception(e, true, "SEND_COMMAND ERROR");
                    // Any exception, whether in building the request or dispatching it, ends here
                    // as a parameterless response instead of being thrown.
                    return new SendCommandResponse();
                }
            }
        }

        /// <summary>
        /// Returns false without sending when EnableUDP has not run. Otherwise it sends the whole
        /// array and returns true.
        /// </summary>
        public bool SendLocalCommand(byte[] data)
        {
            if(_command == null)
            {
                _log.Error("_command is not defined - check connection");
                LocalReady(new LocalReadyEventArgs(false));
                return false;
            }
            else
            {
                _log.Debug("LOCAL_CMD ({0}): {1}", data.Length, BitConverter.ToString(data));
                _command.SendData(data, data.Length);
                return true;
            }
        }

    }
}
