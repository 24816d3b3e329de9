// Stand-in for UnityEngine's animation, audio, rendering and camera components: they keep their state so the
// host can read the screen; an Animator sends the animation events the host sets up. No drawing, no sound. Own code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Material : Object { }
    public class Mesh : Object { }
    public class AnimationClip : Object
    {
        public float length = 1f;
    }
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class Animator : Behaviour, IFrameUpdated
    {
        public Dictionary<string, object> parameters = new Dictionary<string, object>();
        //animation events, as the clips hold them: a message sent to this GameObject a set time after a bool or trigger is set
        public List<(string parameter, float delay, string message, object argument)> events = new List<(string, float, string, object)>();
        List<(float due, string message, object argument)> pending = new List<(float, string, object)>();

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value;
            if (value && !was) fire(name);
        }
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetTrigger(string name)
        {
            parameters[name] = "trigger";
            fire(name);
        }

        public void add_event(string parameter, float delay, string message, object argument = null) => events.Add((parameter, delay, message, argument));

        void fire(string parameter)
        {
            foreach (var e in events.Where(e => e.parameter == parameter))
                pending.Add((Time.time + e.delay, e.message, e.argument));
        }

        void IFrameUpdated.frame_update()
        {
            foreach (var e in pending.Where(p => p.due <= Time.time + 0.0001f).ToList())
            {
                pending.Remove(e);
                gameObject.SendMessage(e.message, e.argument);
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }
        public List<AudioClip> one_shots = new List<AudioClip>();

        /// <summary>
        /// isPlaying stays true after Play until Stop is called, however short the clip; in Unity
        /// it turns false by itself when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => one_shots.Add(clip);
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] materials_ = new Material[1];
        public Material material { get => materials_.Length > 0 ? materials_[0] : null; set { if (materials_.Length == 0) materials_ = new Material[1]; materials_[0] = value; } }
        public Material[] materials { get => (Material[])materials_.Clone(); set => materials_ = (Material[])value.Clone(); }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Stores the value and returns true for any name; Unity returns false when the mixer
        /// exposes no parameter by that name.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
