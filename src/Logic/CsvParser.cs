using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CardCreator.Logic {
	/**
	 * Reads CSV rows from a text reader. A quoted field may hold separators and new lines, and a
	 * doubled quote inside it stands for one quote; a quote inside an unquoted field is kept as
	 * it is. Rows end at "\n" or "\r\n".
	 */
	public class CsvParser {
		private readonly TextReader reader;
		private readonly char separator;
		private readonly char quote;

		public CsvParser(TextReader reader, char separator, char quote) {
			this.reader = reader;
			this.separator = separator;
			this.quote = quote;
		}

		/**
		 * The next row's fields, or null at the end of the text.
		 */
		public IList<string> ReadRow() {
			if (reader.Peek() < 0) {
				return null;
			}

			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			int c;
			while ((c = reader.Read()) >= 0) {
				if (quoted) {
					if (c != quote) {
						field.Append((char)c);
					} else if (reader.Peek() == quote) {
						field.Append((char)reader.Read());
					} else {
						quoted = false;
					}
				} else if (c == quote && field.Length == 0) {
					quoted = true;
				} else if (c == separator) {
					fields.Add(field.ToString());
					field.Clear();
				} else if (c == '\n') {
					break;
				} else if (c != '\r' || reader.Peek() != '\n') {
					field.Append((char)c);
				}
			}
			fields.Add(field.ToString());
			return fields;
		}

		public bool TryReadRow(out IList<string> row) {
			row = ReadRow();
			return row != null;
		}
	}
}
