namespace PandA.Plugins.Data
{
    /// <summary>
    /// プラグインがアプリケーションのメタデータを取得するための<see langword="class"/>です。
    /// </summary>
    public static class AppDataProxy
    {
        /// <summary>
        /// アプリケーションの設定情報を取得します。
        /// </summary>
        public static ConfigManager Configuration { get; } = new ConfigManager();
    }
}
