using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ElveRo.QuaroLix;
using Xunit;

namespace ElveRo.Tests.Flash
{
    // 027 brings a namespace ElveRo.Utils; the flash file system's helper class is meant here
    using Utils = ElveRo.QuaroLix.Utils;

    public class DirectoryTreeTests : IDisposable
    {
        private const string Pattern = "File System for FLASH Version 1.30\r\nDefault Name is xFLASH:\r\n  \0";
        // 4 partitions of 584 blocks: partition 1 starts at block 584, the offset of the third file entry (512 + 2 * 36)
        private const uint FlashSize = 4 * 584 * 512, BlockSize = 512;
        private readonly string m_dir;

        public DirectoryTreeTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "flash-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private string HostFile(string name, int size, int seed)
        {
            byte[] data = new byte[size];
            new Random(seed).NextBytes(data);
            string path = Path.Combine(m_dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        // A blank image (all 0xFF, header at the start), opened and formatted as the example does.
        private CDirectoryTree FormattedImage(string image)
        {
            T_FS_HEADER_FORMAT hdr = new T_FS_HEADER_FORMAT();
            hdr.Pattern = Encoding.ASCII.GetBytes(Pattern);
            hdr.DeviceInfo.FlashSize = Utils.Swap_4(FlashSize);
            hdr.DeviceInfo.NbrOfBlocks = Utils.Swap_4(FlashSize / BlockSize);
            hdr.DeviceInfo.BlockSize = Utils.Swap_4(BlockSize);
            hdr.Valid1 = 0xBB11BB11;
            byte[] blank = new byte[FlashSize];
            for (int i = 0; i < blank.Length; i++)
                blank[i] = 0xFF;
            using (BinaryWriter bw = new BinaryWriter(File.Create(image)))
            {
                bw.Write(blank);
                bw.Seek(0, SeekOrigin.Begin);
                T_FS_HEADER_FORMAT.ToBinaryWriterBlock(bw, hdr);
            }
            CDirectoryTree tree = new CDirectoryTree();
            try
            {
                tree.Open(image);
            }
            catch (NullReferenceException)
            {
                // a blank image has no tables yet
            }
            tree.Format();
            return tree;
        }

        [Fact]
        public void FormatAddSaveReopenListAndExtractBackByteForByte()
        {
            string image = Path.Combine(m_dir, "flash.sd");
            string a = HostFile("a.bin", 3000, 1), b = HostFile("b.bin", 512, 2);
            CDirectoryTree tree = FormattedImage(image);
            tree.Add("WEBPAGES", "a.bin", a, 0, 3, 0);
            tree.Add("WEBPAGES\\SUB", "b.bin", b, 0, 3, 0);
            tree.Save();

            CDirectoryTree reopened = new CDirectoryTree();
            reopened.Open(image);
            Assert.True(reopened.IsFsOkToUse, reopened.FsStatusReport());
            Assert.Equal(string.Empty, reopened.FsStatusReport());
            Assert.Equal(5, reopened.GetSubDirs("", SubDirScanType.SD_DIRS | SubDirScanType.SD_FILES | SubDirScanType.SD_RECURSE).Count);
            string bPath = Path.Combine(Path.Combine("WEBPAGES", "SUB"), "B.BIN");
            Assert.Equal(3000u, reopened.Find(Path.Combine("WEBPAGES", "A.BIN")).FileSize);
            Assert.Equal(512u, reopened.Find(bPath).FileSize);
            uint total, used, free;
            reopened.SpaceInfo(out total, out used, out free);
            Assert.Equal(FlashSize / BlockSize, total);
            Assert.Equal(total - used, free);

            string dst = Path.Combine(m_dir, "out");
            reopened.Extract("", "WEBPAGES", dst, true);
            Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(Path.Combine(dst, "WEBPAGES", "A.BIN")));
            Assert.Equal(File.ReadAllBytes(b), File.ReadAllBytes(Path.Combine(dst, bPath)));
        }

        [Fact]
        public void RenameKeepsTheFolderAndRemoveFreesTheBlocks()
        {
            string image = Path.Combine(m_dir, "flash.sd");
            CDirectoryTree tree = FormattedImage(image);
            uint total, usedBefore, used, free;
            tree.SpaceInfo(out total, out usedBefore, out free);
            tree.Add("CONFIG", "a.bin", HostFile("a.bin", 1000, 3), 0, 3, 0);
            tree.Rename(Path.Combine("CONFIG", "A.BIN"), Path.Combine("CONFIG", "NEW.BIN"), 1, 0);
            tree.Save();

            CDirectoryTree reopened = new CDirectoryTree();
            reopened.Open(image);
            ICFileInfo renamed = reopened.Find(Path.Combine("CONFIG", "NEW.BIN"));
            Assert.NotNull(renamed);
            Assert.Equal(1000u, renamed.FileSize);
            Assert.Equal("R", renamed.FileAccessStr);
            reopened.Remove(renamed.Pathname);
            reopened.Save();
            reopened.Open(image);
            Assert.Null(reopened.Find(renamed.Pathname));
            reopened.SpaceInfo(out total, out used, out free);
            Assert.Equal(usedBefore, used);
            // the freed space fills to its last block: (free - 1) blocks of data and the end block take all that is free
            reopened.Add("CONFIG", "all.bin", HostFile("all.bin", (int)((free - 1) * BlockSize), 7), 0, 3, 0);
            reopened.SpaceInfo(out total, out used, out free);
            Assert.Equal(0u, free);
        }

        [Fact]
        public void RestoreBringsBackTheBackupsState()
        {
            string image = Path.Combine(m_dir, "flash.sd"), backup = Path.Combine(m_dir, "flash.backup");
            string a = HostFile("a.bin", 2000, 4);
            CDirectoryTree tree = FormattedImage(image);
            tree.Add("WEBPAGES", "a.bin", a, 0, 3, 0);
            tree.Save();
            tree.Backup(backup);
            tree.Remove(Path.Combine("WEBPAGES", "A.BIN"));
            tree.Add("WEBPAGES", "a.bin", HostFile("changed.bin", 10, 5), 0, 3, 0);
            tree.Save();

            tree.Restore(backup);
            tree.Save();
            CDirectoryTree reopened = new CDirectoryTree();
            reopened.Open(image);
            string dst = Path.Combine(m_dir, "out");
            reopened.Extract("WEBPAGES", "A.BIN", dst, false);
            Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(Path.Combine(dst, "A.BIN")));
        }

