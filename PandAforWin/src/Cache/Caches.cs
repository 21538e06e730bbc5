/*
 * Stores the cached files for one key in its own subfolder. A file is kept either as a plain copy
 * under its own name or encrypted under the SHA-256 hex of that name, depending on
 * ConfigManager.EncryptCache at write time. Each stored file's last-write time is set to the
 * caller's modified time, and that time is the freshness test. Reads look for the plain file first
 * and fall back to the encrypted one, and while ConfigManager.CacheEnabled is off every operation
 * becomes a no-op or a miss.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PandA.Config;
using PandA.Utils;

namespace PandA.Cache
{
    internal sealed class Caches
    {
        #region field
        private readonly string dir;
        /// <summary>
        /// Shared by all instances, so GetFullPath locks it while hashing.
        /// </summary>
        private static readonly SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();
        private static readonly RijndaelEncrypter rijndael = new RijndaelEncrypter();
        #endregion

        #region constructor
        internal Caches(string key)
        {
            dir = Path.Combine(CacheManager.CacheDir, key);
            _ = Directory.CreateDirectory(dir);
        }
        #endregion

        #region method
        /// <summary>
        /// With encrypt false the name is used as is and may contain subfolders; with encrypt true
        /// it becomes a flat 64-character hex name.
        /// </summary>
        private string GetFullPath(string filename, bool encrypt)
        {
            if (encrypt == false) return Path.Combine(dir, filename);
            else
            {
                byte[] sourceBytes = Encoding.UTF8.GetBytes(filename);
                string hashed;
                lock (sha256)
                    hashed = string.Join(string.Empty, sha256.ComputeHash(sourceBytes).Select(b => b.ToString("x2")));
                return Path.Combine(dir, hashed);
            }
        }

        internal bool Contains(string filename)
            => ConfigManager.CacheEnabled && (File.Exists(GetFullPath(filename, false)) || File.Exists(GetFullPath(filename, true)));

        internal bool Contains(string filename, DateTime modified)
        {
            if (!ConfigManager.CacheEnabled)
                return false;
            var cacheModified = GetModified(filename);
            // Example: an entry stamped 10:00 against a source modified at 09:30 gives true; a
            // source modified at 10:05 gives false, so the caller rewrites.
            return cacheModified != null && cacheModified >= modified;
        }

        internal DateTime? GetModified(string filename) => GetModified(filename, false);
        /// <summary>
        /// Tries the plain path, then the hashed one. When neither exists, File.GetLastWriteTimeUtc
        /// returns a very early sentinel time rather than throwing, so the result is non-null but
        /// older than any real timestamp.
        /// </summary>
        private DateTime? GetModified(string filename, bool encrypt)
        {
            if (!ConfigManager.CacheEnabled)
                return null;
            string path = GetFullPath(filename, encrypt);
            if (!File.Exists(path) && encrypt == false)
                return GetModified(filename, true);
            return File.GetLastWriteTimeUtc(path);
        }

        internal void AddFile(string filename, byte[] data, DateTime modified, bool forceWrite = false)
        {
            if (!ConfigManager.CacheEnabled)
                return;
            // Skips the write when the cached copy is already at least as new as modified, unless
            // forceWrite is set.
            if (!forceWrite && Contains(filename, modified))
                return;
            CacheManager.EnsureDirectoryExists(CacheManager.CacheDir);
            string fullpath = GetFullPath(filename, ConfigManager.EncryptCache);
            // Needed because a plain name may include subfolders below dir.
            _ = Directory.CreateDirectory(Path.GetDirectoryName(fullpath));
            if (ConfigManager.EncryptCache)
                rijndael.EncryptBytes(data, fullpath);
            else
                using (var fs = new FileStream(fullpath, FileMode.Create, FileAccess.Write, FileShare.None))
                    fs.Write(data, 0, data.Length);
            // Stamping with the source time, not the write time, is what later lets
            // Contains(filename, modified) judge freshness.
            File.SetLastWriteTimeUtc(fullpath, modified);
        }

        internal void AddFile(string filename, string sourcePath, DateTime modified, bool forceWrite = false)
        {
            if (!ConfigManager.CacheEnabled)
                return;
            if (!forceWrite && Contains(filename, modified))
                return;
            CacheManager.EnsureDirectoryExists(CacheManager.CacheDir);
            string destPath = GetFullPath(filename, ConfigManager.EncryptCache);
            _ = Directory.CreateDirectory(Path.GetDirectoryName(destPath));
            if (ConfigManager.EncryptCache)
                rijndael.EncryptFile(sourcePath, destPath);
            else
                File.Copy(sourcePath, destPath, true);
            File.SetLastWriteTimeUtc(destPath, modified);
        }

        internal async Task AddFileAsync(string filename, byte[] data, DateTime modified, CancellationToken cancellationToken, bool forceWrite = false)
        {
            if (!ConfigManager.CacheEnabled)
                return;
            if (!forceWrite && Contains(filename, modified))
                return;
            CacheManager.EnsureDirectoryExists(CacheManager.CacheDir);
            string fullpath = GetFullPath(filename, ConfigManager.EncryptCache);
            _ = Directory.CreateDirectory(Path.GetDirectoryName(fullpath));
            if (ConfigManager.EncryptCache)
                await rijndael.EncryptBytesAsync(data, fullpath);
            else
            {
                try
                {
                    using (var fs = new FileStream(fullpath, FileMode.Create, FileAccess.Write, FileShare.None))
                        await fs.WriteAsync(data, 0, data.Length, cancellationToken);
                }
                catch (OperationCanceledException) { }
                // A cancelled write may leave a partial file, so it is deleted and no timestamp is
                // set.
                if (cancellationToken.IsCancellationRequested)
                {
                    File.Delete(fullpath); return;
                }
            }
            File.SetLastWriteTimeUtc(fullpath, modified);
        }

        internal async Task AddFileAsync(string filename, string sourcePath, DateTime modified, bool forceWrite = false)
            => await Task.Run(() => AddFile(filename, sourcePath, modified, forceWrite));

        internal bool GetFile(string filename, string destination, DateTime modified)
        {
            if (!ConfigManager.CacheEnabled)
                return false;
            if (!Contains(filename, modified))
                return false;
            // If both forms exist, the plain copy wins.
            string fullpath = GetFullPath(filename, false);
            _ = Directory.CreateDirectory(Path.GetDirectoryName(destination));
            try
            {
                if (File.Exists(fullpath))
                    File.Copy(fullpath, destination, true);
                else
                {
                    fullpath = GetFullPath(filename, true);
                    // Decryption errors, like copy errors, make GetFile return false.
                    rijndael.DecryptFile(fullpath, destination);
                }
            }
            catch (Exception) { return false; }
            return true;
        }

        internal string AddUniqueNumber(string basepath)
        {
            // Example: if "a.pdf" exists, it tries "a (1).pdf", then "a (2).pdf", until a name is
            // free; a free base path is returned unchanged.
            if (!File.Exists(basepath)) return basepath;
            string path;
            int i = 0;
            string dir = Path.GetDirectoryName(basepath), fileName = Path.GetFileNameWithoutExtension(basepath), extension = Path.GetExtension(basepath);
            do { path = Path.Combine(dir, $"{fileName} ({++i}){extension}"); } while (File.Exists(path));
            return path;
        }

        internal bool CopyToTemp(string filename, DateTime modified, out string tempFilePath)
        {
            // The temp path is set even when the method returns false because the entry is missing
            // or stale.
            tempFilePath = AddUniqueNumber(Path.Combine(CacheManager.TempDir, filename));
            return GetFile(filename, tempFilePath, modified);
        }

        internal void Delete() => Directory.Delete(dir, true);

        internal long CalcCacheSize()
        {
            DirectoryInfo info = new DirectoryInfo(dir);
            // Counts every file below the subfolder, plain and encrypted alike.
            return info.EnumerateFiles("*", SearchOption.AllDirectories).Select(fi => fi.Length).Sum();
        }
        #endregion
    }
}
