/*
 * Wraps one response string as event arguments, fixed when constructed.
 */
using System;

namespace ZalvoLio.Frame.Mail.Net {
	[Serializable]
	public class ImapResponseReadEventArgs : EventArgs {
		private string _response;
		public string Response {
			get {
				return _response;
			}
		}
		public ImapResponseReadEventArgs(string response) {
			_response = response;
		}
	}
}
