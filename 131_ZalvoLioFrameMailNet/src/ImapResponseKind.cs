/*
 * Three internal response kinds, with Command the zero default.
 */
namespace ZalvoLio.Frame.Mail.Net {
	internal enum ImapResponseKind {
		Command = 0,
		Continuation = 1,
		Available = 2,
	}
}
