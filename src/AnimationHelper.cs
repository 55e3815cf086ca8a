/*
 * Extension methods that attach an AnimationEvent carrying an int parameter to a clip, either at a
 * given time, at the clip's length or at time zero.
 */
using UnityEngine;
public static class AnimationHelper {
    public static void AddEvent (this AnimationClip clip, string functionName, int parameter, float time) {
        AnimationEvent animEvent = new AnimationEvent();
        animEvent.intParameter = parameter;
        animEvent.time = time;
        animEvent.functionName = functionName;
        clip.AddEvent (animEvent);
    }
    public static void AddEventAtTheEnd (this AnimationClip clip, string functionName, int parameter) {
        // Uses clip.length so the event sits at the clip's final time.
        clip.AddEvent (functionName, parameter, clip.length);
    }
    public static void AddEventAtTheBeginning (this AnimationClip clip, string functionName, int parameter) {
        clip.AddEvent (functionName, parameter, 0);

    }

}
