/*
 * Runs the bottom menu. A switch button opens or closes a set of per-stage buttons, and the icon
 * shows the current stage. OnEnable wires the listeners and slides the menu up; OnDisable removes
 * them and slides it down. Update watches GameSetting's AppStage, closing the menu and redrawing
 * it when the stage changes. Wallet notification objects stay visible until the wallet screen is
 * first opened, which GameData records.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[System.Serializable]
public class MenuButtonStage
{
    public AppStage Stage;
    public Button Button;
    public Sprite Icon;
}

public class MenuButton : MonoBehaviour
{
    [SerializeField] Image menuIconImage;
    [SerializeField] Button menuSwitch;
    [SerializeField] List<MenuButtonStage> stages = new List<MenuButtonStage>();

    [SerializeField] GameObject[] walletNotifications;

    AppStage menuStage;
    bool menuOpened;

    private void OnEnable()
    {
        foreach (MenuButtonStage item in stages)
        {
            // Each lambda captures its own foreach item, so every button switches to its own
            // stage.
            item.Button.onClick.AddListener(() => {
                if(item.Stage == AppStage.walletView)
                {
                    OnWalletButtonPressed();
                }

                GameSetting.Instance.MainUIController.SwitchScreen(item.Stage);
                GameSetting.Instance.SoundController.PlayEfx("Button");

                // The first wallet visit records DidGoWallet and hides the notification objects at
                // once.
                if (item.Stage == AppStage.walletView && !GameData.DidGoWallet)
                {
                    GameData.DidGoWallet = true;
                    UpdateWalletNotificaion();
                }
            });
        }
        menuSwitch.onClick.AddListener(OnMenuSwitchPressed);

        // Starts one screen height below and slides up to local y 0 over 0.5 seconds, ending the
        // slide-out that a disable may have left running.
        transform.DOKill();
        transform.localPosition = new Vector3(transform.localPosition.x, -Screen.height, 0);
        transform.DOLocalMoveY(0, 0.5f);

        UpdateWalletNotificaion();
    }

    private void OnDisable()
    {
        foreach (MenuButtonStage item in stages)
        {
            // Clearing the listeners here keeps a later OnEnable from stacking duplicate handlers
            // on the same buttons.
            item.Button.onClick.RemoveAllListeners();
        }
        menuSwitch.onClick.RemoveAllListeners();

        // Snaps to local y 0, then slides down by one screen height over 0.5 seconds.
        transform.localPosition = new Vector3(transform.localPosition.x, 0, 0);
        transform.DOLocalMoveY(-Screen.height, 0.5f);
    }

    void Update()
    {
        // menuStage starts at AppStage's default value. Whenever the stored stage differs, the
        // menu closes and the buttons and icon are redrawn.
        if(menuStage != GameSetting.Instance.AppStage)
        {
            menuStage = GameSetting.Instance.AppStage;
            menuOpened = false;
            UpdateButton();
        }    
    }

    private void OnMenuSwitchPressed()
    {
        menuOpened = !menuOpened;
        GameSetting.Instance.SoundController.PlayEfx("Button");
        UpdateButton();

        UpdateWalletNotificaion();
    }

    /// <summary>
    /// Every button is first shown. The current stage's button is then hidden and its icon used on
    /// the menu, and all buttons are hidden while the menu is closed. For example, with the menu
    /// open on homeView, every stage button except home is shown.
    /// </summary>
    private void UpdateButton()
    {
        foreach (MenuButtonStage item in stages)
        {
            item.Button.gameObject.SetActive(true);

            if (menuStage == item.Stage)
            {
                menuIconImage.sprite = item.Icon;
                item.Button.gameObject.SetActive(false);
            }

            if (!menuOpened)
            {
                item.Button.gameObject.SetActive(false);
            }
        }
    }

    private void UpdateWalletNotificaion()
    {
        foreach (GameObject item in walletNotifications)
        {
            item.SetActive(!GameData.DidGoWallet);
        }
    }

    private void OnWalletButtonPressed()
    {
        Singleton<AnalyticsController>.Instance.AccessWalletPage(true);
    }
}
