/*
 * Declares native functions linked into the app binary under "__Internal", matching NativeHelper's
 * method names; two return strings from native code.
 */
using System.Runtime.InteropServices;

public class NativeHelperIOS
{
    [DllImport("__Internal")]
    public static extern void OpenSetting();

    [DllImport("__Internal")]
    public static extern string GetCameraPermission();

    [DllImport("__Internal")]
    public static extern void RequestCameraPermission();

    [DllImport("__Internal")]
    public static extern void OpenInAppReview();

    [DllImport("__Internal")]
    public static extern string GetBuildVersion();
}