        [Fact]
        public void AddsAfterARemoveOnAReopenedImageGoOnIntoTheNextBlockOfEntries()
        {
            string image = Path.Combine(m_dir, "flash.sd");
            CDirectoryTree tree = FormattedImage(image);
            for (int i = 0; i < 3; i++)
                tree.Add("WEBPAGES", "f" + i + ".bin", HostFile("f" + i + ".bin", 100 + i, i), 0, 3, 0);
            tree.Remove(Path.Combine("WEBPAGES", "F0.BIN"));
            tree.Save();

            // a block of 512 bytes holds 14 entries: the two folders, three files (one removed) and 12 more don't fit
            tree = new CDirectoryTree();
            tree.Open(image);
            for (int i = 3; i < 15; i++)
                tree.Add("WEBPAGES", "f" + i + ".bin", HostFile("f" + i + ".bin", 100 + i, i), 0, 3, 0);
            tree.Save();

            CDirectoryTree reopened = new CDirectoryTree();
            reopened.Open(image);
            Assert.True(reopened.IsFsOkToUse, reopened.FsStatusReport());
            Assert.Equal(14, reopened.GetSubDirs("WEBPAGES", SubDirScanType.SD_FILES).Count);
            string dst = Path.Combine(m_dir, "out");
            reopened.Extract("", "WEBPAGES", dst, true);
            Assert.False(File.Exists(Path.Combine(dst, "WEBPAGES", "F0.BIN")));
            for (int i = 1; i < 15; i++)
                Assert.Equal(File.ReadAllBytes(Path.Combine(m_dir, "f" + i + ".bin")), File.ReadAllBytes(Path.Combine(dst, "WEBPAGES", "F" + i + ".BIN")));
        }

