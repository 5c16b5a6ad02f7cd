namespace ZalvoLio.Frame.Mail.Net
{
	using System;

	/// <summary>Provides data for the <see cref="ImapClient.CommandSent"/> event.</summary>
	[Serializable]
	public class ImapCommandSentEventArgs : EventArgs
	{
		private string _command;


		/// <summary>Initializes a new instance of the <see cref="ImapCommandSentEventArgs"/> class.</summary>
		///
		/// <param name="command">The raw IMAP command sent to a server.</param>
		public ImapCommandSentEventArgs(string command)
		{
			// The command is stored as given; a null command is not rejected here, so handlers may
			// see null in Command.
			_command = command;
		}

		/// <summary>Gets the raw IMAP command sent to a server.</summary>
		///
		/// <value>A <see cref="String"/> value that is the raw IMAP command sent to a server.</value>
		public string Command
		{
			get { return _command; }
		}
	} // ImapCommandSentEventArgs
} // Imap4
