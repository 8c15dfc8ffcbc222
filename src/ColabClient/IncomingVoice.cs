using System;
using NSpeex;

namespace ColabClient
{
    // One speaker's incoming voice: decodes its Speex frames and tells the subclass when there is new data
    public abstract class IncomingVoice
    {
        private SpeexDecoder Decoder = new SpeexDecoder(BandMode.UltraWide, true);
        private short[] Samples = new short[4096];
        private byte[] Frame = new byte[0];

        // The session of the user speaking
        public uint Session;

        public abstract void NewVoiceData();
        public abstract void StartSpeaking();
        public abstract void StopSpeaking();

        // The frame being handed on (index 0) as 16-bit little-endian PCM
        public byte[] GetFrameBytes(int index)
        {
            return Frame;
        }

        internal void Decode(byte[] speexFrame)
        {
            int Count = Decoder.Decode(speexFrame, 0, speexFrame.Length, Samples, 0, false);
            Frame = new byte[Count * 2];
            Buffer.BlockCopy(Samples, 0, Frame, 0, Frame.Length);
        }
    }
}
