/*
 * Wraps a TCP connection in a TLS stream and frames protobuf messages over it. Each message is a
 * big-endian 16-bit packet type followed by a protobuf body with a big-endian 32-bit length
 * prefix. Connect must run first: it opens the socket, authenticates as client, and only then sets
 * the stream, reader and writer fields, so IsReady stays false until the handshake succeeds. A
 * receiver calls GetNextPacketType and then either FetchProto or SkipProto to consume the body.
 * Sends and skips lock on the TLS stream, which LockTarget also exposes.
 */
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace ColabClient
{
	internal class CollabSocket
	{
		private TcpClient m_client;
		private IPEndPoint m_host;
		private NetworkStream BaseStream;
		private Stream SSL;
		private BinaryReader Rdr;
		private BinaryWriter Wrtr;

		public enum SocketState {Waiting=0, Connecting=1, Connected=2, Disconnected=3};
		public SocketState State;


		public CollabSocket()
		{
		}

		public Stream LockTarget
		{
			get
			{
				return SSL;
			}
		}

        public bool IsDataAvailable
        {
            get {
                if (BaseStream == null)
                    return false;
                else return BaseStream.DataAvailable;
            }
        }

		/// <summary>
		/// On either failure State becomes Disconnected and the exception is rethrown; after a TLS
		/// failure the TCP client is closed too.
		/// </summary>
		public void Connect(IPEndPoint Host, string Name)
		{
            State = SocketState.Connecting;
            m_host = Host;

            try
            {
                m_client = new TcpClient();
                m_client.Connect(Host);
            }
            catch (System.Exception e)
            {
                State = SocketState.Disconnected;
                throw e;
            }
			
			// The validation callback accepts the server certificate only when there are no policy
			// errors, and the selection callback returns null so no client certificate is offered.
			SslStream Tls = new SslStream(m_client.GetStream(), false, ValidateCallback, SelectCallback);
            try
            {
                Tls.AuthenticateAsClient(Name);
            }
            catch (System.Exception e)
            {
                State = SocketState.Disconnected;
                m_client.Close();
                throw e;
            }

			BaseStream = m_client.GetStream();
			SSL = Tls;

            Rdr = new BinaryReader(SSL);
			Wrtr = new BinaryWriter(SSL);
		}

		/// <summary>
		/// Clearing SSL first makes a repeated call do nothing; the other handles are cleared too,
		/// so IsReady reports false afterwards.
		/// </summary>
		public void Close()
		{
			if (SSL != null)
			{
				SSL = null;

                Rdr.Close();
                Wrtr.Close();

				BaseStream.Close();
				m_client.Close();


				m_client = null;
				BaseStream = null;
				Rdr = null;
				Wrtr = null;

			}
		}

		/// <summary>
		/// Once the writer exists, the first call moves State from Connecting to Connected; Waiting
		/// or Disconnected yield false.
		/// </summary>
		public bool IsReady
		{
			get
			{
				if (Wrtr == null)
					return false;

				if (State == SocketState.Connecting)
				{
					State = SocketState.Connected;
					return true;
				}
				else if (State == SocketState.Connected)
					return true;
				else
					return false;
			}
		}
		
		private bool ValidateCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			return errors == SslPolicyErrors.None;
		}

		private X509Certificate SelectCallback(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
		{
			return null;
		}

        //Communications

        public CollabCx.PacketType GetNextPacketType()
        {

            // Two bytes are read in network order, e.g. bytes 00 05 give type value 5.
            short TypeVal = IPAddress.NetworkToHostOrder(Rdr.ReadInt16());

            return (CollabCx.PacketType)TypeVal;
        }

        //Send Packet, blocking
        public void SendProto<T>(CollabCx.PacketType typ, T payload)
        {
            lock (SSL)
            {
                // The type goes through the BinaryWriter and is flushed before protobuf-net writes
                // its 4-byte length and body straight to the same TLS stream, keeping the bytes in
                // order.
                Wrtr.Write(IPAddress.HostToNetworkOrder((short)typ));
                Wrtr.Flush();
                ProtoBuf.Serializer.SerializeWithLengthPrefix<T>(SSL, payload, ProtoBuf.PrefixStyle.Fixed32BigEndian);
                SSL.Flush();
                Wrtr.Flush();

            }

        }

        //Skips a packet that we don't care about receiving
        public void SkipProto()
        {
            //We will just perform a read
            lock (SSL)
            {
                int len;
                byte[] data;

                // The length is a big-endian 32-bit count; only a length below 1200000 is followed
                // by reading and discarding that many bytes.
                len = IPAddress.NetworkToHostOrder(Rdr.ReadInt32());

                if (len < 1200000) {
                    data = Rdr.ReadBytes(len);

                    data = null;
                }


            }
        }

        //Receives a protobuf message, blocking
        public void FetchProto<T>(out T payload)
        {

			// This read takes no lock and expects the packet type to have been read already by
			// GetNextPacketType.
			payload = ProtoBuf.Serializer.DeserializeWithLengthPrefix<T>(SSL, ProtoBuf.PrefixStyle.Fixed32BigEndian);

        }

    }

   
}
