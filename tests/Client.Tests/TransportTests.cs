/*
 * Tests CollabSocket's packet transport and the MumbleNum number encoding. EchoSocket starts a
 * loopback TLS listener that sends every byte back on a background task and connects a
 * CollabSocket to it. Packets the socket sends therefore come back to be read, skipped or parsed.
 * Failed connections are checked for a Disconnected state, and MumbleNum is checked by round trips
 * and by decoding fixed byte forms.
 */
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading.Tasks;
using ColabClient;
using ProtoBuf;
using Xunit;

public class TransportTests
{
    /// <summary>
    /// A small protobuf message used as a packet body.
    /// </summary>
    [ProtoContract]
    public class Probe
    {
        [ProtoMember(1)] public string Text;
        [ProtoMember(2)] public uint Number;
    }

    // A CollabSocket connected, as the server names itself, to a loopback TLS peer (the server stand-in's
    // certificate) that sends every byte straight back.
    static CollabSocket EchoSocket(out TcpListener listener, string serverName = "127.0.0.1", CollabSocket socket = null)
    {
        // Port 0 lets the OS pick a free port; the chosen one is read back from LocalEndpoint.
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task<TcpClient> accepted = listener.AcceptTcpClientAsync();
        Task.Run(() =>
        {
            SslStream peer = new SslStream(accepted.Result.GetStream());
            peer.AuthenticateAsServer(CollabServer.Certificate);
            // Reads from the TLS stream and writes the same bytes back to it, so every sent packet
            // comes back.
            peer.CopyTo(peer);
        });
        // A caller may pass its own socket so it can still inspect the state when Connect throws.
        socket = socket ?? new CollabSocket();
        socket.Connect((IPEndPoint)listener.LocalEndpoint, serverName);
        return socket;
    }

    [Fact]
    public void J1_SentPacketIsReadBackWithItsTypeAndBody_AndSkipProtoSkipsABody()
    {
        CollabSocket socket = EchoSocket(out TcpListener listener);
        Assert.True(socket.IsReady);
        Assert.Equal(CollabSocket.SocketState.Connected, socket.State);

        // Type numbers 7 and 11 only have to differ, so the type can be told apart on read-back.
        socket.SendProto((CollabCx.PacketType)7, new Probe { Text = "skipped", Number = 1 });
        socket.SendProto((CollabCx.PacketType)11, new Probe { Text = "hello", Number = 300 });

        Assert.Equal((CollabCx.PacketType)7, socket.GetNextPacketType());
        // Skips packet 7's body, so the next header read is packet 11's.
        socket.SkipProto();
        Assert.Equal((CollabCx.PacketType)11, socket.GetNextPacketType());
        socket.FetchProto(out Probe got);
        Assert.Equal("hello", got.Text);
        Assert.Equal(300u, got.Number);

        socket.Close();
        // Closing a second time must not throw.
        socket.Close();
        listener.Stop();
    }

    [Fact]
    public void J1_ConnectRefusesAServerWhoseCertificateIsForAnotherName()
    {
        CollabSocket socket = new CollabSocket();
        Assert.Throws<AuthenticationException>(() => EchoSocket(out TcpListener listener, "collab.example", socket));
        Assert.Equal(CollabSocket.SocketState.Disconnected, socket.State);
        socket.Close();
    }

    [Fact]
    public void J1_ConnectFailureMarksTheSocketDisconnected()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        IPEndPoint closed = (IPEndPoint)listener.LocalEndpoint;
        // The port is closed again before Connect, so the connection is refused.
        listener.Stop();
        CollabSocket socket = new CollabSocket();
        Assert.ThrowsAny<SocketException>(() => socket.Connect(closed, "127.0.0.1"));
        Assert.Equal(CollabSocket.SocketState.Disconnected, socket.State);
        Assert.False(socket.IsReady);
    }

    [Fact]
    public void J2_MumbleNumbersRoundTripInEachForm()
    {
        foreach (ulong value in new ulong[] { 127, 16383, 70000, 1UL << 40 })
        {
            byte[] bytes = MumbleNum.getBytes(value, false);
            // For the four values tested, 127 takes 1 byte, 16383 two, 70000 five and 2^40 nine.
            Assert.Equal(value < 128 ? 1 : value < 16384 ? 2 : value < 70001 ? 5 : 9, bytes.Length);
            Assert.Equal(bytes.Length, MumbleNum.getValue(bytes, 0, out ulong back));
            Assert.Equal(value, back);
        }
        // the 3- and 4-byte forms other encoders use
        Assert.Equal(3, MumbleNum.getValue(new byte[] { 0xC1, 2, 3 }, 0, out ulong three));
        Assert.Equal(0x10203UL, three);
        Assert.Equal(4, MumbleNum.getValue(new byte[] { 0xE1, 2, 3, 4 }, 0, out ulong four));
        Assert.Equal(0x1020304UL, four);
    }
}
