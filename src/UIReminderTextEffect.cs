using UnityEngine;

/// <summary>
/// Shows the localised reminder "txt_reminder_&lt;message&gt;" for showTime seconds; playing the same
/// message again keeps it up.
/// </summary>
public class UIReminderTextEffect : MonoBehaviour
{
    [SerializeField] LocalisedText reminderText;
    [SerializeField] float showTime = 2f;

    float hideTime;

    public void Play(ReminderMessage message)
    {
        reminderText.Text = "txt_reminder_" + message;
        reminderText.gameObject.SetActive(true);
        hideTime = Time.time + showTime;
    }

    public void Reset()
    {
        reminderText.gameObject.SetActive(false);
    }

    void Update()
    {
        if (reminderText.gameObject.activeSelf && Time.time > hideTime)
        {
            reminderText.gameObject.SetActive(false);
        }
    }
}
