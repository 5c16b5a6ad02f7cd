namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Defines what to do with list of supplied flags when assigning flags to messages.
	/// </summary>
	public enum ImapFlagAction {
		/// <summary>
		/// Adds flags to the existing set of flags.
		/// </summary>
		Add = 0,

		/// <summary>
		/// Removes flags from the existing set of flags.
		/// </summary>
		Remove = 1,

		/// <summary>
		/// Replaces the existing set of flags with the supplied flags.
		/// </summary>
		Replace = 2,
	} //enum
}
