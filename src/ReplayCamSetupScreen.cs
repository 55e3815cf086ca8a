/*
 * Two-step camera-setup guide: Next moves from Step1 to Step2, Start returns to the settings view,
 * and Back depends on the step. OnUIUpdate shows the panel for camSetupStage and rebinds Back, so
 * every stage change is followed by UpdateUI.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ReplayCamSetupScreen : UIScreen
{
    public enum ReplayCamSetupStage
    { 
        Step1,
        Step2
    }

    [SerializeField] protected Button BackButton;
    [SerializeField] protected Button NextButton;
    [SerializeField] protected Button StartButton;

    [SerializeField] protected Transform Step1;
    [SerializeField] protected Transform Step2;
    /// <summary>
    /// OnInitiate here does not reset it.
    /// </summary>
    public ReplayCamSetupStage camSetupStage = ReplayCamSetupStage.Step1;

    protected override void OnEnable()
    {
        base.OnEnable();
        NextButton.onClick.AddListener(OnNextPressed);
        StartButton.onClick.AddListener(OnStartPressed);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // BackButton gets no listener in OnEnable; OnUIUpdate binds it, and this clears it.
        BackButton.onClick.RemoveAllListeners();
        NextButton.onClick.RemoveAllListeners();
        StartButton.onClick.RemoveAllListeners();
    }

    public override void OnInitiate()
    {
        base.OnInitiate();
    }

    protected void OnNextPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        camSetupStage = ReplayCamSetupStage.Step2;
        UpdateUI();
    }

    protected void OnStartPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.settingView);
    }

    protected override void OnUIUpdate()
    {
        base.OnUIUpdate();
       

        Step1.gameObject.SetActive(false);
        Step2.gameObject.SetActive(false);

        // Back is rebound on every update, so clearing it first keeps a single handler that
        // matches the current step.
        BackButton.onClick.RemoveAllListeners();

        switch (camSetupStage)
        {
            case ReplayCamSetupStage.Step1:
                {
                    Step1.gameObject.SetActive(true);
                    BackButton.onClick.AddListener(
                        delegate
                        {
                            GameSetting.Instance.SoundController.PlayEfx("Button");
                            // On step 1, Back leaves the guide for the settings view.
                            OnSwitchStagePressed(AppStage.settingView);
                        }
                    );
                    break;
                }

            case ReplayCamSetupStage.Step2:
                {
                    Step2.gameObject.SetActive(true);
                    BackButton.onClick.AddListener(
                        delegate
                        {
                            GameSetting.Instance.SoundController.PlayEfx("Button");
                            // On step 2, Back returns to step 1 and redraws, which rebinds Back to
                            // its step-1 behaviour.
                            camSetupStage = ReplayCamSetupStage.Step1;
                            UpdateUI();
                        }
                    );
                    break;
                }
        }
    }
}
