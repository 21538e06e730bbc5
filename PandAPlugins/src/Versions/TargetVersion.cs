namespace PandA.Plugins.Versions
{
    /// <summary>
    /// <see cref="RequireVersionAttribute"/>に指定する参照バージョン対象を表します。
    /// </summary>
    public enum TargetVersion
    {
        /// <summary>
        /// アプリケーション本体のバージョン。
        /// </summary>
        Assembly,
        
        /// <summary>
        /// プラグインのバージョン。
        /// </summary>
        Plugin
    }
}
