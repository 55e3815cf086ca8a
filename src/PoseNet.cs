using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PoseNet output decoding: the standard multi-pose decode over the model's heatmaps, offsets and
/// forward/backward displacements. Positions come out in model input pixels, x right, y down.
/// </summary>
public class PoseNet
{
    /// <summary>
    /// One body part of a pose. <c>part</c> holds the <see cref="CheckParts"/> name.
    /// </summary>
    public struct Keypoint
    {
        public float score;
        public Vector2 position;
        public string part;
    }

    /// <summary>
    /// One person: 17 keypoints indexed as <see cref="CheckParts"/>, and the pose score.
    /// </summary>
    public struct Pose
    {
        public Keypoint[] keypoints;
        public float score;
    }

    /// <summary>
    /// PoseNet's 16 parent-to-child skeleton edges, in model order; the displacement channels of edge
    /// e are e (y) and e + 16 (x). Every parent appears as a child of an earlier edge or is the nose.
    /// </summary>
    public static readonly (CheckParts parent, CheckParts child)[] PoseChain =
    {
        (CheckParts.nose, CheckParts.leftEye),
        (CheckParts.leftEye, CheckParts.leftEar),
        (CheckParts.nose, CheckParts.rightEye),
        (CheckParts.rightEye, CheckParts.rightEar),
        (CheckParts.nose, CheckParts.leftShoulder),
        (CheckParts.leftShoulder, CheckParts.leftElbow),
        (CheckParts.leftElbow, CheckParts.leftWrist),
        (CheckParts.leftShoulder, CheckParts.leftHip),
        (CheckParts.leftHip, CheckParts.leftKnee),
        (CheckParts.leftKnee, CheckParts.leftAnkle),
        (CheckParts.nose, CheckParts.rightShoulder),
        (CheckParts.rightShoulder, CheckParts.rightElbow),
        (CheckParts.rightElbow, CheckParts.rightWrist),
        (CheckParts.rightShoulder, CheckParts.rightHip),
        (CheckParts.rightHip, CheckParts.rightKnee),
        (CheckParts.rightKnee, CheckParts.rightAnkle)
    };

    /// <summary>
    /// A heatmap cell is a root candidate when no cell within this many cells has a higher score.
    /// </summary>
    private const int LocalMaximumRadius = 1;

    private struct PartWithScore
    {
        public float score;
        public int keypointId;
        public int heatmapY;
        public int heatmapX;
    }

    /// <summary>
    /// Strongest score first; equal scores in scan order (row, column, part).
    /// </summary>
    private class RootOrder : IComparer<(float score, int order)>
    {
        public int Compare((float score, int order) a, (float score, int order) b)
        {
            int byScore = b.score.CompareTo(a.score);
            return byScore != 0 ? byScore : a.order.CompareTo(b.order);
        }
    }

    /// <summary>
    /// Finds up to <paramref name="maxPoseDetections"/> poses. Tensors are [1, H, W, C]: heatmaps with
    /// one channel a part, offsets with y in channel k and x in k + parts, displacements with y in
    /// channel e and x in e + edges. Roots are the local maxima of the heatmaps at or above
    /// <paramref name="scoreThreshold"/>, strongest first; a root within <paramref name="nmsRadius"/>
    /// pixels of the same part of a pose already found is skipped. A pose's score is the sum of its
    /// keypoint scores that are not within the radius of the same part of an earlier pose, divided by
    /// the number of parts.
    /// </summary>
    public List<Pose> DecodeMultiplePoses(Array4D heatmaps, Array4D offsets, Array4D displacementsFwd,
            Array4D displacementsBwd, int outputStride, int maxPoseDetections, float scoreThreshold, int nmsRadius)
    {
        var poses = new List<Pose>();
        float squaredNmsRadius = nmsRadius * nmsRadius;
        var queue = BuildPartWithScoreQueue(scoreThreshold, heatmaps);

        while (poses.Count < maxPoseDetections && queue.Count > 0)
        {
            PartWithScore root = queue.Dequeue();
            Vector2 rootPosition = GetImageCoords(root.heatmapY, root.heatmapX, root.keypointId, outputStride, offsets);
            if (WithinNmsRadiusOfCorrespondingPoint(poses, squaredNmsRadius, rootPosition, root.keypointId))
            {
                continue;
            }

            Keypoint[] keypoints = DecodePose(root, heatmaps, offsets, outputStride, displacementsFwd, displacementsBwd);
            float score = GetInstanceScore(poses, squaredNmsRadius, keypoints);
            poses.Add(new Pose { keypoints = keypoints, score = score });
        }

        return poses;
    }

