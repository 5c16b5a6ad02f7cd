namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Defines what kind of mailboxes (all or subscribed only) should be listed by the ListMailbox command.
	/// </summary>
	public enum ImapFolderListMode {
		/// <summary>
		/// Subscribed and unsubscribed mailboxes are listed.
		/// </summary>
		All = 0,

		/// <summary>
		/// Only subscribed mailboxes are listed.
		/// </summary>
		Subscribed = 1,
	}
}
