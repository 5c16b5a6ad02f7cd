namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Specifies IMAP authentication modes.
	/// </summary>
	public enum ImapAuthentication {
		/// <summary>
		/// Plain authentication.
		/// </summary>
		Plain = 1,

		/// <summary>
		/// DigestMD5 authentication.
		/// </summary>
		DigestMD5 = 2,

		/// <summary>
		/// Challenge-response authentication.
		/// </summary>
		CramMD5 = 3,

		/// <summary>
		/// Login-based authentication.
		/// </summary>
		Login = 4,

		/// <summary>
		/// ClearText authentication.
		/// </summary>
		ClearText = 5,

		/// <summary>
		/// NTLM authentication.
		/// </summary>
		Ntlm = 7,

		/// <summary>
		/// External authentication.
		/// </summary>
		External = 8,

		/// <summary>
		/// Automatically pick the best authentication mode based on the advertised capabilities.
		/// </summary>
		Auto = 0,
	} //enum
}
