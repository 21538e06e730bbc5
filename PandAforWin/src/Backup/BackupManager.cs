/*
 * Keeps encrypted copies of registered files in a hidden ".backup" folder under the application
 * data directory. Files join through Add, which backs them up at once, and a 30-second auto-reset
 * timer re-runs the backup for every registered file. Each backup is named by the SHA-256 hex of
 * the source path and stamped with the source's last-write time, so a copy is rewritten only when
 * the source is newer. Recover decrypts a backup back over its source path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using PandA.Utils;

namespace PandA.Backup
{
    internal static class BackupManager
    {
        #region field
        private static readonly string baseDir;
        private static readonly string BackupDir;
        private static readonly SHA256CryptoServiceProvider sha256;
        private static readonly BackupEncrypter rijndael;
        private static readonly Timer timer;
        /// <summary>
        /// Maps each source path to its backup path; callers and the timer thread share it, so
        /// every access holds its lock.
        /// </summary>
        private static readonly Dictionary<string, string> files;

        internal class BackupDate
        {
            /// <summary>
            /// Returns the backup's last-write time, which Execute sets equal to the source's time
            /// at copy; null when no backup exists.
            /// </summary>
            internal DateTime? this[string filename]
            {
                get
                {
                    string backupFilename = GetBackupFileName(filename);
                    if (!File.Exists(backupFilename)) return null;
                    return File.GetLastWriteTimeUtc(backupFilename);
                }
            }
        }

        internal static BackupDate LastBackupDate { get; }
        #endregion

        #region constructor
        static BackupManager()
        {
            baseDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Kernel.ExeName);
            BackupDir = Path.Combine(baseDir, ".backup");
            sha256 = new SHA256CryptoServiceProvider();
            rijndael = new BackupEncrypter();
            files = new Dictionary<string, string>();
            LastBackupDate = new BackupDate();
            // Starts on first use of the class and raises Execute every 30 seconds until the
            // process ends.
            timer = new Timer { AutoReset = true, Interval = 30000, Enabled = true };
            timer.Elapsed += Execute;
            if (Directory.Exists(BackupDir)) return;
            Directory.CreateDirectory(BackupDir).Attributes |= FileAttributes.Hidden | FileAttributes.Directory;
        }
        #endregion

        #region method
        internal static void Add(string filename)
        {
            string backupFilename = GetBackupFileName(filename);
            lock (files) files[filename] = backupFilename;
            // The returned task is not awaited, so Add returns before encryption finishes.
            Execute(filename, backupFilename);
        }

        internal static void Remove(string filename)
        {
            lock (files) _ = files.Remove(filename);
            File.Delete(GetBackupFileName(filename));
        }

        private static void Execute(object sender, ElapsedEventArgs e)
        {
            List<(string, string)> items;
            // Copies the pairs while holding the lock, so the backups themselves run without it.
            lock (files) items = files.Items().ToList();
            foreach (var (source, destination) in items)
                _ = Execute(source, destination);
        }

        private async static Task Execute(string source, string destination)
        {
            // Any failure, such as a locked or missing source, is swallowed; because the stamp is
            // then not set, the next tick tries again.
            try
            {
                var writeTime = File.GetLastWriteTimeUtc(source);
                // A missing backup reports a very early sentinel time, so the first run always
                // copies.
                if (File.GetLastWriteTimeUtc(destination) >= writeTime) return;
                DebugAssist.DebugPrint($"Backup {source} to {destination}.");
                await rijndael.EncryptFileAsync(source, destination);
                // Stamping with the source time keeps the comparison above valid; the encryption
                // time would make it meaningless.
                File.SetLastWriteTimeUtc(destination, writeTime);
            }
            catch (Exception) { }
        }

        private static string GetBackupFileName(string filename)
        {
            byte[] sourceBytes = Encoding.UTF8.GetBytes(filename);
            // The 32 hash bytes become 64 lowercase hex characters, so a path of any length maps
            // to a fixed-length file name.
            string hashed = string.Join(string.Empty, sha256.ComputeHash(sourceBytes).Select(b => b.ToString("x2")));
            return Path.Combine(BackupDir, hashed);
        }

        internal static bool Contains(string filename) => File.Exists(GetBackupFileName(filename));

        internal static bool Recover(string filename)
        {
            string backupFilename = GetBackupFileName(filename);
            if (!File.Exists(backupFilename))
                return false;
            DebugAssist.DebugPrint($"Recovering {filename} from {backupFilename}", LogLevel.Warning);
            try
            {
                // Overwrites the original file; any decryption failure yields false instead of
                // throwing.
                rijndael.DecryptFile(backupFilename, filename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
