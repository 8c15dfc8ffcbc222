using ProtoBuf;

// The protocol's UDPTunnel message (Mumble.proto numbering), with only the fields used
namespace Mumble
{
    [ProtoContract]
    public class UDPTunnel
    {
        [ProtoMember(1)] public byte[] Packet;
    }
}
