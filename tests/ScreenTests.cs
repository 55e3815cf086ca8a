/*
 * Drives the game host through scripted command strings and checks each screen's dump for the
 * title, home, menu, demo, camera setup, settings, bonus card, pause and debug panel flows. Each
 * test calls Run with a script, either on a new save or on a copy from Scripts.WonSave. The test
 * then reads the screen dumps in the order the script's "screen" commands produce them. So adding
 * or removing a "screen" command shifts every later index a test asserts on.
 */
using System.Linq;
using Xunit;
using static Tests.HostRun;

namespace Tests
{
    public class ScreenTests
    {

        [Fact]
        public void TitleWelcomesBackAfterAFirstWin()
        {
            // A save that has already won a round gets the returning sound. The greeting may be
            // any of three texts, so the match takes any one of them.
            string output = Run("wait 1\nscreen\n", Scripts.WonSave());
            Assert.Contains("sound: Welcome_Back", output);
            Assert.Matches("greetingText \"(Welcome back!|Ready to squat again\\?|Good to see you!)\"", Screens(output)[0]);
        }

        [Fact]
        public void HomeFirstVisitBlocksUntilStartThenDemoBeforeAFirstWin()
        {
            // Runs on a new save, so screens[0] is the first visit to home. There the start button
            // is highlighted and blocked around, and the menu switch is hidden. After the demo is
            // skipped and closed, screens[2] shows home with those blockers gone and the menu
            // switch present.
            string output = Run("wait 5\nscreen\nclick homeViewStart\nwait 1\nscreen\nclick demoSkipButton\nclick BackButton\nwait 1\nscreen\n");
            var screens = Screens(output);
            foreach (string part in new[] { "buttonBlocker [image]", "fingerPoint [image]", "dimImage [image]", "sprite homeViewStartButtonEnable" })
                Assert.Contains(part, screens[0]);
            Assert.DoesNotContain("menuSwitch", screens[0]);
            Assert.Contains("AppStage: demoView", screens[1]);
            Assert.Contains("AppStage: homeView", screens[2]);
            Assert.DoesNotContain("buttonBlocker", screens[2]);
            Assert.DoesNotContain("fingerPoint", screens[2]);
            Assert.Contains("menuSwitch [button]", screens[2]);
        }

        [Fact]
        public void HomeEnergyRunsOutAndStartWithoutEnergyGoesToDetection()
        {
            // Each pass of this fragment leaves the result view, dumps home and starts again. So
            // screens[0], [1] and [2] follow the first, second and third failed rounds.
            string back = "click resultViewOkButton\nwait 2\nscreen\nclick homeViewStart\nwait 1\n";
            // After the first failure the energy reads 2 with a refill timer. After the third it
            // reads 0 with the disabled start sprite. screens[3] is the no-energy prompt, and
            // screens[4] is what choosing to start anyway leads to.
            string output = Run(Scripts.ToDetection + Scripts.DebugFail + back + Scripts.DebugFail + back + Scripts.DebugFail + back
                + "screen\nclick startWithNoEnergy\nwait 1\nscreen\n", Scripts.WonSave());
            var screens = Screens(output);
            Assert.Contains("AppStage: homeView", screens[0]);
            Assert.Contains("homeViewEnergyCount \"2\"", screens[0]);
            Assert.Matches("homeViewEnergyTime \"0\\d:\\d\\d\"", screens[0]);
            Assert.Contains("homeViewEnergyCount \"0\"", screens[2]);
            Assert.Contains("sprite homeViewStartButtonDisable", screens[2]);
            Assert.Contains("noEnergyText \"No energy left.", screens[3]);
            Assert.Contains("AppStage: detectionView", screens[4]);
        }

