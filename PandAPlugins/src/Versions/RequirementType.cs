namespace PandA.Plugins.Versions
{
    /// <summary>
    /// プラグインが要求するバージョンの条件を指定します。
    /// </summary>
    public enum RequirementType
    {
        /// <summary>
        /// ちょうど必須バージョンになっていること。
        /// </summary>
        EqualTo,

        /// <summary>
        /// 必須バージョンより高いこと。
        /// </summary>
        GreaterThan,

        /// <summary>
        /// 必須バージョン以上であること。
        /// </summary>
        GreaterThanOrEqualTo,

        /// <summary>
        /// 必須バージョンより低いこと。
        /// </summary>
        LessThan,

        /// <summary>
        /// 必須バージョン以下であること。
        /// </summary>
        LessThanOrEqualTo
    }
}
