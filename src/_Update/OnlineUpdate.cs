/*
 * Downloads and installs an update for the host program as soon as the form loads. The load
 * handler reads a version line and an update file name from a per-product text file on the server
 * and compares the version with the local executable. It then fetches a map of file timestamps to
 * decide whether the shared Files.zip must be downloaded first. The update zip is fetched on a
 * BackgroundWorker whose completion calls RunAuoUpdate, which unpacks Files.zip, copies newer
 * files into the program folder, unpacks the update zip, starts its executable and ends this
 * process. Downloads report progress to the bar through Invoke, and the static WithUri flag picks
 * HTTP or FTP base addresses.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using Lib;
using System.ComponentModel;

namespace _Update
{
    public partial class OnlineUpdate : Form
    {
        /// <summary>
        /// Ends with a backslash, so AutoUpdatePath plus a name forms a path inside the AutoUpdate
        /// folder under the program's startup folder.
        /// </summary>
        public static string AutoUpdatePath = Application.StartupPath + @"\AutoUpdate\";

        /// <summary>
        /// Filled by button1_Click from the second line of the server's info file; AutoUpdateZip
        /// and AutoUpdateExe append extensions to it, so until then they are just ".zip" and
        /// ".exe".
        /// </summary>
        public static string UpdateFileName = "";
        /// <summary>
        /// To obtain a version number from a string.
        /// </summary>
        static readonly Regex versionNumberRegex = new Regex(@"([0-9]+\.)*[0-9]+");

        /// <summary>
        /// Fallback executable that GetLocalVersion reads when no executable named after the
        /// product exists.
        /// </summary>
        static string MainExeFile = "Start.exe";
        /// <summary>
        /// Mirror credentials, used by download for any source URI that does not contain the main
        /// update host name.
        /// </summary>
        static string FtpChqDomain = "mirror-downloads.example";
        static string FtpChqUserName = "mirroruser@mirror-downloads.example";
        static string FtpChqPwd = "<MIRROR_FTP_PASSWORD>";
        /// <summary>
        /// Credentials for the main update host; FtpDomain is also the domain of every
        /// NetworkCredential built in DownloadStringData and in the WebClient downloads.
        /// </summary>
        static string FtpDomain = "ftpuser@vendor-updates.example";
        static string FtpUserName = "ftpuser";
        static string FtpPwd = "<FTP_PASSWORD>";
        static string AutoUpdateZip => UpdateFileName + ".zip";
        static string AutoUpdateExe => UpdateFileName + ".exe";
        /// <summary>
        /// WithUri is false as initialized, so this address and every address built from it use FTP
        /// paths.
        /// </summary>
        static string MainAddress => (WithUri ? "http://vendor-updates.example/" : "ftp://ftpuser@vendor-updates.example/httpdocs/");
        static string UpdateAddress => MainAddress + "update/";
        static string ZalsarixAddress => WithUri ? "https://mirror-downloads.example/programs/" : "ftp://mirroruser%2540mirror-downloads.example@mirror-downloads.example/";
        /// <summary>
        /// Because FtpDomain as initialized contains the main host name, this resolves to
        /// MainAddress and not to the Files folder under UpdateAddress.
        /// </summary>
        string FilesUri => FtpDomain.Contains("vendor-updates.example")? MainAddress:UpdateAddress + "Files/";
        /// <summary>
        /// Server copy of the XML map of file names to last write times that button1_Click compares
        /// against local files.
        /// </summary>
        static string latestDic => UpdateAddress + "dic.xml";
        /// <summary>
        /// Text file named after the product; its first line holds the latest version and its
        /// second line the update file name.
        /// </summary>
        static string UpdateInfoPath => UpdateAddress + Lib.Info.CurProductName + ".txt";
        static bool WithUri = false;
        /// <summary>
        /// Set when DownloadLatestAssemblyAsync starts a transfer; OnClosing then asks before
        /// letting the form close.
        /// </summary>
        static bool IsDownloding = false;


        public string LastVersion { get; set; }
        public class FileToDownload
        {
            public FileToDownload(string key, DateTime timeCreation)
            {
                Key = key;
                TimeCreation = timeCreation;
            }
            public DateTime TimeCreation { get; set; }
            public string Key { get; set; }
            public string FilePath { get; set; }
            public bool HasDownload = false;
        }

        /// <summary>
        /// Returns the FileVersion of the product's executable in the startup folder, falling back
        /// to MainExeFile, or null when neither exists; button1_Click then skips the
        /// already-updated prompt.
        /// </summary>
        private string GetLocalVersion()
        {
            string exePath = Application.StartupPath + @"\" + Lib.Info.ProductName + ".exe";
            if(!File.Exists(exePath)) exePath = Application.StartupPath + @"\" + MainExeFile;
            if (File.Exists(exePath))
            {
                return FileVersionInfo.GetVersionInfo(exePath).FileVersion;
            }
            else return null;
        }
        /// <summary>
        /// Returns the version of an update executable already in AutoUpdatePath so an earlier
        /// download can be reused. If only the zip exists it is extracted first; a zip that throws
        /// or yields another .zip name is deleted and the empty string is returned, which
        /// AskIfDownloadTheLatestVersion reads as download again. With neither file present the
        /// result is also empty.
        /// </summary>
        private string GetLatesUpdateFileVersion()
        {

            string exePath = AutoUpdatePath + AutoUpdateExe;
            if (File.Exists(exePath))
            {
                return FileVersionInfo.GetVersionInfo(exePath).FileVersion;
            }
            else if(File.Exists(AutoUpdatePath + AutoUpdateZip))
            {
                try
                {
                    var EF = Lib.Zip.ExtrctFile(AutoUpdatePath + AutoUpdateZip, true);
                    // A returned name ending in .zip means no executable came out of the archive,
                    // so it is discarded.
                    if(EF.ToLower().EndsWith(".zip"))
                    {
                        File.Delete(AutoUpdatePath + AutoUpdateZip);
                        return "";
                    }
                }
                catch
                {
                    File.Delete(AutoUpdatePath + AutoUpdateZip);
                    return "";
                }
                return FileVersionInfo.GetVersionInfo(exePath).FileVersion;
            }

            else return "";
        }
        private void SetLocalVersionNumber(string version)
        {
            // The file is named after the current program's enum value plus Version.txt, relative
            // to the working directory; OnClosing blanks the same file.
            File.WriteAllText(Lib.Info.CurrentProgram.ToString() + "Version.txt", version);
        }
        private string GetLatestVersion()
        {
            string Ver = DownloadStringData(UpdateInfoPath);
            // IsMatch is unanchored, so any digit anywhere passes, while an empty or failed
            // download fails it and gives null. For a reply of 2.1.0\r\nSetup21 the result is
            // 2.1.0.
            return versionNumberRegex.IsMatch(Ver) ? Ver.Split('\r')[0] : null;
        }
        private string GetLatestFileName()
        {
            string Ver = DownloadStringData(UpdateInfoPath);
            // Downloads the info file a second time and takes the text after the first line feed;
            // for 2.1.0\r\nSetup21 that is Setup21.
            return versionNumberRegex.IsMatch(Ver) ? Ver.Split('\n')[1] : null;
        }

        /// <summary>
        /// Returns the remote text, or an empty string when the request fails, because errors are
        /// swallowed; callers test for empty or non-matching text instead of catching. Over HTTP
        /// the text is trimmed and only WebException is caught; over FTP it comes back untrimmed
        /// and any exception is caught.
        /// </summary>
        static string DownloadStringData(string uri)
        {
            string Ver = string.Empty;

            if (WithUri)
            {
                try
                {
                    using (WebClient wer = new WebClient())
                        Ver = wer.DownloadString(uri).Trim();
                }
                catch (WebException)
                {
                }
            }
            else
            {

                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        wc.Credentials = new NetworkCredential("ftpuser", FtpPwd, FtpDomain);
                        Ver = wc.DownloadString(uri);
                    }
                }
                catch (Exception)
                {
                }
            }
            return Ver;
        }
        public OnlineUpdate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by button1_Click when any mapped file is missing or older locally, or when no map
        /// could be downloaded.
        /// </summary>
        bool MustDownloadFileZip = false;
        /// <summary>
        /// Tells client_DownloadFileCompleted whether a completion is the first one, which starts
        /// the update zip, or a later one, which installs.
        /// </summary>
        bool DownloadingAutoUpdate = false;

        /// <summary>
        /// Drives the whole update and is called from AutoUpdate_Load. Both of the next two calls
        /// download the info file separately.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            LastVersion = GetLatestVersion();
            UpdateFileName = GetLatestFileName();
            // No readable version from the server means nothing is downloaded; RunAuoUpdate
            // installs whatever an earlier run left in AutoUpdatePath.
            if (string.IsNullOrEmpty(LastVersion))
            {
                RunAuoUpdate();
            }
            else
            {
                string currentVersion = GetLocalVersion();
                string autoUpdateVesion = GetLatesUpdateFileVersion();
                // Example: local 2.1.0 against server 2.1.0 counts as current, so the user is
                // asked whether to update again and No exits the application.
                if (currentVersion != null && new Version(currentVersion) >= new Version(LastVersion))
                {
                    bool YesUpdateAgain = System.Windows.Forms.DialogResult.Yes == MessageBox.Show(" نرم‌افزار قبلا به روزرسانی شده. آیا مایل به‌روزرسانی مجدد آن هستید؟", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                    if (!YesUpdateAgain)
                    {
                        Application.Exit();
                        return;
                    }
                }
                // shouldAskFirst is true, so the user is prompted unless an update file already
                // present is at least as new as LastVersion, which gives false, or none is
                // present, which gives true.
                bool YesDown = AskIfDownloadTheLatestVersion(currentVersion, LastVersion, autoUpdateVesion, true);
                // These folders hang off the working directory, whereas AutoUpdatePath hangs off
                // the startup folder; both name the same place only when the process runs in its
                // own folder.
                string eDir = Environment.CurrentDirectory;
                string eFileCont = DownloadStringData(latestDic);
                if (!Directory.Exists(eDir + @"\AutoUpdate"))
                    Directory.CreateDirectory(eDir + @"\AutoUpdate");
                if (!Directory.Exists(eDir + @"\AutoUpdate\Files"))
                    Directory.CreateDirectory(eDir + @"\AutoUpdate\Files");
                bool HasWebFile = eFileCont != "";
                // The server map replaces any local copy and is written even when empty, so the
                // file always exists afterwards.
                if (File.Exists(eDir + @"\AutoUpdate\dic.xml")) File.Delete(eDir + @"\AutoUpdate\dic.xml");
                File.WriteAllText(eDir + @"\AutoUpdate\dic.xml", eFileCont);
                if (HasWebFile)
                {
                    ReadTest = SerializeTest.DeSerialize(eDir + @"\AutoUpdate\dic.xml");
                    foreach (var item in ReadTest.Map_list)
                    {
                        string Pa = eDir + @"\" + item.Key;
                        // One missing or outdated file is enough: the whole Files.zip is fetched
                        // and the loop stops. Example: a map entry dated later than the local
                        // file's last write time triggers it.
                        if (!File.Exists(Pa)
                            || File.GetLastWriteTime(Pa) < item.Value)
                        {
                            MustDownloadFileZip = true;
                            break;
                        }
                    }
                }
                else MustDownloadFileZip = true;
                // download runs here on the UI thread and blocks until Files.zip is written, so it
                // is present before the update zip is fetched or RunAuoUpdate extracts it.
                if (MustDownloadFileZip)
                    download(UpdateAddress + "Files/Files.zip", AutoUpdatePath + @"\Files", "Files.zip");
                if (YesDown)
                {
                    // Runs on a BackgroundWorker; bg_RunWorkerCompleted then calls RunAuoUpdate if
                    // the transfer got past zero.
                    DownloadAsync(FilesUri + AutoUpdateZip, AutoUpdatePath, AutoUpdateZip);
                }
                else RunAuoUpdate();
            }
        }


        /// <summary>
        /// Unpacks Files.zip, then copies each file from the Files folder into the startup folder
        /// when it is absent there or its last write time is older. If the update zip exists, any
        /// old update executable is deleted first so the extracted copy is the one started; it is
        /// launched with the current program's enum name as argument and this process is killed. If
        /// launching throws, the method returns and the process stays alive.
        /// </summary>
        void RunAuoUpdate()
        {
            Lib.Zip.ExtrctFile(AutoUpdatePath + @"\Files\Files.zip", true);
            // CreateDirectory does nothing on an existing folder; it keeps GetFiles from throwing
            // when no Files folder was produced.
            Directory.CreateDirectory(AutoUpdatePath + @"\Files");
            string[] fs = Directory.GetFiles(AutoUpdatePath + @"\Files");
            foreach (var item in fs)
            {
                FileInfo fileInfo = new FileInfo(item);
                string dPath = Application.StartupPath + @"\" + fileInfo.Name;
                if (!File.Exists(dPath) || File.GetLastWriteTime(dPath) < File.GetLastWriteTime(item))
                {
                    File.Copy(item, dPath, true);
                }
            }
            string newExePath = AutoUpdatePath + AutoUpdateExe;
            if (File.Exists(AutoUpdatePath + AutoUpdateZip))
            {
                if (File.Exists(newExePath))
                    File.Delete(newExePath);
                Lib.Zip.ExtrctFile(AutoUpdatePath + AutoUpdateZip, true);
                try
                {
                    ProcessStartInfo autoUpdateInfo = new ProcessStartInfo(newExePath);
                    autoUpdateInfo.Arguments = Lib.Info.CurrentProgram.ToString();
                    autoUpdateInfo.UseShellExecute = true;
                    Process autoUpdateProccess = new Process();
                    autoUpdateProccess.StartInfo = autoUpdateInfo;
                    autoUpdateProccess.Start();
                }
                catch (Exception)
                {
                    return;
                }
                // Kill ends this process at once, without running OnClosing.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Decides whether to download the update zip. An empty LastUpdateVersion means yes; a
        /// local update file whose version is at least latestVersion means no, so that file is
        /// reused; otherwise the user is asked when shouldAskFirst is set. Example: local update
        /// file 2.0.0 and latest 2.1.0 lead to the prompt.
        /// </summary>
        private bool AskIfDownloadTheLatestVersion(string localVersion, string latestVersion, string LastUpdateVersion, bool shouldAskFirst)
        {
            if (LastUpdateVersion == "") return true;
            else if (new Version(LastUpdateVersion) >= new Version(latestVersion)) return false;
            if (!shouldAskFirst) return true;
            return (System.Windows.Forms.DialogResult.Yes ==
MessageBox.Show("نسخه جدید  (" + latestVersion + ") نرم افزار " + Lib.Info.CurrentProgramName + " در دسترس است. آیا مایل به دانلود آن هستید؟",
"سوال", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign));
        }

        /// <summary>
        /// Sends a HEAD request; GetResponse raises WebException on error status codes, so a
        /// missing file surfaces as an exception rather than as false.
        /// </summary>
        private bool FileExistsInWebServer(string uri)
        {
            WebRequest request = WebRequest.Create(uri);
            request.Method = "HEAD";

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Blocking download that returns true whenever DownloadFile does not throw; the target
        /// folder is created first because DownloadFile does not create it.
        /// </summary>
        bool DownloadLatestAssembly(string SouFileUri, string DesDirectoryPath, string DesFileName)
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            client.Credentials = new NetworkCredential(FtpUserName, FtpPwd, FtpDomain);
            if (!Directory.Exists(DesDirectoryPath))
                Directory.CreateDirectory(DesDirectoryPath);
            client.DownloadFile(new Uri(SouFileUri), DesDirectoryPath + @"\" + DesFileName);
            return true;
        }

        SerializeTest ReadTest = new SerializeTest();
        List<FileToDownload> Map_list = new List<FileToDownload>();


        private void AutoUpdate_Load(object sender, EventArgs e)
        {
            // Loading the form starts the update at once, since button1_Click is called directly
            // here.
            Text = "دانلود فایل به روزرسانی " + Lib.Info.CurrentProgramName;
            button1_Click(sender, e);
        }
        Thread thread;
        BackgroundWorker bg;

        /// <summary>
        /// Starts an asynchronous download from a short-lived thread and returns at once; the
        /// thread ends right after DownloadFileAsync is issued, and progress and completion arrive
        /// on the handlers below. Sets IsDownloding so that closing the form prompts first.
        /// </summary>
        private bool DownloadLatestAssemblyAsync(string SouFileUri, string DesDirectoryPath, string DesFileName)
        {
            if (SouFileUri == "https://mirror-downloads.example/programs/update/dic.xml")
                return false;

            IsDownloding = true;
            if (!Directory.Exists(DesDirectoryPath))
                    Directory.CreateDirectory(DesDirectoryPath);
            thread = new Thread(new ThreadStart(
                () =>
                {
                    WebClient wc = new WebClient();
                    wc.Credentials = new NetworkCredential(FtpUserName, FtpPwd, FtpDomain);
                    wc.DownloadProgressChanged += client_DownloadProgressChanged;
                    wc.DownloadFileCompleted += client_DownloadFileCompleted;

                    try
                    {
                    wc.DownloadFileAsync(new Uri(SouFileUri), DesDirectoryPath + @"\" + DesFileName);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }));
                thread.Start();
            Map_list.First(x => x.Key == DesFileName).HasDownload = true;
            return true;
        }
        /// <summary>
        /// Turns bytes into a percentage; TotalBytesToReceive is -1 when the size is unknown, and
        /// then nothing is shown. Example: 512 of 2048 bytes gives 25. Invoke moves the control
        /// updates onto the UI thread.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            double bytesIn = e.BytesReceived;
            double totalBytes = e.TotalBytesToReceive;
            if (totalBytes == -1)
                return;
            double percentage = bytesIn / totalBytes * 100;
            Invoke(new MethodInvoker(
                    () =>
                    {
                        label1.Text = "Downloaded " + e.BytesReceived + " of " + e.TotalBytesToReceive;
                        progressBar1.Value = (int)percentage;
                    }
                ));                
        }
        /// <summary>
        /// Acts only when the bar reached 100, so a short or failed transfer goes no further. The
        /// first completion starts the update zip download and sets DownloadingAutoUpdate; the next
        /// one installs through RunAuoUpdate.
        /// </summary>
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            string dir = Environment.CurrentDirectory;
            if(progressBar1.Value == 100)
            Invoke(new MethodInvoker(
                        () =>
                        {
                            progressBar1.Value = 0;
                            if(!DownloadingAutoUpdate)
                            {
                                DownloadLatestAssemblyAsync(FilesUri + @"/" + AutoUpdateZip, dir + @"\AutoUpdate", AutoUpdateZip);
                                DownloadingAutoUpdate = true;
                            }
                            else
                                RunAuoUpdate();
                        }
                    ));
        }        
        /// <summary>
        /// Runs download on a worker thread so the form stays responsive; the result is handled in
        /// bg_RunWorkerCompleted.
        /// </summary>
        void DownloadAsync(string SouFileUri, string DesDirectoryPath, string DesFileName)
        {
            bg = new BackgroundWorker();
            bg.DoWork += (a, b) =>
            {
                download(SouFileUri, DesDirectoryPath, DesFileName);
            };
            bg.ProgressChanged += bg_ProgressChanged;
            bg.RunWorkerCompleted += bg_RunWorkerCompleted;
            bg.RunWorkerAsync();
        }

        private void bg_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Invoke(new MethodInvoker(
                () =>
                {
                    progressBar1.Value = e.ProgressPercentage;
                }
                ));

        }

        private void bg_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // download resets the bar to 0 on any failure, so a zero value here means the transfer
            // failed and nothing is installed.
            if (progressBar1.Value > 0)
                Invoke(new MethodInvoker(
                        () =>
                        {
                            RunAuoUpdate();
                        }
                    ));
        }


        /// <summary>
        /// Downloads one file over FTP: a SIZE request gives the length, which becomes the bar's
        /// Maximum, and a RETR stream is copied in 100 KB chunks while the bar's Value follows the
        /// bytes written. Example: a 250000-byte file sets Maximum to 250000 and Value steps
        /// through 102400, 204800 and 250000. progressBar1.Invoke lets this run from the worker
        /// thread as well as from the UI thread.
        /// </summary>
        void download(string SouFileUri, string DesDirectoryPath, string DesFileName)
        {
            try
            {
                // Sources on the main update host use its credentials; all others use the mirror
                // credentials.
                bool HasUserAndPws = SouFileUri.ToLower().Contains("vendor-updates.example");
                NetworkCredential NC = new NetworkCredential(HasUserAndPws?FtpUserName: FtpChqUserName, HasUserAndPws?FtpPwd: FtpChqPwd, HasUserAndPws?FtpDomain: FtpChqDomain);

                WebRequest sizerequest = WebRequest.Create(SouFileUri);
                sizerequest.Credentials = NC;
                sizerequest.Method = "SIZE";
                int size;
                using (WebResponse sizeresponse = sizerequest.GetResponse())
                    size = (int)sizeresponse.ContentLength;
                progressBar1.Invoke(new MethodInvoker(
                    () => progressBar1.Maximum = size));

                WebRequest downloadrequest = WebRequest.Create(SouFileUri);
                downloadrequest.Credentials = NC;
                downloadrequest.Method = "RETR";
                using (Stream input = downloadrequest.GetResponse().GetResponseStream())
                {
                    using (Stream output = File.Create(DesDirectoryPath + @"\" + DesFileName))
                    {
                        // 100k
                        byte[] buffer = new byte[102400];
                        int bytesRead;
                        while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, bytesRead);
                            int pos = (int)output.Position;
                            progressBar1.Invoke(new MethodInvoker(
                            () => progressBar1.Value = pos));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Resetting to 0 is the failure signal that bg_RunWorkerCompleted checks; the
                // message is shown and the exception is not rethrown.
                progressBar1.Invoke(new MethodInvoker(
                    () => progressBar1.Value = 0));
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// While a transfer started by DownloadLatestAssemblyAsync is running, closing asks for
        /// confirmation: Yes blanks the program's Version.txt file and kills the process, No
        /// cancels the close. With no such transfer the form closes normally.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (IsDownloding)
                if (System.Windows.Forms.DialogResult.Yes == MessageBox.Show("آیا مایل به توقف دریافت فایل به روزرسانی دارید؟", "سوال", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, MessageBoxOptions.RightAlign))
                {
                    File.WriteAllText(Lib.Info.CurrentProgram.ToString() + "Version.txt", "");
                    Process.GetCurrentProcess().Kill();
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            base.OnClosing(e);
        }
    }

}
