using System;

namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// IMAP message flags.
	/// </summary>
	[Flags]
	public enum ImapMessageFlags {
		/// <summary>
		/// None (marks zero flags).
		/// </summary>
		None = 0x00,

		/// <summary>
		///  Message has been read. \Seen
		/// </summary>
		Seen = 0x01,

		/// <summary>
		/// Message has been answered. \Answered
		/// </summary>
		Answered = 0x02,

		/// <summary>
		/// Message is "flagged" for urgent/special attention. \Flagged
		/// </summary>
		Flagged = 0x04,

		/// <summary>
		/// Message is marked for deletion. \Deleted
		/// </summary>
		Deleted = 0x08,

		/// <summary>
		/// Message has not completed composition (marked as a draft). \Draft
		/// </summary>
		Draft = 0x10,

		/// <summary>
		/// Message is "recently" arrived in this mailbox. This session is the
		/// first session to have been notified about this message; if the session
		/// is read-write, subsequent sessions will not see \Recent set for this message. \Recent
		/// </summary>
		Recent = 0x20,
	} //enum
} //namespace
