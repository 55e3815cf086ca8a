/*
 * Runs the result screen after a session: it plays a success or failure animation, sound and
 * banner, then swaps the banner for the report. OnEnable reads
 * GameSetting.ResultViewfailTextTriggered to pick the outcome and button text, and clears it so
 * the next visit defaults to success. The outcome coroutines wait 1 second, then poll every 0.1
 * seconds until the character Animator is enabled and Idle. DelayUIAppear then polls until the
 * result animation has played through before triggering Back and showing the report. OnInitiate
 * plays the screen transition and resets the detection stage and canvas.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResultViewScreen : UIScreen
{
    [SerializeField] Transform report;

    [Header("Dismissable")]

    [SerializeField] Transform resultViewShare;
    [SerializeField] Transform resultViewShared;
    [SerializeField] Transform resultViewMissionFail;
    [SerializeField] Transform resultViewMissionSuccess;

    [Header("Buttons")]
    [SerializeField] Button resultViewShareButton;
    [SerializeField] Button resultViewSharedButton;

    [Header("Text")]
    [SerializeField] LocalisedText resultViewButtonText;
   

    protected override void OnUIUpdate()
    {
        base.OnUIUpdate();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        resultViewMissionFail.gameObject.SetActive(false);
        resultViewMissionSuccess.gameObject.SetActive(false);
        report.gameObject.SetActive(false);

        resultViewShareButton.onClick.AddListener(OnSharePressed);
        resultViewSharedButton.onClick.AddListener(OnSharePressed);
        // The value is a localisation key: the ok text after success, the try-again text after
        // failure.
        resultViewButtonText.Text = GameSetting.Instance.ResultViewfailTextTriggered == false ? "txt_ok" : "txt_try_again";
        if (!GameSetting.Instance.ResultViewfailTextTriggered)
        {
            StartCoroutine(SetSuccessTriggerTillReady(1.0f));
        }
        else
        {
            StartCoroutine(SetFailTriggerTillReady(1.0f));
        }
        GameSetting.Instance.ResultViewfailTextTriggered = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        resultViewShareButton.onClick.RemoveAllListeners();
        resultViewSharedButton.onClick.RemoveAllListeners();
    }

    public override void OnInitiate()
    {
        base.OnInitiate();
        // Starts the transition into the result view; the background change follows 0.2 seconds
        // later in DelayChangeBackground.
        UIMenuTransition transition = GameSetting.Instance.MainUIController.menuTransition;
        transition.Play(AppStage.resultView);
        StartCoroutine(DelayChangeBackground());

        //// background position initialize
        GameSetting.Instance.SquatDetection.StageReset();

        //// DetectionCanvas initialize
        GameSetting.Instance.DetectionCanvas.gameObject.SetActive(false);

        GameSetting.Instance.SoundController.PlayBGM("MainBGM");
    }

    void OnSharePressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        // Refreshes this screen's UI before handing the share action to MainUIController.
        OnUIUpdate();
        GameSetting.Instance.MainUIController.OnSharePressed();
    }

    IEnumerator DelayChangeBackground()
    {
        yield return new WaitForSeconds(0.2f);
        GameSetting.Instance.AnimationController.OnBackToResultPage();
    }

    IEnumerator SetFailTriggerTillReady(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Requires the Animator to be active and in Idle, so any trigger left from detection has
        // played out before the fail clip starts; otherwise it retries in 0.1 seconds.
        if (GameSetting.Instance.CharacterAnimator.isActiveAndEnabled)
        {      
            //// Make sure all detection trigger is reset or idle
            var stateInfoIdle = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
            if (stateInfoIdle.IsName("Idle"))
            {
                GameSetting.Instance.AnimationController.PlayResultFail();
                GameSetting.Instance.SoundController.PlayEfx("Result_Fail");
                resultViewMissionFail.gameObject.SetActive(true);
                StartCoroutine(DelayUIAppear(3.0f));
                yield break;
            }
        }
        // Retries by starting a new coroutine rather than looping inside this one.
        StartCoroutine(SetFailTriggerTillReady(0.1f));
    }

    IEnumerator SetSuccessTriggerTillReady(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (GameSetting.Instance.CharacterAnimator.isActiveAndEnabled)
        {
            //// Make sure all detection trigger is reset or idle
            var stateInfoIdle = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
            // Same readiness check as the failure path, followed by the success clip, sound and
            // banner.
            if (stateInfoIdle.IsName("Idle"))
            {
                GameSetting.Instance.AnimationController.PlayResultSuccess();
                GameSetting.Instance.SoundController.PlayEfx("Result_Success");
                resultViewMissionSuccess.gameObject.SetActive(true);
                StartCoroutine(DelayUIAppear(3.0f));
                yield break;
            }
        }
        StartCoroutine(SetSuccessTriggerTillReady(0.1f));
    }

    IEnumerator DelayUIAppear(float delay)
    {
        yield return new WaitForSeconds(delay);
        // A normalizedTime of 1 or more means the current state has played through at least once;
        // until then this checks again every 0.1 seconds.
        if (GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
                GameSetting.Instance.CharacterAnimator.SetTrigger("Back");

            resultViewMissionFail.gameObject.SetActive(false);
            resultViewMissionSuccess.gameObject.SetActive(false);
            report.gameObject.SetActive(true);
        }
        else
        {
            StartCoroutine(DelayUIAppear(0.1f));
        }
    }
}
