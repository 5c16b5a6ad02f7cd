namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Event handler delegate for the ImapNotification event.
	/// </summary>
	/// <param name="sender">The object where the event handler is attached.</param>
	/// <param name="e">ImapNotification event arguments.</param>
	public delegate void ImapNotificationEventHandler(object sender, ImapNotificationEventArgs e);
}
