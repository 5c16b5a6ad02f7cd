/*
 * Immutable record of one parsed untagged line, holding its raw text, code, optional bracketed
 * code, parameters and description as ImapResponse.Parse builds them.
 */
using System;

namespace ZalvoLio.Frame.Mail.Net {
	[Serializable]
	public class ImapResponseLine {
		private readonly string _code;
		private readonly string _description;
		private readonly string _optionalCode;
		private readonly string _parameters;
		private readonly string _raw;
		public string Code {
			get {
				return _code;
			}
		}
		public string Description {
			get {
				return _description;
			}
		}
		public string OptionalCode {
			get {
				return _optionalCode;
			}
		}
		public string Parameters {
			get {
				return _parameters;
			}
		}
		public string Raw {
			get {
				return _raw;
			}
		}
		internal ImapResponseLine(string raw, string code, string optionalCode,
			string parameters, string description) {
			_raw = raw;
			_code = code;
			// Storing "" for a missing optional code lets FindFirstLine compare with == without a
			// null check.
			if (optionalCode == null) {
				_optionalCode = "";
			} else {
				_optionalCode = optionalCode;
			}
			_parameters = parameters;
			_description = description;
		}
	}
}
