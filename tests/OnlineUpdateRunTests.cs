using System;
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
        /// Serves product's update info and its zip (the installer stand-in inside as
        /// updateName.exe), runs _Update.exe with the arguments, and gives the folder of the program.
        /// </summary>
        static string RunUpdate(string product, string updateName, string arguments, Action<string> prepare)
        {
            string program = ProgramRun.NewProgramFolder();
            prepare(program);
            string served = Directory.CreateDirectory(Path.Combine(program + ".server", "httpdocs", "update")).Parent.FullName;
            File.WriteAllText(Path.Combine(served, "update", product + ".txt"), "2.0.0.0\r\n" + updateName);
            using (var zip = new ZipFile())
            {
                zip.AddFile(ProgramRun.Built("UpdateSetup.exe"), "").FileName = updateName + ".exe";
                zip.Save(Path.Combine(served, updateName + ".zip"));
            }

            using (var server = ProgramRun.Start("/usr/bin/python3", "\"" + ProgramRun.Built("server.py") + "\" \"" + program + ".server\""))
            {
                try
                {
                    ProgramRun.WaitFor(() => { try { new TcpClient("127.0.0.1", 21).Close(); return true; } catch (SocketException) { return false; } }, "the update server");
                    using (var update = ProgramRun.Start("mono", "_Update.exe " + arguments, program))
                        Assert.True(update.WaitForExit(90000), "_Update.exe did not end by itself");
                }
                finally
                {
                    server.Kill();
                    server.WaitForExit();
                }
            }
            Assert.Equal(File.ReadAllBytes(Path.Combine(served, updateName + ".zip")), File.ReadAllBytes(Path.Combine(program, "AutoUpdate", updateName + ".zip")));
            return program;
        }

        static string RecordedArguments(string program)
        {
            string recorded = Path.Combine(program, "AutoUpdate", "args.txt");
            ProgramRun.WaitFor(() => File.Exists(recorded) && File.ReadAllText(recorded) != "", "the installer stand-in");
            return File.ReadAllText(recorded);
        }

        [Fact]
        public void DownloadsTheUpdateCopiesNewerFilesAndStartsTheInstaller()
        {
            string program = RunUpdate("Chaharbagh", "ChaharbaghUpdate", "Accounting", folder =>
            {
                File.Copy(ProgramRun.Built("TeltevelLib.dll"), Path.Combine(folder, "Start.exe"));
                Directory.CreateDirectory(Path.Combine(folder, "AutoUpdate", "Files"));
                File.WriteAllText(Path.Combine(folder, "AutoUpdate", "Files", "New.dll"), "new");
            });

            Assert.Equal("new", File.ReadAllText(Path.Combine(program, "New.dll")));
            Assert.Equal("Accounting", RecordedArguments(program));
        }

        [Fact]
        public void WithNoArgumentTheProgramIsTakenFromTheExeFilesOfTheFolder()
        {
            string program = RunUpdate("Avid", "AvidUpdate", "", folder =>
                File.Copy(ProgramRun.Built("TeltevelLib.dll"), Path.Combine(folder, "Avid.exe")));

            Assert.Equal("AccountingPro", RecordedArguments(program));
        }
    }
}
