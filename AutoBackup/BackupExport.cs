/*
 * Waits for a server-side export to finish, then moves it into a client directory when the client
 * drive has room. The constructor does all the work: it polls for the export's .info marker,
 * compares the folder size from CalculateDirectorySize with FreeSpaceStorage, and copies the
 * marker and folder with CopyDirectory before deleting the server copies. A progress thread runs
 * during the transfer and is aborted in the finally block. When space is short, the server export
 * is deleted without being copied and an exception is raised.
 */
using log4net;
using System;
using System.IO;
using System.Threading;

namespace AutoBackup
{
    internal class BackupExport
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(BackupExport));

        /// <summary>
        /// CameraExport passes the export name as sourceName and the configured source name as
        /// backUpName, so the export folder ends up at ClientDirectory/exportName/SourceName, next
        /// to a matching SourceName.info file.
        /// </summary>
        public BackupExport(string serverDirectory, string clientDirectory, string sourceName, string backUpName)
        {
            string PathServer = PathDirectory(serverDirectory) + $"{sourceName}" + ".info";
            string PreparationClient = PathDirectory(clientDirectory) + $"{sourceName}";
            string PathClientTo = PathDirectory(clientDirectory) + $"{sourceName}" + Path.DirectorySeparatorChar + $"{backUpName}" + ".info";
            string LocationServer = PathDirectory(serverDirectory) + $"{sourceName}";
            string LocationClient = PathDirectory(clientDirectory) + $"{sourceName}" + Path.DirectorySeparatorChar + $"{backUpName}";
            Console.WriteLine("");
            Console.WriteLine("BACKUP RECORDING:");
            Console.Write("[*] Export Recording        : ");

            // The .info file is the signal that the server has finished writing. There is no
            // timeout, so the loop waits indefinitely, printing '+' once the export folder exists
            // and '.' before that.
            while (!File.Exists(PathServer))
            {
                if (Directory.Exists(LocationServer))
                {
                    Console.Write("+");
                }
                else
                {
                    Console.Write(".");
                }

                Thread.Sleep(TimeSpan.FromSeconds(8));
            }

            Console.WriteLine("");
            log.Info("Process export recording by BVMS Server [DONE]");

            //Calculate size data server
            long sizeServer = CalculateDirectorySize(LocationServer);

            //Calculate free space disk client
            string driveLetter = clientDirectory.Substring(0, 1);
            // Only the first character of clientDirectory is used as the drive. If the drive is
            // not ready this returns 0, which makes the size check below fail and discards the
            // export.
            long sizeClient = FreeSpaceStorage(driveLetter);

            Console.WriteLine("[*] Size of Data Export     : " + ConvertBytes(sizeServer));
            Console.WriteLine("[*] Size of Free Storage    : " + ConvertBytes(sizeClient));

            log.Info("Start file transfer to backup location [START]");
            Thread LoadingThread = new Thread(LoadingMessage);
            Console.Write("[*] Transfer Recording      : ");
            LoadingThread.Start();

            try
            {
                // The comparison is strict, so an export exactly equal to the free space is
                // treated as not fitting.
                if (sizeServer < sizeClient)
                {
                    Directory.CreateDirectory(PreparationClient);
                    // Copying runs before any deletion, so if a copy throws, the deletes are
                    // skipped and the server export remains.
                    File.Copy(PathServer, PathClientTo, true);
                    CopyDirectory(LocationServer, LocationClient);
                    File.Delete(PathServer);
                    Directory.Delete(LocationServer, true);
                    log.Info("Backup export recording [FINISHED]");
                }
                else
                {
                    File.Delete(PathServer);
                    Directory.Delete(LocationServer, true);
                    throw new Exception("Disk space is not enough for backup.");
                }
            }
            catch(Exception ex)
            {
                // Every failure, including the disk-space exception above, is rethrown with an "An
                // error occurred: " prefix and the original as inner exception, and Program prints
                // that message.
                throw new Exception("An error occurred: " + ex.Message, ex);
            }
            finally
            {
                LoadingThread.Abort();
            }
        }

        /// <summary>
        /// Recursively copies files and then subdirectories, overwriting existing destination files
        /// and creating missing directories on the way down.
        /// </summary>
        private void CopyDirectory(string sourceDir, string destDir)
        {
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            // Copy files
            string[] files = Directory.GetFiles(sourceDir);
            foreach (string file in files)
            {
                string destFile = Path.Combine(destDir, Path.GetFileName(file));
                File.Copy(file, destFile, true);
            }

            // Copy subdirectories
            string[] subdirectories = Directory.GetDirectories(sourceDir);
            foreach (string subdirectory in subdirectories)
            {
                string destSubdirectory = Path.Combine(destDir, Path.GetFileName(subdirectory));
                CopyDirectory(subdirectory, destSubdirectory);
            }
        }

        private static void LoadingMessage()
        {
            while (true)
            {
                Console.Write("+");
                Thread.Sleep(TimeSpan.FromSeconds(8));
            }
        }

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
        /// Sums file lengths recursively. A directory that denies access contributes only what was
        /// counted before the exception, and its parent keeps counting its other entries.
        /// </summary>
        static long CalculateDirectorySize(string directory)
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

                string[] subdirectories = Directory.GetDirectories(directory);
                foreach (string subdirectory in subdirectories)
                {
                    size += CalculateDirectorySize(subdirectory);
                }
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine("Access denied to directory: " + directory);
            }

            return size;
        }

        static long FreeSpaceStorage(string DriveLetter)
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
        /// Uses integer division, so values are truncated: 1536 bytes gives "1 KB", and anything
        /// under 1024 is shown in bytes.
        /// </summary>
        static string ConvertBytes(long bytes)
        {
            if (bytes >= 1024 && bytes < 1024 * 1024)
            {
                return $"{bytes / 1024} KB";
            }
            else if (bytes >= 1024 * 1024 && bytes < 1024 * 1024 * 1024)
            {
                return $"{bytes / (1024 * 1024)} MB";
            }
            else if (bytes >= 1024 * 1024 * 1024)
            {
                return $"{bytes / (1024 * 1024 * 1024)} GB";
            }
            else
            {
                return $"{bytes} bytes";
            }
        }
    }
}
