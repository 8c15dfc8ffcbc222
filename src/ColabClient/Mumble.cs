using System.Collections.Generic;
using ProtoBuf;

// The protocol's protobuf messages (Mumble.proto numbering), with only the fields the client and server use
namespace Mumble
{
    [ProtoContract]
    public class UDPTunnel
    {
        [ProtoMember(1)] public byte[] Packet;
    }

    [ProtoContract]
    public class Authenticate
    {
        [ProtoMember(1)] public string Username;
    }

    [ProtoContract]
    public class ServerSync
    {
        [ProtoMember(1)] public uint Session;
    }

    [ProtoContract]
    public class ChannelRemove
    {
        [ProtoMember(1)] public uint ChannelId;
    }

    [ProtoContract]
    public class ChannelState
    {
        [ProtoMember(1)] public uint? ChannelId;
        [ProtoMember(3)] public string Name;
    }

    [ProtoContract]
    public class UserRemove
    {
        [ProtoMember(1)] public uint Session;
    }

    [ProtoContract]
    public class UserState
    {
        [ProtoMember(1)] public uint? Session;
        [ProtoMember(3)] public string Name;
        [ProtoMember(5)] public uint? ChannelId;
    }

    [ProtoContract]
    public class TextMessage
    {
        [ProtoMember(1)] public uint Actor;
        [ProtoMember(2)] public List<uint> Session = new List<uint>();
        [ProtoMember(3)] public List<uint> ChannelId = new List<uint>();
        [ProtoMember(5)] public string Message;
    }
}
