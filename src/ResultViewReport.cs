/*
 * Builds the result report each time it is enabled. It hides every icon, stamp and button and
 * records the start time. It then starts staggered coroutines that count the squats, finish time
 * and perfect, great and good counts up from zero. A win, meaning no squats remain, shows the win
 * icon, and if there are coins to claim, also the daily reward in dark text. Otherwise the reward
 * reads "0" in gray. DelayedStamp later shows the win or fail stamp, plays a sound and reveals the
 * buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResultViewReport : MonoBehaviour
{
    [Header("Dismissable")]
    [SerializeField] public Transform resultViewRedCoinIcon;
    [SerializeField] public Transform resultViewGrayCoinIcon;
    [SerializeField] public Transform resultViewWinKatIcon;
    [SerializeField] public Transform resultViewFailKatIcon;
    [SerializeField] public Transform resultViewWinStamp;
    [SerializeField] public Transform resultViewFailStamp;
    [SerializeField] public Transform resultViewTextRefresh;
    [SerializeField] public Transform resultViewButtons;
    [SerializeField] public List<Transform> hideIfNoReward;

    [Header("Text")]
    [SerializeField] public Text resultViewResultReport;
    [SerializeField] public LocalisedText resultViewResultTime;
    [SerializeField] public Text resultViewResultPerfect;
    [SerializeField] public Text resultViewResultGreat;
    [SerializeField] public Text resultViewResultGood;
    [SerializeField] public Text resultViewResultReward;
    [SerializeField] public Text resultViewResultRewardText;

    /// <summary>
    /// Time.time when the report opened. Every count-up measures its elapsed time from this value.
    /// </summary>
    float startDisplay;

    void OnEnable()
    {
        UpdateReport();
    }

    void GrayRewardText()
    {
        // Light gray (192) marks a reward of zero. BlackRewardText uses dark gray (64) when a
        // reward is paid.
        resultViewResultRewardText.color = new Color32(192, 192, 192, 255);
        resultViewResultReward.color = new Color32(192, 192, 192, 255);
    }

    void BlackRewardText()
    {
        resultViewResultRewardText.color = new Color32(64, 64, 64, 255);
        resultViewResultReward.color = new Color32(64, 64, 64, 255);
    }

    private void UpdateReport()
    {
        // Reset on every enable, so reopening the report restarts all counters from zero.
        startDisplay = Time.time;
        
        resultViewButtons.gameObject.SetActive(false);
        resultViewTextRefresh.gameObject.SetActive(false);

        resultViewRedCoinIcon.gameObject.SetActive(false);
        resultViewWinKatIcon.gameObject.SetActive(false);
        resultViewWinStamp.gameObject.SetActive(false);

        resultViewGrayCoinIcon.gameObject.SetActive(false);
        resultViewFailKatIcon.gameObject.SetActive(false);
        resultViewFailStamp.gameObject.SetActive(false);

        // Each call passes (duration, start delay). The squat count starts at 0.05 s and runs for
        // 0.5 s; the time starts at 0.5 s and runs for 1.0 s; perfect, great and good start at
        // 1.0, 1.5 and 2.0 s and run for 0.5 s each.
        StartCoroutine(ShowResultCount(0.5f, 0.05f));
        StartCoroutine(ShowResultTime(1.0f, 0.5f));
        StartCoroutine(ShowResultPerfect(0.5f, 1.0f));
        StartCoroutine(ShowResultGreat(0.5f, 1.5f));
        StartCoroutine(ShowResultGood(0.5f, 2.0f));

        // The attempt counts as won when the remaining squats are zero or below.
        if (GameSetting.Instance.MainUIController.SquatsRemainCount <= 0)
        {
            resultViewWinKatIcon.gameObject.SetActive(true);
            StartCoroutine(DelayedStamp(true));

            // A win with no coins to claim still shows the win icon and stamp, but the reward
            // reads "0" in gray and the hideIfNoReward items are hidden. A paid reward shows
            // GameSetting's DailyReward, not CoinsToClaim.
            if (GameData.CoinsToClaim > 0)
            {
                foreach (Transform item in hideIfNoReward)
                {
                    item.gameObject.SetActive(true);
                }

                resultViewResultReward.text = GameSetting.Instance.DailyReward.ToString();
                resultViewRedCoinIcon.gameObject.SetActive(true);
                BlackRewardText();
            }
            else
            {
                foreach (Transform item in hideIfNoReward)
                {
                    item.gameObject.SetActive(false);
                }

                resultViewResultReward.text = "0";
                GrayRewardText();
            }
        }
        else
        {
            foreach (Transform item in hideIfNoReward)
            {
                item.gameObject.SetActive(false);
            }

            StartCoroutine(DelayedStamp(false));
            resultViewResultReward.text = "0";
            resultViewFailKatIcon.gameObject.SetActive(true);
            GrayRewardText();
        }
    }

    /// <summary>
    /// Timeline after enable: the stamp appears at 3 s, its sound plays 0.1 s later, and the
    /// buttons appear 1 s after that, about 4.1 s in. The rating prompt is triggered only when the
    /// daily goal is done.
    /// </summary>
    private IEnumerator DelayedStamp(bool win)
    {
        yield return new WaitForSeconds(3);

        if (win)
        {
            resultViewWinStamp.gameObject.SetActive(true);
        }
        else
        {
            resultViewFailStamp.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.1f);

        GameSetting.Instance.SoundController.PlayEfx("Stamp");
        yield return new WaitForSeconds(1);

        resultViewButtons.gameObject.SetActive(true);

        if (GameSetting.Instance.DailyDone)
        {
            GameSetting.Instance.RatingTrigger();
        }
    }

    /// <summary>
    /// While time remains, each call waits 0.05 s, writes a value proportional to elapsed time and
    /// starts another copy with delay false. The initial "0 / N" text and start wait therefore
    /// happen only once, and the copies repeat until the final value is written.
    /// </summary>
    private IEnumerator ShowResultCount(float dur = 0.5f, float start = 0f, bool delay = true)
    {
        if (start > 0f)
        {
            if (delay)
            {
                resultViewResultReport.text = "0 / " + GameSetting.Instance.DailySquatCount.ToString();
                yield return new WaitForSeconds(start);
            }
        }

        yield return new WaitForSeconds(0.05f);

        // This counter adds start rather than subtracting it. With start 0.05, the first pass runs
        // about 0.1 s after enable, giving a timer near 0.15; with dur 0.5 and 15 squats done, it
        // shows floor(15*0.15/0.5) = 4.
        float timer = Time.time - startDisplay + start;

        if (timer < dur)
        {
            resultViewResultReport.text = Mathf.FloorToInt((GameSetting.Instance.DailySquatCount - GameSetting.Instance.MainUIController.SquatsRemainCount) * timer / dur).ToString() +
                " / " + GameSetting.Instance.DailySquatCount.ToString();
            StartCoroutine(ShowResultCount(dur, start, false));
        }
        else
        {
            resultViewResultReport.text = (GameSetting.Instance.DailySquatCount - GameSetting.Instance.MainUIController.SquatsRemainCount).ToString() +
                " / " + GameSetting.Instance.DailySquatCount.ToString();
        }
    }

    private IEnumerator ShowResultTime(float dur = 0.5f, float start = 0f, bool delay = true)
    {
        if(start > 0f)
        {
            if(delay)
            {
                // Formatting with an empty string blanks the time until its count-up begins.
                resultViewResultTime.Format(string.Empty);
                yield return new WaitForSeconds(start);
            }
        }

        yield return new WaitForSeconds(0.05f);

        // Timer is measured from this counter's own start. With start 0.5 and dur 1.0, at 1.0 s
        // after enable the timer is 0.5, so a finish time of 12.0 shows "6.0".
        float timer = Time.time - startDisplay - start;

        if (timer < dur)
        {
            resultViewResultTime.Format((GameData.LastAttempFinishTime * timer / dur).ToString("F1"));
            StartCoroutine(ShowResultTime(dur, start, false));
        }
        else
        {
            resultViewResultTime.Format(GameData.LastAttempFinishTime.ToString("F1"));
        }
    }

    private IEnumerator ShowResultPerfect(float dur = 0.5f, float start = 0f, bool delay = true)
    {
        if (start > 0f)
        {
            if (delay)
            {
                resultViewResultPerfect.text = string.Empty;
                yield return new WaitForSeconds(start);
            }
        }

        yield return new WaitForSeconds(0.05f);

        float timer = Time.time - startDisplay - start;

        if (timer < dur)
        {
     
            resultViewResultPerfect.text = Mathf.FloorToInt(GameData.LastAttempPerfectCount * timer / dur).ToString();
            // During the count-up a zero shows as blank. The final value is written unchanged, so
            // a count of zero ends as "0".
            if(resultViewResultPerfect.text == "0")
            {
                resultViewResultPerfect.text = string.Empty;
            }
            StartCoroutine(ShowResultPerfect(dur, start, false));
        }
        else
        {
            resultViewResultPerfect.text = GameData.LastAttempPerfectCount.ToString();
        }
    }

    private IEnumerator ShowResultGreat(float dur = 0.5f, float start = 0f, bool delay = true)
    {
        if (start > 0f)
        {
            if (delay)
            {
                resultViewResultGreat.text = string.Empty;
                yield return new WaitForSeconds(start);
            }
        }

        yield return new WaitForSeconds(0.05f);

        float timer = Time.time - startDisplay - start;

        if (timer < dur)
        {
            resultViewResultGreat.text = Mathf.FloorToInt(GameData.LastAttempGreatCount * timer / dur).ToString();
            // Same as for perfects: blank while the count-up still floors to zero, the exact count
            // at the end.
            if (resultViewResultGreat.text == "0")
            {
                resultViewResultGreat.text = string.Empty;
            }
            StartCoroutine(ShowResultGreat(dur, start, false));
        }
        else
        {
            resultViewResultGreat.text = GameData.LastAttempGreatCount.ToString();
        }
    }

    private IEnumerator ShowResultGood(float dur = 0.5f, float start = 0f, bool delay = true)
    {
        if (start > 0f)
        {
            if (delay)
            {
                resultViewResultGood.text = string.Empty;
                yield return new WaitForSeconds(start);
            }
        }

        yield return new WaitForSeconds(0.05f);

        float timer = Time.time - startDisplay - start;

        if (timer < dur)
        {
            resultViewResultGood.text = Mathf.FloorToInt(GameData.LastAttempGoodCount * timer / dur).ToString();
            // Same rule for goods. With 4 goods and dur 0.5, values below 0.125 s of elapsed time
            // floor to 0 and stay blank.
            if (resultViewResultGood.text == "0")
            {
                resultViewResultGood.text = string.Empty;
            }
            StartCoroutine(ShowResultGood(dur, start, false));
        }
        else
        {
            resultViewResultGood.text = GameData.LastAttempGoodCount.ToString();
        }
    }
}
