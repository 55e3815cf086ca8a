/// <summary>
/// Reminders shown during detection and the round; UIReminderTextEffect shows the text
/// "txt_reminder_" + the member name.
/// </summary>
public enum ReminderMessage
{
    standAtCentre,
    standTooClose,
    standStill,
    comeOn,
    lower,
    higher,
    failedSquat
}
