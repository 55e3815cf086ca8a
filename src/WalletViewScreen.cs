using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wallet, reached from the menu: shows the balance and takes the e-mail, wallet address and amount
/// of a cash-out; its cash-out button fills in and opens the confirmation popup.
/// </summary>
public class WalletViewScreen : UIScreen
{
    [SerializeField] Text walletBalance;
    [SerializeField] InputField emailInput;
    [SerializeField] InputField walletAddressInput;
    [SerializeField] InputField amountInput;
    [SerializeField] Button cashOutButton;
    [SerializeField] CashoutConfirmationPopup cashoutConfirmationPopup;

    protected override void OnEnable()
    {
        base.OnEnable();
        cashOutButton.onClick.AddListener(OnCashOutPressed);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        cashOutButton.onClick.RemoveAllListeners();
    }

    protected override void OnUIUpdate()
    {
        base.OnUIUpdate();
        walletBalance.text = CynoraController.CoinBalance.ToString();
    }

    void OnCashOutPressed()
    {
        GameSetting.Instance.SoundController.PlayEfx("Button");
        cashoutConfirmationPopup.SetInfo(emailInput.text, walletAddressInput.text, amountInput.text);
        cashoutConfirmationPopup.gameObject.SetActive(true);
    }
}
