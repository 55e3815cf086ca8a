using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the home view's day stamps: off, on, or on with a stamp pop for the newest one.
/// </summary>
public class HomeViewCoinsIcon : MonoBehaviour
{
    [SerializeField] Image icon;
    [SerializeField] Sprite onSprite;
    [SerializeField] Sprite offSprite;

    public void OnUIUpdate(CoinsIconStage stage)
    {
        switch (stage)
        {
            case CoinsIconStage.off:
                icon.sprite = offSprite;
                break;
            case CoinsIconStage.on:
                icon.sprite = onSprite;
                break;
            case CoinsIconStage.update:
                icon.sprite = onSprite;
                transform.localScale = Vector3.one * 1.5f;
                transform.DOScale(1f, 0.3f);
                break;
        }
    }
}
