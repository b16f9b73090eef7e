// Stand-in for the Unity engine (audio), not Unity: nothing is heard; a source plays for its clip's length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioListener : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized] bool _playing, _paused;
        [System.NonSerialized] float _endTime, _left;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying => _playing && !_paused && clip != null && Time.unscaledTime < _endTime;

        public void Play() { _playing = true; _paused = false; _endTime = Time.unscaledTime + (clip == null ? 0 : clip.length); }
        public void Stop() => _playing = _paused = false;
        public void Pause() { if (isPlaying) { _paused = true; _left = _endTime - Time.unscaledTime; } }
        public void UnPause() { if (_paused) { _paused = false; _endTime = Time.unscaledTime + _left; } }
    }
}
