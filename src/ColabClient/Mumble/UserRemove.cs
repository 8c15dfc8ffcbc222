using ProtoBuf;

// The protocol's UserRemove message (Mumble.proto numbering), with only the fields used
namespace Mumble
{
    [ProtoContract]
    public class UserRemove
    {
        [ProtoMember(1)] public uint Session;
    }
}
