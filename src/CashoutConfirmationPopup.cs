/*
 * Runs the confirmation step of a coin cash-out. SetInfo fills the message and stores the email,
 * wallet and amount. The confirm button deducts the coins locally and then posts the request. The
 * server's finished event hides the loading blocker and shows a success or failure title and
 * detail. Both listeners are added in OnEnable and removed in OnDisable, so the popup reacts only
 * while it is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class CashoutConfirmationPopup : MonoBehaviour {

    [SerializeField] private LocalisedText TextMessage;
    [SerializeField] private Button confirmButton;

    // its a blocker
    [SerializeField] private Transform loadingPopupScreen;
    [SerializeField] private Transform successPopupScreen;
    [SerializeField] private LocalisedText serverResultTitleText;
    [SerializeField] private LocalisedText serverResultText;

    const string serverResultTitleSuccess = "txt_popup_success_title";
    const string serverResultTitleFailed = "txt_popup_fail_title";
    const string serverResultSuccess = "txt_popup_success_detail";  
    const string serverResultFailed = "txt_popup_fail_detail";

    private string emailAddress;
    private string walletAddress;
    private string cashoutAmount;

    /// <summary>
    /// Set after the first successful deduction, so repeated taps do not deduct twice; OnEnable
    /// resets it each time the popup is shown.
    /// </summary>
    private bool cashoutDone;

    void OnEnable() {
        confirmButton.onClick.AddListener(OnConfirm);
        cashoutDone = false;
        CynoraServerController.onPostCashOutFinished += OnServerReply;
    }

    void OnDisable() {
        confirmButton.onClick.RemoveListener(OnConfirm);
        CynoraServerController.onPostCashOutFinished -= OnServerReply;
    }

    void Start () {
	
	}
	
	void Update () {
	
	}

    public void SetInfo(string email, string wallet, string cashout) {
        TextMessage.Format(email, wallet, cashout);
        emailAddress = email;
        walletAddress = wallet;
        cashoutAmount = cashout;
    }

    void OnConfirm() {
        int cashout_amount = 0;
        // The amount arrives as text; a value int.TryParse rejects, such as "12.5", stops here
        // before any coins change.
        if (!int.TryParse(cashoutAmount, out cashout_amount)) {
            Debug.Log("wrong amount input! ");
            return;
        }

        string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;

        CashOutInfo cashoutInfo = new CashOutInfo(TimeController.CurrentTime, emailAddress, walletAddress, deviceUniqueIdentifier, cashout_amount);

        // only process coins if it was not done yet
        if (!cashoutDone) {
            // The amount is negated to withdraw. The request is posted only when the transaction
            // returns true; on false nothing is sent and the flag stays false, so the user can
            // confirm again.
            if (CynoraController.CoinsTransaction(-cashout_amount, CoinsTransactionType.CashOut)) {
                Singleton<CynoraServerController>.Instance.PostCashOut(cashoutInfo);
                cashoutDone = true;
            }
            else {
                Debug.Log("Error in Cashout");
                return;
            }
        }
    }

    public void OnServerReply(CashOutInfo info, bool uploadComplete) {
        // Only the success flag shapes the result; the returned info is not read here.
        StartCoroutine(DelayedResponesOnServerReply(uploadComplete));
    }
    IEnumerator DelayedResponesOnServerReply(bool uploadComplete) {
        // add delay to make uploading action show in screen
        yield return new WaitForSeconds(0.2f);
        loadingPopupScreen.gameObject.SetActive(false);
        // The same flag picks both title and detail, so they always agree on success or failure.
        serverResultTitleText.Text = uploadComplete ? serverResultTitleSuccess : serverResultTitleFailed;
        serverResultText.Text = uploadComplete ? serverResultSuccess : serverResultFailed;
    }
}
