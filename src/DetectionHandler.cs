/*
 * Public references to the detection camera, canvas and their detection components.
 */
using UnityEngine;

public class DetectionHandler : MonoBehaviour
{
    public Transform DeviceCamera;
    public Transform DetectionCanvas;

    public SquatDetection SquatDetection;
    public CameraController CameraController;
    public GLRenderer GLRenderer;
}