        [Fact]
        public void EofMarksBeyondTheFirstMarkBlockOutlastASecondSaveAndReopen()
        {
            string image = Path.Combine(m_dir, "flash.sd");
            CDirectoryTree tree = FormattedImage(image);
            // a mark block of 512 bytes holds 50 EOF marks and the link to the next block: a removed file's mark and
            // 99 files fill two blocks, the second on the removed file's freed blocks, whose old bytes are no marks
            tree.Add("LOGS", "big.bin", HostFile("big.bin", 32768, 99), 0, 3, 0);
            for (int i = 0; i < 99; i++)
            {
                if (i == 49)
                    tree.Remove(Path.Combine("LOGS", "BIG.BIN"));
                tree.Add("LOGS", "f" + i + ".bin", HostFile("f" + i + ".bin", 10 + i, i), 0, 3, 0);
            }
            tree.Save();
            tree = new CDirectoryTree();
            tree.Open(image);
            tree.Save();

            CDirectoryTree reopened = new CDirectoryTree();
            reopened.Open(image);
            Assert.Equal(string.Empty, reopened.FsStatusReport());
            for (int i = 0; i < 99; i++)
                Assert.Equal((uint)(10 + i), reopened.Find(Path.Combine("LOGS", "F" + i + ".BIN")).FileSize);
        }

        [Fact]
        public void CancelFromOnProgressStopsAnAddAndARestoreAndLeavesNoEntryBehind()
        {
            string image = Path.Combine(m_dir, "flash.sd"), backup = Path.Combine(m_dir, "flash.backup");
            CDirectoryTree tree = FormattedImage(image);
            tree.Add("WEBPAGES", "b.bin", HostFile("b.bin", 700, 7), 0, 3, 0);
            tree.Backup(backup);
            tree.Remove(Path.Combine("WEBPAGES", "B.BIN"));
            uint total, usedBefore, used, free;
            tree.SpaceInfo(out total, out usedBefore, out free);
            tree.OnProgress += (sender, e) => false;
            CError err = Assert.Throws<CError>(() => tree.Add("LOGS", "a.bin", HostFile("a.bin", 100, 6), 0, 3, 0));
            Assert.IsType<CUsrAbortException>(err.InnerException);
            Assert.Throws<CError>(() => tree.Restore(backup));
            // the folder the add made is listed; the files are gone with their blocks
            Assert.NotNull(tree.Find("LOGS"));
            tree.Save();
            CDirectoryTree reopened = new CDirectoryTree();
            reopened.Open(image);
            Assert.Null(reopened.Find(Path.Combine("LOGS", "A.BIN")));
            Assert.Null(reopened.Find(Path.Combine("WEBPAGES", "B.BIN")));
            reopened.SpaceInfo(out total, out used, out free);
            Assert.Equal(usedBefore, used);
        }

