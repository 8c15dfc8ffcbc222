using System.Collections.Generic;
using ProtoBuf;

// The protocol's TextMessage message (Mumble.proto numbering), with only the fields used
namespace Mumble
{
    [ProtoContract]
    public class TextMessage
    {
        [ProtoMember(1)] public uint Actor;
        [ProtoMember(2)] public List<uint> Session = new List<uint>();
        [ProtoMember(3)] public List<uint> ChannelId = new List<uint>();
        [ProtoMember(5)] public string Message;
    }
}
