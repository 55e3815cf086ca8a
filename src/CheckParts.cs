/// <summary>
/// The 17 PoseNet body parts in model order; Keypoint.part holds these names.
/// </summary>
public enum CheckParts
{
    nose,
    leftEye,
    rightEye,
    leftEar,
    rightEar,
    leftShoulder,
    rightShoulder,
    leftElbow,
    rightElbow,
    leftWrist,
    rightWrist,
    leftHip,
    rightHip,
    leftKnee,
    rightKnee,
    leftAnkle,
    rightAnkle
}
