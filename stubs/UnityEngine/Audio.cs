// Stands in for the engine's audio (AudioSource, AudioClip): nothing is heard, a source keeps its clip and play state.
namespace UnityEngine
{
    public class AudioClip : Object { public float length; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f, pitch = 1f;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        bool paused;

        public void Play() { isPlaying = true; paused = false; }
        public void Stop() { isPlaying = false; paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
    }
}
