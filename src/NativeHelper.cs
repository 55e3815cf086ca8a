/*
 * Android-side static helpers open this app's system settings page, read and request camera
 * permission, and report results to listeners through one static callback. A PlayerPrefs flag
 * records that a camera request was made, so before the first request the status reads as
 * undetermined rather than denied. Results arrive either from the request callbacks or from
 * UpdateCameraPermission, which receives the status as text.
 */
using System;
using UnityEngine;

public class NativeHelper : Singleton<NativeHelper>
{
    /// <summary>
    /// Starts as an empty delegate so it can be invoked before anyone subscribes.
    /// </summary>
    public static Action<PermissionStatus> onCameraPermissionUpdated = delegate
                                                                           {
                                                                          
                                                                           };
    
    #region Android

    public static void OpenSetting()
    {
        try
        {
            // Each Java proxy sits in a using block so it is disposed when the call ends.
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    String packageName = currentActivity.Call<String>("getPackageName");

                    using (var uriClass = new AndroidJavaClass("android.net.Uri"))
                    {
                        // Builds a package:<packageName> URI so the settings screen opens on this
                        // app.
                        using (var uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", packageName, null))
                        {
                            using (var intentObject = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uriObject))
                            {
                                intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                                intentObject.Call<AndroidJavaObject>("setFlags", 0x10000000);
                                currentActivity.Call("startActivity", intentObject);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Failures in the Java calls are only logged, so callers get no error.
            Debug.LogException(e);
        }
    }

    public static PermissionStatus GetCameraPermission()
    {
        // Only RequestCameraPermission sets this flag; until then the result is Undetermined even
        // if access was already granted.
        int cameraRequested = PlayerPrefs.GetInt("REQUIRED_CAMERA", 0);
        if (cameraRequested == 1)
        {
            return AndroidPermissionsManager.IsPermissionGranted("android.permission.CAMERA") ? PermissionStatus.Granted : PermissionStatus.Denied;
        }
        
        return PermissionStatus.Undetermined;
    }
    
    public static void RequestCameraPermission()
    {
        PlayerPrefs.SetInt("REQUIRED_CAMERA", 1);
        AndroidPermissionsManager.RequestPermission(new []{"android.permission.CAMERA"}, (permission) =>
        {
            onCameraPermissionUpdated(PermissionStatus.Granted);
        }, (permission) =>
        {
            onCameraPermissionUpdated(PermissionStatus.Denied);
        });
    }

    public void UpdateCameraPermission(string data)
    {
        // Converts the text with Helper.ParseEnum and feeds the same callback as
        // RequestCameraPermission.
        onCameraPermissionUpdated(Helper.ParseEnum<PermissionStatus>(data));
    }
    #endregion

    #region IOS

    public static void OpenInAppReview()
    {
    }

    #endregion

    #region Common

    public static string GetBuildVersion()
    {
        return Application.version;
    }

    #endregion
}
