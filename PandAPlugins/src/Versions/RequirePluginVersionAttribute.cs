using System;

namespace PandA.Plugins.Versions
{
    /// <summary>
    /// プラグインを使用するプログラム側が使用するプラグインのバージョンを要求するための<see langword="class" />です。このクラスは継承できません。
    /// </summary>
    public sealed class RequirePluginVersionAttribute : RequireVersionAttribute
    {
        /// <summary>
        /// <see cref="RequirePluginVersionAttribute" />の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="requirement">バージョンの必要条件を指定します。</param>
        /// <param name="version">必須バージョンを指定します。</param>
        public RequirePluginVersionAttribute(RequirementType requirement, Version version) :
            base(TargetVersion.Plugin, requirement, version)
        {

        }

        /// <summary>
        /// <see cref="RequirePluginVersionAttribute" />の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="requirement">バージョンの必要条件を指定します。</param>
        /// <param name="version">必須バージョンを指定します。正しくないバージョン形式を指定した場合、<see cref="Version()"/>クラスで例外がスローされます。</param>
        public RequirePluginVersionAttribute(RequirementType requirement, string version) :
            base(TargetVersion.Plugin, requirement, version)
        {

        }
    }
}
