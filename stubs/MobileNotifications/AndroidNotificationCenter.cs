// Stand-in for Unity's Mobile Notifications package on Android (Unity.Notifications.Android), the
// phone's notification service: only the members the game calls. Scheduled notifications are kept
// in notifications.json in the save folder and each scheduling or cancelling is logged as one
// "notification: ..." line. The app was opened from a notification only when the host says so
// (--notification): then the last scheduled one is the intent that started it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public enum Importance { None, Low, Default, High }

    public struct AndroidNotificationChannel
    {
        /// <summary>Name, description and importance are what the phone's settings show; nothing here reads them.</summary>
        public AndroidNotificationChannel(string id, string name, string description, Importance importance) => Id = id;

        public string Id { get; set; }
    }

    public struct AndroidNotification
    {
        public AndroidNotification(string title, string text, DateTime fireTime)
        {
            Title = title;
            Text = text;
            FireTime = fireTime;
        }

        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
    }

    public class AndroidNotificationIntentData
    {
        public AndroidNotificationIntentData(int id) => Id = id;

        public int Id { get; }
    }

    public class AndroidNotificationCenter
    {
        class Scheduled
        {
            public int Id;
            public string Channel;
            public AndroidNotification Notification;
        }

        static readonly HashSet<string> channels = new HashSet<string>();
        static AndroidNotificationIntentData launchIntent;

        static string FilePath => Path.Combine(Application.persistentDataPath, "notifications.json");

        static List<Scheduled> Load() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<Scheduled>>(File.ReadAllText(FilePath)) : new List<Scheduled>();

        static void Save(List<Scheduled> scheduled) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(scheduled, Formatting.Indented));

        /// <summary>The host's --notification: the player opened the app by tapping the last scheduled notification.</summary>
        public static void OpenFromLastScheduled()
        {
            List<Scheduled> scheduled = Load();
            Scheduled last = scheduled.Count > 0 ? scheduled[scheduled.Count - 1] : null;
            launchIntent = last == null ? null : new AndroidNotificationIntentData(last.Id);
        }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel) => channels.Add(channel.Id);

        /// <summary>Schedules the notification, replacing one of the same id; Android posts nothing to an unregistered channel.</summary>
        public static void SendNotificationWithExplicitID(AndroidNotification notification, string channelId, int id)
        {
            if (!channels.Contains(channelId)) { Debug.LogError("notification channel " + channelId + " is not registered"); return; }
            List<Scheduled> scheduled = Load();
            scheduled.RemoveAll(s => s.Id == id);
            scheduled.Add(new Scheduled { Id = id, Channel = channelId, Notification = notification });
            Save(scheduled);
            Debug.Log("notification: scheduled " + id + " on " + channelId + " at " + notification.FireTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                + " \"" + notification.Title + "\" \"" + notification.Text + "\"");
        }

        public static void CancelNotification(int id)
        {
            List<Scheduled> scheduled = Load();
            if (scheduled.RemoveAll(s => s.Id == id) == 0) return;
            Save(scheduled);
            Debug.Log("notification: cancelled " + id);
        }

        /// <summary>The notification that opened the app, or null when it was opened otherwise.</summary>
        public static AndroidNotificationIntentData GetLastNotificationIntent() => launchIntent;
    }
}
