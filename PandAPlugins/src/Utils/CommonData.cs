/*
 * Gives plugins a shared folder path under the current user's roaming application data folder. The
 * path is rebuilt on every read.
 */
using System;
using System.IO;

namespace PandA.Plugins.Utils
{
    /// <summary>
    /// プラグイン間で共通する情報を取得する<see langword="class" />です。
    /// </summary>
    public static class CommonData
    {
        /// <summary>
        /// プラグインの一時ファイル保存ディレクトリのパスを取得します。
        /// </summary>
        public static string PluginConfigDirectoryName
        {
            get
            {
                // Only the path string is built here. The folder is not created, so callers must
                // create it before writing files into it.
                return Path.Combine
                (
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "PandAforWin",
                    "Plugins"
                );
            }
        }
    }
}
