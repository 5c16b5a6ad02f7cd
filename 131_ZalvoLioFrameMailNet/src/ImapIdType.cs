namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Undefined is zero, so a default value reads as Undefined.
	/// </summary>
	internal enum ImapIdType {
		Undefined,
		SequenceNumber,
		UniqueID,
	}
}
