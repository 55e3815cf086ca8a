/*
 * Shows the detection view, where the user steps into frame before a round, and every frame copies
 * SquatDetection's DetectionFill into the silhouette fill. OnInitiate resets the remaining squat
 * count and counts an attempt for both the session and the lifetime. After the transition plus
 * half a second, it turns on the device camera full-screen and initiates the camera controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class DetectionViewScreen : UIScreen
{
    [Header("Text")]
    [SerializeField]
    protected Text detectionText;

    [Header("Fill")]
    [SerializeField]
    protected Image detectionImageSilhouetteFill;

    [Header("Button")]
    [SerializeField]
    protected Button backButton;
    [SerializeField]
    protected Button helpButton;

    protected override void OnEnable()
    {   
        base.OnEnable();
       
        backButton.onClick.AddListener( OnBackButtonPressed );
        helpButton.onClick.AddListener(OnHelpButtonPressed);
        GameSetting.Instance.SoundController.PlayEfx("Detection");
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        backButton.onClick.RemoveAllListeners();
        helpButton.onClick.RemoveAllListeners();
    }
    protected override void OnUIUpdate()
    {
        base.OnUIUpdate();
        detectionImageSilhouetteFill.fillAmount = GameSetting.Instance.SquatDetection.DetectionFill;
    }
    
    void Update()
    {
        // Updated every frame so the fill follows detection progress between UI updates.
        detectionImageSilhouetteFill.fillAmount = GameSetting.Instance.SquatDetection.DetectionFill;
    }

    public override void OnInitiate()
    {
        base.OnInitiate();
        GameSetting.Instance.MainUIController.SquatsRemainCount = GameSetting.Instance.DailySquatCount;
        GameData.AttemptInSession++;
        GameData.AttemptInlifetime++;
        // Started by name as a string; the delay keeps the camera off while the transition plays.
        StartCoroutine("DelayStartCamera");
    }


    private IEnumerator DelayStartCamera() // wait for open camera animation
    {
        var menuTransition = GameSetting.Instance.MainUIController.menuTransition;
        menuTransition.Play(AppStage.camSetup);
        yield return new WaitForSeconds(menuTransition.GetDuration() + 0.5f );
        GameSetting.Instance.DeviceCamera.gameObject.SetActive(true);
        GameSetting.Instance.DetectionCanvas.gameObject.SetActive(true);
        // A full-viewport rect undoes the corner sub-screen that GameViewScreen sets on this
        // camera.
        GameSetting.Instance.DeviceCamera.GetComponent<Camera>().rect = new Rect(0f, 0f, 1f, 1f);
        GameSetting.Instance.cameraController.Initiate();
    }

    protected void OnBackButtonPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        // Before the first win, back returns to camera setup rather than home.
        if (!GameData.DidFirstWin)
        {
            GameSetting.Instance.MainUIController.SwitchScreen(AppStage.camSetup);
        }
        else
        {
            GameSetting.Instance.MainUIController.SwitchScreen(AppStage.homeView);
        }
    }
    protected void OnHelpButtonPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.camSetup);
    }
}
