using ProtoBuf;

// The protocol's UserState message (Mumble.proto numbering), with only the fields used
namespace Mumble
{
    [ProtoContract]
    public class UserState
    {
        [ProtoMember(1)] public uint? Session;
        [ProtoMember(3)] public string Name;
        [ProtoMember(5)] public uint? ChannelId;
    }
}
