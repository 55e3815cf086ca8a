using System;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>Command scripts the job tests share, and a save folder after a first win.</summary>
    public static class Scripts
    {
        /// <summary>Opens the menu.</summary>
        public const string Menu = "click menuSwitch\nwait 0.5\n";

        /// <summary>First launch: title, home, start, skip the demo, grant the camera, both steps, detection view.</summary>
        public const string FirstLaunchToDetection =
            "wait 4\nclick debugToggle\nclick homeViewStart\nclick demoSkipButton\nclick EnableCameraButton\nwait 2\nclick NextButton\nclick StartButton\nwait 1\n";

        /// <summary>After a first win: title, home, start, detection view.</summary>
        public const string ToDetection = "wait 4\nclick debugToggle\nclick homeViewStart\nwait 1\n";

        /// <summary>From the detection view: the debug panel's detection done, the warm-up squat, the background change and countdown, then the round's squats by hand.</summary>
        public static string DebugRound(int squats) =>
            "click detectionViewDone\nwait 5\nclick gameViewSquat\nwait 6\n" + string.Concat(Enumerable.Repeat("click gameViewSquat\n", squats));

        /// <summary>A round won by hand, up to the result view's buttons.</summary>
        public static readonly string DebugWin = DebugRound(14) + "wait 16\n";

        /// <summary>A round that times out, up to the result view's buttons.</summary>
        public static readonly string DebugFail = DebugRound(0) + "wait 31\nwait 16\n";

        static readonly Lazy<string> wonSave = new Lazy<string>(() =>
        {
            string save = HostRun.NewSave();
            HostRun.Run(FirstLaunchToDetection + DebugWin + "click resultViewOkButton\nwait 1\n", save);
            return save;
        });

        /// <summary>A fresh copy of a save folder whose player has won one round today.</summary>
        public static string WonSave()
        {
            string copy = HostRun.NewSave();
            foreach (string file in Directory.GetFiles(wonSave.Value))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            return copy;
        }
    }
}
