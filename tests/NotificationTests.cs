/*
 * Runs the game host with scripted input over prepared saves and checks its notification and
 * analytics log lines.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.HostRun;

namespace Tests
{
    public class NotificationTests
    {
        [Fact]
        public void EnergySpentOnARoundSchedulesTheFullEnergyNotificationAndAWinCancelsIt()
        {
            DateTime before = DateTime.Now;
            string output = Run(Scripts.ToDetection + Scripts.DebugWin, Scripts.WonSave());
            DateTime after = DateTime.Now;
            Match scheduled = Regex.Match(output, "notification: scheduled 1 on energy at ([-0-9 :]+) \"Energy is full!\" \"Kat is ready to squat with you again.\"");
            Assert.True(scheduled.Success, output);
            // The fire time is printed to the second, so the window around the run is widened by a
            // couple of seconds for a 600 s delay.
            DateTime fire = DateTime.ParseExact(scheduled.Groups[1].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(fire, before.AddSeconds(598), after.AddSeconds(601));
            // The cancel line is searched only after the schedule and must follow the win.
            Assert.True(output.IndexOf("notification: cancelled 1", scheduled.Index) > output.IndexOf("analytics: rounds_win"), output);
        }

        [Fact]
        public void OnlyAStartFromTheNotificationReportsTheNewAndLastPages()
        {
            string save = SaveEdit.Edit(Scripts.WonSave(), () =>
            {
                GameData.EnergyNow = 1;
                GameData.StartByLocalNotification = true;
            });
            string plain = Run("wait 4\n" + Scripts.Menu + "click menu_walletView\nwait 1\n", save);
            Assert.Contains("notification: scheduled 1", plain);
            Assert.DoesNotContain("local_notification_page", plain);

            // --notification marks this launch as opened from the notification; last_page is the
            // page the plain run ended on over the same save.
            string opened = Run("wait 4\n" + Scripts.Menu + "click menu_bonusCard\nwait 1\nquit\n", save, "--notification");
            Assert.Contains("analytics: local_notification_page new_page=bonusCard last_page=walletView", opened);
        }
    }
}
