/*
 * Marker that ArbitraryMethod requires on both a class and its method before it invokes that
 * method remotely.
 */
using System;

namespace PandA.Net.Server
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    internal class RemoteAccessableAttribute : Attribute
    {
        #region constructor
        internal RemoteAccessableAttribute() { }
        #endregion
    }
}
