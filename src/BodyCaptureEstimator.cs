/*
 * Builds a capture score from successive poses. Each pose whose listed keypoints all meet the
 * confidence threshold adds 1/TargetSampleFrame to the score, and five consecutive misses reset it
 * to zero.
 */
using UnityEngine;
public class BodyCaptureEstimator  {
    protected float score = 0.0F;
    protected int errorOccreance = 0;
    protected int TargetSampleFrame = 10;
    protected readonly int[] captureBodyPart = new int[]{0,5,6,11,12,13,14};
    public BodyCaptureEstimator (int targetSampleFrame){
         TargetSampleFrame = targetSampleFrame;
    }
    public float Score {get {return score;}}
    public void Clear() {
        score = 0F;
        errorOccreance = 0;
    }
    public float EnterPose(PoseNet.Pose pose , float minConfi) {
        // If confidence of any point is lower than a threshold,return Miss()
        foreach (int point in captureBodyPart) {
            if (pose.keypoints[point].score < minConfi) {
                return Miss();
            }
        }
        errorOccreance = 0;
        // The score is not capped: with TargetSampleFrame 10, ten good poses bring it to about 1
        // and further ones push it past that.
        score += 1F/TargetSampleFrame;
        return score;
    }
    public float Miss () {
        errorOccreance++;
        // Reset the score after five consecutive misses
        if (errorOccreance >= 5) {
            Clear();
        }
        return score;
    }

}
