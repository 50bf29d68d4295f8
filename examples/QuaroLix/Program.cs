// Example for 014's flash file-system images: QuaroLix <image> <command> [arguments]
using System;
using System.IO;
using System.Reflection;
using System.Text;
using BrarifenProxy;
using ElveRo.QuaroLix;

namespace QuaroLixExample
{
    public static class Program
    {
        const string Usage =
            "QuaroLix <image> <command> [arguments]\n" +
            "  format [sizeKiB [blockSize]]  format the image (a blank image is made first when it does not exist)\n" +
            "  add <fsDir> <hostFile>...     add host files into a folder (made when missing)\n" +
            "  extract <fsPath> <hostDir>    extract a file or folder to the host\n" +
            "  list [fsDir]                  list files and folders with sizes, and the space info\n" +
            "  mkdir <fsDir>                 make a folder\n" +
            "  rename <fsPath> <newName>     rename a file or folder\n" +
            "  remove <fsPath>               remove a file or folder\n" +
            "  backup <backupFile>           write a backup of all files and folders\n" +
            "  restore <backupFile>          restore the files and folders of a backup\n" +
            "  status [dump]                 show the file system status (and dump its tables)";

        const byte Access = (byte)(E_FS_ACCESS_TYPE.READ | E_FS_ACCESS_TYPE.WRITE);

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            // the STrace trace server (a stand-in here) runs inside this program
            Assembly.Load("STrace");
            try
            {
                return Run(args[0], args[1], args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error: " + e.Message + (e.InnerException != null ? " (" + e.InnerException.Message + ")" : ""));
                return 1;
            }
        }

        static int Run(string image, string command, string[] args)
        {
            CDirectoryTree tree = new CDirectoryTree();
            if (command == "format")
            {
                if (!File.Exists(image))
                {
                    MakeBlankImage(image, args.Length > 2 ? uint.Parse(args[2]) * 1024 : 512 * 1024, args.Length > 3 ? uint.Parse(args[3]) : 512);
                }
                try
                {
                    tree.Open(image);
                }
                catch (CError)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Console.WriteLine("No file system yet ({0})", e.Message);
                }
                tree.Format();
                Console.WriteLine("Formatted {0}, block size {1}", tree.SdSfFileName, tree.BlockSize);
                List(tree, "");
                return 0;
            }
            tree.Open(image);
            switch (command)
            {
                case "add":
                    for (int i = 3; i < args.Length; i++)
                    {
                        tree.Add(args[2], Path.GetFileName(args[i]), args[i], 0, Access, 0);
                        Console.WriteLine("Added {0}", Path.Combine(args[2], Path.GetFileName(args[i])).ToUpper());
                    }
                    tree.Save();
                    break;
                case "extract":
                    tree.Extract(Path.GetDirectoryName(args[2]), Path.GetFileName(args[2]), args[3], true);
                    Console.WriteLine("Extracted {0} to {1}", args[2], args[3]);
                    break;
                case "list":
                    List(tree, args.Length > 2 ? args[2] : "");
                    break;
                case "mkdir":
                    tree.MkDir(args[2], "", Access, 0);
                    tree.Save();
                    Console.WriteLine("Made {0}", args[2]);
                    break;
                case "rename":
                    ICFileInfo info = tree.Find(args[2]);
                    if (info == null)
                        throw new CError(string.Format("{0} not found", args[2]));
                    tree.Rename(args[2], args[3], info.FileAccess, info.FileGroup);
                    tree.Save();
                    Console.WriteLine("Renamed {0} to {1}", args[2], args[3]);
                    break;
                case "remove":
                    if (tree.Find(args[2]) == null)
                        throw new CError(string.Format("{0} not found", args[2]));
                    tree.Remove(args[2]);
                    tree.Save();
                    Console.WriteLine("Removed {0}", args[2]);
                    break;
                case "backup":
                    tree.Backup(args[2]);
                    Console.WriteLine("Backed up {0} entries to {1}", tree.Files.Count, args[2]);
                    break;
                case "restore":
                    tree.Restore(args[2]);
                    tree.Save();
                    Console.WriteLine("Restored {0}", args[2]);
                    break;
                case "status":
                    string report = tree.FsStatusReport();
                    Console.WriteLine("File system {0}: {1}", tree.SdSfFileName, tree.IsFsOkToUse ? "OK to use" : "LOCKED");
                    Console.WriteLine(report.Length > 0 ? report : "No errors");
                    PrintSpace(tree);
                    if (args.Length > 2 && args[2] == "dump")
                        tree.Dump(Console.Out);
                    break;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
            return 0;
        }

        static void List(CDirectoryTree tree, string dir)
        {
            ICFileInfoCollection items = tree.GetSubDirs(dir, SubDirScanType.SD_DIRS | SubDirScanType.SD_FILES | SubDirScanType.SD_RECURSE);
            if (items == null)
                throw new CError(string.Format("{0} is not a folder", dir));
            foreach (ICFileInfo item in items)
            {
                Console.WriteLine("{0} {1,-40} {2,8} {3,-3} {4}", item.IsFile ? "F" : "D", item.Pathname, item.IsFile ? item.FileSize.ToString() : "", item.FileAccessStr, item.GroupStr);
            }
            PrintSpace(tree);
        }

        static void PrintSpace(CDirectoryTree tree)
        {
            uint total, used, free;
            tree.SpaceInfo(out total, out used, out free);
            Console.WriteLine("Blocks of {0} bytes: {1} total, {2} used, {3} free", tree.BlockSize, total, used, free);
        }

        // A blank flash image as a device has it before its first format: all 0xFF, with the
        // file system header (pattern, geometry, signature) at the start.
        static void MakeBlankImage(string image, uint flashSize, uint blockSize)
        {
            const uint sectorSize = 0x10000;
            T_FS_HEADER_FORMAT hdr = new T_FS_HEADER_FORMAT();
            hdr.Pattern = Encoding.ASCII.GetBytes("File System for FLASH Version 1.30\r\nDefault Name is xFLASH:\r\n  \0");
            hdr.DeviceInfo.FlashSize = Utils.Swap_4(flashSize);
            hdr.DeviceInfo.SectorSize = Utils.Swap_4(sectorSize);
            hdr.DeviceInfo.NbrOfSectors = Utils.Swap_4(flashSize / sectorSize);
            hdr.DeviceInfo.NbrOfBlocks = Utils.Swap_4(flashSize / blockSize);
            hdr.DeviceInfo.BlockSize = Utils.Swap_4(blockSize);
            hdr.Valid1 = 0xBB11BB11;
            byte[] blank = new byte[flashSize];
            for (int i = 0; i < blank.Length; i++)
                blank[i] = 0xFF;
            using (BinaryWriter bw = new BinaryWriter(File.Create(image)))
            {
                bw.Write(blank);
                bw.Seek(0, SeekOrigin.Begin);
                T_FS_HEADER_FORMAT.ToBinaryWriterBlock(bw, hdr);
            }
            Console.WriteLine("Made blank image {0}: {1} bytes, {2} blocks of {3}", image, flashSize, flashSize / blockSize, blockSize);
        }
    }
}
