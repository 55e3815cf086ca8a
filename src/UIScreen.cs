using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of every main screen; MainUIController keeps one per AppStage under "Main Screens", shows
/// the current stage's screen through OnInitiate and hides the others through Dismiss.
/// </summary>
public class UIScreen : MonoBehaviour
{
    const float transitionTime = 0.2f;

    [SerializeField] AppStage appStage;

    /// <summary>
    /// Skips the next show or hide tween; cleared once used.
    /// </summary>
    public bool IngoreTransition;

    /// <summary>
    /// Time.time when the screen was last shown.
    /// </summary>
    protected float startTime;

    Coroutine dismissRoutine;

    public AppStage AppStage { get { return appStage; } }

    public virtual void OnInitiate()
    {
        if (dismissRoutine != null)
        {
            StopCoroutine(dismissRoutine);
            dismissRoutine = null;
        }
        gameObject.SetActive(true);
        if (!IngoreTransition)
        {
            transform.localScale = Vector3.one * 0.9f;
            transform.DOScale(1f, transitionTime);
        }
        IngoreTransition = false;

        startTime = Time.time;
        GameSetting.Instance.ScreenStartTime = startTime;
        Singleton<AnalyticsController>.Instance.ScreenEvent(AppStage);
        Singleton<AnalyticsController>.Instance.ScreenDataUpdate(AppStage);

        MainUIController mainUIController = GameSetting.Instance.MainUIController;
        foreach (UIItemData item in mainUIController.UIItems)
        {
            item.transform.gameObject.SetActive(item.appearAt.Contains(AppStage));
        }
        mainUIController.SetCharacterPosition(mainUIController.CharacterToGamePosition.Contains(AppStage));
    }

    public virtual void Dismiss()
    {
        if (IngoreTransition || !gameObject.activeInHierarchy)
        {
            IngoreTransition = false;
            gameObject.SetActive(false);
            return;
        }
        if (dismissRoutine == null)
        {
            dismissRoutine = StartCoroutine(DismissAfterTween());
        }
    }

    IEnumerator DismissAfterTween()
    {
        yield return new DOTweenCYInstruction.WaitForCompletion(transform.DOScale(0.9f, transitionTime));
        dismissRoutine = null;
        gameObject.SetActive(false);
    }

    public void UpdateUI()
    {
        OnUIUpdate();
    }

    protected virtual void OnUIUpdate()
    {
    }

    public void OnSwitchStagePressed(AppStage stage)
    {
        GameSetting.Instance.MainUIController.SwitchScreen(stage);
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }
}
