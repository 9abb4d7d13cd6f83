// Stand-in for Unity's built-in components: Camera, Renderer, Animator (keeps its parameters and
// current state), legacy Animation, ParticleSystem, AudioSource and StateMachineBehaviour. Clips
// are art, so each plays as a blank placeholder of clipLength seconds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A built-in component that the frame loop advances after Update.</summary>
    internal interface ITicking
    {
        void Tick(float delta);
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float depth;
        public Color backgroundColor = Color.black;
        /// <summary>
        /// With no camera tagged MainCamera this falls back to any camera, unlike Unity, which
        /// gives null.
        /// </summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Object.FindObjectOfType<Camera>(); } }

        /// <summary>An orthographic view: the screen's centre is the camera's position, its height 2 × orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The orthographic formula is used whatever orthographic says, and rect and rotation
            // are ignored, unlike Unity, which also projects through a perspective camera.
            float unit = 2f * orthographicSize / Screen.height;
            return transform.position + new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material = new Material();
        /// <summary>
        /// True whenever the renderer is enabled and active, unlike Unity, where it means some
        /// camera sees it.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class MeshRenderer : Renderer { }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public int fullPathHash;
        public int shortNameHash;
        public float length;
        /// <summary>
        /// Only the bare state name matches here; Unity also accepts the layer's full path, such as
        /// "Base Layer.Idle".
        /// </summary>
        public bool IsName(string name) { return Animator.StringToHash(name) == fullPathHash; }
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public class Animator : Behaviour, ITicking
    {
        /// <summary>Length in seconds of a placeholder clip.</summary>
        public float clipLength = 1f;
        /// <summary>The controller's state machine behaviours, told of each frame of the current state.</summary>
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "Entry";
        float stateTime;

        /// <summary>
        /// Not Unity's hash, so these ids differ from Unity's: "a" gives 17 × 31 + 97 = 624.
        /// </summary>
        public static int StringToHash(string name) { return name.Aggregate(17, (h, c) => unchecked(h * 31 + c)); }

        public string CurrentState { get { return state; } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = clipLength > 0 ? stateTime / clipLength : 1f, fullPathHash = StringToHash(state), shortNameHash = StringToHash(state), length = clipLength };
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateTime = (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime) * clipLength;
        }

        /// <summary>
        /// The trigger stays set and changes no state, unlike Unity, whose controller consumes it
        /// on a transition.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        /// <summary>Sets a trigger by hash: the placeholder clip the clip table names for it starts.</summary>
        public void SetTrigger(int id)
        {
            var name = AnimatorClips.Table.Keys.FirstOrDefault(k => StringToHash(k) == id) ?? id.ToString();
            SetTrigger(name);
            Play(name);
            pendingEvents = AnimatorClips.Events(name);
        }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0f; }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { return behaviours.OfType<T>().FirstOrDefault(); }

        /// <summary>Back to the entry state with no clip events pending (as when its object is deactivated).</summary>
        public void Rebind() { state = "Entry"; stateTime = 0f; pendingEvents = null; parameters.Clear(); entered = false; }

        string[] pendingEvents;
        bool entered;

        void ITicking.Tick(float delta)
        {
            if (!entered)
            {
                // 現れた時の既定のクリップ（Entry）
                entered = true;
                if (state == "Entry")
                    pendingEvents = AnimatorClips.Events("Entry");
            }
            stateTime += delta * speed;
            if (pendingEvents != null && stateTime >= clipLength)
            {
                // クリップの最後のアニメーションイベントを、Unity と同じく名前でこのオブジェクトに送る
                var events = pendingEvents;
                pendingEvents = null;
                foreach (var name in events)
                    gameObject.SendMessage(name);
            }
            var info = GetCurrentAnimatorStateInfo(0);
            // Only OnStateUpdate is raised, on layer 0; OnStateEnter and OnStateExit never are
            // here, unlike Unity.
            foreach (var behaviour in behaviours.ToList())
                behaviour.OnStateUpdate(this, info, 0);
        }
    }

    /// <summary>
    /// The placeholder clip table (src/Resources/AnimatorClips.txt): per trigger, the animation
    /// event methods its clip calls at its end. Lines read "Trigger: Event1 Event2".
    /// </summary>
    public static class AnimatorClips
    {
        static Dictionary<string, string[]> table;

        public static Dictionary<string, string[]> Table
        {
            get
            {
                if (table == null)
                {
                    table = new Dictionary<string, string[]>();
                    var asset = Resources.Load<TextAsset>("AnimatorClips");
                    foreach (var line in asset == null ? new string[0] : asset.text.Split('\n'))
                    {
                        var parts = line.Split(':');
                        if (parts.Length == 2 && !line.StartsWith("#"))
                            table[parts[0].Trim()] = parts[1].Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                return table;
            }
        }

        public static string[] Events(string trigger) { string[] events; return Table.TryGetValue(trigger, out events) ? events : null; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// A blank placeholder clip playing for its length: what Animation, ParticleSystem and
    /// AudioSource share. A struct, so an instantiated copy plays on its own.
    /// </summary>
    internal struct Playback
    {
        bool autoStarted;
        bool playing;
        float remaining;

        public bool Playing { get { return playing; } }

        // Plays as soon as the object is live, as Unity does, before any script asks.
        public void AutoStart(bool automatic, Action play)
        {
            if (autoStarted)
                return;
            autoStarted = true;
            if (automatic)
                play();
        }

        public void Play(float length)
        {
            playing = true;
            remaining = length;
        }

        public void Stop() { playing = false; }

        public void Tick(float delta)
        {
            if (!playing)
                return;
            remaining -= delta;
            if (remaining <= 0f)
                playing = false;
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class Animation : Behaviour, ITicking
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        Playback playback;

        public bool isPlaying { get { playback.AutoStart(playAutomatically, () => Play()); return playback.Playing; } }

        public bool Play()
        {
            if (clip == null)
                return false;
            playback.Play(clip.length);
            return true;
        }

        /// <summary>
        /// The name is ignored and the one clip plays; Unity plays the named clip, and returns
        /// false when there is none.
        /// </summary>
        public bool Play(string animation) { return Play(); }

        public void Stop() { playback.Stop(); }

        void ITicking.Tick(float delta)
        {
            playback.AutoStart(playAutomatically, () => Play());
            playback.Tick(delta);
        }
    }

    public class ParticleSystem : Component, ITicking
    {
        public bool playOnAwake = true;
        public float duration = 1f;
        public Color startColor = Color.white;
        Playback playback;

        public bool isPlaying { get { playback.AutoStart(playOnAwake, Play); return playback.Playing; } }

        public void Play() { playback.Play(duration); }

        public void Stop() { playback.Stop(); }

        void ITicking.Tick(float delta)
        {
            playback.AutoStart(playOnAwake, Play);
            playback.Tick(delta);
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour, ITicking
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake;
        Playback playback;

        public bool isPlaying { get { playback.AutoStart(playOnAwake, Play); return playback.Playing; } }

        public void Play()
        {
            if (clip != null)
                playback.Play(clip.length);
        }

        /// <summary>
        /// Does nothing here; Unity plays the clip once through this source.
        /// </summary>
        public void PlayOneShot(AudioClip one) { }

        public void Stop() { playback.Stop(); }

        void ITicking.Tick(float delta)
        {
            playback.AutoStart(playOnAwake, Play);
            if (!loop)
                playback.Tick(delta);
        }
    }

    /// <summary>
    /// Find never gives null here; Unity gives null for a name with no shader.
    /// </summary>
    public class Shader : Object
    {
        /// <summary>A shader by name (a blank placeholder: nothing is drawn).</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader = Shader.Find("Default");
    }

    /// <summary>A font (a blank placeholder: nothing is drawn).</summary>
    public class Font : Object
    {
    }
}
