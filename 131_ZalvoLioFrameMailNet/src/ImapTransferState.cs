namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Indicates whether the transfer operation involves upload or download.
	/// </summary>
	public enum ImapTransferState {
		/// <summary>
		/// No transfer.
		/// </summary>
		None = 0x00,

		/// <summary>
		/// Download.
		/// </summary>
		Downloading = 0x01,

		/// <summary>
		/// Upload.
		/// </summary>
		Uploading = 0x02,
	} //enum
}