        [Fact]
        public void AnAddThatCannotWriteTheImageFails()
        {
            string image = Path.Combine(m_dir, "flash.sd");
            CDirectoryTree tree = FormattedImage(image);
            string a = HostFile("a.bin", 100, 8);
            // another program reads the image and lets no one write it
            using (new FileStream(image, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Throws<CError>(() => tree.Add("WEBPAGES", "a.bin", a, 0, 3, 0));
            }
            Assert.Null(tree.Find(Path.Combine("WEBPAGES", "A.BIN")));
        }

        [Fact]
        public void ARestoreThatCannotWriteTheImageFailsAtItsFirstFile()
        {
            string image = Path.Combine(m_dir, "flash.sd"), backup = Path.Combine(m_dir, "flash.backup");
            CDirectoryTree tree = FormattedImage(image);
            tree.Add("WEBPAGES", "a.bin", HostFile("a.bin", 2000, 9), 0, 3, 0);
            tree.Add("WEBPAGES", "b.bin", HostFile("b.bin", 700, 10), 0, 3, 0);
            tree.Backup(backup);
            using (new FileStream(image, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                CError err = Assert.Throws<CError>(() => tree.Restore(backup));
                Assert.Contains("Failed to copy the data", err.Message);
            }
        }

        [Fact]
        public void ARestoreFromABackupCutShortFailsAndListsWhatCameBack()
        {
            string backup = Path.Combine(m_dir, "flash.backup");
            CDirectoryTree tree = FormattedImage(Path.Combine(m_dir, "flash.sd"));
            tree.MkDir("LOGS", "", 3, 0);
            tree.Backup(backup);
            // the backup without its end mark
            byte[] bytes = File.ReadAllBytes(backup);
            Array.Resize(ref bytes, bytes.Length - 1);
            File.WriteAllBytes(backup, bytes);
            CDirectoryTree other = FormattedImage(Path.Combine(m_dir, "other.sd"));
            Assert.Throws<CError>(() => other.Restore(backup));
            Assert.NotNull(other.Find("LOGS"));
        }

        [Fact]
        public void AnImageThatCannotBeReadIsReportedAndNotExtracted()
        {
            string image = Path.Combine(m_dir, "flash.sd");
            CDirectoryTree tree = FormattedImage(image);
            tree.Add("WEBPAGES", "a.bin", HostFile("a.bin", 100, 11), 0, 3, 0);
            FileSys fs = new FileSys();
            SdSfError err;
            Assert.True(fs.Open(image, out err));
            fs.readEntryDef();
            // another program holds the image and lets no one read it
            using (new FileStream(image, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Contains("CANNOT FIX", string.Join("\n", fs.checkHeaders(true).ToArray()));
                Assert.False(fs.IsFsOkToUse);
                Assert.Throws<CError>(() => tree.Extract("WEBPAGES", "A.BIN", Path.Combine(m_dir, "out"), false));
            }
        }

        [Fact]
        public void AnImageWithABadHeaderIsRefused()
        {
            string image = Path.Combine(m_dir, "flash.sd");
            FormattedImage(image);
            using (FileStream fs = File.OpenWrite(image))
            {
                // the valid header is the last quarter's: break its signature
                fs.Seek(3 * FlashSize / 4 + T_FS_HEADER_FORMAT.GetStructSize() - 4, SeekOrigin.Begin);
                fs.Write(new byte[4], 0, 4);
            }
            CError err = Assert.Throws<CError>(() => new CDirectoryTree().Open(image));
            Assert.Equal("Cannot find a valid header in " + image, err.InnerException.Message);
        }

        [Fact]
        public void ADamagedSpareHeaderLocksTheFileSystem()
        {
            string image = Path.Combine(m_dir, "flash.sd");
            FormattedImage(image);
            using (FileStream fs = File.OpenWrite(image))
            {
                fs.Seek(FlashSize / 4, SeekOrigin.Begin);
                fs.Write(new byte[] { (byte)'X' }, 0, 1);
            }
            CDirectoryTree tree = new CDirectoryTree(true);
            tree.Open(image);
            Assert.False(tree.IsFsOkToUse);
            Assert.Contains("Partition 1 pattern not correct", tree.FsStatusReport());
        }

        // The example program (beside the tests) run in the scratch folder as its users run it; its exit code.
        private int RunExample(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuaroLix.exe");
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                WorkingDirectory = m_dir,
                RedirectStandardOutput = true,
            };
            using (Process p = Process.Start(psi))
            {
                p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(60000))
                {
                    p.Kill();
                    throw new TimeoutException("QuaroLix " + string.Join(" ", args) + " did not end");
                }
                return p.ExitCode;
            }
        }

        [Fact]
        public void ATraceLineOfAnOperationReachesTheProgramsTraceOutput()
        {
            // the program loads the STrace stand-in, which CBrariFen takes as its tracer; the program's trace output
            // (its App.config) is QuaroLix.trace.log in the working folder
            Assert.Equal(0, RunExample("flash.sd", "format"));
            Assert.Equal(0, RunExample("flash.sd", "mkdir", "LOGS"));
            string[] lines = File.ReadAllLines(Path.Combine(m_dir, "QuaroLix.trace.log"));
            Assert.Contains(lines, l => Regex.IsMatch(l, @"^\d\d:\d\d:\d\d\.\d{3} TRC: CDirectoryTree:MkDir LOGS$"));
        }
    }
}
