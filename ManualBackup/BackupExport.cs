/*
 * Waits for a server-side recording export to finish and moves it to the client backup folder. The
 * constructor does everything in order: it builds the paths, polls until the export's ".info" file
 * exists, and compares the export's size with the free space on the client drive. It then either
 * copies the ".info" file and folder tree and deletes the server copy, or deletes the server copy
 * and throws. A background thread prints progress marks during the transfer and is stopped in the
 * finally block.
 */
using log4net;
using System;
using System.IO;
using System.Threading;

namespace ManualBackup
{
    internal class BackupExport
    {
        public static readonly log4net.ILog log = LogManager.GetLogger(typeof(BackupExport));

        /// <summary>
        /// CameraExport passes the generated export name as sourceName and the configured source
        /// name as backUpName. The copy therefore lands in client\&lt;export name&gt;\&lt;source
        /// name&gt;, with a matching ".info" file beside it.
        /// </summary>
        public BackupExport(string serverDirectory, string clientDirectory, string sourceName, string backUpName)
        {
            string pathClientRecording = PathDirectory(clientDirectory) + sourceName;
            string sourceInfo = PathDirectory(serverDirectory) + sourceName + ".info";
            string destInfo = PathDirectory(clientDirectory) + sourceName + Path.DirectorySeparatorChar + backUpName + ".info";
            string sourceDirectory = PathDirectory(serverDirectory) + sourceName;
            string destDirectory = PathDirectory(clientDirectory) + sourceName + Path.DirectorySeparatorChar + backUpName;

            Console.WriteLine("");

            Console.WriteLine("BACKUP RECORDING:");
            Console.Write("[*] Export Recording        : ");
            // The ".info" file marks a finished export. The loop checks every 10 seconds with no
            // timeout, printing "+" once the export folder exists and "..." before that.
            while (!File.Exists(sourceInfo))
            {
                if (Directory.Exists(sourceDirectory))
                {
                    Console.Write("+");
                }
                else
                {
                    Console.Write("...");
                }

                Thread.Sleep(TimeSpan.FromSeconds(10));
            }
            Console.WriteLine("");

            log.Info("Process export recording by BVMS Server [DONE]");

            long SizeFolderTarget = CalculateDirectorySize(sourceDirectory);
            // Only the first character is used, so "E:\Backup" gives "E".
            string DriveLetter = clientDirectory.Substring(0, 1);
            long freeSpaceInBytes = FreeSpaceStorage(DriveLetter);

            Console.WriteLine("[*] Size of Data Export     : " + ConvertBytes(SizeFolderTarget));
            Console.WriteLine("[*] Size of Free Storage    : " + ConvertBytes(freeSpaceInBytes));

            log.Info("Start file transfer to backup location [START]");

            Thread dotThread = new Thread(LoadingMessage);

            Console.Write("[*] Transfer Recording      : ");
            dotThread.Start();
            try
            {
                // A drive that is not ready reports 0 free bytes, so this test fails and the
                // export is deleted.
                if (SizeFolderTarget < freeSpaceInBytes)
                {
                    // Must run before the ".info" copy, since destInfo sits inside this folder.
                    Directory.CreateDirectory(pathClientRecording);
                    File.Copy(sourceInfo, destInfo, true);
                    CopyDirectory(sourceDirectory, destDirectory);
                    File.Delete(sourceInfo);
                    Directory.Delete(sourceDirectory, true);
                    log.Info("Backup export recording [FINISHED]");
                }
                else
                {
                    File.Delete(sourceInfo);
                    Directory.Delete(sourceDirectory, true);
                    throw new Exception("Disk space is not enough for backup.");
                }
            }
            catch (Exception e)
            {
                // This also wraps the disk-space exception, whose message reaches the caller as
                // "An error occurred: Disk space is not enough for backup."
                throw new Exception("An error occurred: " + e.Message, e);
            }
            finally
            {
                dotThread.Abort();
            }
        }

        /// <summary>
        /// Overwrites existing files and creates folders as needed. Files already in the
        /// destination but not in the source are kept.
        /// </summary>
        private void CopyDirectory(string sourceDir, string destDir)
        {
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            string[] files = Directory.GetFiles(sourceDir);
            foreach (string file in files)
            {
                string destFile = Path.Combine(destDir, Path.GetFileName(file));
                File.Copy(file, destFile, true);
            }

            string[] subDirs = Directory.GetDirectories(sourceDir);
            foreach (string subDir in subDirs)
            {
                string destSubDir = Path.Combine(destDir, Path.GetFileName(subDir));
                CopyDirectory(subDir, destSubDir);
            }
        }
        /// <summary>
        /// Loops forever, printing "+" every 8 seconds. Only the Abort in the constructor's finally
        /// block ends it.
        /// </summary>
        private static void LoadingMessage()
        {
            for (; ; )
            {
                Console.Write("+");
                Thread.Sleep(TimeSpan.FromSeconds(8));
            }
        }

        /// <summary>
        /// Adds the separator only when it is missing, so "D:\Export" and "D:\Export\" both give
        /// "D:\Export\" and paths can be built by concatenation.
        /// </summary>
        private string PathDirectory(string pathDirectory)
        {
            if (pathDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return pathDirectory;
            }
            else
            {
                return pathDirectory + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// When listing is denied, it prints a message and returns what was summed so far for that
        /// directory, often 0. Other branches are still counted.
        /// </summary>
        private static long CalculateDirectorySize(string directory)
        {
            long size = 0;

            try
            {
                string[] files = Directory.GetFiles(directory);
                foreach (string file in files)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    size += fileInfo.Length;
                }

                string[] subDirectories = Directory.GetDirectories(directory);
                foreach (string subDirectory in subDirectories)
                {
                    size += CalculateDirectorySize(subDirectory);
                }
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine("Access denied to directory: " + directory);
            }

            return size;
        }

        private static long FreeSpaceStorage(string DriveLetter)
        {
            DriveInfo driveInfo = new DriveInfo(DriveLetter);

            if (driveInfo.IsReady)
            {
                return driveInfo.AvailableFreeSpace;
            }
            else
            {
                Console.WriteLine("Drive " + DriveLetter + " is not ready or accessible.");
                return 0;
            }
        }

        /// <summary>
        /// Integer division truncates the result: 1536 gives "1 KB", and 1023 gives "1023 bytes".
        /// </summary>
        private static string ConvertBytes(long bytes)
        {
            if (bytes >= 1024 && bytes < 1024 * 1024)
            {
                return string.Format("{0} KB", bytes / 1024);
            }
            else if (bytes >= 1024 * 1024 && bytes < 1024 * 1024 * 1024)
            {
                return string.Format("{0} MB", bytes / (1024 * 1024));
            }
            else if (bytes >= 1024 * 1024 * 1024)
            {
                return string.Format("{0} GB", bytes / (1024 * 1024 * 1024));
            }
            else
            {
                return string.Format("{0} bytes", bytes);
            }
        }
    }
}
