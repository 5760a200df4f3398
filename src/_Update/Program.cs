/*
 * Chooses which product the updater serves, then opens the manager or the updater form. A first
 * argument must name a Lib.Info.Programs value; without arguments the product is guessed from the
 * executables in the working directory.
 */
using System;
using System.Windows.Forms;
using System.IO;
using TeltevelLib;
using System.Linq;

namespace _Update
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if(args.Length != 0)
            {
                // Enum.Parse throws on a name that is not a Programs member, which ends start-up.
                Lib.Info.CurrentProgram = (Lib.Info.Programs)Enum.Parse(typeof(Lib.Info.Programs), args[0]);
            }
            else
            {
                var Exs = Directory.GetFiles(Environment.CurrentDirectory, "*.exe").ToList();
                // Checked in order, so the first matching executable wins; with none matching the
                // program falls back to Accounting.
                if (Exs.Any(x => x.EndsWith("Avid.exe")))
                    Lib.Info.CurrentProgram = Lib.Info.Programs.AccountingPro;
                else if (Exs.Any(x => x.EndsWith("Simazar.exe")))
                    Lib.Info.CurrentProgram = Lib.Info.Programs.AccountingGold;
                else if (Exs.Any(x => x.EndsWith("SimazarEN.exe")))
                    Lib.Info.CurrentProgram = Lib.Info.Programs.AccountingGoldEN;
                else Lib.Info.CurrentProgram = Lib.Info.Programs.Accounting;
            }
                BackupTimer.ReadTeltevelLibProducts();
            CheckSerial.readGuaranteeDateFromWebpro(Lib.Info.CurrentProgramKey);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The manager needs Mgr as the second argument, so a valid program name must come
            // first.
            if (args.Length > 1 && args[1] == "Mgr")
                Application.Run(new OnlineUpdateMgr());
            else
                Application.Run(new OnlineUpdate());
        }
    }
}
