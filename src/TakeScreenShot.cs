using UnityEngine;
using System;


public class TakeScreenShot : MonoBehaviour
{
    public int screenID;

    void Start()
    {
    }

    void TakePhoto()
    {
        // Uses a 24-hour clock, so a morning and an evening shot get different names.
        ScreenCapture.CaptureScreenshot("ScreenShots/ScreenShot_" + DateTime.Now.ToString("yyMMdd_HHmmss") + ".png");
        Debug.Log("Captured " + DateTime.Now.ToString("yyMMdd_HHmmss"));
    }
}
