/*
 * Drives the home screen: it shows the coin balance, the daily squat count and the daily progress
 * stamps, estimates energy recharge locally, and lets the start button work only when there is at
 * least one energy. TimeUpdate anchors energy by reading GameData.EnergyNow through TimeController
 * and recording Time.time in two static fields. The energy property extrapolates from that anchor,
 * and Update refreshes the labels about once a second through EnergyUpdate. OnEnable disables the
 * start button, and EnergyUpdate turns it on once energy reaches 1; pressing it while disabled
 * opens a popup that can start detection without energy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HomeViewScreen : UIScreen
{
    [Header("Dismissable")]
    [SerializeField] Transform buttonBlocker;
    [SerializeField] Transform fingerPoint;
    [SerializeField] GameObject cynoraPrompt;
    [SerializeField] GameObject homeViewEnergyReduce;
    [SerializeField] GameObject homeViewStartButtonEffect;
    [SerializeField] Transform noEnergyButStartPopUp;

    [Header("Text")]
    [SerializeField] Text homeViewCoinGain;
    [SerializeField] Text homeViewBalance;
    [SerializeField] LocalisedText homeViewSquatCount;
    [SerializeField] LocalisedText homeViewEnergyTimeFull;
    [SerializeField] Text homeViewEnergyTime;
    [SerializeField] Text homeViewEnergyCount;
    [SerializeField] List<HomeViewCoinsIcon> coinsIcons;

    [Header("Button")]
    [SerializeField] Button homeViewStart;
    [SerializeField] Button startWithNoEnergy;
    [SerializeField] Button balacneButton;

    [Header("Image")]
    [SerializeField] Image dimImage;
    [SerializeField] Image homeViewStartButtonImage;
    [SerializeField] Sprite homeViewStartButtonEnable;
    [SerializeField] Sprite homeViewStartButtonDisable;

    /// <summary>
    /// Static, so the anchor survives between enable cycles and instances; -1 marks it as never
    /// set, which makes OnEnable call TimeUpdate.
    /// </summary>
    private static float energyStarting = -1;
    private static float energyStartTime = -1;
    /// <summary>
    /// Extrapolated energy, capped at 3: e.g. start 1.5, EnergyRechargeTime 600 and 300 seconds
    /// since the anchor give 1.5 + 300/600 = 2.0. It only rises until TimeUpdate re-anchors it.
    /// </summary>
    private float energy { get{ 
        float value = energyStarting + (Time.time - energyStartTime) / GameSetting.EnergyRechargeTime;
        value = Mathf.Min(value, 3.0f);
        return value;
    }}
    /// <summary>
    /// Time.time of the last EnergyUpdate; starting at 0, the first refresh comes once Time.time
    /// passes 1.
    /// </summary>
    private float energyLastUpdate = 0;
    /// <summary>
    /// Mirrors the state set by StartButtonUpdate and decides in OnStartPressed whether to start or
    /// show the no-energy popup.
    /// </summary>
    private bool startEnabled = false;

    public override void OnInitiate()
    {
        base.OnInitiate();

        //// background position initialize
        GameSetting.Instance.SquatDetection.StageReset();

        //// DetectionCanvas initialize
        GameSetting.Instance.DetectionCanvas.gameObject.SetActive(false);

        GameSetting.Instance.SoundController.PlayBGM("MainBGM");
        GameSetting.Instance.CharacterAnimator.SetFloat("SquatMultiplier", 1);      
        GameSetting.Instance.CharacterAnimator.ResetTrigger("Squat");
        GameSetting.Instance.CharacterAnimator.ResetTrigger("SquatDown");
        GameSetting.Instance.CharacterAnimator.ResetTrigger("SquatUp");
        GameSetting.Instance.AnimationController.FaceChange(0);

        // First-run call to action: the blocker and finger point stay up and the menu button stays
        // hidden until OnStartPressed sets DidHomeViewCallToAction; the dim fades in after half a
        // second.
        if (GameData.DidHomeViewCallToAction == false)
        {
            buttonBlocker.gameObject.SetActive(true);
            fingerPoint.gameObject.SetActive(true);
            GameSetting.Instance.MainUIController.MenuButton.gameObject.SetActive(false);
            Invoke("ShowDimImage", 0.5f);
        }
        else
        {
            buttonBlocker.gameObject.SetActive(false);
            fingerPoint.gameObject.SetActive(false);
            dimImage.gameObject.SetActive(false);
        }

    }

    protected override void OnEnable()
    {
        base.OnEnable();

        homeViewStart.onClick.AddListener(OnStartPressed);
        startWithNoEnergy.onClick.AddListener(StartWithoutEnergy);
        balacneButton.onClick.AddListener(OnBalancePressed);

        homeViewCoinGain.gameObject.SetActive(false);
        noEnergyButStartPopUp.gameObject.SetActive(false);

        homeViewEnergyTime.gameObject.SetActive(true);
        homeViewEnergyTimeFull.gameObject.SetActive(false);

        // The prompt is marked as shown even when PromprtCynoraTriggered is false, so it is tried
        // only once per GameData lifetime.
        if (!GameData.DidPromptCynora)
        {
            PromptCynora();
            GameData.DidPromptCynora = true;
        }

        // Re-anchor when energy was never anchored, when the anchor is at or below zero, or when
        // UseEnergyTrigger signals that energy was just spent, so the estimate starts from the
        // stored value.
        if (energyStarting <= 0 || energyStartTime <= 0 || GameSetting.Instance.UseEnergyTrigger)
        {
            TimeUpdate();
        }

        if (GameSetting.Instance != null)
        {
            // The reduce indicator shows only on the enable right after energy use; clearing the
            // flag keeps it from showing on later visits.
            homeViewEnergyReduce.SetActive(GameSetting.Instance.UseEnergyTrigger);
            GameSetting.Instance.UseEnergyTrigger = false;
        }
        else
        {
            homeViewEnergyReduce.SetActive(false);
        }
        // Always start disabled; EnergyUpdate enables the button on its next pass if energy is at
        // least 1.
        StartButtonUpdate(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Listeners are added on every OnEnable, so removing them here keeps one handler per
        // button.
        homeViewStart.onClick.RemoveAllListeners();
        startWithNoEnergy.onClick.RemoveAllListeners();
        balacneButton.onClick.RemoveAllListeners();
    }

    void Update()
    {
        // Throttles EnergyUpdate to about one refresh per second instead of every frame.
        if (energyLastUpdate + 1 < Time.time)
        {
            energyLastUpdate = Time.time;
            EnergyUpdate();
        }
    }

    protected override void OnUIUpdate()
    {
        base.OnUIUpdate();
        homeViewBalance.text = CynoraController.CoinBalance.ToString();
        homeViewSquatCount.Format(GameSetting.Instance.DailySquatCount.ToString());

        StartCoroutine(UpdateCoin());

        // update status of coins 
        foreach (var coin in coinsIcons)
        {
            coin.OnUIUpdate(CoinsIconStage.off);
            // Sibling index is the icon's position under its parent, compared with the progress
            // count: with DailyProgress 3, icons at indices 0, 1 and 2 turn on.
            if (coin.transform.GetSiblingIndex() <= GameData.DailyProgress - 1)
            {
                coin.OnUIUpdate(CoinsIconStage.on);
            }
            // The newest stamp (index DailyProgress - 1) plays its update stage once; clearing
            // HomeViewStampUpdate keeps it from replaying on later UI updates.
            if (coin.transform.GetSiblingIndex() == GameData.DailyProgress - 1 && GameData.HomeViewStampUpdate)
            {
                GameData.HomeViewStampUpdate = false;
                coin.OnUIUpdate(CoinsIconStage.update);
            }
        }
    }

    /// <summary>
    /// Asks TimeController to refresh the stored energy, then anchors the local estimate at that
    /// value and the current Time.time.
    /// </summary>
    protected void TimeUpdate()
    {
        TimeController.Instance.UpdateEnergy();
        energyStarting = GameData.EnergyNow;
        energyStartTime = Time.time;
    }

    void StartWithoutEnergy()
    { 
        //// start test view directly
        GameSetting.Instance.IsStartWithoutEnergy = true;
        GameSetting.Instance.SoundController.PlayEfx("Button");
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.detectionView);
        noEnergyButStartPopUp.gameObject.SetActive(false);
    }

    void OnStartPressed()
    {
        if (startEnabled)
        { 
            GameSetting.Instance.IsStartWithoutEnergy = false;
            // Reports the time from startTime to this press.
            AnalyticsController.Instance.HomeStart(Time.time - startTime);
            GameSetting.Instance.SoundController.PlayEfx("Button");
            GameData.DidHomeViewCallToAction = true;
            buttonBlocker.gameObject.SetActive(false);
            fingerPoint.gameObject.SetActive(false);

            // Before the first win the player goes to the demo view; after it, straight to
            // detection.
            if (GameData.DidFirstWin == false) { 
                GameSetting.Instance.MainUIController.SwitchScreen(AppStage.demoView);
            }
            else{
                GameSetting.Instance.MainUIController.SwitchScreen(AppStage.detectionView);
            }
        }
        else
        {
            //// no energy, remind start with no energy
            noEnergyButStartPopUp.gameObject.SetActive(true);
        }
    }

#region Cynora Functions
    /// <summary>
    /// Waits 0.1 seconds, then shows the pending coin change once and zeroes CoinsToClaim so it is
    /// not shown again.
    /// </summary>
    IEnumerator UpdateCoin()
    {
        yield return new WaitForSeconds(0.1f);

        // there are no coins to claim
        if (GameData.CoinsToClaim == 0)
        {
            yield break;
        }

        if (this.gameObject.activeInHierarchy == false)
        {
            StartCoroutine(UpdateCoin());
            yield break;
        }

        // show coin to claim at top
        if (GameData.CoinsToClaim > 0)
        {
            // A positive amount shows as "+ 5"; a negative one is negated and shows as "- 5", so
            // the sign is not printed twice.
            homeViewCoinGain.text = "+ " + GameData.CoinsToClaim.ToString();
        }
        else
        {
            homeViewCoinGain.text = "- " + (-GameData.CoinsToClaim).ToString();
        }

        homeViewCoinGain.gameObject.SetActive(true);
        GameData.CoinsToClaim = 0;
    }
#endregion

    void ShowDimImage()
    {
        dimImage.gameObject.SetActive(true);
        // Fades the dim overlay to a partial alpha over 0.2 seconds.
        dimImage.DOFade(0xA0/255f, 0.2f);
    }

    void PromptCynora()
    {
        // Consumes the one-shot trigger so the prompt opens only once per trigger.
        if (GameSetting.Instance.PromprtCynoraTriggered)
        {
            GameSetting.Instance.PromprtCynoraTriggered = false;
            cynoraPrompt.SetActive(true);
        }
    }

    void EnergyUpdate()
    {
        // At the cap the countdown is replaced by the full label and the count is fixed at 3.
        if (energy >= 3)
        {
            homeViewEnergyTime.gameObject.SetActive(false);
            homeViewEnergyTimeFull.gameObject.SetActive(true);
            homeViewEnergyCount.text = "3";
        }
        else
        {
            homeViewEnergyTime.gameObject.SetActive(true);
            homeViewEnergyTimeFull.gameObject.SetActive(false);
            // The count shows whole energy units only; e.g. 1.25 shows 1.
            homeViewEnergyCount.text = Mathf.FloorToInt(energy).ToString();
            // Time left until the next whole unit: with EnergyRechargeTime 600 and energy 1.25,
            // the fraction left is 0.75, giving 450, shown as 07:30 (450 / 60 and 450 % 60).
            int minutes = (int)(GameSetting.EnergyRechargeTime * (1.0f - (energy - Mathf.FloorToInt(energy))));
            homeViewEnergyTime.text = (minutes / 60).ToString("00") + ":" + (minutes % 60).ToString("00");
        }

        // Only turns the button on; it is turned off again only by StartButtonUpdate(false) in
        // OnEnable.
        if (startEnabled == false && energy >= 1)
        {
            StartButtonUpdate(true);
        }
    }

    void StartButtonUpdate(bool turnOn)
    {
        if (turnOn)
        {
            startEnabled = true;
            homeViewStartButtonImage.sprite = homeViewStartButtonEnable;
            homeViewStartButtonEffect.SetActive(true);

            //// turn on cta button animations
            foreach (Transform child in homeViewStart.transform)
            {
                if (child.GetComponent<Animator>() != null)
                {
                    child.GetComponent<Animator>().enabled = true;
                }
            }
        }
        else
        {
            startEnabled = false;
            homeViewStartButtonImage.sprite = homeViewStartButtonDisable;

            //// turn off cta button animations
            foreach (Transform child in homeViewStart.transform)
            {
                if (child.GetComponent<Animator>() != null)
                {
                    child.GetComponent<Animator>().enabled = false;
                }
            }

            homeViewStartButtonEffect.SetActive(false);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // On resume, re-anchor through TimeController so the estimate follows the stored energy.
        if (!pause)
        {
            TimeUpdate();
        }
    }

    void OnBalancePressed()
    {
        // Only reports analytics; this press opens no screen here.
        AnalyticsController.Instance.AccessWalletPage(false);
    }

}
