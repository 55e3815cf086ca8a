/*
 * Base Unity component for pose detection. It sets up a shared TensorFlow bridge at a square
 * 257-pixel input, sends image buffers to it, and turns successful pose callbacks into decoded
 * poses. InitManager must run before PoseAnalyze, so that the bridge has its size and its pose,
 * gesture and failure events call back into this instance. When the JSON status is "success", the
 * four output tensors are read from the bridge's movement classifier and decoded into the shared
 * poses list. Subclasses then get the parsed result through OnPoseAnalyseCompleted.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Parents manager for everything that uses Tensorflow detector, such as Posenet.
/// </summary>
public abstract class AnalyzeManager : MonoBehaviour {
    public const int TargetRes = 257;
    protected PoseNet posenet = new PoseNet();

    /// <summary>
    /// Holds the poses from the last successful decode, and is replaced only when the status is
    /// "success".
    /// </summary>
    protected List<PoseNet.Pose> poses = new List<PoseNet.Pose>();

    protected AnalyzeManager() {
    }

    protected void InitManager() {
        Debug.Log("Init tensorflow.");
        // The bridge is a shared singleton, so each manager that calls this adds its own listeners
        // to the same events.
        Singleton<TensorflowBridge>.Instance.InitTensorflow(TargetRes, TargetRes);
        Singleton<TensorflowBridge>.Instance.OnPoseAnalyzeSuccess.AddListener(OnPoseAnalyseSuccess);
        Singleton<TensorflowBridge>.Instance.OnGestureAnalyzeSuccess.AddListener(OnGestureAnalyseSuccess);
        Singleton<TensorflowBridge>.Instance.OnAnalyzeFail.AddListener(OnAnalyseFail);
    }

    protected void PoseAnalyze(float[] byteImage) {
        Singleton<TensorflowBridge>.Instance.AnalyzePose(byteImage, TargetRes, TargetRes);
    }

    public virtual void OnPoseAnalyseSuccess(string result) {
        var poseResult = JsonConvert.DeserializeObject<PoseResult>(result);

        if (poseResult.status == "success") {
            // Output grid side for a stride of 16: ceil(257 / 16) = ceil(16.0625) = 17, so each
            // tensor is read as 1 x 17 x 17 x channels.
            int heatmapWidth = Mathf.CeilToInt(TargetRes / 16f);
            FlattenArray4D heatmapsTensor =
                    new FlattenArray4D(
                            Singleton<TensorflowBridge>.Instance.MovementClassifier.Call<float[]>("getHeatmap"),
                            new[] {1, heatmapWidth, heatmapWidth, 17});
            FlattenArray4D offsetsTensor =
                    new FlattenArray4D(
                            Singleton<TensorflowBridge>.Instance.MovementClassifier.Call<float[]>("getOffset"),
                            new[] {1, heatmapWidth, heatmapWidth, 34});
            FlattenArray4D forwardTensor =
                    new FlattenArray4D(
                            Singleton<TensorflowBridge>.Instance.MovementClassifier.Call<float[]>("getForward"),
                            new[] {1, heatmapWidth, heatmapWidth, 32});
            FlattenArray4D backwardTensor =
                    new FlattenArray4D(
                            Singleton<TensorflowBridge>.Instance.MovementClassifier.Call<float[]>("getBackward"),
                            new[] {1, heatmapWidth, heatmapWidth, 32});

            // The 16 here is the same stride used for heatmapWidth; the tensor shapes above must
            // match the buffer lengths the classifier returns.
            poses = posenet.DecodeMultiplePoses(heatmapsTensor, offsetsTensor, forwardTensor, backwardTensor, 16, 5, 0.5f, 20);
        }

        // Runs for every status, so a failed status reaches subclasses with poses unchanged, and
        // they must check result.status themselves.
        OnPoseAnalyseCompleted(poseResult);
    }

    public abstract void OnPoseAnalyseCompleted(PoseResult result);

    public abstract void OnGestureAnalyseSuccess(string result);

    public abstract void OnAnalyseFail(string result);

    protected virtual void OnDestroy() {
    }
}
