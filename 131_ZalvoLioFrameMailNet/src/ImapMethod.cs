/*
 * Caches reflection handles to public methods of Imap: one static readonly MethodInfo per
 * overload, each found by name plus an exact array of parameter types. The lookups run once, in
 * the order written, when the class is first used. They go through Type.GetMethod(string, Type[]),
 * which yields null rather than throwing when no public method has that name and signature. So a
 * renamed or re-typed Imap member shows up later as a null field, not as an error here. Overloads
 * that share a name are told apart only by the field's suffix.
 */
using System;
using System.IO;
using System.Reflection;
using ZalvoLio.Frame.ProxySocket;
using ZalvoLio.Frame.Mail;
using ZalvoLio.Frame.Mail.Mime;

namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Holds no instance state; every member is either a static field or the private constructor.
	/// </summary>
	internal sealed class ImapMethod {
		public static readonly MethodInfo CheckForUpdates =
			typeof(Imap).GetMethod("CheckForUpdates",
			new Type[] {
				typeof(int)});
		public static readonly MethodInfo Connect =
			typeof(Imap).GetMethod("Connect",
			new Type[] {
				typeof(string),
				typeof(int)});
		/// <summary>
		/// Several methods have overloads whose first parameter is ImapMessageSet, int or string.
		/// The suffix follows the order written here, not a fixed type: CopyMessage1 is the int
		/// overload, while GetMailMessage1, GetMimeMessage1 and GetMessageInfo1 are the string
		/// ones.
		/// </summary>
		public static readonly MethodInfo CopyMessage =
			typeof(Imap).GetMethod("CopyMessage",
			new Type[] {
				typeof(ImapMessageSet),
				typeof(string)});
		public static readonly MethodInfo CopyMessage1 =
			typeof(Imap).GetMethod("CopyMessage",
			new Type[] {
				typeof(int),
				typeof(string)});
		public static readonly MethodInfo CopyMessage2 =
			typeof(Imap).GetMethod("CopyMessage",
			new Type[] {
				typeof(string),
				typeof(string)});
		public static readonly MethodInfo CreateFolder =
			typeof(Imap).GetMethod("CreateFolder",
			new Type[] {
				typeof(string)});
		public static readonly MethodInfo DeleteFolder =
			typeof(Imap).GetMethod("DeleteFolder",
			new Type[] {
				typeof(string)});
		public static readonly MethodInfo DeleteMessage =
			typeof(Imap).GetMethod("DeleteMessage",
			new Type[] {
				typeof(ImapMessageSet)});
		public static readonly MethodInfo DeleteMessage1 =
			typeof(Imap).GetMethod("DeleteMessage",
			new Type[] {
				typeof(int)});
		public static readonly MethodInfo DeleteMessage2 =
			typeof(Imap).GetMethod("DeleteMessage",
			new Type[] {
				typeof(string)});
		/// <summary>
		/// An empty Type[] asks for the overload with no parameters, not for any method of that
		/// name. Purge, ReadResponse, RequestCheckpoint and UnselectFolder are found the same way.
		/// </summary>
		public static readonly MethodInfo Disconnect =
			typeof(Imap).GetMethod("Disconnect",
			new Type[] {
			});
		public static readonly MethodInfo GetFolderInfo =
			typeof(Imap).GetMethod("GetFolderInfo",
			new Type[] {
				typeof(string)});
		public static readonly MethodInfo GetFolderList =
			typeof(Imap).GetMethod("GetFolderList",
			new Type[] {
				typeof(string),
				typeof(ImapFolderListMode),
				typeof(bool)});
		public static readonly MethodInfo GetMailMessage =
			typeof(Imap).GetMethod("GetMailMessage",
			new Type[] {
				typeof(int)});
		public static readonly MethodInfo GetMailMessage1 =
			typeof(Imap).GetMethod("GetMailMessage",
			new Type[] {
				typeof(string)});
		/// <summary>
		/// The GetMessage fields are numbered 0 to 3 by their first two parameter types: int or
		/// string, then Stream or string. Each r field is its sibling with a long and an int added
		/// at the end.
		/// </summary>
		public static readonly MethodInfo GetMessage0 =
			typeof(Imap).GetMethod("GetMessage",
			new Type[] {
				typeof(int),
				typeof(Stream)});
		public static readonly MethodInfo GetMessage0r =
			typeof(Imap).GetMethod("GetMessage",
			new Type[] {
				typeof(int),
				typeof(Stream),
				typeof(long),
				typeof(int)});
		public static readonly MethodInfo GetMessage1 =
			typeof(Imap).GetMethod("GetMessage",
			new Type[] {
				typeof(string),
				typeof(Stream)});
		public static readonly MethodInfo GetMessage1r =
			typeof(Imap).GetMethod("GetMessage",
			new Type[] {
				typeof(string),
				typeof(Stream),
				typeof(long),
				typeof(int)});
		public static readonly MethodInfo GetMessage2 =
			typeof(Imap).GetMethod("GetMessage",
			new Type[] {
				typeof(int),
				typeof(string)});
		public static readonly MethodInfo GetMessage2r =
			typeof(Imap).GetMethod("GetMessage",
			new Type[] {
				typeof(int),
				typeof(string),
				typeof(long),
				typeof(int)});
		public static readonly MethodInfo GetMessage3 =
			typeof(Imap).GetMethod("GetMessage",
			new Type[] {
				typeof(string),
				typeof(string)});
		public static readonly MethodInfo GetMessage3r =
			typeof(Imap).GetMethod("GetMessage",
			new Type[] {
				typeof(string),
				typeof(string),
				typeof(long),
				typeof(int)});
		public static readonly MethodInfo GetMessageHeaders =
			typeof(Imap).GetMethod("GetMessageHeaders",
			new Type[] {
				typeof(int),
				typeof(Stream)});
		public static readonly MethodInfo GetMessageHeaders1 =
			typeof(Imap).GetMethod("GetMessageHeaders",
			new Type[] {
				typeof(string),
				typeof(Stream)});
		public static readonly MethodInfo GetMessageInfo =
			typeof(Imap).GetMethod("GetMessageInfo",
			new Type[] {
				typeof(int),
				typeof(ImapListFields)});
		public static readonly MethodInfo GetMessageInfo1 =
			typeof(Imap).GetMethod("GetMessageInfo",
			new Type[] {
				typeof(string),
				typeof(ImapListFields)});
		public static readonly MethodInfo GetMessageList =
			typeof(Imap).GetMethod("GetMessageList",
			new Type[] {
				typeof(ImapMessageSet),
				typeof(ImapListFields)});
		public static readonly MethodInfo GetMimeMessage =
			typeof(Imap).GetMethod("GetMimeMessage",
			new Type[] {
				typeof(int)});
		public static readonly MethodInfo GetMimeMessage1 =
			typeof(Imap).GetMethod("GetMimeMessage",
			new Type[] {
				typeof(string)});
		/// <summary>
		/// Login and Login1 differ only in whether two strings come before the ImapAuthentication
		/// argument.
		/// </summary>
		public static readonly MethodInfo Login =
			typeof(Imap).GetMethod("Login",
			new Type[] {
				typeof(string),
				typeof(string),
				typeof(ImapAuthentication)});
		public static readonly MethodInfo Login1 =
			typeof(Imap).GetMethod("Login",
			new Type[] {
				typeof(ImapAuthentication)});
		public static readonly MethodInfo Purge =
			typeof(Imap).GetMethod("Purge",
			new Type[] {
			});
		public static readonly MethodInfo ReadResponse =
			typeof(Imap).GetMethod("ReadResponse",
			new Type[] {
			});
		public static readonly MethodInfo RenameFolder =
			typeof(Imap).GetMethod("RenameFolder",
			new Type[] {
				typeof(string),
				typeof(string)});
		public static readonly MethodInfo RequestCheckpoint =
			typeof(Imap).GetMethod("RequestCheckpoint",
			new Type[] {
			});
		/// <summary>
		/// The last type is the array ImapSearchParameter[], which is how a params parameter
		/// appears to reflection. SendCommand's object[] is matched the same way.
		/// </summary>
		public static readonly MethodInfo Search =
			typeof(Imap).GetMethod("Search",
			new Type[] {
				typeof(ImapMessageSet),
				typeof(ImapListFields),
				typeof(ImapSearchParameter[])});
		public static readonly MethodInfo SelectFolder =
			typeof(Imap).GetMethod("SelectFolder",
			new Type[] {
				typeof(string),
				typeof(bool)});
		public static readonly MethodInfo SendCommand =
			typeof(Imap).GetMethod("SendCommand",
			new Type[] {
				typeof(string),
				typeof(object[])});
		public static readonly MethodInfo SetMessageFlags =
			typeof(Imap).GetMethod("SetMessageFlags",
			new Type[] {
				typeof(ImapMessageSet),
				typeof(ImapFlagAction),
				typeof(ImapMessageFlags)});
		public static readonly MethodInfo SetMessageFlags1 =
			typeof(Imap).GetMethod("SetMessageFlags",
			new Type[] {
				typeof(int),
				typeof(ImapFlagAction),
				typeof(ImapMessageFlags)});
		public static readonly MethodInfo SetMessageFlags2 =
			typeof(Imap).GetMethod("SetMessageFlags",
			new Type[] {
				typeof(string),
				typeof(ImapFlagAction),
				typeof(ImapMessageFlags)});
		/// <summary>
		/// The five StoreMessage fields all take a string first and ImapMessageFlags last. The
		/// types in between pick the overload: MimeMessage, MailMessage, four more strings, a
		/// Stream, or one string.
		/// </summary>
		public static readonly MethodInfo StoreMessage =
			typeof(Imap).GetMethod("StoreMessage",
			new Type[] {
				typeof(string),
				typeof(MimeMessage),
				typeof(ImapMessageFlags)});
		/// <summary>
		/// The full type name pins this lookup to the MailMessage type in ZalvoLio.Frame.Mail.
		/// </summary>
		public static readonly MethodInfo StoreMessage1 =
			typeof(Imap).GetMethod("StoreMessage",
			new Type[] {
				typeof(string),
				typeof(ZalvoLio.Frame.Mail.MailMessage),
				typeof(ImapMessageFlags)});
		public static readonly MethodInfo StoreMessage2 =
			typeof(Imap).GetMethod("StoreMessage",
			new Type[] {
				typeof(string),
				typeof(string),
				typeof(string),
				typeof(string),
				typeof(string),
				typeof(ImapMessageFlags)});
		public static readonly MethodInfo StoreMessage3 =
			typeof(Imap).GetMethod("StoreMessage",
			new Type[] {
				typeof(string),
				typeof(Stream),
				typeof(ImapMessageFlags)});
		public static readonly MethodInfo StoreMessage4 =
			typeof(Imap).GetMethod("StoreMessage",
			new Type[] {
				typeof(string),
				typeof(string),
				typeof(ImapMessageFlags)});
		public static readonly MethodInfo Subscribe =
			typeof(Imap).GetMethod("Subscribe",
			new Type[] {
				typeof(string)});
		public static readonly MethodInfo UndeleteMessage =
			typeof(Imap).GetMethod("UndeleteMessage",
			new Type[] {
				typeof(ImapMessageSet)});
		public static readonly MethodInfo UndeleteMessage1 =
			typeof(Imap).GetMethod("UndeleteMessage",
			new Type[] {
				typeof(int)});
		public static readonly MethodInfo UndeleteMessage2 =
			typeof(Imap).GetMethod("UndeleteMessage",
			new Type[] {
				typeof(string)});
		public static readonly MethodInfo UnselectFolder =
			typeof(Imap).GetMethod("UnselectFolder",
			new Type[] {
			});
		public static readonly MethodInfo Unsubscribe =
			typeof(Imap).GetMethod("Unsubscribe",
			new Type[] {
				typeof(string)});
		/// <summary>
		/// Private, so no instance can be created and the class is reached only through its static
		/// fields.
		/// </summary>
		private ImapMethod() { }
	}
}
