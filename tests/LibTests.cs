/*
 * Checks the Lib helpers Zip and Info with xunit facts. ZipTests sends a temporary file through
 * Zip.ZipFile and back through both overloads of Zip.ExtrctFile. InfoTests drives the static Info
 * settings; each fact runs on a new instance, whose fields record the settings first, and Dispose
 * writes them back after that fact.
 */
using System;
using System.IO;
using Lib;
using Xunit;

namespace Tests
{
    public class ZipTests
    {
        [Fact]
        public void ZipThenExtractBringsTheFileBackWhereAskedAndLeavesANonZipAlone()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string path = Path.Combine(dir, "data.txt");
            File.WriteAllText(path, "hello");

            Zip.ZipFile(path, true);
            // Removing the original means the text read back after extraction can only have come
            // out of the zip.
            File.Delete(path);

            // ExtrctFile returns the path of the file it extracted: dir/data.txt.zip gives
            // dir/data.txt, beside the zip.
            Assert.Equal(path, Zip.ExtrctFile(path + ".zip", true));
            Assert.Equal("hello", File.ReadAllText(path));
            // A path that is not a zip comes back unchanged, and nothing is extracted.
            Assert.Equal(path, Zip.ExtrctFile(path, true));
            string other = Directory.CreateDirectory(Path.Combine(dir, "other")).FullName;
            // The overload with a folder extracts there instead: the same zip gives
            // dir/other/data.txt.
            Assert.Equal(Path.Combine(other, "data.txt"), Zip.ExtrctFile(path + ".zip", other, true));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(other, "data.txt")));
            Directory.Delete(dir, true);
        }
    }

    // Info is static: each test restores what it changed.
    public class InfoTests : IDisposable
    {
        /// <summary>
        /// These initializers run when xunit builds the instance, before the fact, so they hold the
        /// values Dispose restores.
        /// </summary>
        readonly Info.Programs program = Info.CurrentProgram;
        readonly string dataLogicName = Info.DataLogicName, productName = Info.ProductName;
        readonly Info.EditionMode edition = Info.d, recentEdition = Info.RecentDongleEdition;

        public void Dispose()
        {
            Info.CurrentProgram = program;
            Info.DataLogicName = dataLogicName;
            Info.ProductName = productName;
            Info.d = edition;
            Info.RecentDongleEdition = recentEdition;
        }

        [Fact]
        public void AssigningAProgramSetsItsNamesAndKey()
        {
            // Setting CurrentProgram alone is expected to fill DataLogicName, CurProductName and
            // CurrentProgramKey.
            Info.CurrentProgram = Info.Programs.AccountingPro;

            Assert.Equal("AccountingPro", Info.DataLogicName);
            Assert.Equal("Avid", Info.CurProductName);
            Assert.Equal("AP", Info.CurrentProgramKey);
        }

        [Fact]
        public void DongleEditionIsRemappedPerProgramOnlyAboveDemo()
        {
            // The edition is set before the program. It reads Full under AccountingPro and Simple
            // again under Accounting, so the value set is kept and the mapping follows the current
            // program.
            Info.DongleEdition = Info.EditionMode.Simple;
            Info.CurrentProgram = Info.Programs.AccountingPro;
            Assert.Equal(Info.EditionMode.Full, Info.DongleEdition);
            Info.CurrentProgram = Info.Programs.Accounting;
            Assert.Equal(Info.EditionMode.Simple, Info.DongleEdition);

            Info.CurrentProgram = Info.Programs.AccountingPro;
            // Demo, Backup and OpenDemo are not mapped under AccountingPro.
            foreach (var low in new[] { Info.EditionMode.Demo, Info.EditionMode.Backup, Info.EditionMode.OpenDemo })
            {
                Info.DongleEdition = low;
                Assert.Equal(low, Info.DongleEdition);
            }
        }

        [Fact]
        public void EnableTiersRestOnTheRemappedEdition()
        {
            Info.CurrentProgram = Info.Programs.Accounting;
            Info.DongleEdition = Info.EditionMode.Demo;
            // EnableDemo and EnableSingle also depend on RecentDongleEdition: Demo enables them,
            // Simple does not.
            Info.RecentDongleEdition = Info.EditionMode.Demo;
            Assert.True(Info.EnableDemo && Info.EnableFull);
            Info.RecentDongleEdition = Info.EditionMode.Simple;
            Assert.False(Info.EnableDemo || Info.EnableSingle);

            // Professional under Accounting enables Single, Special and Professional but not Full.
            Info.DongleEdition = Info.EditionMode.Professional;
            Assert.True(Info.EnableSingle && Info.EnableSpecial && Info.EnableProfessional);
            Assert.False(Info.EnableFull);

            Info.CurrentProgram = Info.Programs.AccountingPro;
            // Simple under AccountingPro reads as Full, so EnableFull is true.
            Info.DongleEdition = Info.EditionMode.Simple;
            Assert.True(Info.EnableFull);
        }
    }
}
