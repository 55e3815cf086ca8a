/*
 * Plays rounds through the host and checks what its recorder leaves in the save folder: the posted
 * video and metadata in the local bucket folder, the emptied recordings folder and post list, and
 * the analytics lines. Each test starts from Scripts.WonSave or HostRun.NewSave, and host
 * arguments set the version, language, free memory and network state.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Tests.HostRun;

namespace Tests
{
    public class RecordingTests
    {
        /// <summary>
        /// A scripted path into detection followed by the debug win makes one full winning round.
        /// </summary>
        static readonly string Round = Scripts.ToDetection + Scripts.DebugWin;

        [Fact]
        public void ARoundIsRecordedAndPostedWithItsMetadataThenDeletedAndDequeued()
        {
            string save = Scripts.WonSave();
            string output = Run(Round, save, "--version", "1.2.0", "--language", "ChineseTraditional");
            Assert.Contains("Recorded Success: " + Path.Combine(save, "recordings"), output);
            string bucket = Path.Combine(save, "s3", "squat-challenge");
            string video = Directory.GetFiles(bucket, "*.mp4").Single();
            // The saved video holds a one-line description: size, frame rate and a frame count of
            // at least three digits.
            Assert.Matches("^MP4 640x480 30 fps, \\d{3,} frames", File.ReadAllText(video));
            string metadata = File.ReadAllText(video + ".metadata.json");
            // The version and language arguments reappear in the metadata, LocalTime matches the
            // video's file name, and IP is only checked as a key.
            foreach (string pair in new[] { "\"SquatCount\": \"15\"", "\"AttemptInSession\": \"1\"", "\"AttemptInLifetime\": \"2\"", "\"Device\": \"Host device\"",
                "\"OS\": \"Android OS (host)\"", "\"Language\": \"ChineseTraditional\"", "\"BuildVersion\": \"1.2.0\"", "\"SessionNumber\": \"1\"", "\"Platform\": \"Android\"", "\"IP\"",
                "\"LocalTime\": \"" + Path.GetFileNameWithoutExtension(video) + "\"" })
                Assert.Contains(pair, metadata);
            // Once posted, the local copy is deleted and the saved post queue is an empty JSON
            // array.
            Assert.Empty(Directory.GetFiles(Path.Combine(save, "recordings")));
            Assert.Contains("\"CLOUD_POST_LIST\": \"[]\"", File.ReadAllText(Path.Combine(save, "playerprefs.json")));
        }

        [Fact]
        public void NothingIsRecordedWithoutDataCollectionOrOnALowMemoryDevice()
        {
            // One run turns data sharing off in settings before starting, and the other reports
            // 1024 of memory; both still win but record nothing.
            string off = Run("wait 4\n" + Scripts.Menu + "click menu_settingView\nwait 1\nset settingAllowShareData off\n" + Scripts.Menu + "click menu_homeView\nwait 1\n"
                + "click debugToggle\nclick homeViewStart\nwait 1\n" + Scripts.DebugWin, Scripts.WonSave());
            string lowMemory = Run(Round, Scripts.WonSave(), "--memory", "1024");
            foreach (string output in new[] { off, lowMemory })
            {
                Assert.Contains("analytics: rounds_win", output);
                Assert.DoesNotContain("Recorded Success", output);
            }
        }

        [Fact]
        public void WithoutALocalNetworkRecordingsWaitForTheNextStartWithTheirOwnMetadata()
        {
            string save = Scripts.WonSave();
            string offline = Run(Round, save, "--network", "none");
            Assert.Contains("Post until wifi, current status - NotReachable", offline);
            // A second offline round queues a second recording rather than replacing the first.
            Run(Round, save, "--network", "none");
            Assert.Equal(2, Directory.GetFiles(Path.Combine(save, "recordings")).Length);
            string next = Run("wait 2\n", save);
            Assert.Contains("Resume Post", next);
            Assert.Equal(2, Count(next, "posted to bucket squat-challenge"));
            Assert.Empty(Directory.GetFiles(Path.Combine(save, "recordings")));
            // The won save already counts one attempt, as the first test's AttemptInLifetime 2
            // shows, so the two queued rounds post as 2 and 3.
            var attempts = Directory.GetFiles(Path.Combine(save, "s3", "squat-challenge"), "*.json").Select(File.ReadAllText)
                .Select(m => System.Text.RegularExpressions.Regex.Match(m, "\"AttemptInLifetime\": \"(\\d+)\"").Groups[1].Value).OrderBy(a => a);
            Assert.Equal(new[] { "2", "3" }, attempts);
        }

        [Fact]
        public void AnalyticsReportTheFirstLaunchUnderTutorialNamesThenUnderMenuNames()
        {
            string save = HostRun.NewSave();
            // A first launch reports each event under a tutorial_ name, in both the analytics and
            // the firebase log lines.
            string first = Run(Scripts.FirstLaunchToDetection + Scripts.DebugWin, save);
            foreach (string evt in new[] { "tutorial_titlesScreen", "tutorial_homeView", "tutorial_home_start time=", "tutorial_demoView", "tutorial_camSetup",
                "tutorial_camera_permission action=True", "tutorial_camSetup_PassedExplain", "tutorial_WrongButton press_counts=0", "tutorial_detectionView", "tutorial_gameView",
                "rounds_totals counts=0", "tutorial_squat_hints_delays squat_delays=", "tutorial_gameView_PassedHints", "tutorial_squat_delays squat_delays=",
                "rounds_win counts=1", "tutorial_squat_count squat_counts=15", "tutorial_resultView", "streak_count counts=0" })
            {
                Assert.Contains("analytics: " + evt, first);
                Assert.Contains("firebase: " + evt, first);
            }

            // On the second launch the same screens report under menu_ names, and
            // tutorial_homeView is absent.
            string second = Run("wait 4\nclick balanceButton\nwait 1\n" + Scripts.Menu + "click menu_homeView\nwait 1\n" + Scripts.Menu + "click menu_walletView\nwait 1\n" + Scripts.Menu + "click menu_homeView\nwait 1\n", save);
            foreach (string evt in new[] { "tutorial_Trial_In_Session trial_counts=1", "menu_titlesScreen", "menu_homeView", "wallet_page_by_balance", "wallet_page_by_menu",
                "menu_walletView", "home_quit time=" })
                Assert.Contains("analytics: " + evt, second);
            Assert.DoesNotContain("analytics: tutorial_homeView", second);
        }

        [Fact]
        public void TheDataMigrationRunsOnceAfterAnUpdateAndNotOnAFirstInstall()
        {
            // A null save is a fresh install at 1.2.0. A save first run at 1.1.0 migrates once
            // when 1.2.0 starts, and never again.
            Assert.DoesNotContain("MigrateData", Run("wait 1\n", null, "--version", "1.2.0"));
            string save = HostRun.NewSave();
            Assert.DoesNotContain("MigrateData", Run("wait 1\n", save, "--version", "1.1.0"));
            Assert.Contains("MigrateData: 0.0.0->1.2.0", Run("wait 1\n", save, "--version", "1.2.0"));
            Assert.DoesNotContain("MigrateData", Run("wait 1\n", save, "--version", "1.2.0"));
        }
    }
}
