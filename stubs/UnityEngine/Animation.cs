// Stand-in for the Unity engine's Animator, AudioSource, cameras and renderers (UnityEngine).
// No controller assets exist, so one rule stands for them: the initial state is Idle; SetTrigger and
// Play enter the state of that name at normalizedTime 0; normalizedTime runs at 1 per second, the
// squat states (Squat, SquatDown, SquatUp) at the float parameter SquatMultiplier per second (1 when
// never set), as the controller binds that multiplier to the squat clips only; a state other than
// Idle that has reached 1 (or gone below 0) at the start of a frame's step returns to Idle. Audio
// logs what it plays.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string state;
        public AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public float normalizedTime { get; }
        public bool IsName(string name) => state == name;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        static readonly string[] squatStates = { "Squat", "SquatDown", "SquatUp" };
        readonly HashSet<string> triggers = new HashSet<string>();
        string state = "Idle";
        float normalizedTime;

        /// <summary>The state now playing, for the host's screen listing.</summary>
        public string CurrentState => state;

        public void SetTrigger(string name) { triggers.Add(name); Enter(name); }
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void Play(string stateName) => Enter(stateName);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state, normalizedTime);
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state } } };

        void Enter(string name)
        {
            state = name;
            normalizedTime = 0f;
        }

        internal void Step(float deltaTime)
        {
            if (state != "Idle" && (normalizedTime >= 1f || normalizedTime < 0f)) Enter("Idle");
            float speed = Array.IndexOf(squatStates, state) >= 0 && floats.TryGetValue("SquatMultiplier", out float m) ? m : 1f;
            normalizedTime += speed * deltaTime;
        }
    }

    public class AnimationEvent
    {
        public int intParameter;
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public List<AnimationEvent> events { get; } = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent evt) => events.Add(evt);
    }

    public class AudioClip : Object
    {
        /// <summary>Blank clips last one second.</summary>
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        float playingUntil = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playingUntil >= 0f && (loop || Time.unscaledTime < playingUntil);

        public void Play()
        {
            playingUntil = Time.unscaledTime + (clip != null ? clip.length : 0f);
            Debug.Log("sound: " + (clip != null ? clip.name : "none") + " volume " + volume.ToString("0.##", CultureInfo.InvariantCulture));
        }

        public void Stop() => playingUntil = -1f;
    }

    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public static Camera main => Object.FindObjectOfType<Camera>();
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public Material material { get; set; } = new Material();
    }

    public class SkinnedMeshRenderer : Renderer { }

    public static class SortingLayer
    {
        /// <summary>No sorting layers are defined here, so every name gives 0.</summary>
        public static int NameToID(string name) => 0;
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => Debug.Log("screenshot: " + filename);
    }

    /// <summary>Immediate-mode drawing; nothing is rendered here, so the calls are plain.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
