namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// ImapException status.
	/// </summary>
	public enum ImapExceptionStatus {
		/// <summary>
		/// Unable to connect to the server.
		/// </summary>
		ConnectFailure = 0,

		/// <summary>
		/// The underlying connection is closed.
		/// </summary>
		ConnectionClosed = 1,

		/// <summary>
		/// Socket error.
		/// </summary>
		SocketError = 2,

		/// <summary>
		/// Name resolution failure.
		/// </summary>
		NameResolutionFailure = 3,

		/// <summary>
		/// Operation pending.
		/// </summary>
		Pending = 4,

		/// <summary>
		/// Protocol error.
		/// </summary>
		ProtocolError = 5,

		/// <summary>
		/// Proxy name resolution failure.
		/// </summary>
		ProxyNameResolutionFailure = 6,

		/// <summary>
		/// Operation aborted.
		/// </summary>
		OperationAborted = 7,

		/// <summary>
		/// Unclassifiable error.
		/// </summary>
		UnclassifiableError = 8,

		/// <summary>
		/// Server protocol violation.
		/// </summary>
		ServerProtocolViolation = 9,

		/// <summary>
		/// Connection timed out.
		/// </summary>
		Timeout = 10,

		/// <summary>
		/// Various asynchronous I/O errors (WSAEBADF, WSAENOLISTENING, WSAENOTCONN...).
		/// </summary>
		AsyncError = 11,

		/// <summary>
		/// Login is required.
		/// </summary>
		LoginRequired = 12,

		/// <summary>
		/// Operation failed.
		/// </summary>
		OperationFailure = 13,

		/// <summary>
		/// Parse error.
		/// </summary>
		ParsingError = 14,
	} //enum
}
