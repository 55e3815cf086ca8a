/*
 * Settings screen: the volume sliders read GameSetting levels in OnInitiate and write changes
 * back. Buttons open external pages or switch to the demo replay and camera-setup screens, and a
 * toggle sets GameData.DidAllowDataCollection. All listeners are added in OnEnable and removed in
 * OnDisable, which also sends an analytics event if the data-sharing choice differs from its value
 * when the screen opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingViewScreen : UIScreen
{
    [SerializeField] Slider settingBGMSlider;
    [SerializeField] Slider settingSFXSlider;

    [Header("Buttons")]
    [SerializeField] Button settingPolicyLink;
    [SerializeField] Button settingTosLink;
    [SerializeField] Button settingSupportLink;
    [SerializeField] Button settingSquatDemo;
    [SerializeField] Button settingHowToSetup;
    [SerializeField] Toggle settingAllowShareData;
    /// <summary>
    /// Snapshot of the data-sharing choice at enable time; toggling on and then off again leaves it
    /// equal and sends no event.
    /// </summary>
    bool allowDataCollectionOnStart;
    
    public override void OnInitiate()
    {
        base.OnInitiate();

        settingBGMSlider.value = GameSetting.Instance.BGMLevel;
        settingSFXSlider.value = GameSetting.Instance.SoundLevel;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        this.allowDataCollectionOnStart = GameData.DidAllowDataCollection;

        settingBGMSlider.onValueChanged.AddListener(BGMLevelChanged);
        settingSFXSlider.onValueChanged.AddListener(SFXLevelChanged);
        settingPolicyLink.onClick.AddListener(delegate {
            GameSetting.Instance.SoundController.PlayEfx("Button");
            Application.OpenURL("https://www.vendor.example/privacy-policy-kat");
        });
        settingTosLink.onClick.AddListener(delegate {
            GameSetting.Instance.SoundController.PlayEfx("Button");
            Application.OpenURL("https://www.vendor.example/terms-of-use");
        });
        settingSupportLink.onClick.AddListener(delegate {
            GameSetting.Instance.SoundController.PlayEfx("Button");
            Application.OpenURL("https://www.vendor.example/");
        });
        settingSquatDemo.onClick.AddListener(ShowSquatDemo);
        settingHowToSetup.onClick.AddListener(ShowCameraSetup);
        // The toggle is set before its listener is added, so this assignment does not write back
        // through OnAllowDataToggle.
        settingAllowShareData.isOn = GameData.DidAllowDataCollection;

        settingAllowShareData.onValueChanged.AddListener(OnAllowDataToggle);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        settingBGMSlider.onValueChanged.RemoveAllListeners();
        settingSFXSlider.onValueChanged.RemoveAllListeners();
        settingPolicyLink.onClick.RemoveAllListeners();
        settingTosLink.onClick.RemoveAllListeners();
        settingSupportLink.onClick.RemoveAllListeners();
        settingSquatDemo.onClick.RemoveAllListeners();
        settingHowToSetup.onClick.RemoveAllListeners();
        settingAllowShareData.onValueChanged.RemoveAllListeners();
    
        // Compares against the snapshot after all listeners are gone, reporting only the final
        // value.
        if (this.allowDataCollectionOnStart != GameData.DidAllowDataCollection)
        {
            AnalyticsController.Instance.AllowShareDataToggleEvent(GameData.DidAllowDataCollection);
        }
    }

    #region  Model to Level
    void BGMLevelChanged(float level)
    {
        // Each slider change is written straight to GameSetting; this class has no separate save
        // step.
        GameSetting.Instance.BGMLevel = level;
    }

    void SFXLevelChanged(float level)
    {
        GameSetting.Instance.SoundLevel = level;
    }
    #endregion

    #region Go To Sub Page
    void ShowSquatDemo()
    { 
        GameSetting.Instance.SoundController.PlayEfx("Button");
        // Opens the demo replay, which returns to settings when it ends.
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.replayDemo);
    }

    void ShowCameraSetup()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        // Opens the two-step camera guide, whose Start button returns here.
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.replayCamSetup);
    }
    #endregion

    void OnAllowDataToggle(bool isOn)
    {
        GameData.DidAllowDataCollection = isOn;
    }
    
}
