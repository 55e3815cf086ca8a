using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>
    /// Writes person files for the host's "camera" command: one frame a line, 17 keypoints "x y score"
    /// in PoseNet order, in camera pixels.
    /// </summary>
    public static class Person
    {
        static readonly (float x, float y)[] standing =
        {
            (0, 90), (8, 82), (-8, 82), (16, 86), (-16, 86), (40, 150), (-40, 150), (50, 210), (-50, 210),
            (55, 260), (-55, 260), (25, 270), (-25, 270), (28, 360), (-28, 360), (28, 440), (-28, 440)
        };

        /// <summary>One frame: the head and arms drop by drop px, the hips by 0.8 drop; legs stay.</summary>
        public static string Frame(float drop = 0, float centreX = 320, float score = 0.9f, params int[] missingParts) =>
            string.Join(" ", standing.Select((p, k) => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}",
                centreX + p.x, p.y + (k <= 10 ? drop : k <= 12 ? drop * 0.8f : 0), missingParts.Contains(k) ? 0 : score)));

        public static IEnumerable<string> Stand(int frames, float centreX = 320) => Enumerable.Repeat(Frame(0, centreX), frames);

        /// <summary>Down over 12 frames to the depth (the shoulders 73.5 px down is the whole way), hold, up, rest.</summary>
        public static IEnumerable<string> Squat(float depth) =>
            Enumerable.Range(1, 12).Select(i => Frame(depth * i / 12))
                .Concat(Enumerable.Repeat(Frame(depth), 4))
                .Concat(Enumerable.Range(1, 12).Select(i => Frame(depth * (12 - i) / 12)))
                .Concat(Stand(8));

        public static string File(IEnumerable<string> frames)
        {
            string path = Path.Combine(HostRun.NewSave(), "person.txt");
            System.IO.File.WriteAllLines(path, frames);
            return path;
        }
    }
}
