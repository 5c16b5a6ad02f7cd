namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// IMAP notification types.
	/// </summary>
	public enum ImapNotification {
		/// <summary>
		/// None.
		/// </summary>
		None = 0,

		/// <summary>
		/// Message count.
		/// </summary>
		MessageCount,

		/// <summary>
		/// Recent messages count.
		/// </summary>
		RecentMessages,

		/// <summary>
		/// Message removed notification.
		/// </summary>
		MessageRemoved,

		/// <summary>
		/// Unsolicited information.
		/// </summary>
		MessageInfo,

		/// <summary>
		/// Command failed.
		/// </summary>
		Failure,

		/// <summary>
		/// Protocol error.
		/// </summary>
		ProtocolError,

		/// <summary>
		/// Command succeeded.
		/// </summary>
		Success,

		/// <summary>
		/// Server is closing the connection.
		/// </summary>
		ClosingConnection,

		/// <summary>
		/// The text should be displayed to the user in a fashion that makes it hard to ignore.
		/// </summary>
		Alert,

		/// <summary>
		/// Unique ID message sequence is invalid.
		/// </summary>
		ValidityId,
	} //enum
}
