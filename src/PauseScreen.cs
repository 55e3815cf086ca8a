/*
 * Pauses the game while this panel is active. Enabling wires the quit and resume buttons and sets
 * Time.timeScale to 0; disabling unwires them and restores it to 1. Resume only hides the panel.
 * Quit also hides the hints, changes to the home background and switches to the home screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PauseScreen : MonoBehaviour
{
    [SerializeField] Button pauseScreenQuitButton;
    [SerializeField] Button pauseScreenResumeButton;

    void OnEnable()
    {
        pauseScreenQuitButton.onClick.AddListener(OnQuitPressed);
        pauseScreenResumeButton.onClick.AddListener(OnResumePressed);

        //Time Scale 0
        Time.timeScale = 0f;
    }

    void OnDisable()
    {
        pauseScreenQuitButton.onClick.RemoveAllListeners();
        pauseScreenResumeButton.onClick.RemoveAllListeners();

        //Time Scale 1
        Time.timeScale = 1.0f;
    }

    private void OnQuitPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");

        GameSetting.Instance.MainUIController.HintsView.gameObject.SetActive(false);
        // Deactivating first runs OnDisable, so the time scale is back to 1 before the home screen
        // is switched in.
        this.gameObject.SetActive(false);

        GameSetting.Instance.AnimationController.ChangeToHomeBackground();
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.homeView);
    }

    private void OnResumePressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");

        this.gameObject.SetActive(false);
    }
}
