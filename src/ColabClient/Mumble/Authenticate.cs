using ProtoBuf;

// The protocol's Authenticate message (Mumble.proto numbering), with only the fields used
namespace Mumble
{
    [ProtoContract]
    public class Authenticate
    {
        [ProtoMember(1)] public string Username;
    }
}
