using System;

namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// IMAP extensions supported by server.
	/// </summary>
	[Flags]
	public enum ImapExtensions : long {
		/// <summary>
		/// Unique ID extension.
		/// </summary>
		UniqueIdPlus = 0x01,

		/// <summary>
		/// Non-synchronizing literals.
		/// </summary>
		LiteralPlus = 0x02,

		/// <summary>
		/// IDLE support.
		/// </summary>
		Idle = 0x04,

		/// <summary>
		/// All supported extensions.
		/// </summary>
		All = 0x07,
	} //enum
} //namespace