    private static PriorityQueue<PartWithScore, (float score, int order)> BuildPartWithScoreQueue(float scoreThreshold, Array4D scores)
    {
        int height = scores.GetLength(1);
        int width = scores.GetLength(2);
        int numKeypoints = scores.GetLength(3);
        var queue = new PriorityQueue<PartWithScore, (float score, int order)>(new RootOrder());
        int order = 0;

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                for (int k = 0; k < numKeypoints; k++)
                {
                    float score = scores[0, y, x, k];
                    if (score < scoreThreshold || !ScoreIsMaximumInLocalWindow(k, score, y, x, scores))
                    {
                        continue;
                    }
                    var part = new PartWithScore { score = score, keypointId = k, heatmapY = y, heatmapX = x };
                    queue.Enqueue(part, (score, order++));
                }
            }
        }

        return queue;
    }

    private static bool ScoreIsMaximumInLocalWindow(int keypointId, float score, int heatmapY, int heatmapX, Array4D scores)
    {
        int height = scores.GetLength(1);
        int width = scores.GetLength(2);
        int yStart = Math.Max(heatmapY - LocalMaximumRadius, 0);
        int yEnd = Math.Min(heatmapY + LocalMaximumRadius + 1, height);
        int xStart = Math.Max(heatmapX - LocalMaximumRadius, 0);
        int xEnd = Math.Min(heatmapX + LocalMaximumRadius + 1, width);

        for (int y = yStart; y < yEnd; y++)
        {
            for (int x = xStart; x < xEnd; x++)
            {
                if (scores[0, y, x, keypointId] > score)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Walks the skeleton from the root: backward along the edges (child to parent), then forward
    /// (parent to child), reaching each part once.
    /// </summary>
    private static Keypoint[] DecodePose(PartWithScore root, Array4D scores, Array4D offsets, int outputStride,
            Array4D displacementsFwd, Array4D displacementsBwd)
    {
        int numParts = scores.GetLength(3);
        var keypoints = new Keypoint[numParts];
        var found = new bool[numParts];

        keypoints[root.keypointId] = new Keypoint
        {
            score = root.score,
            position = GetImageCoords(root.heatmapY, root.heatmapX, root.keypointId, outputStride, offsets),
            part = PartName(root.keypointId)
        };
        found[root.keypointId] = true;

        for (int edge = PoseChain.Length - 1; edge >= 0; edge--)
        {
            int source = (int)PoseChain[edge].child;
            int target = (int)PoseChain[edge].parent;
            if (found[source] && !found[target])
            {
                keypoints[target] = TraverseToTargetKeypoint(edge, keypoints[source], target, scores, offsets, outputStride, displacementsBwd);
                found[target] = true;
            }
        }

        for (int edge = 0; edge < PoseChain.Length; edge++)
        {
            int source = (int)PoseChain[edge].parent;
            int target = (int)PoseChain[edge].child;
            if (found[source] && !found[target])
            {
                keypoints[target] = TraverseToTargetKeypoint(edge, keypoints[source], target, scores, offsets, outputStride, displacementsFwd);
                found[target] = true;
            }
        }

        return keypoints;
    }

    private static Keypoint TraverseToTargetKeypoint(int edgeId, Keypoint sourceKeypoint, int targetKeypointId,
            Array4D scores, Array4D offsets, int outputStride, Array4D displacements)
    {
        int height = scores.GetLength(1);
        int width = scores.GetLength(2);
        int numEdges = displacements.GetLength(3) / 2;

        Vector2Int sourceCell = GetStridedIndexNearPoint(sourceKeypoint.position, outputStride, height, width);
        var displacement = new Vector2(
                displacements[0, sourceCell.y, sourceCell.x, numEdges + edgeId],
                displacements[0, sourceCell.y, sourceCell.x, edgeId]);
        Vector2 displacedPoint = sourceKeypoint.position + displacement;

        Vector2Int targetCell = GetStridedIndexNearPoint(displacedPoint, outputStride, height, width);
        return new Keypoint
        {
            score = scores[0, targetCell.y, targetCell.x, targetKeypointId],
            position = GetImageCoords(targetCell.y, targetCell.x, targetKeypointId, outputStride, offsets),
            part = PartName(targetKeypointId)
        };
    }

    /// <summary>
    /// Cell centre times the stride plus the part's offset at that cell.
    /// </summary>
    private static Vector2 GetImageCoords(int heatmapY, int heatmapX, int keypointId, int outputStride, Array4D offsets)
    {
        int numKeypoints = offsets.GetLength(3) / 2;
        return new Vector2(
                heatmapX * outputStride + offsets[0, heatmapY, heatmapX, keypointId + numKeypoints],
                heatmapY * outputStride + offsets[0, heatmapY, heatmapX, keypointId]);
    }

    /// <summary>
    /// The heatmap cell nearest a point: round(point / stride), halves up, clamped to the grid.
    /// </summary>
    private static Vector2Int GetStridedIndexNearPoint(Vector2 point, int outputStride, int height, int width)
    {
        return new Vector2Int(
                Math.Clamp(RoundHalfUp(point.x / outputStride), 0, width - 1),
                Math.Clamp(RoundHalfUp(point.y / outputStride), 0, height - 1));
    }

    private static int RoundHalfUp(float value)
    {
        return (int)Math.Floor(value + 0.5f);
    }

    private static bool WithinNmsRadiusOfCorrespondingPoint(List<Pose> poses, float squaredNmsRadius, Vector2 point, int keypointId)
    {
        foreach (Pose pose in poses)
        {
            Vector2 other = pose.keypoints[keypointId].position;
            float dx = point.x - other.x;
            float dy = point.y - other.y;
            if (dx * dx + dy * dy <= squaredNmsRadius)
            {
                return true;
            }
        }
        return false;
    }

    private static float GetInstanceScore(List<Pose> poses, float squaredNmsRadius, Keypoint[] keypoints)
    {
        float notOverlappedScores = 0f;
        for (int k = 0; k < keypoints.Length; k++)
        {
            if (!WithinNmsRadiusOfCorrespondingPoint(poses, squaredNmsRadius, keypoints[k].position, k))
            {
                notOverlappedScores += keypoints[k].score;
            }
        }
        return notOverlappedScores / keypoints.Length;
    }

    private static string PartName(int keypointId)
    {
        return ((CheckParts)keypointId).ToString();
    }
}
