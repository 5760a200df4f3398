/*
 * Runs _Update.exe under Mono with the arguments "Accounting Mgr", answers its windows with key
 * presses, then checks what it wrote under AutoUpdate. WindowsPath lays out the D: folders it
 * reads, holding a release Files folder and a build output folder. The facts expect that files are
 * copied only when they are DLLs absent from the build, with dic.xml giving their write times, and
 * that _UpdateVersion.html holds the file version of the built Start.exe.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using _Update;
using Xunit;

namespace Tests
{
    public class OnlineUpdateMgrRunTests
    {
        /// <summary>
        /// Makes the real folder under the stand-in D: drive and, for the paths that Mono does not
        /// map, a symlink named with its literal Windows path.
        /// </summary>
        static string WindowsPath(string program, string windowsPath, bool folder)
        {
            // For example D:\A\B becomes program/D:/A/B, a real nested folder.
            string real = Path.Combine(program, windowsPath.Replace('\\', '/'));
            if (folder)
                Directory.CreateDirectory(real);
            // On Linux the whole backslash path is one file name, so the link lets a literal
            // Windows path, opened relative to the program folder, reach the real folder.
            ProgramRun.Tool("ln", "-s \"" + real + "\" \"" + Path.Combine(program, windowsPath) + "\"");
            return real;
        }

        [Fact]
        public void FirstButtonPacksTheDllsThatTheBuiltProgramLacks()
        {
            string program = ProgramRun.NewProgramFolder();
            Directory.CreateDirectory(Path.Combine(program, "AutoUpdate", "Files"));
            string release = WindowsPath(program, @"D:\Teltevel\Setup\QSetup\Obnevex\Files", true);
            string built = WindowsPath(program, @"D:\Teltevel\Project96\Start\bin\Debug\Crypto", true);
            // Of the release files only New.dll is a DLL missing from the build folder. Old.dll is
            // in both, and Notes.txt is not a DLL.
            File.WriteAllText(Path.Combine(release, "Old.dll"), "old");
            File.WriteAllText(Path.Combine(release, "New.dll"), "new");
            File.WriteAllText(Path.Combine(release, "Notes.txt"), "notes");
            File.WriteAllText(Path.Combine(built, "Old.dll"), "old");
            // Any assembly gives Start.exe a file version, which the last assertion compares with
            // _UpdateVersion.html.
            File.Copy(ProgramRun.Built("TeltevelLib.dll"), Path.Combine(built, "Start.exe"));
            // Passing false makes only the link, since Start.exe exists already.
            WindowsPath(program, @"D:\Teltevel\Project96\Start\bin\Debug\Crypto\Start.exe", false);
            string html = Path.Combine(program, "AutoUpdate", "_UpdateVersion.html");

            using (var mgr = ProgramRun.Start("mono", "_Update.exe Accounting Mgr", program))
            {
                try
                {
                    ProgramRun.Press("--name 'XML$'", "space");
                    ProgramRun.Press("--name '^OK$'", "Return");
                    // The html file appearing shows the run got that far; the second OK then
                    // closes the window that remains.
                    ProgramRun.WaitFor(() => File.Exists(html), "_UpdateVersion.html");
                    ProgramRun.Press("--name '^OK$'", "Return");
                }
                finally
                {
                    // Stop kills the manager only if it is still running, and always waits for it
                    // to end.
                    ProgramRun.Stop(mgr);
                }
            }

            Assert.Equal(new[] { "New.dll" }, Directory.GetFiles(Path.Combine(program, "AutoUpdate", "Files")).Select(Path.GetFileName));
            // dic.xml should hold exactly one entry, New.dll, mapped to its write time in the
            // release folder.
            var map = SerializeTest.DeSerialize(Path.Combine(program, "AutoUpdate", "dic.xml")).Map_list;
            Assert.Equal(File.GetLastWriteTime(Path.Combine(release, "New.dll")), map.Single(x => x.Key == "New.dll").Value);
            Assert.Single(map);
            Assert.Equal(FileVersionInfo.GetVersionInfo(Path.Combine(built, "Start.exe")).FileVersion, File.ReadAllText(html));
        }
    }
}
