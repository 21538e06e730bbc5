using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PandA;

internal sealed class CsvWriter : IDisposable
{
    private readonly StreamWriter writer;
    private bool disposed;

    internal CsvWriter(string path)
    {
#if NET6_0_OR_GREATER
        writer = new(path, false, Encoding.UTF8);
#else
        writer = new StreamWriter(path, false, Encoding.UTF8);
#endif
    }

    internal void AddRow(params string[] items)
    {
        writer.WriteLine(string.Join(",", items.Select(Escape)));
    }

    // A field with a comma, a quote or a line break is quoted, and its quotes are doubled.
    private static string Escape(string item)
        => item is null || item.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? item : "\"" + item.Replace("\"", "\"\"") + "\"";

    #region IDisposable Support

    public void Dispose() => Dispose(true);

    private void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }
        if (disposing)
        {
            writer.Dispose();
        }
        disposed = true;
    }

    #endregion IDisposable Support
}
