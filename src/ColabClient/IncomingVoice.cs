using System;
using System.Collections.Generic;
using NSpeex;

namespace ColabClient
{
    // One speaker's incoming voice: decodes its Speex frames and tells the subclass when there is new data
    public abstract class IncomingVoice
    {
        private SpeexDecoder Decoder = new SpeexDecoder(BandMode.UltraWide, true);
        private short[] Samples = new short[4096];
        private List<byte[]> Frames = new List<byte[]>();

        public abstract void NewVoiceData();
        public abstract void StartSpeaking();
        public abstract void StopSpeaking();

        // The frame being handed on (index 0) as 16-bit little-endian PCM
        public byte[] GetFrameBytes(int index)
        {
            return Frames[index];
        }

        internal void Decode(byte[] speexFrame)
        {
            Frames.Clear();
            int Count = Decoder.Decode(speexFrame, 0, speexFrame.Length, Samples, 0, false);
            byte[] Pcm = new byte[Count * 2];
            Buffer.BlockCopy(Samples, 0, Pcm, 0, Pcm.Length);
            Frames.Add(Pcm);
        }
    }
}
