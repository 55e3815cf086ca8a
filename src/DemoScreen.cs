/*
 * Plays a demonstration squat on the shared character before a round. Update runs a state machine
 * over stage that polls layer 0 of the character animator. It waits for Idle, starts the menu
 * transition and a front-facing squat, then waits for the animator to leave Idle and come back. It
 * then squats again turned 45 degrees and, once Idle returns, shows the start and restart buttons.
 * OnInitiate resets the stage to checking, and OnDisable turns the character back to face front.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DemoScreen : UIScreen
{
    [SerializeField]
    protected Button demoRestartButton;
    [SerializeField]
    protected Button demoStartButton;
    [SerializeField]
    protected Button demoSkipButton;

    protected DemoStage stage;

    public override void OnInitiate()
    {
        base.OnInitiate(); 
        // Resetting here lets the demo run from the beginning each time the screen is initiated.
        stage = DemoStage.checking;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        demoRestartButton.onClick.AddListener( () => {
            GameSetting.Instance.MainUIController.SwitchScreen(AppStage.demoView);
            GameSetting.Instance.SoundController.PlayEfx("Button");
        } );
        demoStartButton.onClick.AddListener( OnStartPressed ); 
        // Skip and Start share one handler; Update hides and shows Start but never touches Skip,
        // so Skip can be pressed while the demo plays.
        demoSkipButton.onClick.AddListener( OnStartPressed ); 
        GameSetting.Instance.SoundController.PlayEfx("Squat_Demo");
    }
    protected override void OnDisable()
    {   
        base.OnDisable();  
        GameSetting.Instance.CharacterAnimator.transform.localEulerAngles = new Vector3(0,0,0);
        demoRestartButton.onClick.RemoveAllListeners();
        demoStartButton.onClick.RemoveAllListeners();
        demoSkipButton.onClick.RemoveAllListeners();
    }
    private void OnStartPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        // Users who have not won yet go through camera setup; others go straight to detection.
        if (!GameData.DidFirstWin)
        {
            GameSetting.Instance.MainUIController.SwitchScreen(AppStage.camSetup);
        }   
        else
        {
            GameSetting.Instance.MainUIController.SwitchScreen(AppStage.detectionView);
        }
    }

    void Update()
    {
        switch (stage)
        {
            case DemoStage.checking:
                demoStartButton.gameObject.SetActive(false);
                demoRestartButton.gameObject.SetActive(false);
                var homeCheckState = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                // While the character is still in Home0, the Back trigger is set; the state is
                // read again below, and the demo only starts on a frame where it reports Idle.
                if (homeCheckState.IsName("Home0"))
                {   
                    GameSetting.Instance.CharacterAnimator.SetTrigger("Back");
                }

                AnimatorStateInfo idleCheckState = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                if (idleCheckState.IsName("Idle"))
                {
                    GameSetting.Instance.CharacterAnimator.SetFloat("SquatMultiplier", 1f);
                    StartCoroutine(StartDemo());
                    // init waits for the animator to leave Idle as the first squat begins, and
                    // frontView waits for it to return, which marks that squat's end.
                    stage = DemoStage.init;
                }
                break;          
            case DemoStage.init:
                AnimatorStateInfo initState = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                if (!initState.IsName("Idle"))
                {
                    stage = DemoStage.frontView;
                }
                break;
            case DemoStage.frontView:
                AnimatorStateInfo frontViewState = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                if (frontViewState.IsName("Idle"))
                {
                    // Second squat, this time with the character turned 45 degrees to show the
                    // side view.
                    StartCoroutine( DelaySquat(true) );
                    stage = DemoStage.changing;
                }
                break;
            case DemoStage.changing:
                AnimatorStateInfo changingState = GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0);
                if (!changingState.IsName("Idle"))
                {
                    stage = DemoStage.sideView;
                }
                break;
            case DemoStage.sideView:
                if (GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    stage = DemoStage.end;
                }
                break;
            case DemoStage.end:                
                demoStartButton.gameObject.SetActive(true);
                demoRestartButton.gameObject.SetActive(true);
                break;
        }
    }

    private IEnumerator StartDemo() // DEMO view setup animation
    {
        var menuTransition = GameSetting.Instance.MainUIController.menuTransition;
        menuTransition.Play(AppStage.demoView);
        // The first squat waits for the whole menu transition.
        yield return new WaitForSeconds(menuTransition.GetDuration());
        StartCoroutine( DelaySquat() );
    }

    /// <summary>
    /// Waits 0.4 s, tweens the character's rotation over 0.5 s, then triggers the squat once the
    /// turn has finished, about 0.9 s after the call.
    /// </summary>
    private IEnumerator DelaySquat(bool sideView = false)
    {
        yield return new WaitForSeconds(0.4f);
        Vector3 rot = (!sideView) ? new Vector3(0,0,0) : new Vector3(0,45,0);
        GameSetting.Instance.CharacterAnimator.transform.DORotate(rot, 0.5f);
        yield return new WaitForSeconds(0.5f);
        GameSetting.Instance.CharacterAnimator.SetTrigger("Squat");
    }
}
