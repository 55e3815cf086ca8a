/*
 * Drives the host's detection and game screens with person files from Person and checks the
 * printed screens, sounds and analytics. The screen indexes follow the order of the screen
 * commands in each script, and the static person files are written once for the class.
 */
using System.Linq;
using Xunit;
using static Tests.HostRun;

namespace Tests
{
    public class RoundTests
    {
        /// <summary>
        /// Standing is one still frame, and WarmUp is one full squat at 75 px. HalfWay goes down to
        /// 40 px, about half the 73.5 px Person treats as the whole way, then holds at 5 px and
        /// stands.
        /// </summary>
        static readonly string Standing = Person.File(Person.Stand(1));
        static readonly string WarmUp = Person.File(Person.Squat(75));
        static readonly string HalfWay = Person.File(Enumerable.Range(1, 8).Select(i => Person.Frame(5f * i)).Concat(Enumerable.Repeat(Person.Frame(5), 16)).Concat(Person.Stand(8)));

        [Fact]
        public void DetectionRemindsOffCentreAndTooCloseThenScansIntoTheRound()
        {
            // offCentre stands 100 px right of the 320 px default centre; tooClose gives the knees
            // and ankles (parts 13 to 16) a score of 0.
            string offCentre = Person.File(Person.Stand(1, 420));
            string tooClose = Person.File(new[] { Person.Frame(missingParts: new[] { 13, 14, 15, 16 }) });
            string output = Run(Scripts.ToDetection + "wait 1\ncamera " + offCentre + "\nwait 1\nscreen\ncamera " + tooClose + "\nwait 1\nscreen\n"
                + "camera " + Standing + "\nwait 1\nscreen\nwait 1.5\nscreen\n", Scripts.WonSave());
            var screens = Screens(output);
            Assert.Contains("reminderText \"Please stand at the centre\"", screens[0]);
            Assert.Contains("reminderText \"Too close, step back\"", screens[1]);
            // While scanning, the silhouette fill is part way; 1.5 s later the stage is gameView.
            string filling = System.Text.RegularExpressions.Regex.Match(screens[2], "detectionImageSilhouetteFill \\[image\\] fill ([0-9.]+)").Groups[1].Value;
            Assert.InRange(float.Parse(filling, System.Globalization.CultureInfo.InvariantCulture), 0.2f, 0.9f);
            Assert.Contains("reminderText \"Stand still\"", screens[2]);
            Assert.Contains("AppStage: gameView", screens[3]);
        }

