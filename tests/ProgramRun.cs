using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The run tests start programs that share one X display and the update server's port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the built programs as their users do: as processes, with the program's folder as the
    /// current folder, MONO_IOMAP=all and the X display the tests run under.
    /// </summary>
    static class ProgramRun
    {
        public static string Built(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        /// <summary>A new folder that holds the built _Update.exe and its DLLs.</summary>
        public static string NewProgramFolder()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            foreach (var name in new[] { "_Update.exe", "Lib.dll", "DotNetZip.dll", "TeltevelLib.dll" })
                File.Copy(Built(name), Path.Combine(dir, name));
            return dir;
        }

        public static Process Start(string file, string arguments, string folder = null)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false };
            if (folder != null)
                info.WorkingDirectory = folder;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public static void Stop(Process process)
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }

        /// <summary>Runs a tool to its end and gives what it printed.</summary>
        public static string Tool(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, file + " " + arguments + " failed");
                return output.Trim();
            }
        }

        /// <summary>Finds a window by its X name, focuses it and presses a key in it.</summary>
        public static void Press(string xdotoolSearch, string key)
        {
            string window = Tool("timeout", "60 xdotool search --sync " + xdotoolSearch).Split('\n')[0];
            Tool("xdotool", "windowfocus --sync " + window);
            Tool("xdotool", "key " + key);
        }

        public static void WaitFor(Func<bool> condition, string what)
        {
            var end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
