/*
 * Shows a popup with localised title and detail text. Awake registers the static Instance.
 * SetPopupText sets the text keys and, by default, activates the popup child. The OK button, wired
 * only while the panel is enabled, calls Dismiss. Dismiss plays the "Close" animation and a button
 * sound, then hides the popup after 0.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopUpPanel : MonoBehaviour
{
    public static PopUpPanel Instance;
    [Header("Popup")]
    [SerializeField] Transform popup;
    [SerializeField] Button popupOkButton;
    [SerializeField] LocalisedText popupTitle;
    [SerializeField] LocalisedText popupDetail;

    [SerializeField] Animator popupAnim;

    private void OnEnable()
    {
        popupOkButton.onClick.AddListener(Dismiss);
    }

    private void OnDisable()
    {
        popupOkButton.onClick.RemoveAllListeners();
    }

    private void Awake()
    {
        Instance = this;
    }

    public void SetPopupText(string title, string detail, bool trigger = true)
    {
        popupTitle.Text = title;
        popupDetail.Text = detail;

        if(trigger)
        {
            Trigger();
        }
    }

    public void Trigger()
    {
        popup.gameObject.SetActive(true);
    }

    public void Dismiss()
    {
        popupAnim.Play("Close");
        GameSetting.Instance.SoundController.PlayEfx("Button");
        // The popup stays active for 0.5 seconds so the Close animation can play. The coroutine
        // belongs to this component, so deactivating the panel stops it.
        StartCoroutine(DelayDismiss());
    }

    protected IEnumerator DelayDismiss()
    {
        yield return new WaitForSeconds(0.5f);
        popup.gameObject.SetActive(false);
    }
}
