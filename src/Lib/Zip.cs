using System;
using System.Linq;
using Ionic.Zip;
using System.Windows.Forms;
using System.IO;

namespace Lib
{
    public class Zip
    {
        /// <summary>
        /// Writes the archive beside the source as FilePath + ".zip", with the file stored at the
        /// archive root. An existing archive at that path is written over only when ReplaceTheFile is set.
        /// </summary>
        public static void ZipFile(string FilePath, bool ReplaceTheFile)
        {
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.AddFile(FilePath, "");
                if (ReplaceTheFile || !File.Exists(FilePath + ".zip"))
                    zip.Save(FilePath + ".zip");
            }
        }

        /// <summary>
        /// Returns FilePath unchanged when it is not a zip archive. Returns an empty string when
        /// the archive has no entries or space runs short. Otherwise it returns the archive's file
        /// name with ".zip" removed, in desPath.
        /// </summary>
        public static string ExtrctFile(string FilePath, string desPath, bool ReplaceTheFile)
        {
            if (!Ionic.Zip.ZipFile.IsZipFile(FilePath))
                return FilePath;
            using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(FilePath))
            {
                FileInfo fi = new FileInfo(FilePath);
                if (zip.Entries.Count > 0)
                {
                    // Free space is measured on the root drive of desPath, and it is compared with
                    // the uncompressed size of all the entries.
                    DriveInfo di = new DriveInfo(new DirectoryInfo(desPath).Root.Name);
                    if (di.AvailableFreeSpace < zip.Entries.Sum(x => x.UncompressedSize))
                    {
                        MessageBox.Show("فضای مورد نیاز برای باز کردن فایل zip شده در پارتیشن  " + di.Name.TrimEnd('\\') + "  وجود ندارد.", "اخطار", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 , MessageBoxOptions.RtlReading);
                        return "";
                    }

                    zip.ExtractAll(desPath, ReplaceTheFile ? ExtractExistingFileAction.OverwriteSilently : ExtractExistingFileAction.DoNotOverwrite);
                    // Replace removes every ".zip" in the file name, not just the extension. For
                    // example, "a.zip.bak.zip" becomes "a.bak".
                    return Path.Combine(desPath, fi.Name.Replace(".zip", ""));
                }
            }
            return "";
        }
        /// <summary>
        /// Extracts into the directory that contains the archive.
        /// </summary>
        public static string ExtrctFile(string FilePath, bool ReplaceTheFile)
        {
            FileInfo fi = new FileInfo(FilePath);
            return Lib.Zip.ExtrctFile(FilePath, fi.Directory.FullName, ReplaceTheFile);
        }
    }
}
