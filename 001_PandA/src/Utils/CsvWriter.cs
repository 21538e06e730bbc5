using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PandA.Utils
{
	internal sealed class CsvWriter : IDisposable
	{
		private readonly StreamWriter writer;
		private bool disposed = false;

		internal CsvWriter(string path)
		{
			writer = new(path, false, Encoding.UTF8);
		}

		internal void AddRow(params string[] items) => writer.WriteLine(string.Join(",", items));
		internal void AddRow(params object[] items) => writer.WriteLine(string.Join(",", items));

		public void Dispose() => Dispose(true);

		private void Dispose(bool disposing)
		{
			if (disposed)
				return;
			if (disposing)
				writer.Dispose();
			disposed = true;
		}
	}
}
