namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Empty is zero, so a default value reads as Empty.
	/// </summary>
	internal enum ImapIdType {
		Empty,
		SequenceNumber,
		UniqueID,
	}
}
