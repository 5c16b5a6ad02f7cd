namespace ZalvoLio.Frame.Mail.Security.Cryptography {
	/// <summary>
	/// Digest-MD5 exception causes.
	/// </summary>
	internal enum MD5DigestExceptionCause {
		/// <summary>
		/// Insufficient encoding.
		/// </summary>
		InsufficientEncoding = 1,
		
		/// <summary>
		/// No Quality of Protection value recognized.
		/// </summary>
		NoQopValueRecognized = 2,
	}
}
