/*
 * Gives plugins the host application's settings by reading static properties of a type found by
 * name through the reflection base class. Assignments turns each host item into an Assignment
 * value, and WebhookUrl reads a property with the default non-public static flags.
 */
using System.Collections.Generic;
using System.Reflection;

namespace PandA.Plugins.Data
{
    /// <summary>
    /// プラグインがプログラムの設定を取得するための<see langword="class"/>です。
    /// </summary>
    public class ConfigManager : ReflectionProxyBase
    {
        internal ConfigManager() : base("PandA.Config.ConfigManager")
        {

        }

        /// <summary>
        /// ユーザの課題一覧を取得します。
        /// </summary>
        /// <exception cref="TargetInvocationException">プロパティの取得中に例外が発生したときにスローされます。</exception>
        public IEnumerable<Assignment> Assignments
        {
            get
            {
                // The getter is an iterator, so this reflection call runs only when enumeration
                // starts, and any exception appears then rather than when the property is read.
                dynamic value = GetValue(nameof(Assignments), BindingFlags.NonPublic | BindingFlags.Static);
                foreach (var item in value)
                {
                    // Host items are bound dynamically, so they must have Submitted, Name,
                    // LectureName and DueTime members. Name becomes Title.
                    yield return new Assignment(submitted: item.Submitted, title: item.Name, lecture: item.LectureName, due: item.DueTime);
                }
            }
        }

        /// <summary>
        /// Webhookの通知を行うアドレスを取得します。
        /// </summary>
        /// <exception cref="TargetInvocationException">プロパティの取得中に例外が発生したときにスローされます。</exception>
        public string WebhookUrl => (dynamic)GetValue(nameof(WebhookUrl));
    }
}
