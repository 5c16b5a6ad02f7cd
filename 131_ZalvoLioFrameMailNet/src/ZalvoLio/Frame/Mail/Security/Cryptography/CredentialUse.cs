namespace ZalvoLio.Frame.Mail.Security.Cryptography {
	/// <summary>
	/// Specifies a credentials use.
	/// </summary>
	internal enum CredentialUse {
		/// <summary>
		/// Lets the caller use the credentials for inbound requests, such as when a user is accessing a shared resource.
		/// </summary>
		Inbound = 0x00000001,
		/// <summary>
		/// Lets the caller use the credentials for outbound requests, such as when a user is making a self-authenticating request.
		/// If any credentials are registered for this group, the content of the logon session is ignored.
		/// </summary>
		Outbound = 0x00000002,
		/// <summary>
		/// Lets the caller use the credentials for either inbound or outbound requests.
		/// </summary>
		Both = 0x00000003,
	} //enum
} //namespace
