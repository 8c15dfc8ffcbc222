// Stands in for the collaboration server: the protobuf-over-TLS protocol of src/ColabClient, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using ColabClient;
using Mumble;
using ProtoBuf;

public class CollabServer
{
    private class Peer
    {
        public TcpClient Tcp;
        public Stream S;
        public uint Session;
        public string Name;
        public uint Channel;
    }

    // The certificate for 127.0.0.1 and localhost: made at the first start, kept in the current user's store and
    // trusted there (as a deployed server's is trusted on the machines of its users), reused while it is valid
    public static readonly X509Certificate2 Certificate = StoredCertificate();

    private TcpListener Listener;
    // Everything below is guarded by lock (Peers)
    private List<Peer> Peers = new List<Peer>();
    private SortedDictionary<uint, string> Channels = new SortedDictionary<uint, string> { { 0, "Root" } };
    private uint NextSession = 1, NextChannel = 1;

    public int Start(int port)
    {
        Listener = new TcpListener(IPAddress.Loopback, port);
        Listener.Start();
        Thread T = new Thread(AcceptClients);
        T.IsBackground = true;
        T.Start();
        return ((IPEndPoint)Listener.LocalEndpoint).Port;
    }

    public void Stop()
    {
        Listener.Stop();
        lock (Peers)
            foreach (Peer P in Peers)
                P.Tcp.Close();
    }

    private void AcceptClients()
    {
        try
        {
            while (true)
            {
                TcpClient C = Listener.AcceptTcpClient();
                Thread T = new Thread(() => Serve(C));
                T.IsBackground = true;
                T.Start();
            }
        }
        catch (Exception)
        {
            // stopped
        }
    }

    private void Serve(TcpClient tcp)
    {
        Peer P = new Peer { Tcp = tcp };
        try
        {
            SslStream Ssl = new SslStream(tcp.GetStream());
            Ssl.AuthenticateAsServer(Certificate);
            P.S = Ssl;
            byte[] Type = new byte[2];
            while (true)
            {
                P.S.ReadExactly(Type);
                switch ((CollabCx.PacketType)(Type[0] << 8 | Type[1]))
                {
                    case CollabCx.PacketType.Authenticate: Join(P, Read<Authenticate>(P).Username); break;
                    case CollabCx.PacketType.ChannelState: AddChannel(Read<ChannelState>(P).Name); break;
                    case CollabCx.PacketType.UserState: Move(Read<UserState>(P)); break;
                    case CollabCx.PacketType.TextMessage: Relay(P, Read<TextMessage>(P)); break;
                    case CollabCx.PacketType.UDPTunnel: RelayVoice(P, Read<UDPTunnel>(P).Packet); break;
                    default:
                        byte[] Len = new byte[4];
                        P.S.ReadExactly(Len);
                        P.S.ReadExactly(new byte[Len[0] << 24 | Len[1] << 16 | Len[2] << 8 | Len[3]]);
                        break;
                }
            }
        }
        catch (Exception)
        {
            // disconnected
        }
        Leave(P);
    }

