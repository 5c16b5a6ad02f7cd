namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Event handler delegate for the ImapClient's CommandSent event.
	/// </summary>
	/// <param name="sender">The object that sent the event.</param>
	/// <param name="e">ImapCommandSent event arguments.</param>
	public delegate void ImapCommandSentEventHandler(object sender, ImapCommandSentEventArgs e);
} //namespace
