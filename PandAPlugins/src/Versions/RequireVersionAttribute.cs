/*
 * Describes a version condition that a plugin puts on a class or struct. It names which version is
 * compared (host assembly or plugin), the comparison, and the reference version. Several
 * conditions can be placed on one type, and subclasses inherit them. CheckVersion picks the
 * version that matches Target and compares it with the stored Version using the chosen operator.
 * ToString shows the same condition as text.
 */
using System;

namespace PandA.Plugins.Versions
{
    /// <summary>
    /// プラグインが特定のバージョンを要求するための<see langword="class" />です。
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class RequireVersionAttribute : Attribute
    {

        /// <summary>
        /// 必須バージョンを取得します。
        /// </summary>
        public Version Version { get; }

        /// <summary>
        /// 必須となるバージョンの対象を取得します。
        /// </summary>
        public TargetVersion Target { get; }

        /// <summary>
        /// プラグインが要求するバージョンの条件を取得します。
        /// </summary>
        public RequirementType Requirement { get; }

        /// <summary>
        /// <see cref="RequireVersionAttribute" />の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="target">必須となるバージョンの対象を指定します。</param>
        /// <param name="requirement">バージョンの必要条件を指定します。</param>
        /// <param name="version">必須バージョンを指定します。</param>
        public RequireVersionAttribute(TargetVersion target, RequirementType requirement, Version version)
        {
            Version = version;
            Target = target;
            Requirement = requirement;
        }

        /// <summary>
        /// <see cref="RequireVersionAttribute" />の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="target">必須となるバージョンの対象を指定します。</param>
        /// <param name="requirement">バージョンの必要条件を指定します。</param>
        /// <param name="version">必須バージョンを指定します。正しくないバージョン形式を指定した場合、<see cref="Version()"/>クラスで例外がスローされます。</param>
        public RequireVersionAttribute(TargetVersion target, RequirementType requirement, string version) : this(target, requirement, new Version(version))
        {

        }

        /// <summary>
        /// 条件に合ったバージョンかを確認します。
        /// </summary>
        /// <param name="assemblyVersion"><see cref="TargetVersion.Assembly"/>のバージョン。</param>
        /// <param name="pluginVersion"><see cref="TargetVersion.Plugin"/>のバージョン。</param>
        /// <returns>条件に合ったバージョンならtrue、違えばfalse。</returns>
        public bool CheckVersion(Version assemblyVersion, Version pluginVersion)
        {
            // Any Target other than Assembly, including a value outside the enum, checks the
            // plugin version. Example: Target Assembly, GreaterThanOrEqualTo 1.2 and assembly 1.3
            // gives true.
            return CheckVersion(Target == TargetVersion.Assembly ? assemblyVersion : pluginVersion);
        }

        private bool CheckVersion(Version version)
        {
            switch (Requirement)
            {
                // System.Version compares major, minor, build and revision in that order, and it
                // stores missing parts as -1. So a required 1.2 is not equal to an actual 1.2.0,
                // which compares greater.
                case RequirementType.EqualTo:
                    return (version == Version);
                case RequirementType.GreaterThan:
                    return (version > Version);
                case RequirementType.GreaterThanOrEqualTo:
                    return (version >= Version);
                case RequirementType.LessThan:
                    return (version < Version);
                case RequirementType.LessThanOrEqualTo:
                    return (version <= Version);
                // An undefined RequirementType value fails every check instead of passing.
                default:
                    return false;
            }
        }

        /// <summary>
        /// <see cref="RequireVersionAttribute" />を<see cref="string" />で表現します。
        /// </summary>
        /// <returns><see cref="RequireVersionAttribute" />を表す<see cref="string" />。</returns>
        public override string ToString()
        {
            // Target values outside the enum are shown as unknown.
            var target = (Target == TargetVersion.Assembly) ? "assembly" : (Target == TargetVersion.Plugin) ? "plugin" : "unknown";
            // An undefined requirement is shown as ~, which matches the false result that
            // CheckVersion gives for it.
            var requirement = (Requirement == RequirementType.EqualTo) ? "=" :
                (Requirement == RequirementType.GreaterThan) ? ">" :
                (Requirement == RequirementType.GreaterThanOrEqualTo) ? ">=" :
                (Requirement == RequirementType.LessThan) ? "<" :
                (Requirement == RequirementType.LessThanOrEqualTo) ? "<=" : "~";
            // Example: Target Plugin, GreaterThanOrEqualTo and version 2.0 give "plugin version >=
            // 2.0".
            return $"{target} version {requirement} {Version}";
        }
    }
}
