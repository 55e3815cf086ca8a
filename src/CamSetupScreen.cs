/*
 * Walks the user through granting camera access and a two-step setup before detection begins.
 * OnInitiate hides the detection canvas and maps the device's camera permission to a stage. The
 * Enable Camera button requests permission, and a one-second poll maps the stage again once the
 * answer is known. The camSetupStage field is the shared state: button handlers and the poll set
 * it, and OnUIUpdate reads it to show that stage's panels and bind the back button. Analytics
 * events are sent on disable, pause and quit, and from the denied page's buttons.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CamSetupScreen : UIScreen
{

    [SerializeField]
    protected Button BackButton;
    [SerializeField]
    protected Button NextButton;
    [SerializeField]
    protected Button StartButton;
    [SerializeField]
    protected Button EnableCameraButton;
    [SerializeField]
    protected Transform CameraAccess;
    [SerializeField]
    protected Transform Step1;
    [SerializeField]
    protected Transform Step2;
    [SerializeField]
    protected Transform DenyAnimate;
    [SerializeField]
    protected Button WrongButton;

    /// <summary>
    /// Written by OnPermissionUpdated, OnNextPressed and the Step2 back action; read by OnUIUpdate,
    /// OnEnableCameraPressed and OnApplicationQuit.
    /// </summary>
    public CamSetupStage camSetupStage;

    public enum CamSetupStage
    {
        CameraAccess,
        Step1,
        Step2,
        Denied
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // BackButton is not bound here because its action depends on the stage; OnUIUpdate binds
        // it.
        NextButton.onClick.AddListener(OnNextPressed);
        StartButton.onClick.AddListener(OnStartPressed);
        EnableCameraButton.onClick.AddListener(OnEnableCameraPressed);
        WrongButton.onClick.AddListener(OnWrongButtonPressed);

    }
    protected override void OnDisable()
    {
        base.OnDisable();

        // Clearing every listener keeps the handlers added in OnEnable from stacking up when the
        // screen is enabled again.
        BackButton.onClick.RemoveAllListeners();
        NextButton.onClick.RemoveAllListeners();
        StartButton.onClick.RemoveAllListeners();
        EnableCameraButton.onClick.RemoveAllListeners();
        WrongButton.onClick.RemoveAllListeners();
        
        Singleton<AnalyticsController>.Instance.WrongButtonEvent();
    }

    void OnApplicationQuit()
    {
        Singleton<AnalyticsController>.Instance.WrongButtonEvent();
        // The quit is reported as a denied-page action only if the stage is still Denied when the
        // app closes.
        if (camSetupStage == CamSetupStage.Denied)
        {
            Singleton<AnalyticsController>.Instance.CameraDeniedPageEvent(CameraDeniedPageAction.Quit);
        }
    }

    void OnApplicationPause(bool pause)
    {
        Singleton<AnalyticsController>.Instance.WrongButtonEvent();
    }

    public override void OnInitiate()
    {
        base.OnInitiate();
        GameSetting.Instance.DetectionCanvas.gameObject.SetActive(false);

        // Starting from the real permission lets a user who already granted access go straight to
        // Step1, and one who denied it land on the Denied stage.
        OnPermissionUpdated();
    }

    protected void OnNextPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");

        // Next only moves forward to Step2; the Step2 back action returns to Step1.
        camSetupStage = CamSetupStage.Step2;
        UpdateUI();
    }
    protected void OnStartPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.detectionView);
    }
    protected void OnWrongButtonPressed()
    {
        GameData.WrongButtonClickCount++;
        Singleton<AnalyticsController>.Instance.CameraDeniedPageEvent(CameraDeniedPageAction.WrongButton);

        NativeHelper.OpenSetting();
    }

    protected void OnEnableCameraPressed()
    {
        // Only the Denied and CameraAccess stages react; in Step1 or Step2 the press does nothing.
        switch (camSetupStage)
        {
            case CamSetupStage.Denied:
                Singleton<AnalyticsController>.Instance.CameraDeniedPageEvent(CameraDeniedPageAction.RightButton);
                NativeHelper.OpenSetting();
                break;
            case CamSetupStage.CameraAccess:
                NativeHelper.RequestCameraPermission();
                // The request call gives no answer here, so the coroutine polls the status until
                // the user has chosen.
                StartCoroutine(OnWaitingForUsersPermission());
                break;
        }

    }

    /// <summary>
    /// Checks once a second; while the status is Undetermined, each pass starts a new copy of
    /// itself and then ends. An answer given 2.5 s after the request is seen on the third check, at
    /// 3 s.
    /// </summary>
    protected IEnumerator OnWaitingForUsersPermission()
    {
        yield return new WaitForSeconds(1f);
        if (NativeHelper.GetCameraPermission() == PermissionStatus.Undetermined)
            StartCoroutine(OnWaitingForUsersPermission());
        else
            OnPermissionUpdated();
    }

    protected void OnPermissionUpdated()
    {
        // A status not listed here leaves the stage unchanged, but the UI is still redrawn.
        switch (NativeHelper.GetCameraPermission())
        {
            case PermissionStatus.Undetermined:
                camSetupStage = CamSetupStage.CameraAccess;
                break;
            case PermissionStatus.Granted:
                // This event fires every time a Granted status is read, including at OnInitiate
                // when access was granted earlier.
                Singleton<AnalyticsController>.Instance.CameraPermissionChoiceEvent(true);
                camSetupStage = CamSetupStage.Step1;
                break;
            case PermissionStatus.Denied:
                Singleton<AnalyticsController>.Instance.CameraPermissionChoiceEvent(false);
                camSetupStage = CamSetupStage.Denied;
                break;
        }
        UpdateUI();
    }

    protected override void OnUIUpdate()
    {
        base.OnUIUpdate();

        // Hiding all four panels first means no panel from the previous stage stays visible.
        CameraAccess.gameObject.SetActive(false);
        Step1.gameObject.SetActive(false);
        Step2.gameObject.SetActive(false);
        DenyAnimate.gameObject.SetActive(false);

        // Without this, each redraw would add another back handler and one press would run
        // several.
        BackButton.onClick.RemoveAllListeners();
        switch (camSetupStage)
        {
            case CamSetupStage.CameraAccess:
                CameraAccess.gameObject.SetActive(true);
                BackButton.onClick.AddListener( () => { 
                    GameSetting.Instance.SoundController.PlayEfx("Button");
                    OnSwitchStagePressed(AppStage.homeView); 
                } );
                break;
            case CamSetupStage.Step1:
                // Sent on every redraw at Step1, including a return from Step2.
                Singleton<AnalyticsController>.Instance.ScreenEvent("camSetup_PassedExplain");
                Step1.gameObject.SetActive(true);
                BackButton.onClick.AddListener( () => {  
                    GameSetting.Instance.SoundController.PlayEfx("Button");
                    OnSwitchStagePressed(AppStage.homeView); 
                } );
                break;
            case CamSetupStage.Step2:
                Step2.gameObject.SetActive(true);
                BackButton.onClick.AddListener( () => {
                    GameSetting.Instance.SoundController.PlayEfx("Button");
                    camSetupStage = CamSetupStage.Step1;
                    UpdateUI();
                } );
                break;
            case CamSetupStage.Denied:
                Singleton<AnalyticsController>.Instance.ScreenEvent("camSetup_Denied");
                // Denied reuses the CameraAccess panel with the DenyAnimate panel shown over it.
                CameraAccess.gameObject.SetActive(true);
                DenyAnimate.gameObject.SetActive(true);
                
                BackButton.onClick.AddListener( () => { 
                    GameSetting.Instance.SoundController.PlayEfx("Button");
                    OnSwitchStagePressed(AppStage.homeView);
                    Singleton<AnalyticsController>.Instance.CameraDeniedPageEvent(CameraDeniedPageAction.Back);
                } );
                break;
        }
    }
}
