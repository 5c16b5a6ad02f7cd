using System;

namespace ZalvoLio.Frame.Mail.Net {

	/// <summary>
	/// Defines option flags for the scope of IMAP client sessions.
	/// </summary>
	[Flags]
	public enum ImapOptions {
		/// <summary>
		/// No options.
		/// </summary>
		None = 0x00000000,

		/// <summary>
		/// Ignore any errors parsing headers.
		/// </summary>
		IgnoreUnparsableHeaders = 0x00000001,
	} //enum
} //namespace
