/*
 * Owns the hidden ".cache" and ".temp" folders under the application data directory. It hands out
 * one Caches instance per key, each a subfolder of the cache folder, and memoizes them in
 * createdCaches until Delete clears them along with the folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PandA.Cache
{
    internal static class CacheManager
    {
        #region field
        private static readonly string baseDir;
        internal static readonly string CacheDir, TempDir;
        private static readonly Dictionary<string, Caches> createdCaches;
        #endregion

        #region constructor
        static CacheManager()
        {
            baseDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Kernel.ExeName);
            CacheDir = Path.Combine(baseDir, ".cache");
            TempDir = Path.Combine(baseDir, ".temp");
            createdCaches = new Dictionary<string, Caches>();
            EnsureDirectoryExists(CacheDir);
            EnsureDirectoryExists(TempDir);
        }
        #endregion

        #region method
        internal static void EnsureDirectoryExists(string dirname)
        {
            if (Directory.Exists(dirname))
                return;
            // The hidden attribute is applied only when the folder is newly created.
            _ = Directory.CreateDirectory(dirname).Attributes |= FileAttributes.Hidden | FileAttributes.Directory;
        }

        internal static Caches GetCaches(string key)
        {
            // Recreates the cache folder first, in case Delete removed it.
            EnsureDirectoryExists(CacheDir);
            if (createdCaches.TryGetValue(key, out var cache)) return cache;
            else return createdCaches[key] = new Caches(key);
        }

        internal static void Delete()
        {
            // Clearing the map forces later GetCaches calls to build fresh instances, whose
            // constructors recreate their subfolders.
            createdCaches.Clear();
            Directory.Delete(CacheDir, true);
        }

        internal static void DeleteTemp() => Directory.Delete(TempDir, true);

        internal static long CalcCacheSize()
        {
            EnsureDirectoryExists(CacheDir);
            DirectoryInfo info = new DirectoryInfo(CacheDir);
            // Sums the sizes of every subfolder, registering a Caches instance for each folder
            // name along the way.
            return info.EnumerateDirectories().Select(d => GetCaches(d.Name).CalcCacheSize()).Sum();
        }
        #endregion
    }
}
