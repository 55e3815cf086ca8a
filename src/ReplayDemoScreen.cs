/*
 * Plays the squat demo replay with a small state machine that each frame checks the base-layer
 * state of the shared character Animator. The character is first brought to Idle; then a menu
 * transition plays and it squats facing front. Once it is back in Idle, it rotates to a 45-degree
 * side view and squats again, and when that finishes the screen returns to settings after two
 * seconds. Each stage waits either for the Animator to leave Idle (the squat has begun) or to
 * return to it (the squat is done).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ReplayDemoScreen : UIScreen
{
    protected DemoStage stage;

    public override void OnInitiate()
    {
        base.OnInitiate();
        // Restarts the sequence from the beginning each time the screen is initiated.
        stage = DemoStage.checking;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GameSetting.Instance.SoundController.PlayEfx("Squat_Demo");
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Undoes the side-view rotation applied by DelaySquat, so the character faces front again.
        GameSetting.Instance.CharacterAnimator.transform.localEulerAngles = new Vector3(0, 0, 0);
    }

    void OnStartPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        if (GameData.DidFirstWin == false)
        {
            GameSetting.Instance.MainUIController.SwitchScreen(AppStage.camSetup);
        }
        else
        {
            GameSetting.Instance.MainUIController.SwitchScreen(AppStage.detectionView);
        }
    }

    private void Update()
    {
        switch (stage)
        {
            case DemoStage.checking:
                var stateInfoChecking = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                // If the character is still in the home pose, the Back trigger sends it toward
                // Idle; the state is read again below in the same frame.
                if (stateInfoChecking.IsName("Home0"))
                {
                    GameSetting.Instance.CharacterAnimator.SetTrigger("Back");
                }
                var stateInfoChecking2 = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                if (stateInfoChecking2.IsName("Idle"))
                {
                    GameSetting.Instance.CharacterAnimator.SetFloat("SquatMultiplier", 1);
                    StartCoroutine(StartDemo());
                    stage = DemoStage.init;
                }
                break;
            case DemoStage.init:
                var stateInfoInit = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                // Leaving Idle means the front squat has started, so the next Idle marks its end.
                if (!stateInfoInit.IsName("Idle"))
                {
                    stage = DemoStage.frontView;
                }
                break;
            case DemoStage.frontView:
                var stateInfoFrontView = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                if (stateInfoFrontView.IsName("Idle"))
                {
                    // Second squat, this time rotated to the side view.
                    StartCoroutine(DelaySquat(true));
                    stage = DemoStage.changing;
                }
                break;
            case DemoStage.changing:
                var stateInfoChanging = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                if (!stateInfoChanging.IsName("Idle"))
                {
                    stage = DemoStage.sideView;
                }
                break;
            case DemoStage.sideView:
                var stateInfoSide = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                if (stateInfoSide.IsName("Idle"))
                {
                    stage = DemoStage.end;
                }
                break;
            case DemoStage.end:
                StartCoroutine(DelayBack());
                break;
        }
    }

    IEnumerator StartDemo()
    {
        UIMenuTransition menuTransition = GameSetting.Instance.MainUIController.menuTransition;
        menuTransition.Play(AppStage.demoView);
        // Waits for the transition to finish before the first squat.
        yield return new WaitForSeconds(menuTransition.GetDuration());
        StartCoroutine(DelaySquat());
    }

    IEnumerator DelaySquat(bool sideView = false)
    {
        yield return new WaitForSeconds(0.4f);
        var rotation = !sideView ? new Vector3(0, 0, 0) : new Vector3(0, 45, 0);
        GameSetting.Instance.CharacterAnimator.transform.DORotate(rotation, 0.5f);
        // Matches the 0.5-second rotation, so the squat starts once the turn is done.
        yield return new WaitForSeconds(0.5f);
        GameSetting.Instance.CharacterAnimator.SetTrigger("Squat");
    }

    IEnumerator DelayBack()
    {
        yield return new WaitForSeconds(2.0f);
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.settingView);
    }
}
