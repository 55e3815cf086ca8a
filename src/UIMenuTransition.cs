using System.Collections;
using UnityEngine;

/// <summary>
/// Covers the screen while the game moves into a stage: its overlay plays the stage's animation for
/// GetDuration seconds.
/// </summary>
public class UIMenuTransition : MonoBehaviour
{
    const float duration = 0.5f;

    [SerializeField] Transform overlay;
    [SerializeField] Animator overlayAnimator;

    public float GetDuration()
    {
        return duration;
    }

    public void Play(AppStage appStage)
    {
        StopAllCoroutines();
        StartCoroutine(Cover(appStage));
    }

    IEnumerator Cover(AppStage appStage)
    {
        overlay.gameObject.SetActive(true);
        overlayAnimator.Play(appStage.ToString());
        yield return new WaitForSeconds(duration);
        overlay.gameObject.SetActive(false);
    }
}
