/*
 * Writes rows of comma-separated fields to a UTF-8 file, replacing any existing file.
 */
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

		internal void AddRow(params string[] items) => writer.WriteLine(string.Join(",", items.Select(Escape)));
		/// <summary>
		/// Objects are turned into strings first, and a null item stays null, so string.Join writes
		/// it as an empty field.
		/// </summary>
		internal void AddRow(params object[] items) => AddRow(items.Select(item => item?.ToString()).ToArray());

		// カンマ、引用符、改行を含む項目は引用符で囲み、中の引用符を二つにします
		internal static string Escape(string item)
			=> item is null || item.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? item : "\"" + item.Replace("\"", "\"\"") + "\"";

		public void Dispose() => Dispose(true);

		private void Dispose(bool disposing)
		{
			// Dispose may be called more than once, but only the first call closes the file.
			if (disposed)
				return;
			if (disposing)
				writer.Dispose();
			disposed = true;
		}
	}
}
