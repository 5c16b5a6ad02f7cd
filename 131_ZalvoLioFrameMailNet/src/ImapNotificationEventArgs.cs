/*
 * Carries one notification together with the ImapResponse it came from, the index of its line in
 * that response, and whether it was solicited. Number reads that line's Parameters through
 * ImapTools.ToInt32, with 0 as the second argument.
 */
using System;

namespace ZalvoLio.Frame.Mail.Net {
	[Serializable]
	public class ImapNotificationEventArgs : EventArgs {
		private int _line;
		private ImapNotification _notification;
		private ImapResponse _response;
		private bool _solicited;
		public int Line {
			get {
				return _line;
			}
		}
		public ImapNotification Notification {
			get {
				return _notification;
			}
		}
		public int Number {
			get {
				return ImapTools.ToInt32(_response.GetLinesInternal()[_line].Parameters, 0);
			}
		}
		public ImapResponse Response {
			get {
				return _response;
			}
		}
		public bool Solicited {
			get {
				return _solicited;
			}
		}
		public ImapNotificationEventArgs(ImapNotification notification, ImapResponse response,
			int line, bool solicited) {
			_notification = notification;
			_response = response;
			_line = line;
			_solicited = solicited;
		}
	}
}
