/*
 * Mirrors the server's channels and users into two dictionaries keyed by id, and turns each
 * protocol message into one or more virtual hooks that a subclass overrides. Connect hands off to
 * a CollabCx, whose reader thread fills a queue. Process drains that queue on whichever thread
 * calls it, so the dictionaries and hooks are updated there and not on the socket thread. Session
 * holds -1 until a ServerSync arrives. Voice packets keep one IncomingVoice per sender, made by
 * the subclass's CreateIVoice, from its first packet until an empty frame ends the speech.
 */
using System.Collections.Generic;
using Mumble;

namespace ColabClient
{
    // Client core: keeps the server's users and channels and raises a callback for each event.
    // Packets are read on the connection's thread; Process (called from the frame loop) handles them.
    public abstract class CollabClient
    {
        /// <summary>
        /// -1 means the server has not synced yet; the base Connected replaces it with the session
        /// the server assigned.
        /// </summary>
        public int Session = -1;
        public Dictionary<uint, User> Users = new Dictionary<uint, User>();
        public Dictionary<uint, Channel> Channels = new Dictionary<uint, Channel>();
        // Whether the text message being delivered was sent to a channel rather than to users
        public bool TextToChannel;

        /// <summary>
        /// The only path from the socket thread into this class is Cx.Incoming.
        /// </summary>
        private CollabCx Cx = new CollabCx();
        /// <summary>
        /// Speakers with speech in progress, keyed by sender session; an entry lives from that
        /// sender's first voice packet until its empty frame.
        /// </summary>
        private Dictionary<uint, IncomingVoice> Voices = new Dictionary<uint, IncomingVoice>();

        public void Connect(string host, int port, string name)
        {
            Cx.Connect(host, port, name);
        }

        public void Disconnect()
        {
            Cx.Close();
        }

        public void Process()
        {
            object P;
            // Drains everything queued so far, including packets that arrive while the loop runs,
            // so one call can raise many hooks.
            while (Cx.Incoming.TryDequeue(out P))
            {
                Channel C;
                User U;
                if (P is ServerSync)
                {
                    // An override of Connected that skips the base call leaves Session at -1.
                    Connected((int)((ServerSync)P).Session);
                    // the user list is complete once the server has synced
                    UsersChanged();
                }
                else if (P is ChannelState)
                {
                    ChannelState CS = (ChannelState)P;
                    // ChannelId.Value throws if a ChannelState carries no id; for a known channel
                    // the name is overwritten even when the message carries none.
                    if (Channels.TryGetValue(CS.ChannelId.Value, out C))
                    {
                        C.Name = CS.Name;
                        ChannelsChanged();
                    }
                    else
                    {
                        C = new Channel();
                        C.ID = CS.ChannelId.Value;
                        C.Name = CS.Name;
                        // The channel is stored before ChannelAdded runs, so the hook already
                        // finds it in Channels.
                        Channels[C.ID] = C;
                        ChannelAdded(C);
                    }
                }
                else if (P is ChannelRemove)
                {
                    ChannelRemove CR = (ChannelRemove)P;
                    if (Channels.TryGetValue(CR.ChannelId, out C))
                    {
                        // Removed before the hook runs; a remove for an unknown id is ignored.
                        Channels.Remove(CR.ChannelId);
                        ChannelRemoved(C);
                    }
                }
                else if (P is UserState)
                {
                    UserState US = (UserState)P;
                    // For a known user only the channel is taken from the message, and only when
                    // present; the stored name stays as first received.
                    if (Users.TryGetValue(US.Session.Value, out U))
                    {
                        if (US.ChannelId.HasValue)
                            U.ChannelId = US.ChannelId.Value;
                        UserStateChanged(U);
                    }
                    else
                    {
                        U = new User();
                        U.Session = US.Session.Value;
                        U.Name = US.Name;
                        // A new user whose message has no channel is put in channel 0.
                        U.ChannelId = US.ChannelId ?? 0;
                        Users[U.Session] = U;
                        UserAdded(U);
                    }
                }
                else if (P is UserRemove)
                {
                    UserRemove UR = (UserRemove)P;
                    if (Users.TryGetValue(UR.Session, out U))
                    {
                        // A remove for an unknown session is ignored.
                        Users.Remove(UR.Session);
                        UserRemoved(U);
                    }
                }
                else if (P is TextMessage)
                {
                    TextMessage TM = (TextMessage)P;
                    // Set before the hook so NewTextMessage can read it for this message; it keeps
                    // that value until the next text message.
                    TextToChannel = TM.ChannelId.Count > 0;
                    NewTextMessage(TM.Message, TM.Actor);
                }
                else if (P is UDPTunnel)
                    VoicePacket(((UDPTunnel)P).Packet);
            }
        }