    private static X509Certificate2 StoredCertificate()
    {
        const string Subject = "CN=Collaboration server stand-in";
        using X509Store My = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        My.Open(OpenFlags.ReadWrite);
        foreach (X509Certificate2 C in My.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, Subject, true))
            if (C.HasPrivateKey)
                return C;
        CertificateRequest Request = new CertificateRequest(Subject, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        SubjectAlternativeNameBuilder Names = new SubjectAlternativeNameBuilder();
        Names.AddIpAddress(IPAddress.Loopback);
        Names.AddDnsName("localhost");
        Request.CertificateExtensions.Add(Names.Build());
        Request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        X509Certificate2 Made = X509CertificateLoader.LoadPkcs12(Request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)).Export(X509ContentType.Pfx), null);
        My.Add(Made);
        using X509Store Root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        Root.Open(OpenFlags.ReadWrite);
        Root.Add(X509CertificateLoader.LoadCertificate(Made.RawData));
        return Made;
    }

    private static T Read<T>(Peer p)
    {
        return Serializer.DeserializeWithLengthPrefix<T>(p.S, PrefixStyle.Fixed32BigEndian);
    }

    // Framed as CollabSocket.SendProto writes it; a peer that has gone is skipped
    private static void Send<T>(Peer p, CollabCx.PacketType type, T message)
    {
        MemoryStream M = new MemoryStream();
        M.WriteByte((byte)((short)type >> 8));
        M.WriteByte((byte)type);
        Serializer.SerializeWithLengthPrefix(M, message, PrefixStyle.Fixed32BigEndian);
        try
        {
            p.S.Write(M.ToArray());
        }
        catch (Exception)
        {
        }
    }

    private static UserState StateOf(Peer p)
    {
        return new UserState { Session = p.Session, Name = p.Name, ChannelId = p.Channel };
    }

    // A new user gets the channels and users, everyone else hears of it, then the sync with its session
    private void Join(Peer p, string name)
    {
        lock (Peers)
        {
            p.Session = NextSession++;
            p.Name = name;
            Peers.Add(p);
            foreach (KeyValuePair<uint, string> C in Channels)
                Send(p, CollabCx.PacketType.ChannelState, new ChannelState { ChannelId = C.Key, Name = C.Value });
            foreach (Peer Q in Peers)
            {
                Send(p, CollabCx.PacketType.UserState, StateOf(Q));
                if (Q != p)
                    Send(Q, CollabCx.PacketType.UserState, StateOf(p));
            }
            Send(p, CollabCx.PacketType.ServerSync, new ServerSync { Session = p.Session });
        }
        Console.WriteLine("collab: " + name + " joined as session " + p.Session);
    }

    private void AddChannel(string name)
    {
        lock (Peers)
        {
            uint Id = NextChannel++;
            Channels[Id] = name;
            foreach (Peer Q in Peers)
                Send(Q, CollabCx.PacketType.ChannelState, new ChannelState { ChannelId = Id, Name = name });
        }
    }

    private void Move(UserState state)
    {
        lock (Peers)
        {
            Peer Who = Peers.Find(Q => Q.Session == state.Session);
            if (Who == null || !state.ChannelId.HasValue || !Channels.ContainsKey(state.ChannelId.Value))
                return;
            Who.Channel = state.ChannelId.Value;
            foreach (Peer Q in Peers)
                Send(Q, CollabCx.PacketType.UserState, new UserState { Session = Who.Session, ChannelId = Who.Channel });
        }
    }

    // To the users named and everyone in the channels named, not back to the sender
    private void Relay(Peer from, TextMessage message)
    {
        lock (Peers)
        {
            message.Actor = from.Session;
            foreach (Peer Q in Peers)
                if (Q != from && (message.Session.Contains(Q.Session) || message.ChannelId.Contains(Q.Channel)))
                    Send(Q, CollabCx.PacketType.TextMessage, message);
        }
    }

    // The sender's session goes in after the header byte; the others in its channel get it
    private void RelayVoice(Peer from, byte[] packet)
    {
        MemoryStream M = new MemoryStream();
        M.WriteByte(packet[0]);
        M.Write(MumbleNum.getBytes(from.Session, false));
        M.Write(packet, 1, packet.Length - 1);
        UDPTunnel Out = new UDPTunnel { Packet = M.ToArray() };
        lock (Peers)
            foreach (Peer Q in Peers)
                if (Q != from && Q.Channel == from.Channel)
                    Send(Q, CollabCx.PacketType.UDPTunnel, Out);
    }

    private void Leave(Peer p)
    {
        p.Tcp.Close();
        lock (Peers)
        {
            if (!Peers.Remove(p))
                return;
            foreach (Peer Q in Peers)
                Send(Q, CollabCx.PacketType.UserRemove, new UserRemove { Session = p.Session });
        }
        Console.WriteLine("collab: " + p.Name + " left");
    }
}
