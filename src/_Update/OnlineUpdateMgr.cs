/*
 * Builds the files the updater downloads: a dic.xml map, a version file, and copies of the mapped
 * libraries in the AutoUpdate Files folder. The first button collects .dll files from a source
 * folder that are absent by name from a build output folder, records each name with its last write
 * time, and serializes the map with SerializeTest. The second button opens OnlineUpdate to try the
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace _Update
{
    public partial class OnlineUpdateMgr : Form
    {
        public OnlineUpdateMgr()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            var Extensions = "*.dll";
            var Sou_Folder = @"D:\Teltevel\Setup\QSetup\Obnevex\Files";
            var Ex_Folder = @"D:\Teltevel\Project96\Start\bin\Debug\Crypto";
            IEnumerable<String> files =
                        from file in Directory.GetFiles(Sou_Folder)
                        where Extensions == "*" + (Path.GetExtension(file)).ToLower()
                        select file;
            IEnumerable<String> ExFs = from file in Directory.GetFiles(Ex_Folder)
                                       where Extensions == "*" + (Path.GetExtension(file)).ToLower()
                                       select new FileInfo(file).Name;
            Dictionary<string, DateTime> Map_list = new Dictionary<string, DateTime>();
            //Create XML File
            foreach (var item in from x in files where !ExFs.Contains(new FileInfo(x).Name) select x)
            {
                FileInfo fileInfo = new FileInfo(item);
                Map_list.Add(fileInfo.Name, fileInfo.LastWriteTime);
                // Overwrites earlier copies; the Files folder under AutoUpdatePath must already
                // exist or File.Copy throws.
                File.Copy(fileInfo.FullName, OnlineUpdate.AutoUpdatePath + @"\Files\" + fileInfo.Name, true);
            }
            SerializeTest ST = new SerializeTest();
            ST.Map_list = Map_list;
            SerializeTest.Serialize(OnlineUpdate.AutoUpdatePath + "dic.xml", ST);            
            MessageBox.Show("فايل" + " dic.xml" + " ايجاد شد.");
            // The version written out is that of Start.exe in the build output folder; ProductName
            // is this application's product name.
            var ExU = System.Diagnostics.FileVersionInfo.GetVersionInfo(Ex_Folder + @"\Start.exe").FileVersion;            
            if (File.Exists(OnlineUpdate.AutoUpdatePath + ProductName + @"Version.html"))
                File.Delete(OnlineUpdate.AutoUpdatePath + ProductName + @"Version.html");
            File.WriteAllText(OnlineUpdate.AutoUpdatePath + ProductName + @"Version.html", ExU);
            MessageBox.Show("فايل" + " "+ProductName + @"Version.html" + " ايجاد شد.");
        }

        private void button2_Click(object sender, EventArgs e)
        {
            new OnlineUpdate().ShowDialog();
        }

        private void OnlineUpdateMgr_Load(object sender, EventArgs e)
        {

        }
    }
}
