// Stand-in for the Unity engine's audio: silent clips with a length, playheads on real frame time,
// and a mixer of named dB values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        /// <summary>One-shots by clip name since the last screen block.</summary>
        internal static readonly Dictionary<string, int> shots = new();
        internal readonly List<AudioClip> oneShots = new();

        public AudioClip clip;
        public bool loop;
        public float pitch = 1, volume = 1;

        float playhead;

        /// <summary>Until the clip's length has run at its pitch, always while looping, or until Stop.</summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            playhead = 0;
            isPlaying = clip != null;
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip)
        {
            oneShots.Add(clip);
            shots[clip.name] = shots.GetValueOrDefault(clip.name) + 1;
        }

        internal void Advance()
        {
            playhead += PlayerLoop.Step * pitch;
            if (isPlaying && !loop && playhead >= clip.length) isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal static readonly List<AudioMixer> all = new();
        internal readonly Dictionary<string, float> values = new();

        public AudioMixer() => all.Add(this);

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }
    }
}
