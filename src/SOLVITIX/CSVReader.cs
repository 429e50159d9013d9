using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace SOLVITIX
{
	/// <summary>
	/// Reads the CSV tables. MakeList fills T's public instance fields in declaration order from
	/// the columns of each row; TextData splits its own table with the patterns below.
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
		/// in the invariant culture; an empty or unreadable cell, or a missing column, leaves the
		/// field at its default. Empty or null text gives an empty list.
		/// </summary>
		public static List<T> MakeList<T>(string _text, int _headerLines) where T : new()
		{
			List<T> list = new List<T>();
			List<List<string>> rows = Parse(_text);

			FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
			Array.Sort(fields, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));

			for (int r = _headerLines; r < rows.Count; r++)
			{
				List<string> cells = rows[r];
				if (cells.Count == 1 && cells[0].Trim().Length == 0)
					continue;

				// Boxed once, so setting the fields of a struct changes this copy.
				object item = new T();
				for (int i = 0; i < fields.Length && i < cells.Count; i++)
				{
					object value = Convert(cells[i], fields[i].FieldType);
					if (value != null)
						fields[i].SetValue(item, value);
				}
				list.Add((T)item);
			}
			return list;
		}

		static object Convert(string _cell, Type _type)
		{
			string cell = _cell.Trim();
			if (_type == typeof(string))
				return _cell;
			if (cell.Length == 0)
				return null;

			try
			{
				if (_type == typeof(bool))
					return cell == "1" || string.Equals(cell, "true", StringComparison.OrdinalIgnoreCase);
				if (_type.IsEnum)
					return Enum.Parse(_type, cell, true);

				decimal number = decimal.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
				return System.Convert.ChangeType(number, _type, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Splits the text into rows of cells. A quoted cell may hold commas, line breaks and
		/// doubled quotes, which read as one quote.
		/// </summary>
		static List<List<string>> Parse(string _text)
		{
			List<List<string>> rows = new List<List<string>>();
			if (string.IsNullOrEmpty(_text))
				return rows;

			List<string> row = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool isQuote = false;
			int start = (_text[0] == '\uFEFF') ? 1 : 0;

			for (int i = start; i < _text.Length; i++)
			{
				char c = _text[i];
				if (isQuote)
				{
					if (c != '"')
						cell.Append(c);
					else if (i + 1 < _text.Length && _text[i + 1] == '"')
					{
						cell.Append('"');
						i++;
					}
					else
						isQuote = false;
				}
				else if (c == '"')
					isQuote = true;
				else if (c == ',')
				{
					row.Add(cell.ToString());
					cell.Length = 0;
				}
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < _text.Length && _text[i + 1] == '\n')
						i++;
					row.Add(cell.ToString());
					cell.Length = 0;
					rows.Add(row);
					row = new List<string>();
				}
				else
					cell.Append(c);
			}

			if (cell.Length > 0 || row.Count > 0)
			{
				row.Add(cell.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
