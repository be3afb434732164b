// Stand-in for the Unity engine, not Unity's code: audio is not played. Sources keep their clip, volume, pitch
// and loop, and count what they were asked to play, so it can be read back.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public int playCount;
        bool playing;
        float startTime;

        // A loop plays until stopped; a clip until its length has passed.
        public bool isPlaying => playing && (loop || clip == null || Time.time - startTime < clip.length);
        public void Play()
        {
            playing = true;
            startTime = Time.time;
            playCount++;
        }
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip oneShot) => playCount++;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
    public class AudioMixerGroup : Object { }
}
