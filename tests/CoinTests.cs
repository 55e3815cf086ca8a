/*
 * Runs the built host as its own process on command scripts through HostRun.Run, then reads its
 * output with Screens, After and Count. The tests cover the coin reward for a win, a share
 * transaction queued while no server answers and sent later, daily streak progress across days,
 * wallet cash-outs, converting an old balance, and energy recharge. Each test starts from a save
 * made by Scripts or SaveEdit. Several tests run the host more than once on the same save folder,
 * so what one run stores is what the next run starts from.
 */
using System;
using System.Collections.Generic;
using Xunit;
using static Tests.HostRun;

namespace Tests
{
    public class CoinTests
    {
        /// <summary>
        /// Passed with --server as an address where nothing answers; the first test expects "Cannot
        /// connect to destination host" from it.
        /// </summary>
        const string DeadServer = "http://127.0.0.1:9";
        /// <summary>
        /// A script that only waits; in these tests this is long enough for the host to send a
        /// queued transaction or cash-out.
        /// </summary>
        const string WaitForRetry = "wait 35\n";

        [Fact]
        public void WithoutAServerAWinPaysNothingAndShareStaysQueuedUntilTheServerIsBack()
        {
            string save = Scripts.WonSave();
            // Share is clicked twice, but only one post is attempted, and with the server down the
            // result screen shows the win stamp and no reward.
            string offline = Run(Scripts.ToDetection + Scripts.DebugWin + "screen\nclick resultViewShareButton\nclick resultViewShareButton\n", save, "--server", DeadServer);
            Assert.Contains("Cannot connect to destination host", offline);
            Assert.DoesNotContain("resultViewResultReward", Screens(offline)[0]);
            Assert.Contains("resultViewWinStamp", Screens(offline)[0]);
            Assert.Equal(1, Count(offline, "Posting Transaction to server..."));

            // This run on the same save uses the default server, and the queued share goes out
            // once with LymAmount 1; the next run posts nothing, so the queue was emptied.
            string back = Run(WaitForRetry, save);
            Assert.Equal(1, Count(back, "server: POST /transaction"));
            Assert.Contains("\"LymAmount\":1}", After(back, "wait 35"));
            Assert.Equal(0, Count(Run(WaitForRetry, save), "server: POST /transaction"));
        }

        [Fact]
        public void AWinPaysTheStreakDaysRewardAtMostSixRoundsADayAndShareOnce()
        {
            // Four earlier results make the debug win the fifth round, whose reward is shown and
            // posted as 5.
            string save = SaveEdit.Edit(Scripts.WonSave(), () => GameData.SquatResult = new List<int> { 1, 1, 1, 1 });
            string fifth = Run(Scripts.ToDetection + Scripts.DebugWin + "screen\nclick resultViewShareButton\nclick resultViewSharedButton\nclick resultViewShareButton\nclick resultViewOkButton\nwait 2\nscreen\n", save);
            Assert.Contains("resultViewResultReward \"5\"", Screens(fifth)[0]);
            Assert.Contains("server: POST /transaction {\"RequestTime\"", fifth);
            Assert.Matches("POST /transaction .*\"LymAmount\":5}", fifth);
            // One post is for the win and one for the share, although share is clicked again after
            // the shared button.
            Assert.Equal(2, Count(fifth, "server: POST /transaction"));
            Assert.Contains("homeViewBalance \"7\"", Screens(fifth)[1]);
            Assert.Contains("day2 [image] sprite onSprite", Screens(fifth)[1]);

            // With six rounds already done that day, the seventh win posts nothing, and slot5 on
            // the bonus card stays NotDoneIcon.
            SaveEdit.Edit(save, () => GameData.DailyProgress = 6);
            string seventh = Run(Scripts.ToDetection + Scripts.DebugWin + "click resultViewOkButton\nwait 2\n" + Scripts.Menu + "click menu_bonusCard\nwait 1\nscreen\n", save);
            Assert.Equal(0, Count(seventh, "server: POST /transaction"));
            Assert.Contains("slot5 [image] sprite NotDoneIcon\n          coinTitle \"5\"\n          coinText \"x5\"\n          ringFill [image]\n", Screens(seventh)[0]);
        }

