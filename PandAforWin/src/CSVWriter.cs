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
        writer.WriteLine(string.Join(",", items.Select(Utils.CsvWriter.Escape)));
    }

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
