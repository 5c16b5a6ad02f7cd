namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Event handler delegate for the ImapClient's ResponseRead event.
	/// </summary>
	/// <param name="sender">The object that sent the event.</param>
	/// <param name="e">ImapResponseRead event arguments.</param>
	public delegate void ImapResponseReadEventHandler(object sender, ImapResponseReadEventArgs e);
}
