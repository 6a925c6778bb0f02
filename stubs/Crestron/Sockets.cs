/*
 * Stand-in for the control processor's SDK (Crestron.SimplSharp.CrestronSockets): a UDP server
 * bound to one address and port, with only the members that this project calls. A multicast
 * address is joined, and sent to, only on the interface that CRESTRON_MULTICAST_INTERFACE names
 * (default 127.0.0.1), with TTL 0, so the groups never leave this machine. The socket is bound to
 * the group address, so servers of two groups on one port each hear only their own group.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Crestron.SimplSharp.CrestronSockets
{
    public enum SocketErrorCodes
    {
        SOCKET_OK = 0,
        SOCKET_OPERATION_PENDING = 1,
        SOCKET_NOT_CONNECTED = 2,
        SOCKET_CONNECTION_FAILED = 3
    }

    public delegate void UDPServerReceiveDataEventHandler(UDPServer myUDPServer, int numberOfBytesReceived);

    public class UDPServer
    {
        private readonly IPEndPoint _remote;
        private readonly int _bufferSize;
        private Socket _socket;
        private readonly BlockingCollection<UDPServerReceiveDataEventHandler> _pending =
            new BlockingCollection<UDPServerReceiveDataEventHandler>();
        private Thread _receiver;

        /// <summary>
        /// The server's one receive buffer: the last datagram is in its first
        /// numberOfBytesReceived bytes, and bytes past them are left from earlier, longer ones.
        /// </summary>
        public byte[] IncomingDataBuffer { get; private set; } = new byte[0];

        public string IPAddressLastMessageReceivedFrom { get; private set; } = "";

        public UDPServer(string addressToAcceptConnectionFrom, int portNumber, int bufferSize)
        {
            _remote = new IPEndPoint(IPAddress.Parse(addressToAcceptConnectionFrom), portNumber);
            _bufferSize = bufferSize;
        }

        public static IPAddress MulticastInterface()
        {
            var name = Environment.GetEnvironmentVariable("CRESTRON_MULTICAST_INTERFACE");
            return IPAddress.Parse(string.IsNullOrEmpty(name) ? "127.0.0.1" : name);
        }

        private bool IsMulticast()
        {
            return (_remote.Address.GetAddressBytes()[0] & 0xF0) == 0xE0;
        }

        public SocketErrorCodes EnableUDPServer()
        {
            try
            {
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                if (IsMulticast())
                {
                    var nic = MulticastInterface();
                    _socket.Bind(new IPEndPoint(_remote.Address, _remote.Port));
                    _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
                        new MulticastOption(_remote.Address, nic));
                    _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, nic.GetAddressBytes());
                    _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 0);
                }
                else
                {
                    _socket.Bind(new IPEndPoint(IPAddress.Any, _remote.Port));
                }
                return SocketErrorCodes.SOCKET_OK;
            }
            catch (SocketException e)
            {
                ErrorLog.Error("UDPServer: " + e.Message);
                _socket = null;
                return SocketErrorCodes.SOCKET_CONNECTION_FAILED;
            }
        }

        /// <summary>
        /// Each call takes the next datagram: the callback runs once, on the server's receive
        /// thread, with IncomingDataBuffer holding it.
        /// </summary>
        public SocketErrorCodes ReceiveDataAsync(UDPServerReceiveDataEventHandler callback)
        {
            if (_socket == null) return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            _pending.Add(callback);
            if (_receiver == null)
            {
                _receiver = new Thread(ReceiveLoop) { IsBackground = true, Name = "UDPServer " + _remote };
                _receiver.Start();
            }
            return SocketErrorCodes.SOCKET_OPERATION_PENDING;
        }

        private void ReceiveLoop()
        {
            IncomingDataBuffer = new byte[_bufferSize];
            foreach (var callback in _pending.GetConsumingEnumerable())
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try { length = _socket.ReceiveFrom(IncomingDataBuffer, ref from); }
                catch (SocketException e) { ErrorLog.Error("UDPServer: " + e.Message); return; }
                IPAddressLastMessageReceivedFrom = ((IPEndPoint)from).Address.ToString();
                try { callback(this, length); }
                catch (Exception e) { ErrorLog.Exception("UDPServer receive callback", e); }
            }
        }

        public SocketErrorCodes SendData(byte[] dataToSend, int lengthToSend)
        {
            if (_socket == null) return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            _socket.SendTo(dataToSend, 0, lengthToSend, SocketFlags.None, _remote);
            return SocketErrorCodes.SOCKET_OK;
        }
    }
}
