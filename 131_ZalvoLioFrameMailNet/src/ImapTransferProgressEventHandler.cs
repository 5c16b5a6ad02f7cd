namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Transfer progress event handler delegate.
	/// </summary>
	/// <param name="sender">The object sending the event.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void ImapTransferProgressEventHandler(object sender, ImapTransferProgressEventArgs e);
}
