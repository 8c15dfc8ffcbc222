using ProtoBuf;

// The protocol's ChannelState message (Mumble.proto numbering), with only the fields used
namespace Mumble
{
    [ProtoContract]
    public class ChannelState
    {
        [ProtoMember(1)] public uint? ChannelId;
        [ProtoMember(3)] public string Name;
    }
}
