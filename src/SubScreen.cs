/*
 * Mirrors the device camera's render texture into a RawImage, polling each frame until the camera
 * has a target texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubScreen : MonoBehaviour
{
    [SerializeField] Camera DeviceCam;
    RenderTexture texture = null;
    [SerializeField] RawImage image;

    void Update()
    {
        // Once a texture is found, this block no longer runs.
        if (texture == null)
        { 
            if (DeviceCam.targetTexture != null)
            {
                texture = DeviceCam.targetTexture;
            }
            image.texture = texture;
        }
    }

}