        [Fact]
        public void MenuListsTheOtherScreensAndTheWalletBadgeGoesOnceVisited()
        {
            // screens[0] is home before the menu opens, [1] the menu over home, [2] the wallet
            // view with the menu open again, and [3] settings. The menu is expected to list every
            // stage except the one currently shown.
            string output = Run("wait 4\nscreen\n" + Scripts.Menu + "screen\nclick menu_walletView\nwait 1\n" + Scripts.Menu + "screen\nclick menu_settingView\nwait 1\nscreen\n", Scripts.WonSave());
            var screens = Screens(output);
            Assert.Contains("walletBadge [image]", screens[0]);
            Assert.DoesNotContain("menu_bonusCard", screens[0]);
            foreach (string stage in new[] { "bonusCard", "walletView", "settingView" })
                Assert.Contains("menu_" + stage + " [button]", screens[1]);
            Assert.DoesNotContain("menu_homeView", screens[1]);
            Assert.Contains("AppStage: walletView", screens[2]);
            Assert.DoesNotContain("walletBadge", screens[2]);
            Assert.Contains("menu_homeView [button]", screens[2]);
            Assert.DoesNotContain("menu_walletView", screens[2]);
            Assert.Contains("analytics: wallet_page_by_menu", output);
            Assert.Contains("AppStage: settingView", screens[3]);
        }

        [Fact]
        public void DemoSquatsFrontThenSideThenOffersStartRestartAndSkip()
        {
            // Six dumps one second apart, screens[0] to [5], cover the demo as it plays. The start
            // and restart buttons are expected only by the last of them.
            string demo = "wait 1\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwait 1\nscreen\n";
            // After the six demo dumps, screens[6] follows a restart, [7] follows a skip, and [8]
            // follows a second demo finished by its start button. Both [7] and [8] end in camera
            // setup.
            string output = Run("wait 4\nclick homeViewStart\n" + demo + "click demoRestartButton\nwait 1\nscreen\nclick demoSkipButton\nwait 1\nscreen\n"
                + "click BackButton\nwait 1\nclick homeViewStart\nwait 6\nclick demoStartButton\nwait 1\nscreen\n");
            var screens = Screens(output);
            Assert.DoesNotContain("demoStartButton", screens[1]);
            Assert.Contains("character: Squat\n", string.Concat(screens.Take(6)));
            Assert.Contains("character: Squat turned 45", string.Concat(screens.Take(6)));
            Assert.Contains("demoStartButton [button]", screens[5]);
            Assert.Contains("demoRestartButton [button]", screens[5]);
            Assert.Contains("AppStage: demoView", screens[6]);
            Assert.DoesNotContain("demoStartButton", screens[6]);
            Assert.Contains("AppStage: camSetup", screens[7]);
            Assert.Contains("AppStage: camSetup", screens[8]);
        }

        [Fact]
        public void CameraSetupAsksPermissionThenStepsOrTheDeniedPage()
        {
            // With permission denied, screens[0] shows the enable button and [1] the denied page.
            // The denied page's right, wrong and back actions each log analytics before returning
            // home at [2]. The second half grants permission, then walks step 1, step 2 and back
            // to step 1 ([3] to [5]), then home at [6] and detection at [7].
            string output = Run("permission deny\nwait 4\nclick homeViewStart\nclick demoSkipButton\nscreen\nclick EnableCameraButton\nwait 2\nscreen\n"
                + "click EnableCameraButton\nclick WrongButton\nclick BackButton\nwait 1\nscreen\n"
                + "permission grant\nclick homeViewStart\nclick demoSkipButton\nwait 1\nscreen\nclick NextButton\nscreen\nclick BackButton\nscreen\n"
                + "click BackButton\nwait 1\nscreen\nclick homeViewStart\nclick demoSkipButton\nclick NextButton\nclick StartButton\nwait 1\nscreen\n");
            var screens = Screens(output);
            Assert.Contains("EnableCameraButton [button]", screens[0]);
            Assert.Contains("permission dialog: android.permission.CAMERA", output);
            Assert.Contains("analytics: tutorial_camera_permission action=False", output);
            Assert.Contains("deniedText \"Camera access is off.", screens[1]);
            // The app-settings intent is expected exactly twice in the whole denied-permission
            // part of the run.
            string intent = "intent: android.settings.APPLICATION_DETAILS_SETTINGS data package:com.example.game category android.intent.category.DEFAULT flags 0x10000000";
            Assert.Equal(2, Count(output, intent));
            foreach (string action in new[] { "RightButton", "WrongButton", "Back" })
                Assert.Contains("analytics: camera_denied_page_action action=" + action, output);
            Assert.Contains("AppStage: homeView", screens[2]);
            Assert.Contains("step1Text", screens[3]);
            Assert.Contains("step2Text", screens[4]);
            Assert.Contains("step1Text", screens[5]);
            Assert.Contains("AppStage: homeView", screens[6]);
            Assert.Contains("AppStage: detectionView", screens[7]);
        }

