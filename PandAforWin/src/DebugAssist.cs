using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace PandA;

internal static class DebugAssist
{
    private static readonly StreamWriter writer;

    static DebugAssist()
    {
#if NET6_0_OR_GREATER
        writer = new("./log.txt", false, System.Text.Encoding.UTF8);
#else
        writer = new StreamWriter("./log.txt", false, System.Text.Encoding.UTF8);
#endif
    }

    internal static void Close() => writer.Close();

    internal static void DebugPrint(string s,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
    {
        writer.WriteLine($"[{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.ffffff}] {memberName} ({sourceLineNumber}): {s}");
        writer.Flush();
    }

    internal static void DebugPrint(string s, LogLevel level,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
        => DebugPrint($"[{level}] {s}", memberName, sourceFilePath, sourceLineNumber);

    [Conditional("DEBUG")]
    internal static void DebugPrint(this Exception e)
    {

    }

    [Conditional("DEBUG")]
    internal static void DebugPrint<T>(this T o,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
    {

    }
}
