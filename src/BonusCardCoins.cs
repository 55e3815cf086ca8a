/*
 * Fills one bonus-card slot with its title number, reward label, progress ring and done or
 * not-done icon. The slot's sibling index, offset by whole pages of 25 results, picks which
 * GameData.SquatResult entry fills the ring. The slot just past the last recorded result shows
 * GameData.DailyProgress instead. DailyReward must be set before Switched for the label to show
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusCardCoins : MonoBehaviour
{
    [SerializeField]
    Image coinImage;

    [SerializeField]
    Text coinTitle;

    [SerializeField]
    Text coinText;

    [SerializeField]
    Image ringFill;

    int dailyReward;

    public int DailyReward
    {
        set
        {
            dailyReward = value;
        }
    }


    void Awake()
    {
        if (coinImage == null || coinText == null || ringFill == null)
        {
            Debug.LogWarning("Missing Image or Text for BonusCard item");
        }
    }

    public void Switched(bool turnOn)
    {
        // Pages of 25: with 30 results, prefix is 1, so the first sibling reads result 25 and is
        // titled 26.
        int prefix = GameData.SquatResult.Count / 25;
        int title = transform.GetSiblingIndex() + 1 + prefix * 25;

        if (GameData.SquatResult.Count > transform.GetSiblingIndex() + prefix * 25)
        {
            // Values are divided by 6, so 6 fills the ring completely and 3 fills half.
            ringFill.fillAmount = GameData.SquatResult[transform.GetSiblingIndex() + prefix * 25] / 6f;
        }
        else
        {
            ringFill.fillAmount = 0;
        }

        // The slot at exactly Count is the one in progress; it replaces the zero fill set just
        // above.
        if (GameData.SquatResult.Count == transform.GetSiblingIndex() + prefix * 25)
        {
            ringFill.fillAmount = GameData.DailyProgress / 6f;
        }

        coinTitle.text = title.ToString();
        coinText.text = "x" + dailyReward.ToString();

        if (turnOn)
        {
            coinImage.sprite = BonusCard.Instance.DoneIcon;
        }
        else
        {
            coinImage.sprite = BonusCard.Instance.NotDoneIcon;
        }
    }

}
