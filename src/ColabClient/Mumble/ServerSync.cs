using ProtoBuf;

// The protocol's ServerSync message (Mumble.proto numbering), with only the fields used
namespace Mumble
{
    [ProtoContract]
    public class ServerSync
    {
        [ProtoMember(1)] public uint Session;
    }
}
