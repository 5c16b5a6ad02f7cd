/*
 * Holds one completed server reply. The tagged status line is split into a raw code, a mapped
 * ImapResponseCode and a description. Each untagged line is parsed into an ImapResponseLine, and
 * the literal byte blocks are kept for ImapNode to index. The constructor may append an extra
 * untagged line for a bracketed status code, so that FindFirstLine finds it with the others.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZalvoLio.Frame.Mail.Net {
	[Serializable]
	public class ImapResponse {
		private readonly ImapResponseCode _code;
		private readonly string _description;
		private readonly ImapResponseKind _kind;
		private readonly byte[][] _literals;
		private readonly string _rawCode;
		private readonly ImapResponseLine[] _response;
		public ImapResponseCode Code {
			get {
				return _code;
			}
		}
		public string Description {
			get {
				return _description;
			}
		}
		internal ImapResponseKind Kind {
			get {
				return _kind;
			}
		}
		internal string RawCode {
			get {
				return _rawCode;
			}
		}
		internal ImapResponse(ArrayList untagged, string reply, ImapResponseKind kind,
			ArrayList literals) {
			// A null reply is recorded as Unsolicited, with an empty code and description.
			if (reply == null) {
				_rawCode = "";
				_description = "";
				_code = ImapResponseCode.Unsolicited;
			} else {
				int pos = reply.IndexOf(' ');
				if (pos < 0) {
					_rawCode = reply;
					_description = "";
				} else {
					_rawCode = reply.Substring(0, pos);
					string desc = reply.Substring(pos + 1);
					// For "OK [READ-ONLY] done", the description becomes "done" and "* OK
					// [READ-ONLY]" is appended to the caller's untagged list, to be parsed below.
					// pos2 > 1 needs at least one character between the brackets.
					if (desc.Length >= 3 && desc[0] == '[') {
						int pos2 = desc.IndexOf(']');
						if (pos2 > 1) {
							if (desc.Length > pos2 + 1) {
								_description = desc.Substring(pos2 + 2);
							} else {
								_description = "";
							}
							untagged.Add(String.Format(CultureInfo.InvariantCulture, "* {0} {1}",
								_rawCode, desc.Substring(0, pos2 + 1)));
						} else {
							_description = desc;
						}
					} else {
						_description = desc;
					}
				}
				switch (_rawCode.ToUpper(CultureInfo.InvariantCulture)) {
					case "OK":
						_code = ImapResponseCode.Ok;
						break;
					case "NO":
						_code = ImapResponseCode.No;
						break;
					case "BAD":
						_code = ImapResponseCode.Bad;
						break;
					case "+":
						_code = ImapResponseCode.ContinuationRequest;
						break;
					default:
						_code = ImapResponseCode.Unknown;
						break;
				}
			}
			_kind = kind;
			// ToArray with typeof(byte[]) throws InvalidCastException if the list holds anything
			// other than byte arrays.
			_literals = ((byte[][])literals.ToArray(typeof(byte[])));
			_response = new ImapResponseLine[untagged.Count];
			for (int i = 0; i < untagged.Count; i++) {
				_response[i] = Parse((string)untagged[i]);
			}
		}
		internal ImapResponseLine FindFirstLine(string code) {
			for (int i = 0; i < _response.Length; i++) {
				if (_response[i].Code == code) {
					return _response[i];
				}
			}
			return null;
		}
		/// <summary>
		/// A null optionalCode counts as "", which matches how ImapResponseLine stores a missing
		/// one. Both codes compare case-sensitively.
		/// </summary>
		internal ImapResponseLine FindFirstLine(string code, string optionalCode) {
			if (optionalCode == null) {
				optionalCode = "";
			}
			for (int i = 0; i < _response.Length; i++) {
				if (_response[i].Code == code && _response[i].OptionalCode == optionalCode) {
					return _response[i];
				}
			}
			return null;
		}
		public ImapResponseLine[] GetLines() {
			return _response;
		}
		internal ImapResponseLine[] GetLinesInternal() {
			return _response;
		}
		internal byte[] GetLiteral(int n) {
			return _literals[n];
		}
		internal static ImapResponseLine Parse(string line) {
			// Both patterns skip the first two characters, the "* " prefix. "* OK [UIDNEXT 4]
			// next" matches the first, giving Code OK, OptionalCode UIDNEXT, Parameters 4 and
			// Description next. "* 12 EXISTS" matches the second, giving Code EXISTS and
			// Parameters 12.
			string flags = @"(OK|NO|BAD) \[(\w*)(?:\]|\x20([^\]]*)(.*))";
			string data = @"(?:(\d+)\x20)?(\w*)(?:\x20(.*))?";
			RegexOptions options = RegexOptions.IgnoreCase;
			Match m = new Regex(String.Format(CultureInfo.InvariantCulture,
				@"^..(?:{0}|{1})$", flags, data), options).Match(line);
			if (!m.Success) {
				throw new ImapException("Unable to parse server response.",
					ImapExceptionStatus.ParsingError);
			}
			string code1 = m.Groups[1].Value;
			string code2 = m.Groups[2].Value;
			string params1 = m.Groups[3].Value;
			string desc = m.Groups[4].Value;
			string number = m.Groups[5].Value;
			string code = m.Groups[6].Value;
			string params2 = m.Groups[7].Value;
			if (code1.Length > 0) {
				code1 = code1.ToUpper(CultureInfo.InvariantCulture);
				code2 = code2.ToUpper(CultureInfo.InvariantCulture);
				params2 = params1;
				desc = desc.TrimStart(new char[] { ']', ' ' });
			} else {
				code1 = code.ToUpper(CultureInfo.InvariantCulture);
				code2 = null;
				if (number.Length > 0) {
					if (params2.Length > 0) {
						params2 = number + " " + params2;
					} else {
						params2 = number;
					}
				}
				// Status words keep their text as the description. "* OK [ALERT] hi" lands here
				// too, with Description "[ALERT] hi", because the first pattern allows nothing
				// after ']'.
				switch (code1) {
					case "OK":
					case "NO":
					case "BAD":
					case "BYE":
					case "ALERT":
						desc = params2;
						params2 = "";
						break;
				}
			}
			return new ImapResponseLine(line, code1, code2, params2, desc);
		}
	}
}
