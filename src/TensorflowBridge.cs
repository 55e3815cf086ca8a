using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Bridge to the pose-model plugin, the Java class that runs the PoseNet model on the phone. The
/// plugin answers by UnitySendMessage to this object's name, and the answers are raised as events.
/// </summary>
public class TensorflowBridge : Singleton<TensorflowBridge>
{
    const string pluginClass = "posenet.MovementClassifier";

    [System.Serializable]
    public class AnalyzeEvent : UnityEvent<string> { }

    public AnalyzeEvent OnPoseAnalyzeSuccess = new AnalyzeEvent();
    public AnalyzeEvent OnGestureAnalyzeSuccess = new AnalyzeEvent();
    public AnalyzeEvent OnAnalyzeFail = new AnalyzeEvent();

    /// <summary>
    /// The plugin object, which also hands out the model's output tensors.
    /// </summary>
    public AndroidJavaObject MovementClassifier { get; private set; }

    /// <summary>
    /// Creates the plugin once, for input images of the given size.
    /// </summary>
    public void InitTensorflow(int width, int height)
    {
        if (MovementClassifier == null)
        {
            MovementClassifier = new AndroidJavaObject(pluginClass, gameObject.name, width, height);
        }
    }

    /// <summary>
    /// Hands the plugin one model input: width x height x 3 floats, rows top to bottom.
    /// </summary>
    public void AnalyzePose(float[] image, int width, int height)
    {
        MovementClassifier.Call("analyzePose", image);
    }

    void PoseAnalyzeSuccess(string result)
    {
        OnPoseAnalyzeSuccess.Invoke(result);
    }

    void GestureAnalyzeSuccess(string result)
    {
        OnGestureAnalyzeSuccess.Invoke(result);
    }

    void AnalyzeFail(string result)
    {
        OnAnalyzeFail.Invoke(result);
    }
}
