namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// IMAP protocol states.
	/// </summary>
	public enum ImapState {
		/// <summary>
		/// Disconnected state.
		/// </summary>
		Disconnected = 0, 

		/// <summary>
		/// Connecting.
		/// </summary>
		Connecting, 

		/// <summary>
		/// Ready (not sending or reading).
		/// </summary>
		Ready, 

		/// <summary>
		/// Sending the request to the server.
		/// </summary>
		Sending, 

		/// <summary>
		/// Reading the response from the server.
		/// </summary>
		Reading, 

		/// <summary>
		/// Object is disposed.
		/// </summary>
		Disposed = 6, 
	} //enum
} //namespace
