/*
 * Walks a response string with one cursor that only moves forward. Each Read method leaves the
 * cursor just past what it consumed, and malformed input raises ImapException with ParsingError.
 */
using System;
using System.Text;

namespace ZalvoLio.Frame.Mail.Net {
	internal class ImapParser {
		private int _pos;
		private readonly string _source;
		/// <summary>
		/// Indexes the string directly, so callers check EOF first; at the end, the string indexer
		/// throws instead of ImapException.
		/// </summary>
		public char Current {
			get {
				return _source[_pos];
			}
		}
		public bool EOF {
			get {
				return _pos >= _source.Length;
			}
		}
		public ImapParser(string source) {
			_source = source;
		}
		public void Next() {
			if (EOF) {
				throw new ImapException("Unable to parse server response.",
					ImapExceptionStatus.ParsingError);
			}
			_pos++;
		}
		public string ReadAtomString() {
			// A bare word ends at a space, a parenthesis, '{' or the end of the string; a double
			// quote does not end it.
			int i = _source.IndexOfAny(new char[] { ' ', ')', '{', '(' }, _pos);
			if (i < 0) {
				i = _source.Length;
			}
			string a = _source.Substring(_pos, i - _pos);
			_pos = i;
			return a;
		}
		private int ReadInt31() {
			int i = _pos;
			while (i < _source.Length && Char.IsNumber(_source, i)) {
				i++;
			}
			int a = ImapTools.ToInt32(_source.Substring(_pos, i - _pos), -1);
			_pos = i;
			return a;
		}
		/// <summary>
		/// Expects the cursor on '{' and requires '}' right after the digits, leaving the cursor
		/// past it. "{12}" gives 12, while "{x}" fails.
		/// </summary>
		public int ReadLiteral() {
			_pos++;
			if (_pos >= _source.Length) {
				throw new ImapException("Unable to parse server response.",
					ImapExceptionStatus.ParsingError);
			}
			int a = ReadInt31();
			if (_pos >= _source.Length) {
				throw new ImapException("Unable to parse server response.",
					ImapExceptionStatus.ParsingError);
			}
			if (_source[_pos] != '}') {
				throw new ImapException("Unable to parse server response.",
					ImapExceptionStatus.ParsingError);
			}
			_pos++;
			if (a < 0) {
				throw new ImapException("Unable to parse server response.",
					ImapExceptionStatus.ParsingError);
			}
			return a;
		}
		/// <summary>
		/// Starts one past the opening quote, and a backslash makes the next character literal, so
		/// "a\"b" yields a"b. An unterminated string throws.
		/// </summary>
		public string ReadQuotedString() {
			int i = _pos + 1;
			StringBuilder sb = new StringBuilder();
			while (true) {
				if (i >= _source.Length) {
					throw new ImapException("Unable to parse server response.",
						ImapExceptionStatus.ParsingError);
				}
				switch (_source[i]) {
					case '\\':
						if (_source.Length <= i + 1) {
							throw new ImapException("Unable to parse server response.",
								ImapExceptionStatus.ParsingError);
						}
						sb.Append(_source[i + 1]);
						i++;
						break;
					case '\"':
						_pos = i + 1;
						return sb.ToString();
					default:
						sb.Append(_source[i]);
						break;
				}
				i++;
			}
		}
		public void SkipSpaces() {
			if (_pos < _source.Length) {
				while (_source[_pos] == ' ') {
					_pos++;
					if (_pos >= _source.Length) {
						break;
					}
				}
			}
		}
	}
}
