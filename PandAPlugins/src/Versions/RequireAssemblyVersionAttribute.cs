using System;

namespace PandA.Plugins.Versions
{
    /// <summary>
    /// プラグインが使用するアセンブリのバージョンを要求するための<see langword="class" />です。このクラスは継承できません。
    /// </summary>
    public sealed class RequireAssemblyVersionAttribute : RequireVersionAttribute
    {
        /// <summary>
        /// <see cref="RequireAssemblyVersionAttribute" />の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="requirement">バージョンの必要条件を指定します。</param>
        /// <param name="version">必須バージョンを指定します。</param>
        public RequireAssemblyVersionAttribute(RequirementType requirement, Version version) :
            base(TargetVersion.Assembly, requirement, version)
        {

        }

        /// <summary>
        /// <see cref="RequireAssemblyVersionAttribute" />の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="requirement">バージョンの必要条件を指定します。</param>
        /// <param name="version">必須バージョンを指定します。正しくないバージョン形式を指定した場合、<see cref="Version()"/>クラスで例外がスローされます。</param>
        public RequireAssemblyVersionAttribute(RequirementType requirement, string version) :
            base(TargetVersion.Assembly, requirement, version)
        {

        }
    }
}
