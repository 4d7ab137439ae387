// Engine stand-in: audio. Clips are blank placeholders (length 0 unless made with AudioClip.Create);
// AudioSource keeps its play state: a looping or playing source is playing until Stop or its clip's end.
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        private bool _playing;
        private float _startedAt;

        /// <summary>How many times Play or PlayOneShot was called.</summary>
        public int playCount { get; private set; }

        public bool isPlaying => _playing && (loop || clip == null || clip.length <= 0 || Time.time - _startedAt < clip.length);

        public void Play()
        {
            _playing = true;
            _startedAt = Time.time;
            playCount++;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1) => playCount++;
        public void Stop() => _playing = false;
        public void Pause() => _playing = false;
    }
}
