/*
 * Runs a parameterless static method named by a remote command and returns the UTF-8 bytes of its
 * ToString. A call passes three gates in order: ConfigManager.AcceptRemoteAccess must be on, and
 * both the class and the method must carry RemoteAccessableAttribute. Failing any of them gives
 * 403.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Text;
using PandA.Config;

namespace PandA.Net.Server.Command
{
    internal static class ArbitraryMethod
    {
        #region method
        internal static ResponseData Invoke(NameValueCollection? data)
        {
            // A null collection or command gives 400; only the class and method names are read.
            if (data is null) return new ResponseData { StatusCode = HttpStatusCode.BadRequest, Data = Encoding.UTF8.GetBytes("Invalid command data"), };
            string className = data.Get("class");
            string methodName = data.Get("method");
            return Invoke(className, methodName);
        }

        internal static ResponseData Invoke(CommandData data)
        {
            if (data is null) return new ResponseData { StatusCode = HttpStatusCode.BadRequest, Data = Encoding.UTF8.GetBytes("Invalid command data"), };
            string className = data.ClassName;
            string methodName = data.MethodName;
            return Invoke(className, methodName);
        }

        private static ResponseData Invoke(string className, string methodName)
        {
            if (!ConfigManager.AcceptRemoteAccess) return new ResponseData { StatusCode = HttpStatusCode.Forbidden, };
            try
            {
                // Type.GetType returns null for a name it cannot resolve, which makes the
                // attribute lookup on the next line throw into the catch below.
                Type type = Type.GetType(className);
                var typeAttribute = type.GetCustomAttribute<RemoteAccessableAttribute>();
                if (typeAttribute is null) return new ResponseData { StatusCode = HttpStatusCode.Forbidden, };
                // Matches only static methods, public or non-public, that take no parameters.
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, Type.DefaultBinder, new Type[] { }, new ParameterModifier[] { });
                var methodAttribute = method.GetCustomAttribute<RemoteAccessableAttribute>();
                if (methodAttribute is null) return new ResponseData { StatusCode = HttpStatusCode.Forbidden, };
                object? res = null;
                // The call runs through Kernel.RunOnMainForm, and res is read once that call
                // returns.
                Kernel.RunOnMainForm(delegate
                {
                    res = method.Invoke(null, new object[] { });
                });
                // A null result gives an empty body with status 200.
                return (ResponseData)Encoding.UTF8.GetBytes(res?.ToString() ?? string.Empty);
            }
            catch (Exception e)
            {
                // Any failure, from an unknown name to an exception raised by the method, becomes
                // 400 with the caught exception's message as the body.
                return new ResponseData { StatusCode = HttpStatusCode.BadRequest, Data = Encoding.UTF8.GetBytes(e.Message) };
            }
        }
        #endregion
    }
}
