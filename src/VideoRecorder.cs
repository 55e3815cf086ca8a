/*
 * Records what the attached camera renders into an MP4 through NatCorder and hands the finished
 * file to CloudStorageManager for upload. StartRecord uses the format stored by SetFormat, so
 * SetFormat must run first. Starting, stopping and the finish callback each do nothing unless
 * GameData.DidAllowDataCollection is true and the device is not flagged as low memory.
 */
using UnityEngine;
using NatCorderU.Core;
using NatCorderU.Core.Recorders;

[RequireComponent(typeof(Camera))]
public class VideoRecorder : MonoBehaviour {

    private CameraRecorder videoRecorder;
    private VideoFormat videoFormat;

    public void SetFormat(int width, int height, int frameRate = 30) {
        videoFormat = new VideoFormat(width, height, frameRate);
    }

    public void StartRecord() {
        if (!GameData.DidAllowDataCollection) {
            return;
        }

        if (GameData.IsLowMemoryDevice) {
            // Will cause something wrong in low memory devices
            return;
        }

        // A recording that is already running is ended first, so only one runs at a time.
        if (NatCorder.IsRecording) {
            EndRecord();
        }

        // The session starts before the CameraRecorder that feeds it frames. EndRecord disposes
        // that CameraRecorder before stopping, and the finished file's path arrives in
        // OnVideoRecordEnd.
        NatCorder.StartRecording(Container.MP4, videoFormat, AudioFormat.None, OnVideoRecordEnd);
        videoRecorder = CameraRecorder.Create(gameObject.GetComponent<Camera>());
    }

    public void EndRecord() {
        if (!GameData.DidAllowDataCollection) {
            return;
        }

        if (GameData.IsLowMemoryDevice) {
            // Will cause something wrong in low memory devices
            return;
        }

        if (NatCorder.IsRecording) {
            videoRecorder.Dispose();
            NatCorder.StopRecording();
        }
    }

    private void OnVideoRecordEnd(string path) {
        // If either flag changed while recording, the file is not uploaded.
        if (!GameData.DidAllowDataCollection) {
            return;
        }

        if (GameData.IsLowMemoryDevice) {
            // Will cause something wrong in low memory devices
            return;
        }

        Debug.Log("Recorded Success: " + path);
        Debug.Log("Start upload.");

        CloudStorageManager.Instance.PostFile(path);
    }
}
