using System;

namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Delegate prototype for the ImapClient's StateChanged event.
	/// </summary>
	/// <param name="sender">The object which fires the event.</param>
	/// <param name="e">State change event arguments.</param>
	public delegate void ImapStateChangedEventHandler(object sender, ImapStateChangedEventArgs e);
}
