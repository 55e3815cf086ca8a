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
        // Uses a 12-hour clock with no AM/PM marker, so a morning and an evening shot in the same
        // minute-second get the same name and overwrite each other.
        ScreenCapture.CaptureScreenshot("ScreenShots/ScreenShot_" + DateTime.Now.ToString("yyMMdd_hhmmss") + ".png");
        Debug.Log("Captured " + DateTime.Now.ToString("yyMMdd_hhmmss"));
    }
}
