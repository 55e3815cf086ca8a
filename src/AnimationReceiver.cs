/*
 * Forwards the int from OnAnimationStart and OnAnimationEnd calls to serializable UnityEvents,
 * which can be wired up in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class AnimationCallback : UnityEvent<int> { }

public class AnimationReceiver : MonoBehaviour {
    public AnimationCallback OnAnimationStartEvent;
    public AnimationCallback OnAnimationEndEvent;

    public void OnAnimationStart (int i){
        OnAnimationStartEvent.Invoke (i);
    }
    public void OnAnimationEnd (int i){
        OnAnimationEndEvent.Invoke (i);
    }
}
