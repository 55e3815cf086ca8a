using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The 3-2-1 countdown before a round. GameViewScreen plays its cues "3", "2", "1" and
/// "Squat_To_Start" as the whole seconds left (less 0.2 s) step from 4 down to 0, so the countdown
/// lasts long enough for its first frame to see 4.
/// </summary>
public class UITransition : MonoBehaviour
{
    const float duration = 4.5f;

    [SerializeField] Text countText;

    public float GetDuration()
    {
        return duration;
    }

    public void Play()
    {
        StopAllCoroutines();
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        float end = Time.time + duration;
        countText.gameObject.SetActive(true);
        while (Time.time < end)
        {
            int second = Mathf.FloorToInt(end - Time.time - 0.2f);
            if (second > 3)
                countText.text = string.Empty;
            else if (second > 0)
                countText.text = second.ToString();
            else
                countText.text = Singleton<LocalisationManager>.Instance.GetLocalisedString("txt_squat_to_start");
            yield return null;
        }
        countText.gameObject.SetActive(false);
    }
}
