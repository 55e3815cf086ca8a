/*
 * Extension methods on PoseNet.Pose that read keypoints by fixed index. They work out centers and
 * distances, check whether parts are present, and compare two poses. The presence checks use a
 * strict greater-than against the threshold, while GetAverage and GetEyeDistance accept scores
 * equal to it. GetFaceCenter, GetAnkle and FaceLength ignore scores entirely.
 */
using UnityEngine;

public static class PosenetHelper {
    public static Vector2 GetBodyCenter(this PoseNet.Pose pose, float confi) {
        return pose.GetAverage(confi, new Vector2Int(5, 12), new Vector2Int(6, 11));
    }

    /// <summary>
    /// Averages the midpoints of the index pairs whose two scores are both at least poseConfi. If
    /// only (5,12) qualifies, the result is that pair's midpoint. If none qualify, it returns
    /// Vector2.zero, because the divisor is clamped to 1.
    /// </summary>
    public static Vector2 GetAverage(this PoseNet.Pose pose, float poseConfi, params Vector2Int[] parts) {
        var avg = Vector2.zero;
        var count = 0;

        foreach (var part in parts) {
            if (pose.keypoints[part.x].score < poseConfi || pose.keypoints[part.y].score < poseConfi)
                continue;

            avg += (pose.keypoints[part.x].position + pose.keypoints[part.y].position) / 2;
            count++;
        }

        return avg / Mathf.Max(1, count);
    }

    public static Vector2 GetFaceCenter(this PoseNet.Pose pose) {
        return (pose.keypoints[0].position + pose.keypoints[1].position + pose.keypoints[2].position) / 3f;
    }

    public static bool HaveFace(this PoseNet.Pose pose, float poseConfi) {
        return pose.keypoints[0].score > poseConfi
            && pose.keypoints[1].score > poseConfi
            && pose.keypoints[2].score > poseConfi;
    }

    public static Vector2 GetAnkle(this PoseNet.Pose pose) {
        return (pose.keypoints[15].position + pose.keypoints[16].position) / 2f;
    }

    public static bool HaveAnkle(this PoseNet.Pose pose, float poseConfi) {
        return pose.keypoints[15].score > poseConfi
            && pose.keypoints[16].score > poseConfi;
    }

    public static bool HaveBody(this PoseNet.Pose pose, float poseConfi) {
        return pose.keypoints[5].score > poseConfi
            && pose.keypoints[6].score > poseConfi
            && pose.keypoints[13].score > poseConfi
            && pose.keypoints[14].score > poseConfi;
    }

    /// <summary>
    /// Falls back to 1 when either point is below minConfi, so callers always get a positive value
    /// to divide by or scale with.
    /// </summary>
    public static float GetEyeDistance(this PoseNet.Pose pose, float minConfi) {
        if (pose.keypoints[1].score >= minConfi && pose.keypoints[2].score >= minConfi) {
            return Vector2.Distance(pose.keypoints[1].position, pose.keypoints[2].position);
        }
        return 1f;
    }

    public static bool IsEqualPose(this PoseNet.Pose pose, PoseNet.Pose other) {
        // Two poses count as equal when their keypoint 0 positions are within the mean face
        // length. For example, lengths of 40 and 60 give 50, so a distance of 45 returns true.
        var faceLen = (pose.FaceLength() + other.FaceLength()) / 2f;
        var distance = Vector2.Distance(pose.keypoints[0].position, other.keypoints[0].position);
        return distance <= faceLen;
    }

    public static float FaceLength(this PoseNet.Pose pose) {
        return Vector2.Distance(pose.keypoints[3].position, pose.keypoints[4].position);
    }

    public static bool DidRaiseRightHand(this PoseNet.Pose pose, float minConfi) {
        if (pose.keypoints[10].score <= minConfi || pose.keypoints[8].score <= minConfi || pose.keypoints[6].score <= minConfi) {
            return false;
        }

        // Counts as raised when keypoint 10 has a smaller y than the midpoint of keypoints 8 and
        // 6. Any score at or below minConfi returns false first.
        return pose.keypoints[10].position.y < (pose.keypoints[8].position.y + pose.keypoints[6].position.y) / 2f;
    }

    public static bool DidRaiseLeftHand(this PoseNet.Pose pose, float minConfi) {
        if (pose.keypoints[9].score <= minConfi || pose.keypoints[7].score <= minConfi || pose.keypoints[5].score <= minConfi) {
            return false;
        }
        return pose.keypoints[9].position.y < (pose.keypoints[7].position.y + pose.keypoints[5].position.y) / 2f;
    }
}
