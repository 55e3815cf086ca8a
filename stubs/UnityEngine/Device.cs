// Stand-in for the Unity engine's device side (UnityEngine, UnityEngine.Analytics): WebCamTexture,
// AndroidJavaClass/AndroidJavaObject and Unity Analytics.
// The camera shows the person the host gives as keypoints: a black 640 x 480 frame with each keypoint
// drawn as a 7 x 7 px square of Color32(part index + 1, round(score * 255), 255, 255); the person's
// lines advance one a frame while a camera plays, and the last stays.
// Java calls go by class name to the C# classes marked [JavaClass] in stubs/Android/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class WebCamTexture : Texture
    {
        public const int FrameWidth = 640, FrameHeight = 480;
        static readonly List<WebCamTexture> playing = new List<WebCamTexture>();
        static IList<Vector3[]> person;
        static int line;

        static WebCamTexture()
        {
            Engine.FrameEnd += () => { if (playing.Count > 0 && person != null && line < person.Count - 1) line++; };
        }

        /// <summary>What stands before the camera: one frame a line, each 17 keypoints as (x, y, score); null is nobody.</summary>
        public static void SetPerson(IList<Vector3[]> frames)
        {
            person = frames;
            line = 0;
        }

        public WebCamTexture() { }
        /// <summary>
        /// The requested size is ignored, so every camera gives 640 x 480, while Unity picks the
        /// device mode nearest the request.
        /// </summary>
        public WebCamTexture(int requestedWidth, int requestedHeight) { }

        public override int width => FrameWidth;
        public override int height => FrameHeight;
        public bool isPlaying => playing.Contains(this);

        public void Play() { if (!playing.Contains(this)) playing.Add(this); }
        public void Stop() => playing.Remove(this);

        /// <summary>Unity's row order: the bottom row first.</summary>
        public Color32[] GetPixels32()
        {
            var pixels = new Color32[FrameWidth * FrameHeight];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(0, 0, 0, 255);
            Vector3[] keypoints = person == null || person.Count == 0 ? null : person[Math.Min(line, person.Count - 1)];
            if (keypoints == null) return pixels;
            for (int part = 0; part < keypoints.Length; part++)
            {
                var colour = new Color32((byte)(part + 1), (byte)Math.Round(Mathf.Clamp01(keypoints[part].z) * 255), 255, 255);
                int cx = (int)Math.Round(keypoints[part].x), cy = (int)Math.Round(keypoints[part].y);
                for (int y = cy - 3; y <= cy + 3; y++)
                    for (int x = cx - 3; x <= cx + 3; x++)
                        if (x >= 0 && x < FrameWidth && y >= 0 && y < FrameHeight)
                            pixels[(FrameHeight - 1 - y) * FrameWidth + x] = colour;
            }
            return pixels;
        }
    }

    /// <summary>Marks a C# class in stubs/Android/ as the stand-in for the Java class of that name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type javaType;
        internal readonly object instance;

        internal AndroidJavaObject(Type type, object instance)
        {
            javaType = type;
            this.instance = instance;
        }

        public AndroidJavaObject(string className, params object[] args) : this(Lookup(className), null)
        {
            instance = Activator.CreateInstance(javaType, Unwrap(args));
        }

        internal static Type Lookup(string className) =>
            typeof(AndroidJavaObject).Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<JavaClassAttribute>()?.Name == className)
            ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);

        static object[] Unwrap(object[] args) => (args ?? new object[] { null }).Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();

        static object Wrap(object value, Type wanted)
        {
            if (wanted == typeof(AndroidJavaObject) && value != null && !(value is AndroidJavaObject)) return new AndroidJavaObject(value.GetType(), value);
            return value;
        }

        object Invoke(string methodName, bool isStatic, object[] args)
        {
            object[] plain = Unwrap(args);
            // A method is chosen by name and argument count alone, the first one found, while
            // Unity's JNI lookup also matches the argument types.
            MethodInfo m = javaType.GetMethods(BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == plain.Length)
                ?? throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
            try { return m.Invoke(isStatic ? null : instance, plain); }
            catch (TargetInvocationException e) { throw new AndroidJavaException(e.InnerException?.Message ?? e.Message); }
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, false, args);
        public T Call<T>(string methodName, params object[] args) => (T)Wrap(Invoke(methodName, false, args), typeof(T));
        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, true, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Wrap(Invoke(methodName, true, args), typeof(T));

        public T GetStatic<T>(string fieldName)
        {
            object value = javaType.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
                           ?? javaType.GetField(fieldName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            return (T)Wrap(value, typeof(T));
        }

        /// <summary>
        /// Empty here, while Unity's Dispose releases the underlying Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Lookup(className), null) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Logs the event instead of sending it, and returns nothing, while Unity sends it to the
        /// Analytics service and returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string parameters = eventData == null ? "" : " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("analytics: " + customEventName + parameters);
        }
    }
}
