using System;
using System.Collections.Generic;

namespace Tests
{
    /// <summary>
    /// Prepares a save folder before a run the way the game stores it: GameData over the encrypted
    /// prefs with the game's prefs key. Only tests outside the "Engine" collection use it; those
    /// never run beside it, and its callers take turns.
    /// </summary>
    public static class SaveEdit
    {
        static readonly object gate = new object();

        public static string Edit(string save, Action edit)
        {
            lock (gate)
            {
                UnityEngine.Application.persistentDataPath = save;
                ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
                edit();
            }
            return save;
        }

        /// <summary>The game's day number (days since 2018-08-01) for today.</summary>
        public static int Today => (DateTime.Now - new DateTime(2018, 8, 1)).Days;

        /// <summary>The same day as the game counted it yesterday, with that day's progress and streak.</summary>
        public static string Yesterday(string save, int progress, params int[] streak) => Edit(save, () =>
        {
            GameData.LastLogin = Today - 1;
            GameData.DailyProgress = progress;
            GameData.SquatResult = new List<int>(streak);
        });
    }
}