        [Fact]
        public void ANewDayStoresYesterdaysProgressOrClearsAMissedStreak()
        {
            // Waits for start-up, opens the menu's bonus card and prints the screen.
            string bonus = "wait 4\n" + Scripts.Menu + "click menu_bonusCard\nwait 1\nscreen\n";
            // A previous day kept in the save is carried into the streak: two days done, slot3 not
            // yet, and no missed-streak popup.
            string kept = Run(bonus, SaveEdit.Yesterday(Scripts.WonSave(), 8, 2));
            string card = Screens(kept)[0];
            Assert.Contains("analytics: streak_count counts=2", kept);
            Assert.Contains("DaysText \"2 day streak\"", card);
            Assert.Contains("slot1 [image] sprite DoneIcon\n          coinTitle \"1\"\n          coinText \"x1\"\n          ringFill [image] fill 0.33", card);
            Assert.Contains("slot2 [image] sprite DoneIcon\n          coinTitle \"2\"\n          coinText \"x1\"\n          ringFill [image]\n", card);
            Assert.Contains("slot3 [image] sprite NotDoneIcon\n          coinTitle \"3\"\n          coinText \"x1\"\n          ringFill [image] fill 0\n", card);
            Assert.DoesNotContain("popupTitle", card);

            // A previous day that the code counts as missed resets the streak to 0 and shows the
            // "Streak missed" popup.
            string missed = Run(bonus, SaveEdit.Yesterday(Scripts.WonSave(), 0, 3, 3));
            Assert.Contains("DaysText \"0 day streak\"", Screens(missed)[0]);
            Assert.Contains("popupTitle \"Streak missed\"", Screens(missed)[0]);

            // A last login three days back also clears the streak, even though the previous day's
            // data would otherwise be kept.
            string skipped = Run(bonus, SaveEdit.Edit(SaveEdit.Yesterday(Scripts.WonSave(), 2, 3), () => GameData.LastLogin = SaveEdit.Today - 3));
            Assert.Contains("DaysText \"0 day streak\"", Screens(skipped)[0]);
            Assert.Contains("popupTitle \"Streak missed\"", Screens(skipped)[0]);
        }

        [Fact]
        public void WalletCashOutTakesCoinsPostsItAndShowsTheServersAnswer()
        {
            string save = Scripts.WonSave();
            // Shared set-up for both wallet runs: debug toggle, add a coin, open the wallet from
            // the balance button, and fill in the e-mail and wallet address.
            string wallet = "wait 4\nclick debugToggle\nclick addNewCoin\nclick balanceButton\nwait 1\nset emailInput kat@example.com\nset walletAddressInput 0xKAT\n";
            // 1000 coins is refused with "Error in Cashout" and 12.5 with "wrong amount input!";
            // only the attempt with 20 reaches the server.
            string output = Run(wallet + "screen\nset amountInput 1000\nclick cashOutButton\nclick confirmButton\nclick closeButton\nset amountInput 12.5\nclick cashOutButton\nclick confirmButton\nclick closeButton\n"
                + "set amountInput 20\nclick cashOutButton\nscreen\nclick confirmButton\nscreen\nwait 1\nscreen\nclick closeButton\nwait 0.5\nscreen\nclick cashOutButton\nscreen\n", save);
            var screens = Screens(output);
            Assert.Contains("analytics: wallet_page_by_balance", output);
            Assert.Contains("AppStage: walletView", screens[0]);
            // The first screen is dropped so that the indexes below count from the screen printed
            // before the 20-coin confirm.
            screens.RemoveAt(0);
            Assert.Contains("Error in Cashout", After(output, "click confirmButton", 1));
            Assert.Contains("wrong amount input!", After(output, "click confirmButton", 2));
            Assert.Equal(1, Count(output, "server: POST /cashout"));
            Assert.Contains("server: POST /cashout {\"RequestTime\"", output);
            // The device ID must be lowercase hex, and the amount is sent as a whole number.
            Assert.Matches("POST /cashout .*\"EmailAddress\":\"kat@example.com\",\"WalletAddress\":\"0xKAT\",\"DeviceID\":\"[0-9a-f]+\",\"LymAmount\":20}", output);
            Assert.Contains("TextMessage \"Send 20 coins to wallet 0xKAT? We will e-mail kat@example.com.\"", screens[0]);
            Assert.DoesNotContain("successPopupScreen", screens[0]);
            Assert.DoesNotContain("loadingPopupScreen", screens[0]);
            // Right after confirm, the success popup is present but still covered by the loading
            // image; after one second it shows the server's answer.
            Assert.Contains("successPopupScreen", screens[1]);
            Assert.Contains("loadingPopupScreen [image]", screens[1]);
            Assert.Contains("serverResultTitleText \"Success\"", screens[2]);
            Assert.Contains("serverResultText \"Your cash-out has been sent.\"", screens[2]);
            Assert.DoesNotContain("loadingPopupScreen", screens[2]);
            // The balance after closing the popup reflects the 20 coins that were taken.
            Assert.Contains("walletBalance \"36\"", screens[3]);
            // Opening cash-out again shows only the confirm text, with no leftover result or
            // loading image.
            Assert.Contains("TextMessage \"Send 20 coins", screens[4]);
            Assert.DoesNotContain("serverResultTitleText", screens[4]);
            Assert.DoesNotContain("loadingPopupScreen", screens[4]);

            // With no server answering, the result popup reports "Failed".
            string failed = Run(wallet + "set amountInput 5\nclick cashOutButton\nclick confirmButton\nwait 1\nscreen\n", save, "--server", DeadServer);
            Assert.Contains("serverResultTitleText \"Failed\"", Screens(failed)[0]);

            // A cash-out stored as pending in the save is posted on the next run, keeping its own
            // request time in the formatted form asserted below.
            var pending = new CashOutInfo(new DateTime(2026, 1, 2, 3, 4, 5), "kat@example.com", "0xKAT", "device", 7);
            SaveEdit.Edit(save, () => GameData.PendingPostCashOut = pending.ToJSON().ToString());
            string resent = Run(WaitForRetry, save);
            Assert.Contains("server: POST /cashout {\"RequestTime\":\"2026-01-02 03-04-05\"", resent);
        }