        [Fact]
        public void SettingsSetVolumesSharingAndLinksAndReplayDemoAndSetup()
        {
            string save = Scripts.WonSave();
            // screens[0] is captured before any slider or toggle changes, so it shows the
            // defaults. The same save folder is reused by the second run below to check that the
            // changes persisted.
            string output = Run("wait 4\n" + Scripts.Menu + "click menu_settingView\nwait 1\nscreen\nset settingSFXSlider 0.5\nset settingBGMSlider 0.4\nset settingAllowShareData off\n"
                + "click settingPolicyLink\nclick settingTosLink\nclick settingSupportLink\nclick settingHowToSetup\nwait 1\nscreen\nclick NextButton\nscreen\nclick BackButton\nclick BackButton\nwait 1\nscreen\n"
                + "click settingSquatDemo\nwait 3.8\nscreen\nwait 5\nscreen\n", save);
            var screens = Screens(output);
            Assert.Contains("settingBGMSlider slider 1", screens[0]);
            Assert.Contains("settingAllowShareData toggle on", screens[0]);
            // Only the output after the policy link click is searched. That way the button sound
            // is checked at the SFX volume just set to 0.5.
            Assert.Contains("sound: Button volume 0.5", After(output, "click settingPolicyLink"));
            foreach (string url in new[] { "https://www.vendor.example/privacy-policy-kat", "https://www.vendor.example/terms-of-use", "https://www.vendor.example/" })
                Assert.Contains("open url: " + url + "\n", output);
            Assert.Contains("analytics: data_collect_setting_off", output);
            // How-to-setup and squat-demo open their replay stages from settings. Two backs from
            // step 2 and the end of the replayed demo both return to settingView.
            Assert.Contains("AppStage: replayCamSetup", screens[1]);
            Assert.Contains("step1Text", screens[1]);
            Assert.Contains("step2Text", screens[2]);
            Assert.Contains("AppStage: settingView", screens[3]);
            Assert.Contains("AppStage: replayDemo", screens[4]);
            Assert.Contains("character: Squat turned 45", screens[4]);
            Assert.Contains("AppStage: settingView", screens[5]);

            // A new run on the same save checks the persisted settings. The BGM is checked by the
            // volume it is played at, 0.2, and the SFX by its slider reading, 0.5.
            string next = Run("wait 4\n" + Scripts.Menu + "click menu_settingView\nwait 1\nscreen\n", save);
            Assert.Contains("sound: MainBGM volume 0.2", next);
            Assert.Contains("settingAllowShareData toggle off", Screens(next)[0]);
            Assert.Contains("settingSFXSlider slider 0.5", Screens(next)[0]);
        }

        [Fact]
        public void BonusCardShowsRewardsStreakAndTodaysRing()
        {
            string output = Run("wait 4\n" + Scripts.Menu + "click menu_bonusCard\nwait 1\nscreen\n", Scripts.WonSave());
            string card = Screens(output)[0];
            // The card has 25 reward slots. Slot 1 is the only one with a partly filled ring
            // (0.17) after today's win; slot 2's ring is 0.
            Assert.Equal(25, Count(card, "coinTitle"));
            Assert.Contains("slot1 [image] sprite NotDoneIcon\n          coinTitle \"1\"\n          coinText \"x1\"\n          ringFill [image] fill 0.17", card);
            Assert.Contains("slot2 [image] sprite NotDoneIcon\n          coinTitle \"2\"\n          coinText \"x1\"\n          ringFill [image] fill 0\n", card);
            Assert.Contains("coinTitle \"5\"\n          coinText \"x5\"", card);
            Assert.Contains("coinTitle \"25\"\n          coinText \"x10\"", card);
            Assert.Contains("DaysText \"0 day streak\"", card);

            // A new save that opens the bonus card first gets the streak-missed popup. The OK
            // button removes it by the next dump.
            string first = Run("wait 4\nclick homeViewStart\nclick demoSkipButton\nclick BackButton\nwait 1\n" + Scripts.Menu + "click menu_bonusCard\nwait 1\nscreen\nclick popupOkButton\nwait 1\nscreen\n");
            Assert.Contains("popupTitle \"Streak missed\"", Screens(first)[0]);
            Assert.Contains("popupDetail \"You missed a day.", Screens(first)[0]);
            Assert.DoesNotContain("popupTitle", Screens(first)[1]);
        }

