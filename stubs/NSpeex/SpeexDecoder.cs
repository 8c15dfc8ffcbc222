// Stands in for NSpeex (SpeexDecoder): hands the decoding on to Debian's libspeex (package libspeex1).
using System;
using System.Runtime.InteropServices;

namespace NSpeex
{
    public unsafe class SpeexDecoder
    {
        const string Lib = "libspeex.so.1";
        const int SET_ENH = 0, GET_FRAME_SIZE = 3;

        [DllImport(Lib)] static extern IntPtr speex_lib_get_mode(int mode);
        [DllImport(Lib)] static extern IntPtr speex_decoder_init(IntPtr mode);
        [DllImport(Lib)] static extern void speex_decoder_destroy(IntPtr state);
        [DllImport(Lib)] static extern int speex_decoder_ctl(IntPtr state, int request, ref int value);
        [DllImport(Lib)] static extern int speex_decode_int(IntPtr state, IntPtr bits, short* output);
        [DllImport(Lib)] static extern void speex_bits_init(IntPtr bits);
        [DllImport(Lib)] static extern void speex_bits_destroy(IntPtr bits);
        [DllImport(Lib)] static extern void speex_bits_read_from(IntPtr bits, byte* bytes, int len);
        [DllImport(Lib)] static extern int speex_bits_remaining(IntPtr bits);

        private IntPtr State;
        private IntPtr Bits = Marshal.AllocHGlobal(64); // SpeexBits is 48 bytes on 64-bit
        private int FrameSize;

        public SpeexDecoder(BandMode mode, bool enhanced)
        {
            State = speex_decoder_init(speex_lib_get_mode((int)mode));
            int Enh = enhanced ? 1 : 0;
            speex_decoder_ctl(State, SET_ENH, ref Enh);
            speex_decoder_ctl(State, GET_FRAME_SIZE, ref FrameSize);
            speex_bits_init(Bits);
        }

        ~SpeexDecoder()
        {
            if (State != IntPtr.Zero)
            {
                speex_decoder_destroy(State);
                speex_bits_destroy(Bits);
            }
            Marshal.FreeHGlobal(Bits);
        }

        // Decodes every frame in the input; returns the number of samples written
        public int Decode(byte[] inData, int inOffset, int inCount, short[] outData, int outOffset, bool lostFrame)
        {
            fixed (short* Out = outData)
            {
                if (lostFrame || inData == null)
                {
                    speex_decode_int(State, IntPtr.Zero, Out + outOffset);
                    return FrameSize;
                }
                fixed (byte* In = inData)
                    speex_bits_read_from(Bits, In + inOffset, inCount);
                int Count = 0;
                while (outOffset + Count + FrameSize <= outData.Length && speex_bits_remaining(Bits) >= 5
                    && speex_decode_int(State, Bits, Out + outOffset + Count) == 0)
                    Count += FrameSize;
                return Count;
            }
        }
    }
}