        [Fact]
        public void RoundCountsGradedSquatsToAWinThenShowsTheResult()
        {
            // Depths 60 and 68 and then thirteen at 75 make 15 squats, graded Good, Great and
            // Perfect 13 times in the result.
            string graded = Person.File(Person.Squat(60).Concat(Person.Squat(68)).Concat(Enumerable.Range(0, 13).SelectMany(i => Person.Squat(75))));
            string output = Run(Scripts.ToDetection + "camera " + Standing + "\nwait 3\nscreen\nwait 6\nscreen\ncamera " + WarmUp + "\nwait 3.5\nscreen\nwait 3\nscreen\n"
                + "camera " + HalfWay + "\nwait 1\nscreen\nwait 1\ncamera " + graded + "\nwait 1\nscreen\nwait 24\nscreen\nwait 12\nscreen\nclick resultViewOkButton\nwait 2\nscreen\n", Scripts.WonSave());
            var screens = Screens(output);
            Assert.Contains("countText", screens[0]);
            var cues = new[] { "sound: 3 ", "sound: 2 ", "sound: 1 ", "sound: Squat_To_Start" };
            Assert.All(cues, cue => Assert.Equal(1, Count(output, cue)));
            // The countdown cues each play once, in 3, 2, 1, start order.
            Assert.Equal(cues.Select(cue => output.IndexOf(cue)).OrderBy(i => i), cues.Select(cue => output.IndexOf(cue)));
            Assert.Contains("hint \"Squat down to begin!\"", screens[1]);
            Assert.Contains("sound: Scene_Change", output);
            Assert.DoesNotContain("hint", screens[2]);
            Assert.Contains("gameViewSquatCount \"14\"", screens[2]);
            Assert.DoesNotContain("timerText", screens[2]);
            Assert.Contains("timerText \"00:", screens[3]);
            // Dropped after the timer check, so the half squat's screen becomes index 3; later
            // indexes shift down too, making 6 the result and 7 the home screen.
            screens.RemoveAt(3);
            Assert.Contains("reminderText \"Failed squat\"", screens[3]);
            Assert.Contains("gameViewSquatCount \"14\"", screens[3]);
            Assert.Matches("character: Squat(Down|Up)", screens[4]);
            string effects = output.Substring(output.IndexOf("> camera " + graded));
            // Sounds after the graded file follow depth: Good, then Great, then Perfect.
            Assert.True(effects.IndexOf("sound: Effect_Good") < effects.IndexOf("sound: Effect_Great") && effects.IndexOf("sound: Effect_Great") < effects.IndexOf("sound: Effect_Perfect"), effects);
            Assert.Matches("timerText \"00:[0-2]\\d\"", screens[4]);
            Assert.Contains("gameViewTimerFill [image] fill 0.", screens[4]);
            Assert.Contains("sound: Balloon_Pop", output);
            Assert.Contains("sound: Result_Success_Coins", output);
            string result = screens[6];
            foreach (string part in new[] { "resultViewResultReport \"15 / 15\"", "resultViewResultPerfect \"13\"", "resultViewResultGreat \"1\"", "resultViewResultGood \"1\"",
                "resultViewResultReward \"1\"", "resultViewWinStamp \"WIN\"", "resultViewOkButton [button]", "Label \"OK\"", "resultViewShareButton [button]" })
                Assert.Contains(part, result);
            // The round time is between 10.0 and 29.9 s.
            Assert.Matches("resultViewResultTime \"[12]\\d\\.\\d s\"", result);
            // A won round leaves the home screen at 3 energy.
            Assert.Contains("homeViewEnergyCount \"3\"", screens[7]);
        }

        [Fact]
        public void RoundTimesOutRightAfterAHalfSquatToAFailAndEnergyIsSpentAtTheStart()
        {
            // A debug round quit from pause still costs an energy, shown as 2 with -1. The next
            // round reaches the half squat just as its timer reads 00:01.
            string output = Run(Scripts.ToDetection + Scripts.DebugRound(3) + "click gameViewPauseButton\nclick pauseScreenQuitButton\nwait 2\nscreen\n"
                + "click homeViewStart\nwait 1\ncamera " + Standing + "\nwait 9\ncamera " + WarmUp + "\nwait 33\ncamera " + HalfWay + "\nwait 1.5\nscreen\nwait 1.5\nscreen\nwait 12\nscreen\n", Scripts.WonSave());
            var screens = Screens(output);
            Assert.Contains("homeViewEnergyCount \"2\"", screens[0]);
            Assert.Contains("homeViewEnergyReduce \"-1 energy\"", screens[0]);
            Assert.Contains("reminderText \"Failed squat\"", screens[1]);
            Assert.Contains("timerText \"00:01\"", screens[1]);
            Assert.Contains("analytics: rounds_fail counts=1", output);
            Assert.Contains("sound: Balloon_Deflate", output);
            // After the fail, the balloon shows a scale under 1.
            Assert.Matches("balloon: scale 0\\.\\d", screens[2]);
            foreach (string part in new[] { "resultViewResultReport \"1 / 15\"", "resultViewResultTime \"30.0 s\"", "resultViewFailStamp \"FAIL\"", "resultViewOkButton [button]", "Label \"Try again\"", "resultViewShareButton [button]", "resultViewFailKatIcon [image]" })
                Assert.Contains(part, screens[3]);
            // A failed round shows no reward row.
            Assert.DoesNotContain("resultViewResultReward", screens[3]);
        }
    }
}
