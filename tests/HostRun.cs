using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(MaxParallelThreads = 4)]

namespace Tests
{
    /// <summary>Runs the built host as its own process on a command script, with a save folder of its own.</summary>
    public static class HostRun
    {
        public static string NewSave() => Directory.CreateTempSubdirectory("squat-").FullName;

        public static string Run(string script, string save = null, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            start.ArgumentList.Add("--save");
            start.ArgumentList.Add(save ?? NewSave());
            foreach (string arg in args) start.ArgumentList.Add(arg);
            using Process host = Process.Start(start);
            var output = host.StandardOutput.ReadToEndAsync();
            var errors = host.StandardError.ReadToEndAsync();
            host.StandardInput.Write(script.Replace("\r", ""));
            host.StandardInput.Close();
            if (!host.WaitForExit(300_000))
            {
                host.Kill(true);
                throw new TimeoutException("host did not finish:\n" + output.Result);
            }
            return output.Result + errors.Result;
        }

        /// <summary>The blocks printed by each "screen" command, in order.</summary>
        public static List<string> Screens(string output) =>
            output.Split("> screen\n").Skip(1).Select(block => block.Split("\n> ")[0]).ToList();

        /// <summary>The output printed after the nth (from 1) command that starts with this text.</summary>
        public static string After(string output, string command, int nth = 1) =>
            output.Split("> " + command).Skip(nth).FirstOrDefault()?.Split("\n> ")[0] ?? "";

        /// <summary>How many lines contain the text.</summary>
        public static int Count(string output, string text) => output.Split('\n').Count(l => l.Contains(text));
    }
}

namespace Tests
{
    /// <summary>Tests that use the engine's or the prefs' statics in this process run one at a time.</summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection { }
}