        // Voice packet: header byte (codec << 5 | target), sender session, sequence, then Speex frames,
        // each behind a length byte (0x80 set when another frame follows); an empty frame ends the speech.
        private void VoicePacket(byte[] packet)
        {
            // Pos starts at 1 to step over the header byte; getValue's return value advances Pos
            // past each number read.
            ulong Sender, Sequence;
            int Pos = 1;
            Pos += MumbleNum.getValue(packet, Pos, out Sender);
            Pos += MumbleNum.getValue(packet, Pos, out Sequence);

            IncomingVoice V;
            // A packet after the sender's speech ended finds no entry and starts a new voice with
            // StartSpeaking.
            if (!Voices.TryGetValue((uint)Sender, out V))
            {
                V = CreateIVoice();
                V.Session = (uint)Sender;
                Voices[(uint)Sender] = V;
                V.StartSpeaking();
            }

            // each frame is decoded and handed on in turn
            ulong Count = 0;
            // The loop stops when a frame's length byte lacks the 0x80 bit or the packet runs out;
            // for a length byte 0x94, Len is 20, More is true and the next frame starts 21 bytes
            // on.
            bool More = true;
            while (More && Pos < packet.Length)
            {
                int Len = packet[Pos] & 0x7F;
                More = (packet[Pos] & 0x80) != 0;
                // A zero length ends the speech; any frames after it in this packet are not read.
                if (Len == 0)
                {
                    Voices.Remove((uint)Sender);
                    V.StopSpeaking();
                    break;
                }
                byte[] F = new byte[Len];
                System.Array.Copy(packet, Pos + 1, F, 0, Len);
                // Frames get consecutive sequence numbers from the header's: sequence 40 with
                // three frames gives 40, 41 and 42.
                NewSpeexData(F, 0, Sequence + Count++);
                // Decode replaces the voice's current frame, and NewVoiceData runs before the next
                // Decode, so the subclass must read GetFrameBytes within that call.
                V.Decode(F);
                V.NewVoiceData();
                Pos += 1 + Len;
            }
        }

        /// <summary>
        /// A negative user or channel leaves that target out; both non-negative address the user
        /// and the channel together.
        /// </summary>
        public void SendTextMessage(string msg, int user, int channel)
        {
            TextMessage TM = new TextMessage();
            TM.Message = msg;
            if (user >= 0)
                TM.Session.Add((uint)user);
            if (channel >= 0)
                TM.ChannelId.Add((uint)channel);
            Cx.Send(CollabCx.PacketType.TextMessage, TM);
        }

        /// <summary>
        /// No id is set; this class adds the channel only when a ChannelState for it comes back
        /// through Process.
        /// </summary>
        public void CreateChannel(string name)
        {
            ChannelState CS = new ChannelState();
            CS.Name = name;
            Cx.Send(CollabCx.PacketType.ChannelState, CS);
        }

        /// <summary>
        /// The local User entry changes only when a UserState for this session comes back through
        /// Process.
        /// </summary>
        public void JoinChannel(int channel)
        {
            UserState US = new UserState();
            US.Session = (uint)Session;
            US.ChannelId = (uint)channel;
            Cx.Send(CollabCx.PacketType.UserState, US);
        }

        public virtual void Connected(int session)
        {
            Session = session;
        }

        /// <summary>
        /// Default hooks do nothing; a subclass overrides only the events it needs.
        /// </summary>
        public virtual void ChannelAdded(Channel c) { }
        public virtual void ChannelRemoved(Channel c) { }
        public virtual void ChannelsChanged() { }
        public virtual void UserAdded(User u) { }
        public virtual void UserRemoved(User u) { }
        public virtual void UserStateChanged(User u) { }
        public virtual void UsersChanged() { }
        public virtual void NewTextMessage(string msg, uint from) { }
        public virtual void NewSpeexData(byte[] buffer, int offset, ulong sequence) { }
        /// <summary>
        /// Called on a sender's first voice packet, and again after each empty frame, to make that
        /// speaker's decoder.
        /// </summary>
        public abstract IncomingVoice CreateIVoice();
    }
}
