using System.IO;
using System.Linq;
using System.Text;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Writes tag sets as CSV: one line per tag set, its name and then its tags.
	/// </summary>
	public class CsvFileWriter : StreamWriter
	{
		public CsvFileWriter(string fileName)
			: base(fileName, false, new UTF8Encoding(false))
		{
		}

		public void WriteTags(Tags tags)
		{
			WriteLine(string.Join(",", new[] { tags.Name }.Concat(tags.Select(t => t.Name)).Select(Escape)));
		}

		/// <summary>
		/// Quotes a field holding a comma, quote or line break, doubling its quotes.
		/// </summary>
		private static string Escape(string field)
		{
			field = field ?? "";
			if (field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
				return field;
			return "\"" + field.Replace("\"", "\"\"") + "\"";
		}
	}
}
