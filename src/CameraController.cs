using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the front camera through the pose model. While the detection canvas shows, each frame with
/// no analysis pending sends the camera frame as the model input; the poses that come back are
/// scaled to camera pixels and handed to SquatDetection. It also starts and ends the round's
/// recording when GameSetting asks for it.
/// </summary>
public class CameraController : AnalyzeManager
{
    const int cameraWidth = 640;
    const int cameraHeight = 480;

    [SerializeField] VideoRecorder videoRecorder;

    WebCamTexture webCamTexture;
    bool analyzing;

    /// <summary>
    /// Camera frame size, in which the poses are given.
    /// </summary>
    public int TargetWidth { get { return cameraWidth; } }
    public int TargetHeight { get { return cameraHeight; } }

    /// <summary>
    /// Camera pixels to screen pixels, for drawing.
    /// </summary>
    public float InOutScale { get { return (float)Screen.width / cameraWidth; } }

    /// <summary>
    /// Starts the camera; the model is set up on the first call only.
    /// </summary>
    public void Initiate()
    {
        if (webCamTexture == null)
        {
            webCamTexture = new WebCamTexture(cameraWidth, cameraHeight);
            InitManager();
        }
        if (!webCamTexture.isPlaying)
        {
            webCamTexture.Play();
        }
    }

    void Update()
    {
        if (GameSetting.Instance.StartRecordTrigger)
        {
            GameSetting.Instance.StartRecordTrigger = false;
            videoRecorder.SetFormat(TargetWidth, TargetHeight);
            videoRecorder.StartRecord();
        }
        if (GameSetting.Instance.EndRecordTrigger)
        {
            GameSetting.Instance.EndRecordTrigger = false;
            videoRecorder.EndRecord();
        }

        if (webCamTexture == null || !webCamTexture.isPlaying || analyzing || !GameSetting.Instance.DetectionCanvas.gameObject.activeInHierarchy)
        {
            return;
        }
        analyzing = true;
        PoseAnalyze(ToModelInput(webCamTexture.GetPixels32()));
    }

    /// <summary>
    /// TargetRes x TargetRes x 3 floats, rows top to bottom, each channel v / 127.5 - 1 of the
    /// nearest camera pixel. The camera's rows come bottom row first.
    /// </summary>
    float[] ToModelInput(Color32[] pixels)
    {
        float[] input = new float[TargetRes * TargetRes * 3];
        for (int row = 0; row < TargetRes; row++)
        {
            int sourceRow = cameraHeight - 1 - Mathf.Min(cameraHeight - 1, (int)((row + 0.5f) * cameraHeight / TargetRes));
            for (int col = 0; col < TargetRes; col++)
            {
                int sourceCol = Mathf.Min(cameraWidth - 1, (int)((col + 0.5f) * cameraWidth / TargetRes));
                Color32 pixel = pixels[sourceRow * cameraWidth + sourceCol];
                int i = (row * TargetRes + col) * 3;
                input[i] = pixel.r / 127.5f - 1f;
                input[i + 1] = pixel.g / 127.5f - 1f;
                input[i + 2] = pixel.b / 127.5f - 1f;
            }
        }
        return input;
    }

    public override void OnPoseAnalyseCompleted(PoseResult result)
    {
        analyzing = false;
        List<PoseNet.Pose> scaled = new List<PoseNet.Pose>();
        foreach (PoseNet.Pose pose in poses)
        {
            PoseNet.Pose cameraPose = pose;
            cameraPose.keypoints = new PoseNet.Keypoint[pose.keypoints.Length];
            for (int i = 0; i < pose.keypoints.Length; i++)
            {
                cameraPose.keypoints[i] = pose.keypoints[i];
                cameraPose.keypoints[i].position = new Vector2(pose.keypoints[i].position.x * cameraWidth / TargetRes, pose.keypoints[i].position.y * cameraHeight / TargetRes);
            }
            scaled.Add(cameraPose);
        }

        SquatDetection squatDetection = GameSetting.Instance.SquatDetection;
        squatDetection.GameUpdate(scaled);
        squatDetection.DrawSelectedResult();
        squatDetection.GLUpdate();
    }

    public override void OnGestureAnalyseSuccess(string result)
    {
    }

    public override void OnAnalyseFail(string result)
    {
        analyzing = false;
        Debug.Log("Pose analysis failed: " + result);
    }
}
