/*
 * Holds one shared instance of game tuning values, links to other controllers, and the daily
 * streak state kept in GameData. Awake publishes Instance, starts ZPlayerPrefs, computes today's
 * day number, turns any stored old combo range into streak entries and posts a user profile.
 * During a day, OnDailyDone raises DailyProgress. On the first GetTodayDate call of a later day,
 * DailyReset folds that progress into SquatResult and clears the daily counters. Combo and
 * DailyReward both read from SquatResult's length.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class GameSetting : MonoBehaviour
{
    /// <summary>
    /// Set in Awake before anything else, because DailyReset writes MissedComboTrigger through it
    /// and a day reset can already run during Awake.
    /// </summary>
    public static GameSetting Instance;
    public static float EnergyRechargeTime = 10 * 60;

    [Header("Controller Instances")]
    public AnimationController AnimationController;
    public MainUIController MainUIController;

    public CharacterHandler CurrentCharacter;

    public SoundController SoundController;

    public DetectionHandler DetectionHandler;

    public GameSceneHandler GameSceneHandler;

    public bool PromprtCynoraTriggered;
    public bool ConvertOldComboTriggered;

    [Header("Game Setting")]
    public float countDownLenght = 3;

    public float gameLenght = 45;

    public int DailySquatCount = 15;

    public float HintsDisplayTime = 2;

    float screenStartTime;

    public List<int> DailyRewardList = new List<int>();

    /// <summary>
    /// Frame countdown for the coin-balance check in Update; starting at 0 makes the first check
    /// run on the first frame.
    /// </summary>
    int walletIconCheckTime = 0;
    /// <summary>
    /// Fixed at 1 here; DailyShareReward only exposes it.
    /// </summary>
    int dailyShareReward = 1;

    #region Properties
    public Animator CharacterAnimator
    {
        get
        {
            // Returns null with a log line when no character or animator is set, so callers must
            // handle null.
            if (CurrentCharacter != null && CurrentCharacter.CharacterAnimator != null)
            {
                return CurrentCharacter.CharacterAnimator;
            }
            Debug.Log("Cannot get CharacterHandler or characterAnimator");
            return null;
        }
    }

    bool isStartWithoutEnergy = false;
    public bool IsStartWithoutEnergy
    {
        get { return isStartWithoutEnergy; }
        set { isStartWithoutEnergy = value; }
    }

    public float ScreenStartTime
    {
        get { return screenStartTime; }
        set { screenStartTime = value; }
    }

    bool useEnergyTrigger = false;
    public bool UseEnergyTrigger
    {
        get { return useEnergyTrigger; }
        set { useEnergyTrigger = value; }
    }

    bool startRecordTrigger = false;
    public bool StartRecordTrigger
    {
        get { return startRecordTrigger; }
        set { startRecordTrigger = value; }
    }

    bool endRecordTrigger = false;
    public bool EndRecordTrigger
    {
        get { return endRecordTrigger; }
        set { endRecordTrigger = value; }
    }

    bool afterGameAnimationDone = false;
    public bool AfterGameAnimationDone
    {
        get { return afterGameAnimationDone; }
        set { afterGameAnimationDone = value; }
    }

    bool warmUpEnable = false;
    public bool WarmUpEnable
    {
        get { return warmUpEnable; }
        set { warmUpEnable = value; }
    }

    bool resultViewfailTextTriggered = false;
    public bool ResultViewfailTextTriggered
    {
        get { return resultViewfailTextTriggered; }
        set { resultViewfailTextTriggered = value; }
    }

    public UIReminderTextEffect ReminderText
    {
        get { return MainUIController.ReminderText; }
    }

    public PopUpPanel PopUpPanel
    {
        get { return MainUIController.PopUpPanel; }
    }

    public Transform DeviceCamera
    {
        // These pass-throughs read members of DetectionHandler and throw if it is not assigned.
        get { return DetectionHandler.DeviceCamera; }
    }

    public Transform DetectionCanvas
    {
        get { return DetectionHandler.DetectionCanvas; }
    }

    public SquatDetection SquatDetection
    {
        get { return DetectionHandler.SquatDetection; }
    }

    public CameraController cameraController
    {
        get { return DetectionHandler.CameraController; }
    }

    public GLRenderer GLRenderer
    {
        get { return DetectionHandler.GLRenderer; }
    }

    AppStage appStage;
    public AppStage AppStage
    {
        get { return appStage; }
        set
        {
            // Keeps the old stage before overwriting, so LastAppStage holds the value from before
            // the latest assignment, even when the same stage is set twice.
            lastAppStage = appStage;
            appStage = value;
        }
    }

    AppStage lastAppStage;
    public AppStage LastAppStage
    {
        get { return lastAppStage; }
    }

    int _today
    {
        // Day number of the last day seen by GetTodayDate, kept in GameData.
        get { return GameData.LastLogin; }
        set { GameData.LastLogin = value; }
    }

    int comboStart
    {
        // Day number where an old-style streak began; -1 means no conversion is pending, and Awake
        // sets it to -1 after converting.
        get { return GameData.DateSteakStart; }
        set { GameData.DateSteakStart = value; }
    }

    int lastSquatDone
    {
        get { return GameData.DateLastSquatDone; }
        set { GameData.DateLastSquatDone = value; }
    }
    public float BGMLevel
    {
        get { return GameData.BGMLevel; }
        // A new music level is pushed to SoundController at once; SoundLevel only stores its
        // value.
        set { GameData.BGMLevel = value; SoundController.UpdateVolume(); }
    }

    public float SoundLevel
    {
        get { return GameData.SFXLevel; }
        set { GameData.SFXLevel = value; }
    }

    bool missedComboTrigger = false;
    public bool MissedComboTrigger
    {
        get { return missedComboTrigger; }
        set { missedComboTrigger = value; }
    }

    public int DailyProgress
    {
        get { return GameData.DailyProgress; }
        set { GameData.DailyProgress = value; }
    }

    public int DailyFailed
    {
        get { return GameData.DailyFailed; }
        set { GameData.DailyFailed = value; }
    }

    public bool DailyDone
    {
        get { return GameData.DailyDone; }
        set { GameData.DailyDone = value; }
    }

    public bool DailyShared
    {
        get { return GameData.DailyShared; }
        set { GameData.DailyShared = value; }
    }

    public int DailyShareReward
    {
        get
        {
            return dailyShareReward;
        }
    }

    public int DailyReward
    {
        get
        {
            // The reward cycles every 25 streak entries, so 27 entries give index 2.
            // DailyRewardList needs an entry at every index up to 24 that can occur, or this
            // lookup throws.
            return DailyRewardList[GameData.SquatResult.Count % 25];
        }
    }

    #endregion

    #region Unity methods

    void Awake()
    {
        // Assigned first because GetTodayDate below can run DailyReset, which uses Instance.
        Instance = this;

        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");

        AppStage = AppStage.titlesScreen;

        // Keeps the device screen on while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (!GameData.IsFirstLanuch)
        {
            GameData.FirstLanuchFinish = true;
        }

        // On a new day this also runs DailyReset, before the combo conversion below.
        int todayDate = GetTodayDate();

        // Turns an old streak range that ended yesterday or today into one entry of 1 per day. For
        // example, comboStart 96 and lastSquatDone 100 give five entries, and these replace
        // anything DailyReset just added.
        if (lastSquatDone >= todayDate - 1 && comboStart != -1)
        {            
            ConvertOldComboTriggered = true;
            GameData.SquatResult = new List<int>();
            int ComboStepBack = lastSquatDone - comboStart + 1;
            List<int> newResult = GameData.SquatResult;
            for (int i = 0; i < ComboStepBack; i++)
            {
                newResult.Add(1);
            }
            GameData.SquatResult = newResult;
            comboStart = -1;
        }

        GameData.IsFirstLanuch = false;

        // Sends the current time, the device identifier and the coin balance on each start.
        UserProfileInfo userProfile = new UserProfileInfo(TimeController.CurrentTime, SystemInfo.deviceUniqueIdentifier, CynoraController.CoinBalance);
        Singleton<CynoraServerController>.Instance.PostUserProfile(userProfile);
    }

    void Update()
    {
        // Checks the balance once every 1001 frames; a balance of 1000 or more clears DidGoWallet.
        walletIconCheckTime--;
        if (walletIconCheckTime < 0)
        {
            walletIconCheckTime = 1000;

            if (CynoraController.CoinBalance >= 1000)
            {
                GameData.DidGoWallet = false;
            }
        }
    }
    #endregion

    #region Daily Functions
    public void OnDailyDone()
    {
        GameData.DidFirstWin = true;
        lastSquatDone = GetTodayDate();

        // Progress only counts with server time and when the session did not start without energy.
        // The reward and DailyDone apply only to the first six completions of a day.
        if (TimeController.IsUsingServerTime && !isStartWithoutEnergy)
        {
            DailyProgress += 1;

            GameData.HomeViewStampUpdate = true;

            if (DailyProgress <= 6)
            {
                CynoraController.CoinsTransaction(DailyReward, CoinsTransactionType.SquatReward);
                DailyDone = true;
            }
        }
    }

    /// <summary>
    /// Counts streak entries, leaving out the last one when it is 0, so [1, 3, 0] gives 2.
    /// </summary>
    public int Combo()
    {
        if (GameData.SquatResult == null || GameData.SquatResult.Count == 0)
        {
            return 0;
        }

        int combo = GameData.SquatResult.Count;

        if (GameData.SquatResult[GameData.SquatResult.Count - 1] == 0) combo--;

        return combo;
    }

    public void DailyReset()
    {
        // With no completions in the day just ended, the streak list is emptied and
        // MissedComboTrigger is raised.
        if (DailyProgress == 0)
        {
            GameData.SquatResult = new List<int>();
            Instance.MissedComboTrigger = true;
        }
        else
        {
            List<int> newResult = GameData.SquatResult;
            // Caps the day's entry at 6, so a day with 9 completions is stored as 6.
            newResult.Add(Mathf.Min(6, DailyProgress));
            GameData.SquatResult = newResult;
        }

        Singleton<AnalyticsController>.Instance.StreakCount();

        // Counters are cleared only after the streak update, which reads DailyProgress.
        DailyDone = false;
        DailyFailed = 0;
        DailyProgress = 0;
        DailyShared = false;
        MainUIController.UIUpdate();
    }

    public void RatingTrigger()
    {
        // The stored DidAskForRating flag limits the review prompt to the first call.
        if (GameData.DidAskForRating == false)
        {
            GameData.DidAskForRating = true;
            NativeHelper.OpenInAppReview();
        }
    }

    /// <summary>
    /// Returns the whole number of days since 2018-08-01, the constant in the code, whatever the
    /// variable's name says. The first call on a new day number also stores it and runs DailyReset,
    /// which breaks the streak when a day was skipped.
    /// </summary>
    int GetTodayDate()
    {
        System.DateTime januaryFirst = new System.DateTime(2018, 8, 1);

        System.TimeSpan diffResult = new System.TimeSpan(TimeController.CurrentTime.Ticks - januaryFirst.Ticks);

        // With stored day 200 and current day 202, progress is cleared and DailyReset empties the
        // streak. With current day 201, progress is kept and appended.
        if (diffResult.Days != _today)
        {
            Debug.Log("Daily reset :" + diffResult.Days + " " + _today);
            // A day skipped since the last login had no progress, so the streak breaks.
            if (diffResult.Days - _today > 1) DailyProgress = 0;
            // Stored before the reset, so later calls on the same day skip this branch.
            _today = diffResult.Days;
            DailyReset();
        }

        return diffResult.Days;
    }

    #endregion
}
