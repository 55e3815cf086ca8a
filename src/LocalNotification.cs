using System;
using Unity.Notifications.Android;
using UnityEngine;

/// <summary>
/// Receives energy updates through the Singleton instance and keeps one notification scheduled for
/// the moment energy is full again. At start it notes whether that notification opened the app.
/// </summary>
public class LocalNotification : Singleton<LocalNotification>
{
    const string energyChannelId = "energy";
    const int energyNotificationId = 1;
    const float fullEnergy = 3;

    protected override void Awake()
    {
        base.Awake();
        AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel(energyChannelId, "Energy", "Energy is full again", Importance.Default));
        AndroidNotificationIntentData intent = AndroidNotificationCenter.GetLastNotificationIntent();
        GameData.StartByLocalNotification = intent != null && intent.Id == energyNotificationId;
    }

    public void EnergyUpdated(float energy)
    {
        AndroidNotificationCenter.CancelNotification(energyNotificationId);
        if (energy >= fullEnergy)
            return;

        LocalisationManager localisation = Singleton<LocalisationManager>.Instance;
        DateTime fireTime = TimeController.CurrentTime.AddSeconds((fullEnergy - energy) * GameSetting.EnergyRechargeTime);
        var notification = new AndroidNotification(localisation.GetLocalisedString("txt_notification_energy_title"),
                                                   localisation.GetLocalisedString("txt_notification_energy_text"), fireTime);
        AndroidNotificationCenter.SendNotificationWithExplicitID(notification, energyChannelId, energyNotificationId);
    }
}
