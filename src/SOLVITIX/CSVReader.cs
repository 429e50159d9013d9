using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SOLVITIX
{
	/// <summary>
	/// Reads the CSV tables. MakeList fills T's public instance fields in declaration order from
	/// the columns of each row; TextData splits its own table with the same patterns.
	/// </summary>
	public static class CSVReader
	{
		/// <summary>
		/// Line breaks of any platform.
		/// </summary>
		public static readonly string	LINE_SPLIT_RE	= @"\r\n|\n\r|\n|\r";
		/// <summary>
		/// Commas outside double quotes.
		/// </summary>
		public static readonly string	SPLIT_RE		= @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
		public static readonly char[]	TRIM_CHARS		= { '\"' };

		/// <summary>
		/// Skips the first _headerLines rows, then makes one T per non-blank row. Numbers are read
		/// in the invariant culture.
		/// </summary>
		public static List<T> MakeList<T>(string _text, int _headerLines) where T : new()
		{
			List<T> list = new List<T>();
			string[] lines = Regex.Split(_text, LINE_SPLIT_RE);

			FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
			Array.Sort(fields, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));

			for (int r = _headerLines; r < lines.Length; r++)
			{
				if (lines[r].Trim().Length == 0)
					continue;

				string[] cells = Regex.Split(lines[r], SPLIT_RE);
				// Boxed once, so setting the fields of a struct changes this copy.
				object item = new T();
				for (int i = 0; i < fields.Length; i++)
				{
					string cell = cells[i].Trim(TRIM_CHARS);
					Type type = fields[i].FieldType;
					fields[i].SetValue(item, type == typeof(string) ? cell : Convert.ChangeType(cell, type, CultureInfo.InvariantCulture));
				}
				list.Add((T)item);
			}
			return list;
		}
	}
}
