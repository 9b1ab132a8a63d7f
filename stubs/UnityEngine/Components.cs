// Stand-in for the Unity engine: Animator and AudioSource keep their state so a host or a test can
// read it; nothing is animated or heard. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>Stand-in only: the state last given to Play, null after Rebind.</summary>
        public string lastPlayedState { get; private set; }

        /// <summary>
        /// Any name is stored; Unity sets only parameters its controller defines and warns on
        /// others.
        /// </summary>
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        /// <summary>A trigger stays set (GetBool reads it) until Rebind.</summary>
        public void SetTrigger(string name) { parameters[name] = true; }

        /// <summary>
        /// Layer and normalizedTime are ignored here, unlike Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            lastPlayedState = stateName;
        }

        public void Rebind()
        {
            parameters.Clear();
            lastPlayedState = null;
        }
    }

    public class AudioSource : Behaviour
    {
        private float volumeField = 1;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// isPlaying stays true until Stop here; in Unity it turns false when a non-looping clip
        /// ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public float volume
        {
            get { return volumeField; }
            set { volumeField = Math.Clamp(value, 0f, 1f); }
        }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip oneShotClip) { isPlaying = oneShotClip != null; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
