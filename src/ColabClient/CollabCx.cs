/*
 * Resolves the host, opens a CollabSocket, sends an Authenticate carrying the username, then
 * starts a background reader. The reader turns each packet of the seven listed types into a
 * message object on Incoming and passes every other type to SkipProto. Send writes on the caller's
 * thread, while reading happens only on the reader thread. The reader ends on the first exception,
 * including one after Close.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mumble;

namespace ColabClient
{
    // The connection to the server: a CollabSocket and the thread that reads its packets into a queue
    public class CollabCx
    {
        // Packet type numbers as in the Mumble protocol
        public enum PacketType : short
        {
            /// <summary>
            /// These values are compared with GetNextPacketType and passed to SendProto, so each
            /// must equal the protocol's type number.
            /// </summary>
            UDPTunnel = 1,
            Authenticate = 2,
            ServerSync = 5,
            ChannelRemove = 6,
            ChannelState = 7,
            UserRemove = 8,
            UserState = 9,
            TextMessage = 11
        }

        /// <summary>
        /// Concurrent because the reader thread enqueues while CollabClient.Process dequeues on
        /// another thread.
        /// </summary>
        public ConcurrentQueue<object> Incoming = new ConcurrentQueue<object>();

        private CollabSocket Socket = new CollabSocket();

        public void Connect(string host, int port, string name)
        {
            // Only IPv4 addresses are used; First throws when the host resolves to none, before
            // any socket is opened.
            IPAddress Address = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            Socket.Connect(new IPEndPoint(Address, port), host);
            Authenticate Auth = new Authenticate();
            Auth.Username = name;
            // Authentication is sent before the reader starts, so the server's first replies are
            // queued in arrival order.
            Send(PacketType.Authenticate, Auth);

            Thread Reader = new Thread(ReadPackets);
            // A background thread does not keep the process alive when the main thread ends.
            Reader.IsBackground = true;
            Reader.Start();
        }

        public void Send<T>(PacketType type, T message)
        {
            Socket.SendProto(type, message);
        }

        public void Close()
        {
            Socket.Close();
        }

        // Socket thread: only reads and queues, the frame loop handles the packets
        private void ReadPackets()
        {
            try
            {
                while (true)
                {
                    switch (Socket.GetNextPacketType())
                    {
                        case PacketType.UDPTunnel: Incoming.Enqueue(Fetch<UDPTunnel>()); break;
                        case PacketType.ServerSync: Incoming.Enqueue(Fetch<ServerSync>()); break;
                        case PacketType.ChannelRemove: Incoming.Enqueue(Fetch<ChannelRemove>()); break;
                        case PacketType.ChannelState: Incoming.Enqueue(Fetch<ChannelState>()); break;
                        case PacketType.UserRemove: Incoming.Enqueue(Fetch<UserRemove>()); break;
                        case PacketType.UserState: Incoming.Enqueue(Fetch<UserState>()); break;
                        case PacketType.TextMessage: Incoming.Enqueue(Fetch<TextMessage>()); break;
                        // Unlisted types go to SkipProto instead of Fetch, so they never reach
                        // Incoming.
                        default: Socket.SkipProto(); break;
                    }
                }
            }
            catch (Exception)
            {
                // closed by either side
            }
        }

        private T Fetch<T>()
        {
            T Message;
            Socket.FetchProto(out Message);
            return Message;
        }
    }
}
