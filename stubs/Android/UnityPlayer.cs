// Stand-in for the Java side of Android (com.unity3d.player.UnityPlayer, android.net.Uri,
// android.content.Intent), reached through AndroidJavaClass/AndroidJavaObject: the activity logs the
// intents it is asked to start, and UnitySendMessage reaches the game on the next frame.
using UnityEngine;

namespace Android
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public class UnityPlayer
    {
        public static Activity currentActivity { get; } = new Activity();

        public static void UnitySendMessage(string objectName, string methodName, string message) =>
            Engine.RunNextFrame(() => GameObject.Find(objectName)?.SendMessage(methodName, message));
    }

    public class Activity
    {
        public string getPackageName() => "com.example.game";

        public void startActivity(Intent intent) =>
            Debug.Log("intent: " + intent.action + " data " + intent.data + " category " + intent.category + " flags 0x" + intent.flags.ToString("x"));
    }

    [JavaClass("android.net.Uri")]
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        /// <summary>
        /// The parts are joined as given, while Android's Uri.fromParts percent-encodes the ssp and
        /// the fragment.
        /// </summary>
        public static Uri fromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
        public override string ToString() => text;
    }

    [JavaClass("android.content.Intent")]
    public class Intent
    {
        public Intent(string action, Uri data) { this.action = action; this.data = data; }
        public string action { get; }
        public Uri data { get; }
        public string category { get; private set; }
        public int flags { get; private set; }
        /// <summary>
        /// Only the last category is kept, while Android's Intent collects every category that is
        /// added.
        /// </summary>
        public Intent addCategory(string value) { category = value; return this; }
        public Intent setFlags(int value) { flags = value; return this; }
    }
}
