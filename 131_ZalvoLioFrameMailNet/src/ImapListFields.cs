using System;

namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Fields, that could be used when listing messages on a server.
	/// </summary>
	[Flags]
	public enum ImapListFields {
		/// <summary>
		/// The sequence number.
		/// </summary>
		SequenceNumber = 1,

		/// <summary>
		/// The unique id.
		/// </summary>
		UniqueId = 2,

		/// <summary>
		/// The length in bytes.
		/// </summary>
		Length = 4,

		/// <summary>
		/// The message flags.
		/// </summary>
		Flags = 8,

		/// <summary>
		/// The internal date.
		/// </summary>
		ReceivedDate = 16,

		/// <summary>
		/// Fast list, that includes Sequence Number, Unique ID, Size, Flags and Internal Date.
		/// </summary>
		Fast = (SequenceNumber | UniqueId | Length | Flags | ReceivedDate),

		/// <summary>
		/// The envelope.
		/// </summary>
		Envelope = (Fast | 256),

		/// <summary>
		/// All the headers (may be very slow!).
		/// </summary>
		FullHeaders = (Envelope | 512),

		/// <summary>
		/// Basic body structure.
		/// </summary>
		Body = 0x1 << 10,

		/// <summary>
		/// Attachment information.
		/// </summary>
		AttachmentInfo = 0x1 << 11,
	} //enum
}
