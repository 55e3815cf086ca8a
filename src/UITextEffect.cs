using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows its effect object after a delay for a while, popping it in with a short scale tween.
/// </summary>
public class UITextEffect : MonoBehaviour
{
    [SerializeField] Transform effect;

    public void Play(float duration, float delay)
    {
        StopAllCoroutines();
        StartCoroutine(PlayRoutine(duration, delay));
    }

    IEnumerator PlayRoutine(float duration, float delay)
    {
        effect.gameObject.SetActive(false);
        yield return new WaitForSeconds(delay);
        effect.gameObject.SetActive(true);
        effect.localScale = Vector3.one * 0.5f;
        effect.DOScale(1f, 0.2f);
        yield return new WaitForSeconds(duration);
        effect.gameObject.SetActive(false);
    }
}
