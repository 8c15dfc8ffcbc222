// Part of the stand-in for the Unity engine: audio as state (a sample buffer and a play clock), nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float[] data;
        internal int channels, frequency;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[Math.Max(0, lengthSamples * channels)], channels = channels, frequency = frequency };

        internal int samples => channels > 0 ? data.Length / channels : 0;

        // writes from offsetSamples, wrapping round the end of the clip
        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_Start;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        internal AudioSource() { }

        public void Play()
        {
            m_Playing = true;
            m_Start = Time.time;
        }

        float Played => Time.time - m_Start;

        // true from Play() until the clip has run out (by Time.time)
        public bool isPlaying => m_Playing && clip != null && clip.frequency > 0 && (loop || Played * clip.frequency < clip.samples);

        public int timeSamples => isPlaying && clip.samples > 0 ? (int)(Played * clip.frequency) % clip.samples : 0;
    }
}
