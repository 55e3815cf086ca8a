/*
 * Shows the bonus card page: the current combo as a day count, the coin balance, and 25
 * daily-reward slots marked done or not done. Awake registers the static Instance and collects the
 * BonusCardCoins slots. Start then gives each slot its entry from GameSetting's DailyRewardList
 * and draws the page. OnUIUpdate redraws the texts and slots on every screen update, and shows the
 * missed-streak popup when GameSetting has flagged it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusCard : UIScreen
{
    public static BonusCard Instance;
    [Header("Daily Coins Setting")]
    [SerializeField] Transform CoinsContainer;
    public Sprite NotDoneIcon;
    public Sprite DoneIcon;
    public Color NotDoneTextColor;
    public Color DoneTextColor;
    [Header("Text")]
    [SerializeField] Text bonusCardBalance;
    [SerializeField] LocalisedText DaysText;


    private List<BonusCardCoins> CoinsItems = new List<BonusCardCoins>();

    protected override void OnUIUpdate()
    {
        base.OnUIUpdate();

        DaysText.Format(GameSetting.Instance.Combo().ToString());

        bonusCardBalance.text = CynoraController.CoinBalance.ToString();
        BounsPageUpdate();

        // The flag is cleared right after the popup is shown, so the missed-streak popup appears
        // once per trigger and not on every later update.
        if(GameSetting.Instance.MissedComboTrigger)
        {          
            GameSetting.Instance.PopUpPanel.SetPopupText("txt_popup_missedstreak_title", "txt_popup_missedstreak_detail");
            GameSetting.Instance.MissedComboTrigger = false;
        } 
    }

    private void Awake()
    {
        Instance = this;
        // Slots are taken in hierarchy order under CoinsContainer, so child order decides which
        // DailyRewardList entry each slot shows and which slots fill first.
        CoinsItems = new List<BonusCardCoins>(CoinsContainer.GetComponentsInChildren<BonusCardCoins>());
    }

    void Start()
    {
        if (CoinsItems.Count != 25 || GameSetting.Instance.DailyRewardList.Count != 25)
        {
            Debug.LogWarning("Missing Coins or Daliy bouns setting ");
        }

        //Setting the components reward text by DailyRewardList
        for (int i = 0; i < 25; i++)
        {
            CoinsItems[i].DailyReward = GameSetting.Instance.DailyRewardList[i];
        }

        BounsPageUpdate();
    }

    void BounsPageUpdate()
    {
        int combo = GameSetting.Instance.Combo();

        for (int i = 0; i < 25; i++)
        {
            // The slots wrap every 25 days, as the card's day titles do; a combo of 27 fills slots
            // 0 and 1, and a combo of 0 or 25 fills none of the page.
            bool done = i < (combo % 25);
            CoinsItems[i].Switched(done);
        }


    }
}