        [Fact]
        public void PauseInTheGameOrTheBackgroundStopsGameTimeResumesAndQuitsHome()
        {
            // screens[0] records the game timer during a round. A background pause of 3 seconds
            // ([1]) and an in-game pause of 3 seconds ([3]) must both leave it unchanged. After
            // resuming for 3 seconds ([4]) it must differ and the pause screen must be gone.
            // Quitting from pause returns home at [5].
            string output = Run(Scripts.ToDetection + Scripts.DebugRound(0) + "wait 1\nscreen\npause\nwait 3\nresume\nscreen\nclick gameViewPauseButton\nscreen\nwait 3\nscreen\n"
                + "click pauseScreenResumeButton\nwait 3\nscreen\nclick gameViewPauseButton\nclick pauseScreenQuitButton\nwait 1\nscreen\n", Scripts.WonSave());
            var screens = Screens(output);
            // The timer text is taken from the first dump so that later dumps can be compared
            // against the exact same string.
            string timer = System.Text.RegularExpressions.Regex.Match(screens[0], "timerText \"[^\"]*\"").Value;
            Assert.Contains(timer, screens[1]);
            Assert.Contains("pauseScreenResumeButton [button]", screens[2]);
            Assert.Contains(timer, screens[3]);
            Assert.DoesNotContain("pauseScreenResumeButton", screens[4]);
            Assert.DoesNotContain(timer, screens[4]);
            Assert.Contains("AppStage: homeView", screens[5]);
        }

        [Fact]
        public void DebugPanelButtonsPerStageCoinsCrashLanguageAndClearSave()
        {
            string save = Scripts.WonSave();
            // The debug panel's buttons depend on the stage. At home ([0]) it offers clearSave but
            // no squat button. In detection ([3]) it offers detectionViewDone instead, and the
            // squat button appears only in the game view ([4]). The crash button is expected to
            // surface an ArgumentOutOfRangeException in the output, and the language buttons
            // change settings and bonus card text.
            string output = Run("wait 4\nclick debugToggle\nscreen\nclick addNewCoin\nclick crash\nclick language_ct\n" + Scripts.Menu + "click menu_settingView\nwait 1\nscreen\n"
                + "click language_cs\n" + Scripts.Menu + "click menu_bonusCard\nwait 1\nscreen\nclick language_en\n" + Scripts.Menu + "click menu_homeView\nwait 1\nclick homeViewStart\nwait 1\nscreen\n"
                + "click detectionViewDone\nwait 1\nscreen\n", save);
            var screens = Screens(output);
            Assert.Contains("clearSave [button]", screens[0]);
            Assert.DoesNotContain("gameViewSquat", screens[0]);
            Assert.Contains("Exception: ArgumentOutOfRangeException", output);
            Assert.Contains("settingPolicyLink [button]\n        Label \"私隱政策\"", screens[1]);
            Assert.Contains("bonusCardBalance \"56\"", screens[2]);
            Assert.Contains("DaysText \"连续 0 天\"", screens[2]);
            Assert.Contains("detectionViewDone [button]", screens[3]);
            Assert.DoesNotContain("clearSave", screens[3]);
            Assert.Contains("gameViewSquat [button]", screens[4]);

            // This run reuses the same save: it clears it, adds an old coin and quits without
            // printing an exception. The launch after it must show the first-launch greeting again
            // along with the expected old and new balances.
            string cleared = Run("wait 4\nclick debugToggle\nclick clearSave\nclick addOldCoin\nquit\n", save);
            Assert.DoesNotContain("\nException: ", cleared);
            string next = Run("wait 1\nscreen\nwait 5\nscreen\n", save);
            Assert.Contains("greetingText \"Hi, I am Kat!\"", Screens(next)[0]);
            Assert.Contains("oldBalance \"55\"", Screens(next)[1]);
            Assert.Contains("newBalance \"6\"", Screens(next)[1]);
        }
    }
}
