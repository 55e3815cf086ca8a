/*
 * Runs one timed squat round. Update calls GameViewUpdate, a state machine over gameStage that
 * acts only while the app stage is gameView. initiate starts the countdown transition, transition
 * voices the countdown, warmup waits until WarmUpEnable turns false, changeBackground waits for
 * the background to be ready, and countDown waits countDownLenght. started then runs the round
 * until time runs out (a loss) or no squats remain (a win). GameEndRoutine moves to done, which
 * waits for the after-game animation and opens the result view; nextGameStage holds each stage's
 * Time.time deadline.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameViewScreen : UIScreen
{
    [SerializeField]
    protected Transform topPanel;
    [SerializeField]
    protected Transform bottomPanel;

    [SerializeField]
    private Text gameViewSquatCount;
    [SerializeField]
    private Button gameViewPauseButton;
    [SerializeField]
    private Image gameViewTimerFill;
    [SerializeField]
    private UITransition gameCountdownTransition;
    [SerializeField]
    private Timer timer;

    /// <summary>
    /// Whole seconds left in the pre-round countdown, refreshed each frame of the countDown stage.
    /// </summary>
    private int gameViewCountDown = 3;
    private const int gameViewCountDownMax = 3;

    private GameStage gameStage;

    private GameSetting gameSetting
    {
        get
        {
            return GameSetting.Instance;
        }
    }

    /// <summary>
    /// Normalized viewport: the camera draws into a quarter-width, quarter-height box placed 5%
    /// from the left and 3% from the bottom.
    /// </summary>
    private Rect subScreenRect = new Rect(0.05f, 0.03f, 0.25f, 0.25f);

    private bool isWin;
    /// <summary>
    /// Time.time when play began; the delay to the first squat is measured from it.
    /// </summary>
    private float delayTimeForFirstSquat;
    private float delayTimeForSquatAfterHints;
    private bool delayTimeReported;

    protected override void OnEnable()
    {
        base.OnEnable();

        gameViewPauseButton.onClick.AddListener(() =>
        {
            GameSetting.Instance.SoundController.PlayEfx("Button");
            GameSetting.Instance.MainUIController.PauseScreen.gameObject.SetActive(true);
        });

        GameSetting.Instance.SoundController.PlayBGM("SquatBGM");
        gameSetting.CharacterAnimator.SetTrigger("Back");
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        gameViewPauseButton.onClick.RemoveAllListeners();
    }
    protected override void OnUIUpdate()
    {
        base.OnUIUpdate();
        gameViewSquatCount.text = GameSetting.Instance.MainUIController.SquatsRemainCount.ToString();
    }

    public override void OnInitiate()
    {
        base.OnInitiate();

        GameData.LastAttempPerfectCount = 0;
        GameData.LastAttempGreatCount = 0;
        GameData.LastAttempGoodCount = 0;

        gameStage = GameStage.initiate;

        gameViewCountDown = gameViewCountDownMax;
        soundLastUpdate = 4;
        delayTimeReported = false;
        // Detection stays off through the countdown and is turned on when the round starts.
        gameSetting.SquatDetection.DetectionEnable = false;
        gameSetting.DetectionCanvas.gameObject.SetActive(true);
        gameSetting.DeviceCamera.gameObject.SetActive(true);
        gameSetting.DeviceCamera.GetComponent<Camera>().rect = subScreenRect;
        gameSetting.cameraController.Initiate();
        topPanel.gameObject.SetActive(false);
        bottomPanel.gameObject.SetActive(true);
        
        gameSetting.StartRecordTrigger = true;
    }

    void Update()
    {
        GameViewUpdate();
    }

    /// <summary>
    /// Starts at 4, and goes back to 4 on each start, so the first whole second, 3, counts as new
    /// and its sound plays.
    /// </summary>
    private int soundLastUpdate = 4;
    /// <summary>
    /// The remaining time is shifted 0.2 s earlier and floored, and a sound plays only when that
    /// whole second is exactly one below the previous call's. For example, 3.1 s left gives
    /// floor(2.9) = 2, which plays "2" after 3. A frame that jumps two seconds plays nothing for
    /// the skipped one.
    /// </summary>
    private void PlayCountDownSound(float time)
    {        
        float delayOffset = -0.2f;
        int i = Mathf.FloorToInt(time + delayOffset);
        if(soundLastUpdate - 1 == i)
        {
            switch (i)
            {
                case 3:
                    gameSetting.SoundController.PlayEfx("3");
                    break;
                case 2:
                    gameSetting.SoundController.PlayEfx("2");
                    break;
                case 1:
                    gameSetting.SoundController.PlayEfx("1");
                    break;    
                case 0:
                    gameSetting.SoundController.PlayEfx("Squat_To_Start");
                    break;
            }
        }
        // Stored on every call, so each whole second triggers at most once.
        soundLastUpdate = i;
    }

    private float nextGameStage;

    
    void GameViewUpdate()
    {
        

        float ratio = 0;
        // Outside gameView no stage logic runs and the UI is not refreshed.
        if (gameSetting.AppStage != AppStage.gameView)
        {
            return;
        }
        switch (gameStage)
        {
            case GameStage.initiate:

                gameSetting.MainUIController.SquatsRemainCount = gameSetting.DailySquatCount;
                // The transition stage lasts exactly as long as the countdown transition.
                nextGameStage = Time.time + gameCountdownTransition.GetDuration();

                Singleton<AnalyticsController>.Instance.SquatRoundCounts(AttempResult.Start);
                            
                gameStage = GameStage.transition;
                var menuTransition = GameSetting.Instance.MainUIController.menuTransition;
                menuTransition.Play(AppStage.gameView);
                gameCountdownTransition.Play();
                break;
            case GameStage.transition:
                PlayCountDownSound(nextGameStage - Time.time);
                if (Time.time > nextGameStage)
                {
                    nextGameStage = Time.time + gameSetting.HintsDisplayTime;
                    gameStage = GameStage.warmup;
                    gameSetting.WarmUpEnable = true;
                    // The hints delay counts from the start of warmup, not from when the hints
                    // appear.
                    delayTimeForSquatAfterHints = Time.time;
                }
                break;
            case GameStage.warmup:
                if (Time.time > nextGameStage)
                {
                    // Hints appear only after HintsDisplayTime has passed in warmup; if warmup
                    // ends first, they are never shown.
                    if (!gameSetting.MainUIController.HintsView.gameObject.activeSelf)
                        gameSetting.MainUIController.HintsView.gameObject.SetActive(true);
                }

                if (!gameSetting.WarmUpEnable)
                {
                    gameSetting.MainUIController.HintsView.gameObject.SetActive(false);
                    gameViewTimerFill.fillAmount = 1;
                    gameStage = GameStage.changeBackground;
                    gameSetting.AnimationController.ChangeToGameBackground();

                    Singleton<AnalyticsController>.Instance.HintsDelayStartEvent(Time.time - delayTimeForSquatAfterHints);
                    Singleton<AnalyticsController>.Instance.ScreenEvent("gameView_PassedHints");
                    GameData.TrialInSession++;
                    GameSetting.Instance.ReminderText.Reset();

                }
                break;
            case GameStage.changeBackground:
                if (GameSetting.Instance.AnimationController.ChangeBackgroundReady)
                {
                    nextGameStage = Time.time + gameSetting.countDownLenght;
                    gameStage = GameStage.countDown;
                }
                break;
            case GameStage.countDown:
                ratio = nextGameStage - Time.time;
                // The loop stops at -1, not 0, so the last whole second is shown before play. The
                // deadline is countDownLenght after the background change.
                gameViewCountDown = Mathf.FloorToInt(ratio);
                // With countDownLenght 3, gameViewCountDown runs 2, 1, 0 and reaches -1 once the
                // deadline passes, 3 s after the background was ready.
                if (gameViewCountDown <= -1)
                {
                    topPanel.gameObject.SetActive(true);
                    nextGameStage = Time.time + gameSetting.gameLenght;
                    gameSetting.SquatDetection.DetectionEnable = true;
                    gameStage = GameStage.started;
                    delayTimeForFirstSquat = Time.time;
                    
                    // Energy is spent as play starts and given back in GameEndRoutine only on a
                    // win.
                    GameSetting.Instance.UseEnergyTrigger = true;
                    Singleton<TimeController>.Instance.UseEnergy();

                }
                break;
            case GameStage.started:
                // Fraction of round time left: with gameLenght 30 and 12 s remaining, the fill is
                // 0.4. Clamp01 keeps it at 0 in the frame after the deadline.
                ratio = (nextGameStage - Time.time) / gameSetting.gameLenght;
                timer.TimerUpdate(nextGameStage - Time.time);
                gameViewTimerFill.fillAmount = Mathf.Clamp01(ratio);

                UpdateCharacterFace();

                if (!delayTimeReported && gameSetting.MainUIController.SquatsCount >= 1)
                {
                    delayTimeReported = true;
                    Singleton<AnalyticsController>.Instance.DelayStartEvent(Time.time - delayTimeForFirstSquat);
                }

                // Time-out is checked first, so a round whose last squat lands in the same frame
                // as the deadline counts as a loss.
                if (Time.time > nextGameStage)
                {
                    GameData.LastAttempFinishTime = 30;
                    gameSetting.SquatDetection.DisableText();
                    GameSetting.Instance.ResultViewfailTextTriggered = true;
                    
                    isWin = false;

                    GameSetting.Instance.DailyFailed += 1;
                    Singleton<AnalyticsController>.Instance.SquatRoundCounts(AttempResult.Fail);

                    // GameEndRoutine sets the done stage before its first yield, so neither ending
                    // branch runs again next frame.
                    StartCoroutine(GameEndRoutine(0.1f, isWin));
                }
                else if (gameSetting.MainUIController.SquatsRemainCount <= 0)
                {
                    // Elapsed time is gameLenght minus the time left; with gameLenght 30 and 12 s
                    // left it is 18.
                    GameData.LastAttempFinishTime = gameSetting.gameLenght - nextGameStage + Time.time;
                    gameSetting.SquatDetection.DisableText();
                    gameSetting.OnDailyDone();

                    isWin = true;
                    gameSetting.SoundController.PlayEfx("Great_Job");

                    Singleton<AnalyticsController>.Instance.SquatRoundCounts(AttempResult.Win);

                    StartCoroutine(GameEndRoutine(0.1f, isWin));
                }
                break;
            case GameStage.done:
                if (GameSetting.Instance.AfterGameAnimationDone)
                {
                    // Clearing the flag makes the switch to the result view happen once.
                    GameSetting.Instance.AfterGameAnimationDone = false;
                    // Squats done is the daily target minus those remaining.
                    Singleton<AnalyticsController>.Instance.SquatCountEvent(gameSetting.DailySquatCount - gameSetting.MainUIController.SquatsRemainCount);
                    OnSwitchStagePressed(AppStage.resultView);
                    
                    gameSetting.EndRecordTrigger = true;
                }

                break;
        }

        OnUIUpdate();
    }

    public void UpdateCharacterFace()
    {
        // With no face textures, the face never changes.
        int lengh = gameSetting.CurrentCharacter.CharacterFaceTexture.Count;
        if (lengh == 0) 
            return; 
        else
        {
            int squatRemain = GameSetting.Instance.MainUIController.SquatsRemainCount;
            int squatTotal = gameSetting.DailySquatCount;
            // Completed share of the target times the number of faces: 4 textures, a target of 20
            // and 5 remaining give 0.75 × 4 = 3, so face level 3.
            float faceFill = (1-(float)squatRemain / (float)squatTotal) * lengh;
            if (Mathf.FloorToInt(faceFill) != gameSetting.CurrentCharacter.CurrentFaceLevel)
            {
                 // FaceChange is called only when the floored level differs from the character's
                 // current one.
                 gameSetting.AnimationController.FaceChange(Mathf.FloorToInt(faceFill));
            }
        }
    }

    /// <summary>
    /// On a win, the spent energy is returned and UseEnergyTrigger cleared. Detection stops and the
    /// stage becomes done at once, and the end animation starts after duration seconds.
    /// </summary>
    private IEnumerator GameEndRoutine(float duration, bool isSuccess)
    {
        if(isSuccess)
        {
            GameSetting.Instance.UseEnergyTrigger = false;
            Singleton<TimeController>.Instance.GetBackEnergy();
        }
        gameSetting.SquatDetection.DetectionEnable = false;
        gameStage = GameStage.done;
        yield return new WaitForSeconds(duration);
        gameSetting.AnimationController.OnEndGame(isSuccess);
    }
}
