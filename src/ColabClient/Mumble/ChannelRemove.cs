using ProtoBuf;

// The protocol's ChannelRemove message (Mumble.proto numbering), with only the fields used
namespace Mumble
{
    [ProtoContract]
    public class ChannelRemove
    {
        [ProtoMember(1)] public uint ChannelId;
    }
}
