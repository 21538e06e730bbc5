using System;
using System.Linq;
using System.Reflection;

namespace PandA.Plugins.Data
{
    /// <summary>
    /// 特定の<see cref="Type"/>に存在するプロパティを取得するためだけに使われる抽象実装クラスです。
    /// </summary>
    public abstract class ReflectionProxyBase
    {
        private Type _type;
        private readonly string _name;

        /// <summary>
        /// <see cref="ReflectionProxyBase"/>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="name"><see cref="Type"/>の名前を指定します。</param>
        protected ReflectionProxyBase(string name)
        {
            _name = name;
        }

        private Type Type
        {
            get
            {
                if (_type != null)
                {
                    return _type;
                }
                return _type = AppDomain.CurrentDomain.GetAssemblies().Select(asm => asm.GetType(_name)).First(type => type != null);
            }
        }

        private static object GetStaticPropertyValue(Type type, string name, BindingFlags bindingAttr)
        {
            return type.GetProperty(name, bindingAttr).GetValue(type, BindingFlags.Static, null, null, null);
        }

        /// <summary>
        /// 対象の<see cref="Type"/>のプロパティを取得します。
        /// </summary>
        /// <param name="name">対象の<see cref="Type"/>のプロパティの名前。</param>
        /// <param name="bindingAttr">対象の<see cref="Type"/>のプロパティの検索方法。指定しない場合は Static | NonPublic の値。</param>
        /// <returns>対象の<see cref="Type"/>のプロパティから取得した値。</returns>
        protected object GetValue(string name, BindingFlags bindingAttr = BindingFlags.NonPublic | BindingFlags.Static)
        {
            return GetStaticPropertyValue(Type, name, bindingAttr);
        }

        /// <summary>
        /// 対象の<see cref="Type"/>のプロパティを設定します。
        /// </summary>
        /// <param name="name">対象の<see cref="Type"/>のプロパティの名前。</param>
        /// <param name="value">対象の<see cref="Type"/>のプロパティに割り当てる値。</param>
        /// <param name="bindingAttr">対象の<see cref="Type"/>のプロパティの検索方法。指定しない場合は Static | NonPublic の値。</param>
        protected void SetValue(string name, object value, BindingFlags bindingAttr = BindingFlags.NonPublic | BindingFlags.Static)
        {
            Type.GetProperty(name, bindingAttr).SetValue(null, value);
        }
    }
}
