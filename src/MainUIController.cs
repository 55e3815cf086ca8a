/*
 * Drives the main UI by switching between screens and counting down the daily squats. Awake
 * gathers every UIScreen under the "Main Screens" child and warns unless each AppStage has exactly
 * one screen. SwitchScreen stores the new stage in GameSetting, initiates the matching screen,
 * dismisses any other active one, then refreshes. UIUpdate refreshes only the screen of the
 * current stage. OnSquatCount decrements the remaining count, plays a quality effect and sounds.
 * SetCharacterPosition tweens the character with DOTween between the scene handler's home and game
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

[System.Serializable]
public class UIItemData
{
    public string Name;
    public Transform transform;
    public List<AppStage> appearAt;
}

public class MainUIController : MonoBehaviour
{
    [Header("Set Character default position")]
    public List<AppStage> CharacterToGamePosition;

    [Header("UI Panels")]
    public PauseScreen PauseScreen;
    public PopUpPanel PopUpPanel;
    public UIReminderTextEffect ReminderText;
    public Transform HintsView;
    public Transform MenuButton;

    [Header("Transition")]
    public UIMenuTransition menuTransition;

    [Header("Set Items which appear in more than one screen")]
    public List<UIItemData> UIItems = new List<UIItemData>();

    [Header("Effect showing squat quality")]
    [SerializeField] List<UITextEffect> squatQualityEffectList = new List<UITextEffect>();
    
    List<UIScreen> Screens = new List<UIScreen>();

    /// <summary>
    /// Starts at 15 and is decremented per squat. SquatsCount derives the squats done from it, so a
    /// DailySquatCount of 15 with 12 remaining gives 3.
    /// </summary>
    int squatsRemainCount = 15;

    public int SquatsRemainCount
    {
        get
        {
            return squatsRemainCount;
        }
        set
        {
            squatsRemainCount = value;
        }
    }

    public int SquatsCount
    {
        get
        {
            return GameSetting.Instance.DailySquatCount - squatsRemainCount;
        }
    }

    private void Awake()
    {
        Transform ScreenHolder = this.transform.Find("Main Screens");

        // Passing true includes inactive children, so screens that start hidden are still found
        // and can later be initiated.
        Screens = new List<UIScreen>(ScreenHolder.GetComponentsInChildren<UIScreen>(true));
        CheckScreensList();
    }

    void Start()
    {
        // Start runs after every Awake, so Screens is already filled when the first switch goes to
        // the title screen.
        SwitchScreen(AppStage.titlesScreen);
    }

    // Button Setting
    #region
    public void OnSharePressed()
    {
        // DailyShared limits the reward to one per day. It is set only when the transaction
        // succeeds, so a failed transaction leaves the share reward claimable; the UI refreshes in
        // both cases.
        if (!GameSetting.Instance.DailyShared)
        {
            if (CynoraController.CoinsTransaction(GameSetting.Instance.DailyShareReward, CoinsTransactionType.ShareReward))
            {
                GameSetting.Instance.DailyShared = true;
            }
            else
            {
                Debug.Log("Error in Cashout");
            }
            UIUpdate();
        }
    }
    #endregion

    // UIControll 
    #region
    public void UIUpdate()
    {
        foreach (UIScreen UIScreen in Screens)
        {
            if (UIScreen.AppStage == GameSetting.Instance.AppStage)
            {
                UIScreen.UpdateUI();
            }
        }
    }

    void CheckScreensList()
    {
        foreach (AppStage appStage in System.Enum.GetValues(typeof(AppStage)))
        {
            int count = 0;

            foreach (UIScreen UIScreen in Screens)
            {
                if (UIScreen.AppStage == appStage)
                {
                    count++;
                }
            }

            // Both a missing screen (0) and duplicates (2 or more) only log a warning; nothing is
            // removed.
            if (count != 1)
            {
                Debug.LogWarning("There are " + count + " " + appStage + " screen script in MainCanvas (Should have only 1)");
            }
        }
    }

    public void BackHome()
    {
        SwitchScreen(AppStage.homeView);
    }

    public void SwitchScreen(AppStage appStage)
    {
        // The stage is stored first so the UIUpdate at the end refreshes the newly chosen screen.
        GameSetting.Instance.AppStage = appStage;

        foreach (UIScreen UIScreen in Screens)
        {
            if (UIScreen.AppStage == appStage) //- Initiate Screen
            {
                // When going from the result view to home, both the incoming home screen and each
                // outgoing screen skip their transition.
                if (appStage == AppStage.homeView && GameSetting.Instance.LastAppStage == AppStage.resultView)
                {
                    UIScreen.IngoreTransition = true;
                }
                UIScreen.OnInitiate();
            }
            else if (UIScreen.gameObject.activeSelf) //- Dismiss Screen
            {
                if (appStage == AppStage.homeView && GameSetting.Instance.LastAppStage == AppStage.resultView)
                {
                    UIScreen.IngoreTransition = true;
                }
                UIScreen.Dismiss();
            }
        }
        UIUpdate();
    }
    #endregion

    // Popup
    #region
    public void OnPopUpTriggered()
    {
        PopUpPanel.gameObject.SetActive(true);
    }
    #endregion

    // Game Mechanic Control
    #region
    public void OnSquatCount(int grade = -1)
    {
        // The first squat while warm-up is on turns warm-up off and uses up one remaining squat,
        // without effect, sound or UI refresh.
        if (GameSetting.Instance.WarmUpEnable)
        {
            GameSetting.Instance.WarmUpEnable = false;
            this.squatsRemainCount--;
            return;
        }

        // Once the count reaches zero, further squats change nothing and only refresh the UI.
        if (this.squatsRemainCount > 0)
        {
            this.squatsRemainCount--;

            int index = 0;

            // A grade of -1 picks a random effect, and a grade outside the list leaves index 0.
            // With three effects, grade 2 plays effect 2 with "Effect_Perfect", and grade 7 plays
            // effect 0 with "Effect_Good".
            if (grade == -1)
                index = Random.Range(0, squatQualityEffectList.Count);
            else if (grade >= 0 && grade < squatQualityEffectList.Count)
                index = grade;


            GameSetting.Instance.SoundController.PlayEfx("Balloon_Inflate");

            // The sound follows the index: 1 is "Effect_Great", 2 is "Effect_Perfect", and any
            // other index keeps "Effect_Good".
            string effString = "Effect_Good";
            if (index == 1)
                effString = "Effect_Great";
            if (index == 2)
                effString = "Effect_Perfect";

            squatQualityEffectList[index].Play(0.5f, 0f);
            GameSetting.Instance.SoundController.PlayEfx(effString);
        }

        UIUpdate();
    }

    public void OnDetectionDone()
    {
        SwitchScreen(AppStage.gameView);
    }

    public void SetCharacterPosition(bool gamePosition)
    {
        // Position and rotation both tween over 0.5 seconds to the target transform.
        // RotateMode.Fast turns along the shortest way.
        Transform playerTranform = GameSetting.Instance.CurrentCharacter.gameObject.transform;
        if (gamePosition)
        {
            playerTranform.DOMove(GameSetting.Instance.GameSceneHandler.GamePosition.position, .5f);
            playerTranform.DORotate(GameSetting.Instance.GameSceneHandler.GamePosition.eulerAngles, .5f, RotateMode.Fast);
        }
        else
        {
            playerTranform.DOMove(GameSetting.Instance.GameSceneHandler.HomePosition.position, .5f);
            playerTranform.DORotate(GameSetting.Instance.GameSceneHandler.HomePosition.eulerAngles, .5f, RotateMode.Fast);
        }
    }
    #endregion
}
