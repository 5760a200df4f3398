/*
 * Runs _Update.exe end to end against a local Python update server that serves a folder beside the
 * program folder. Serve writes that folder, and StartServer launches the server, waiting until
 * port 21 accepts connections. RunUpdate prepares the program folder, serves and runs the update,
 * then checks that the downloaded zip matches the served one byte for byte. The installer packed
 * in that zip writes its arguments to args.txt, which RecordedArguments polls, so each fact can
 * check which program the installer was started for.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Ionic.Zip;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The online update end to end: _Update.exe against the stand-in update server
    /// (stubs/update-server), whose host name the test command points at this machine.
    /// </summary>
    public class OnlineUpdateRunTests
    {
        /// <summary>
        /// Writes what the server serves for product beside the program folder: the update info, the
        /// zip with the installer stand-in inside as updateName.exe (and padding bytes of random data),
        /// and update/Files/Files.zip with New.dll. Gives the folder of the update zip.
        /// </summary>
        static string Serve(string program, string product, string updateName, int padding = 0)
        {
            // Parent.Parent climbs from httpdocs/update/Files to httpdocs, the folder whose
            // contents are served.
            string served = Directory.CreateDirectory(Path.Combine(program + ".server", "httpdocs", "update", "Files")).Parent.Parent.FullName;
            File.WriteAllText(Path.Combine(served, "update", product + ".txt"), "2.0.0.0\r\n" + updateName);
            using (var zip = new ZipFile())
            {
                zip.AddEntry("New.dll", "new");
                zip.Save(Path.Combine(served, "update", "Files", "Files.zip"));
            }
            // With no compression the zip is at least as large as the padding. A padding of
            // 100000000 bytes makes the download long enough to be cut off midway.
            using (var zip = new ZipFile { CompressionLevel = Ionic.Zlib.CompressionLevel.None })
            {
                // The installer goes at the root of the zip, renamed to updateName.exe.
                zip.AddFile(ProgramRun.Built("UpdateSetup.exe"), "").FileName = updateName + ".exe";
                var bytes = new byte[padding];
                new Random().NextBytes(bytes);
                zip.AddEntry("padding.bin", bytes);
                zip.Save(Path.Combine(served, updateName + ".zip"));
            }
            return served;
        }

        static Process StartServer(string program)
        {
            var server = ProgramRun.Start("/usr/bin/python3", "\"" + ProgramRun.Built("server.py") + "\" \"" + program + ".server\"");
            // Polls with connection attempts until the server listens, failing after WaitFor's 60
            // seconds.
            ProgramRun.WaitFor(() => { try { new TcpClient("127.0.0.1", 21).Close(); return true; } catch (SocketException) { return false; } }, "the update server");
            return server;
        }

        /// <summary>
        /// Serves product's update, runs _Update.exe with the arguments (doing answer while it runs)
        /// until it ends by itself, and gives the folder of the program.
        /// </summary>
        static string RunUpdate(string product, string updateName, string arguments, Action<string> prepare, Action answer = null)
        {
            string program = ProgramRun.NewProgramFolder();
            // prepare runs first, so the files it puts in the folder are there before the server
            // or the update starts.
            prepare(program);
            string served = Serve(program, product, updateName);
            using (var server = StartServer(program))
            {
                try
                {
                    using (var update = ProgramRun.Start("mono", "_Update.exe " + arguments, program))
                    {
                        // answer runs while the update is running, for example to press Yes on a
                        // question.
                        answer?.Invoke();
                        // The update must end by itself within 90 seconds.
                        Assert.True(update.WaitForExit(90000), "_Update.exe did not end by itself");
                    }
                }
                finally
                {
                    // The server is stopped even when an assertion fails.
                    ProgramRun.Stop(server);
                }
            }
            Assert.Equal(File.ReadAllBytes(Path.Combine(served, updateName + ".zip")), File.ReadAllBytes(Path.Combine(program, "AutoUpdate", updateName + ".zip")));
            return program;
        }

        static string RecordedArguments(string program)
        {
            string recorded = Path.Combine(program, "AutoUpdate", "args.txt");
            // The file can exist before its text is written, so the wait also requires content.
            ProgramRun.WaitFor(() => File.Exists(recorded) && File.ReadAllText(recorded) != "", "the installer stand-in");
            return File.ReadAllText(recorded);
        }

        [Fact]
        public void DownloadsTheUpdateAndTheFilesCopiesNewerFilesAndStartsTheInstaller()
        {
            string program = RunUpdate("Chaharbagh", "ChaharbaghUpdate", "Accounting", folder =>
                File.Copy(ProgramRun.Built("TeltevelLib.dll"), Path.Combine(folder, "Start.exe")));

            // New.dll from Files.zip is copied into the program folder, since the folder held no
            // copy.
            Assert.Equal("new", File.ReadAllText(Path.Combine(program, "New.dll")));
            Assert.Equal("Accounting", RecordedArguments(program));
        }

        [Fact]
        public void WithNoArgumentTheProgramIsTakenFromTheExeFilesOfTheFolder()
        {
            // With no argument and only Avid.exe present, the installer is expected to receive
            // AccountingPro.
            string program = RunUpdate("Avid", "AvidUpdate", "", folder =>
                File.Copy(ProgramRun.Built("TeltevelLib.dll"), Path.Combine(folder, "Avid.exe")));

            Assert.Equal("AccountingPro", RecordedArguments(program));
        }

        [Fact]
        public void AnOlderCachedInstallerIsOfferedForDownloadAlsoWhenTheProgramExeIsMissing()
        {
            // The cached installer stand-in has version 1.0.0.0; the server has 2.0.0.0.
            string program = RunUpdate("Chaharbagh", "ChaharbaghUpdate", "Accounting", folder =>
                    File.Copy(ProgramRun.Built("UpdateSetup.exe"), Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "AutoUpdate")).FullName, "ChaharbaghUpdate.exe")),
                () => ProgramRun.Press("--name '^Yes$'", "Return"));

            Assert.Equal("Accounting", RecordedArguments(program));
        }

        [Fact]
        public void WhenTheServerCannotBeReachedTheCachedUpdateIsRunWithoutAQuestion()
        {
            // No server is started here, so the server cannot be reached.
            string program = ProgramRun.NewProgramFolder();
            File.Copy(ProgramRun.Built("TeltevelLib.dll"), Path.Combine(program, "Start.exe"));
            using (var update = ProgramRun.Start("mono", "_Update.exe Accounting", program))
            {
                try
                {
                    ProgramRun.WaitFor(() => Directory.Exists(Path.Combine(program, "AutoUpdate", "Files")), "the cached update files");
                    // WaitForExit returns false while the process still runs, so ending within 2
                    // seconds counts as a failure.
                    Assert.False(update.WaitForExit(2000), "_Update.exe failed");
                }
                finally
                {
                    ProgramRun.Stop(update);
                }
            }
        }

        [Fact]
        public void ADownloadThatBreaksOffRunsNoUpdate()
        {
            string program = ProgramRun.NewProgramFolder();
            File.Copy(ProgramRun.Built("TeltevelLib.dll"), Path.Combine(program, "Start.exe"));
            // About 100 MB of padding keeps the download running long enough to stop the server
            // partway.
            Serve(program, "Chaharbagh", "ChaharbaghUpdate", 100000000);
            string partial = Path.Combine(program, "AutoUpdate", "ChaharbaghUpdate.zip");
            using (var server = StartServer(program))
            using (var update = ProgramRun.Start("mono", "_Update.exe Accounting", program))
            {
                try
                {
                    ProgramRun.WaitFor(() => File.Exists(partial) && new FileInfo(partial).Length > 0, "the download");
                    // Stopping the server while the zip is only partly written breaks the download
                    // off; OK then dismisses the window that follows.
                    ProgramRun.Stop(server);
                    ProgramRun.Press("--name '^OK$'", "Return");
                    System.Threading.Thread.Sleep(2000);
                    // The padding alone is 100000000 bytes, so a smaller file is an incomplete
                    // download.
                    Assert.True(new FileInfo(partial).Length < 100000000, "the download did not break off");
                    Assert.False(File.Exists(Path.Combine(program, "New.dll")), "the files of a broken download were copied");
                }
                finally
                {
                    // Stop is safe to call again on the server, because it kills only a process
                    // that has not exited.
                    ProgramRun.Stop(update);
                    ProgramRun.Stop(server);
                }
            }
        }
    }
}
