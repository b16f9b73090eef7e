// Stand-in for the Unity engine (Animator), not Unity: no clips are played; a state's normalized time runs one unit a second.
namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal int _hash;
        public float normalizedTime { get; internal set; }
        public int shortNameHash => _hash;
        public bool IsName(string name) => Animator.StringToHash(name) == _hash;
    }

    public sealed class Animator : Behaviour
    {
        [System.NonSerialized] AnimatorStateInfo _state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name)
        {
            int h = unchecked((int)2166136261);
            foreach (char c in name) h = unchecked((h ^ c) * 16777619);
            return h;
        }

        public void Play(string stateName)
        {
            if (runtimeAnimatorController == null) return;
            _state = new AnimatorStateInfo { _hash = StringToHash(stateName) };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;

        /// <summary>
        /// Does nothing here, while Unity's sets the controller parameter.
        /// </summary>
        public void SetInteger(string name, int value) { }

        void Update()
        {
            if (runtimeAnimatorController != null && _state._hash != 0)
                _state.normalizedTime += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        }
    }
}
