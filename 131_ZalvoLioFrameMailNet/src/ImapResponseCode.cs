namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// A response code from the server.
	/// </summary>
	public enum ImapResponseCode {
		/// <summary>
		/// Unknown / unaceptable / undefined response code received.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// Response was OK.
		/// </summary>
		Ok = 0,

		/// <summary>
		/// Continuation request response.
		/// </summary>
		ContinuationRequest = 1,

		/// <summary>
		/// Unsolicited status code response.
		/// </summary>
		Unsolicited = 2,

		/// <summary>
		/// Command failed.
		/// </summary>
		No = 3,

		/// <summary>
		/// Invalid command.
		/// </summary>
		Bad = 4,
	} //enum
}
