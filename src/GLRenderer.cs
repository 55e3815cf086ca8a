/*
 * Draws detection results with immediate-mode GL calls. DrawResults draws each pose's PoseChain
 * bones as one line batch, then each keypoint as a square through DrawPoint.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws detection results over the camera image with GL: points, and each pose's PoseNet skeleton
/// as bones and joints, positions multiplied by the given scales.
/// </summary>
public class GLRenderer : MonoBehaviour
{
    public void DrawPoint(Vector2 point, Color color, float scale, float size = 4f)
    {
        // Only the centre is scaled, so size 4 gives an 8-unit square at any scale.
        Vector2 p = point * scale;
        GL.PushMatrix();
        GL.Begin(GL.QUADS);
        GL.Color(color);
        GL.Vertex3(p.x - size, p.y - size, 0);
        GL.Vertex3(p.x + size, p.y - size, 0);
        GL.Vertex3(p.x + size, p.y + size, 0);
        GL.Vertex3(p.x - size, p.y + size, 0);
        GL.End();
        GL.PopMatrix();
    }

    public void DrawResults(List<PoseNet.Pose> poses, float scale, Color boneColor, Color jointColor, float jointSize, float drawScale = 1f)
    {
        // For example, a scale of 2.25 with drawScale 1 puts a keypoint at x 100 at 225.
        float s = scale * drawScale;
        foreach (PoseNet.Pose pose in poses)
        {
            GL.PushMatrix();
            GL.Begin(GL.LINES);
            GL.Color(boneColor);
            foreach (var bone in PoseNet.PoseChain)
            {
                // Indexed by CheckParts value, so every pose needs all 17 keypoints in that order.
                Vector2 from = pose.keypoints[(int)bone.parent].position * s;
                Vector2 to = pose.keypoints[(int)bone.child].position * s;
                GL.Vertex3(from.x, from.y, 0);
                GL.Vertex3(to.x, to.y, 0);
            }
            GL.End();
            GL.PopMatrix();
            // Drawn after the bone batch ends, so joints sit over the lines.
            foreach (PoseNet.Keypoint keypoint in pose.keypoints)
            {
                DrawPoint(keypoint.position, jointColor, s, jointSize);
            }
        }
    }
}
