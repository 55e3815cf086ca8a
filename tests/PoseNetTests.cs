using System.Collections.Generic;
using System.Linq;
using Android;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Two people drawn as marker pixels, as the plugin stand-in reads them, go through the plugin's
    /// tensors and the PoseNet multi-pose decode and come back as two poses in model pixels.
    /// </summary>
    public class PoseNetTests
    {
        const int Size = 257;

        /// <summary>A standing person around x = 0: the 17 keypoints in PoseNet order as (dx, y).</summary>
        static readonly (int dx, int y)[] Standing =
        {
            (0, 30), (5, 25), (-5, 25), (10, 28), (-10, 28),
            (20, 55), (-20, 55), (25, 85), (-25, 85), (27, 112), (-27, 112),
            (12, 125), (-12, 125), (13, 170), (-13, 170), (14, 215), (-14, 215)
        };

        /// <summary>A 3 x 3 marker: red part + 1, green round(score * 255), blue 255, each v / 127.5 - 1.</summary>
        static void DrawMarker(float[] input, int part, int x, int y, float score)
        {
            float[] colour = { part + 1, (float)System.Math.Round(score * 255f), 255f };
            for (int row = y - 1; row <= y + 1; row++)
                for (int col = x - 1; col <= x + 1; col++)
                    for (int c = 0; c < 3; c++)
                        input[(row * Size + col) * 3 + c] = colour[c] / 127.5f - 1f;
        }

        [Fact]
        public void TwoPeopleDecodeToTwoPosesInModelPixels()
        {
            var input = Enumerable.Repeat(-1f, Size * Size * 3).ToArray();
            // The stronger person on the right, with a weak right wrist; the other on the left.
            int[] centres = { 192, 64 };
            float[][] scores =
            {
                Enumerable.Range(0, 17).Select(k => k == (int)CheckParts.rightWrist ? 0.2f : 0.9f).ToArray(),
                Enumerable.Repeat(0.8f, 17).ToArray()
            };
            for (int p = 0; p < 2; p++)
                for (int k = 0; k < 17; k++)
                    DrawMarker(input, k, centres[p] + Standing[k].dx, Standing[k].y, scores[p][k]);

            var plugin = new MovementClassifier("PoseNetTests", Size, Size);
            plugin.analyzePose(input);
            List<PoseNet.Pose> poses = new PoseNet().DecodeMultiplePoses(
                new FlattenArray4D(plugin.getHeatmap(), new[] { 1, 17, 17, 17 }),
                new FlattenArray4D(plugin.getOffset(), new[] { 1, 17, 17, 34 }),
                new FlattenArray4D(plugin.getForward(), new[] { 1, 17, 17, 32 }),
                new FlattenArray4D(plugin.getBackward(), new[] { 1, 17, 17, 32 }),
                16, 5, 0.5f, 20);

            // Strongest root first: the right-hand person, then the left one.
            Assert.Equal(2, poses.Count);
            for (int p = 0; p < 2; p++)
            {
                Assert.Equal(17, poses[p].keypoints.Length);
                for (int k = 0; k < 17; k++)
                {
                    PoseNet.Keypoint keypoint = poses[p].keypoints[k];
                    var drawn = new Vector2(centres[p] + Standing[k].dx, Standing[k].y);
                    Assert.Equal(((CheckParts)k).ToString(), keypoint.part);
                    Assert.True(Vector2.Distance(drawn, keypoint.position) < 1f, $"pose {p} {keypoint.part} at {keypoint.position}, drawn at {drawn}");
                    Assert.Equal(scores[p][k], keypoint.score, 0.01f);
                }
                Assert.Equal(scores[p].Average(), poses[p].score, 0.01f);
            }
            Assert.Equal(0.2f, poses[0].keypoints[(int)CheckParts.rightWrist].score, 0.005f);
        }
    }
}
