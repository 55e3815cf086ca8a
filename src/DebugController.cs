/*
 * Debug panel that wires buttons to test actions: a fake squat, skipping detection, clearing
 * saves, adding coins, forcing a crash and switching language. Listeners are added on enable and
 * removed on disable. Each frame, the stage-specific buttons are shown or hidden whenever
 * GameSetting's app stage changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugController : MonoBehaviour
{
    [Header("Debug Screen")]
    [SerializeField]
    private Transform debugScreen;

    [Header("Debug Buttons")]
    [SerializeField]
    private Button gameViewSquat;

    [SerializeField]
    private Button detectionViewDone;

    [SerializeField]
    private Button clearSave;

    [SerializeField]
    private Button addOldCoin;

    [SerializeField]
    private Button addNewCoin;

    [SerializeField]
    private Button crash;

    [SerializeField]
    private Button language_en;

    [SerializeField]
    private Button language_ct;

    [SerializeField]
    private Button language_cs;

    private Transform buttons;
    /// <summary>
    /// Starts as bonusCard, so UIUpdate first runs on the first frame whose stage differs from it.
    /// </summary>
    private AppStage appStage = AppStage.bonusCard;

    private void OnEnable()
    {
        gameViewSquat.onClick.AddListener(OnSquatDetected);
        detectionViewDone.onClick.AddListener(OnDetectionDone);
        clearSave.onClick.AddListener(ClearSave);
        crash.onClick.AddListener(Crash);
        language_en.onClick.AddListener(ChangeToEn);
        language_ct.onClick.AddListener(ChangeToCt);
        language_cs.onClick.AddListener(ChangeToCs);
        addOldCoin.onClick.AddListener(AddOldCoins);
        addNewCoin.onClick.AddListener(AddNewCoins);
    }

    private void OnDisable()
    {
        // Removing every listener pairs with OnEnable, so re-enabling never adds duplicate
        // handlers.
        gameViewSquat.onClick.RemoveAllListeners();
        detectionViewDone.onClick.RemoveAllListeners();
        clearSave.onClick.RemoveAllListeners();
        crash.onClick.RemoveAllListeners();
        language_en.onClick.RemoveAllListeners();
        language_ct.onClick.RemoveAllListeners();
        language_cs.onClick.RemoveAllListeners();
        addNewCoin.onClick.RemoveAllListeners();
        addOldCoin.onClick.RemoveAllListeners();
    }

    private void Awake()
    {
        // The Buttons child, if found, starts hidden.
        buttons = debugScreen.transform.Find("Buttons");
        if (buttons)
        {
            buttons.gameObject.SetActive(false);
        }
    }

    private void AddOldCoins()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so the first press sets 55.
        PlayerPrefs.SetInt("NumBalance", PlayerPrefs.GetInt("NumBalance") + 55);
    }

    private void AddNewCoins()
    {
        GameData.LymBalance += 55;

    }

    private void ChangeToEn()
    {
        LocalisationManager.Instance.LanguageUsed = "en";
        LocalisationManager.Instance.Load();
    }

    private void ChangeToCt()
    {
        LocalisationManager.Instance.LanguageUsed = "zh-hant";
        LocalisationManager.Instance.Load();
    }

    private void ChangeToCs()
    {
        LocalisationManager.Instance.LanguageUsed = "zh-hans";
        LocalisationManager.Instance.Load();
    }

    private void OnSquatDetected()
    {
        GameSetting.Instance.CharacterAnimator.SetTrigger("Squat");
        GameSetting.Instance.MainUIController.OnSquatCount(-1);
    }

    private void OnDetectionDone()
    {
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.gameView);
    }

    private void ClearSave()
    {
        GameData.ClearSaveData();
    }

    private void Crash()
    {
        var list = new System.Collections.Generic.List<int>();
        // Indexing an empty list throws ArgumentOutOfRangeException, so this button raises an
        // unhandled exception.
        list[0] = list[1];
    }

    private void Update()
    {
        if (appStage != GameSetting.Instance.AppStage)
        {
            appStage = GameSetting.Instance.AppStage;
            UIUpdate();
        }
    }

    private void UIUpdate()
    {
        //have to close buttoms first
        gameViewSquat.gameObject.SetActive(false);
        detectionViewDone.gameObject.SetActive(false);

        clearSave.gameObject.SetActive(false);

        // Only the button for the new stage is shown. Other stages leave all three hidden.
        switch (appStage)
        {
            case AppStage.gameView:
                gameViewSquat.gameObject.SetActive(true);
                break;
            case AppStage.detectionView:
                detectionViewDone.gameObject.SetActive(true);
                break;
            case AppStage.homeView:
                clearSave.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }
}
