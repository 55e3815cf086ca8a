// Stand-in for NatCorder (NatCorderU.Core), the device's video encoder: it counts the frames that
// pass while recording and at stop writes <persistentDataPath>/recordings/<time>.mp4 holding the
// format and the frame count as text, then calls back with its path on the next frame.
using System;
using System.IO;
using UnityEngine;

namespace NatCorderU.Core
{
    public enum Container { MP4, GIF }

    public sealed class AudioFormat
    {
        public static readonly AudioFormat None = new AudioFormat();
    }

    public sealed class VideoFormat
    {
        public VideoFormat(int width, int height, int framerate)
        {
            this.width = width;
            this.height = height;
            this.framerate = framerate;
        }
        public readonly int width, height, framerate;
    }

    public static class NatCorder
    {
        static Container container;
        static VideoFormat format;
        static Action<string> callback;
        static int frames;

        static NatCorder()
        {
            Engine.FrameEnd += () => { if (IsRecording) frames++; };
        }

        public static bool IsRecording { get; private set; }

        public static void StartRecording(Container container, VideoFormat videoFormat, AudioFormat audioFormat, Action<string> recordingCallback)
        {
            NatCorder.container = container;
            format = videoFormat;
            callback = recordingCallback;
            frames = 0;
            IsRecording = true;
        }

        public static void StopRecording()
        {
            if (!IsRecording) return;
            IsRecording = false;
            string folder = Path.Combine(Application.persistentDataPath, "recordings");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + "." + container.ToString().ToLowerInvariant());
            File.WriteAllText(path, $"{container} {format.width}x{format.height} {format.framerate} fps, {frames} frames\n");
            Action<string> done = callback;
            Engine.RunNextFrame(() => done?.Invoke(path));
        }
    }
}

namespace NatCorderU.Core.Recorders
{
    public sealed class CameraRecorder : IDisposable
    {
        /// <summary>
        /// Returns a recorder that ignores the camera and does nothing until disposed, while
        /// NatCorder's copies the camera's rendered frames into the recording; here frames are
        /// counted inside NatCorder instead.
        /// </summary>
        public static CameraRecorder Create(Camera camera) => new CameraRecorder();
        public void Dispose() { }
    }
}