        [Fact]
        public void AnOldBalanceConvertsOnceAndEnergyRechargesSinceTheLastCheck()
        {
            string save = HostRun.NewSave();
            // A plain PlayerPrefs balance under the old key stands for a save from before coins
            // existed.
            SaveEdit.Edit(save, () => UnityEngine.PlayerPrefs.SetInt("NumBalance", 2000));
            string first = Run("wait 6\nscreen\n", save);
            // The first run shows the old 2000 and the new 100, and posts the 100 as a
            // transaction.
            Assert.Contains("oldBalance \"2000\"", Screens(first)[0]);
            Assert.Contains("newBalance \"100\"", Screens(first)[0]);
            Assert.Matches("POST /transaction .*\"LymAmount\":100}", first);

            SaveEdit.Edit(save, () =>
            {
                // Half an energy unit and a check 15 minutes ago are expected to give 2 units and
                // a timer near ten minutes.
                GameData.EnergyNow = 0.5f;
                GameData.LastServerTimeCheck = DateTime.Now.AddMinutes(-15);
            });
            string second = Run("wait 6\nscreen\n", save);
            // The conversion popup is gone on the second run, so the old balance converts once.
            Assert.DoesNotContain("oldBalance", Screens(second)[0]);
            Assert.Contains("homeViewBalance \"100\"", Screens(second)[0]);
            Assert.Contains("homeViewEnergyCount \"2\"", Screens(second)[0]);
            // The time may read 09:5x because seconds pass while the host runs.
            Assert.Matches("homeViewEnergyTime \"(10:00|09:5\\d)\"", Screens(second)[0]);

            // A check 30 minutes ago gives 3 units.
            SaveEdit.Edit(save, () => GameData.LastServerTimeCheck = DateTime.Now.AddMinutes(-30));
            Assert.Contains("homeViewEnergyCount \"3\"", Screens(Run("wait 6\nscreen\n", save))[0]);

            // A last check in the future, as when the clock is set back, shows 0 units and
            // restarts the timer.
            SaveEdit.Edit(save, () => GameData.LastServerTimeCheck = DateTime.Now.AddMinutes(40));
            string clockBack = Screens(Run("wait 6\nscreen\n", save))[0];
            Assert.Contains("homeViewEnergyCount \"0\"", clockBack);
            Assert.Matches("homeViewEnergyTime \"(10:00|09:5\\d)\"", clockBack);
        }
    }
}
