namespace ZalvoLio.Frame.Mail.Net
{
	using System;
	using System.Globalization;


	/// <summary>Contains information about an IMAP folder on a remote server.</summary>
	public class ImapFolder
	{
		#region Other

		#region folder type enumeration

		/// <summary>
		/// Each value is a separate bit, so several LIST attributes combine in one field and are
		/// tested with a bitwise AND.
		/// </summary>
		[Flags]
		private enum FolderFlags
		{
			None =			0,
			NoInferiors =	1,
			NoSelect =		2,
			Marked =		4,
			NotMarked =		8,
			HasChildren =	16,
			HasNoChildren = 32
		}

		#endregion

		#endregion


		#region Fields

		#region Private

		private int		   _countMessage;
		private int		   _countRecent;
		private string	   _delimiter;
		private int		   _firstUnseen;
		private ImapMessageFlags _flags;
		private string	   _folder;
		private bool	   _hasFlags;
		private FolderFlags _type;
		private uint		_UIDNext;
		private uint		_UIDValidity;
		private int		   _unseenCount;
		/// <summary>
		/// Default set used until the server reports PERMANENTFLAGS. SetFlags replaces the whole
		/// set rather than adding to it.
		/// </summary>
		private ImapMessageFlags _permanentFlags =
								ImapMessageFlags.Answered |
								ImapMessageFlags.Deleted |
								ImapMessageFlags.Draft |
								ImapMessageFlags.Flagged |
								ImapMessageFlags.Recent |
								ImapMessageFlags.Seen;
		private bool	   _readOnly = true;

		#endregion

		#endregion


		#region Constructors

		/// <summary>
		/// hasFlags decides whether SupportedFlags and PermanentFlags may be read. ParseFolder and
		/// ParseStatus always pass false.
		/// </summary>
		internal ImapFolder(string folder, bool readOnly, bool hasFlags)
		{
			_folder = folder;
			_readOnly = readOnly;
			_hasFlags = hasFlags;
		}

		#endregion


		#region Members

		#region Public

		#region Properties

		/// <summary>Gets a value indicating whether an IMAP folder can have child folders.</summary>
		///
		/// <value><see langword="true"/> if an IMAP folder can have child folders; <see langword="false"/> otherwise.</value>
		///
		/// <remarks>
		/// <para>If the <see cref="CanContainInferiors"/> property is set to <see langword="true"/> then it is not guaranteed that an IMAP folder does have child folders. One should call the <see cref="ImapClient.ListAsync(string,string)"/> method to discover whether this folder has child folders.</para>
		/// </remarks>
		public bool CanContainInferiors
		{
			// True unless \Noinferiors was reported. A folder parsed without any attribute list
			// therefore reports true.
			get { return (_type & FolderFlags.NoInferiors) == 0; }
		}

		/// <summary>Gets a string used to create a level of hierarchy in this folder's name.</summary>
		///
		/// <value>A <see cref="String"/> value used to create a level of hierarchy in this folder's name.</value>
		///
		/// <exception cref="InvalidOperationException">The <see cref="Delimiter"/> property is called on an instance of the <see cref="ImapFolder"/> object, that is not returned by the <see cref="ImapClient.ListAsync(string,string)"/> method.</exception>
		public string Delimiter
		{
			get
			{
				// Only ParseFolder sets _delimiter, so null here means this object did not come
				// from a LIST reply.
				if (_delimiter == null)
				{
					throw new InvalidOperationException(
						"Delimiter is only available in ImapFolder objects returned by a call to Imap.GetFolderList.");
				}
				return _delimiter;
			}
		}

		/// <summary>Gets a value indicating whether some actions should be executed with this folder.</summary>
		///
		/// <value><see langword="true"/> if some actions need to be executed with this folder; <see langword="false"/> otherwise.</value>
		///
		/// <remarks>
		/// <para><see cref="IsInteresting"/> is set to <see langword="true"/> when a folder has a <i>\Marked</i> flag or some messages in this folder are marked as recent.</para>
		/// </remarks>
		public bool IsInteresting
		{
			get { return _countRecent > 0 || (_type & FolderFlags.Marked) != 0; }
		}

		/// <summary>Gets a value indicating whether an IMAP folder can be selected.</summary>
		///
		/// <value><see langword="true"/> if the IMAP folder can be selected; <see langword="false"/> otherwise.</value>
		///
		/// <remarks>
		/// <para>If the <see cref="IsSelectable"/> property is set to <see langword="true"/> then it may not be possible to select an IMAP folder because of insufficient access rights.</para>
		/// </remarks>
		public bool IsSelectable
		{
			get { return (_type & FolderFlags.NoSelect) == 0; }
		}

		/// <summary>Gets a name of this folder.</summary>
		///
		/// <value>A <see cref="String"/> value that is the name of this folder.</value>
		public string Name
		{
			get { return _folder; }
		}

		/// <summary>Gets a unique ID that will be assigned to the next new message in this folder.</summary>
		///
		/// <value>A <see cref="String"/> value that is a unique ID that will be assigned to the next new message in this folder.</value>
		///
		/// <remarks>
		/// <para>The <see cref="NextUniqueId"/> value becomes valid after a call to the <see cref="ImapClient.ExamineAsync(string)"/>, <see cref="ImapClient.SelectAsync(string)"/> or <see cref="ImapClient.GetStatusAsync(string,ImapStatusFields)"/> methods.</para>
		/// </remarks>
		public string NextUniqueId
		{
			get
			{
				// Zero in either part means the server has not reported it yet. Null is returned
				// instead of building an ID from a missing part.
				if (_UIDNext == 0)
				{
					return null;
				}

				if (_UIDValidity == 0)
				{
					return null;
				}

				return ImapMessageSet.BuildUniqueId(_UIDValidity, _UIDNext);
			}
		}

		/// <summary>Gets a number of this folder's messages that should be marked as not seen.</summary>
		///
		/// <value>An <see cref="Int32"/> value that is a number of this folder's messages that should be marked as not seen.</value>
		///
		/// <remarks>
		/// <para>The <see cref="NotSeenMessageCount"/> value becomes valid after a call to the <see cref="ImapClient.ExamineAsync(string)"/>, <see cref="ImapClient.SelectAsync(string)"/> or <see cref="ImapClient.GetStatusAsync(string,ImapStatusFields)"/> methods.</para>
		/// </remarks>
		public int NotSeenMessageCount
		{
			get
			{
				// STATUS gives the unseen count directly. SELECT and EXAMINE give only the
				// sequence number of the first unseen message, so the fallback counts every
				// message from that one onward. With 10 messages and first unseen 7, the result is
				// 10 - 7 + 1 = 4. Max keeps the result at 0 or above when the first unseen number
				// exceeds the count.
				if (_unseenCount > 0)
				{
					return _unseenCount;
				}

				return _firstUnseen > 0 ? Math.Max(0, _countMessage - _firstUnseen + 1) : 0;
			}
		}

		/// <summary>Gets message flags (<see cref="ImapMessageFlags"/>) that are permanently supported or provided by the IMAP server.</summary>
		///
		/// <value>A combination of the <see cref="ImapMessageFlags"/> values indicating message flags (<see cref="ImapMessageFlags"/>) that are permanently supported or provided by the IMAP server.</value>
		///
		/// <exception cref="InvalidOperationException">The <see cref="PermanentFlags"/> property is called on an instance of the <see cref="ImapFolder"/> object, that is not returned by the <see cref="ImapClient.CurrentFolder"/> property.</exception>
		///
		/// <remarks>
		/// <para>For example, the <i>\Seen</i> and <i>\Deleted</i> flags are usually permanent.</para>
		/// </remarks>
		public ImapMessageFlags PermanentFlags
		{
			get
			{
				if (!_hasFlags)
				{
					throw new InvalidOperationException(
						"SupportedFlags and PermanentFlags properties are only available in ImapFolder object returned by Imap.CurrentFolder property.");
				}
				return _permanentFlags;
			}
		}

		/// <summary>Gets a value indicating whether this folder is opened in read-only mode.</summary>
		///
		/// <value><see langword="true"/> if this folder is opened in read-only mode; <see langword="false"/> otherwise.</value>
		///
		/// <remarks>
		/// <para>Any changes to this folder's messages cannot be saved when this folder is opened in read-only mode.</para>
		/// </remarks>
		public bool ReadOnly
		{
			get { return _readOnly; }
		}
		/// <summary>Gets a number of this folder's messages that are recent.</summary>
		///
		/// <value>An <see cref="Int32"/> value that is a number of this folder's messages that are recent.</value>
		///
		/// <remarks>
		/// <para>The <see cref="RecentMessageCount"/> value becomes valid after a call to the <see cref="ImapClient.ExamineAsync(string)"/>, <see cref="ImapClient.SelectAsync(string)"/> or <see cref="ImapClient.GetStatusAsync(string,ImapStatusFields)"/> methods.</para>
		/// </remarks>
		public int RecentMessageCount
		{
			// Clamped to the total, so 5 recent with 3 messages reports 3.
			get { return Math.Min(_countRecent, _countMessage); }
		}

		/// <summary>Gets message flags (<see cref="ImapMessageFlags"/>) that are supported by the IMAP server and can be assigned to a message.</summary>
		///
		/// <value>A combination of the <see cref="ImapMessageFlags"/> values indicating message flags (<see cref="ImapMessageFlags"/>) that are supported by the IMAP server and can be assigned to a message.</value>
		///
		/// <exception cref="InvalidOperationException">The <see cref="SupportedFlags"/> property is called on an instance of the <see cref="ImapFolder"/> object, that is not returned by the <see cref="ImapClient.CurrentFolder"/> property.</exception>
		public ImapMessageFlags SupportedFlags
		{
			get
			{
				if (!_hasFlags)
				{
					throw new InvalidOperationException(
						"SupportedFlags and PermanentFlags properties are only available in ImapFolder object returned by Imap.CurrentFolder property.");
				}
				return _flags;
			}
		}

		/// <summary>Gets a number of registered messages in this folder.</summary>
		///
		/// <value>An <see cref="Int32"/> value that is a number of registered messages in this folder.</value>
		///
		/// <remarks>
		/// <para>The <see cref="TotalMessageCount"/> value becomes valid after a call to the <see cref="ImapClient.ExamineAsync(string)"/>, <see cref="ImapClient.SelectAsync(string)"/> or <see cref="ImapClient.GetStatusAsync(string,ImapStatusFields)"/> methods.</para>
		/// </remarks>
		public int TotalMessageCount
		{
			get { return _countMessage; }
		}

		/// <summary>Gets a 32-bit unsigned integer value that uniquely identifies a selected folder within a set of other folders selected from the same IMAP server.</summary>
		///
		/// <value>A 32-bit unsigned integer value that uniquely identifies a selected folder within a set of other folders selected from the same IMAP server.</value>
		///
		/// <remarks><para>The <see cref="ValidityId"/> value becomes valid after a call to the <see cref="ImapClient.ExamineAsync(string)"/>, <see cref="ImapClient.SelectAsync(string)"/> or <see cref="ImapClient.GetStatusAsync(string,ImapStatusFields)"/> methods.</para></remarks>
		public long ValidityId
		{
			// Widened to long so that UIDVALIDITY values above Int32.MaxValue stay positive.
			get { return (long) _UIDValidity; }
		}

		#endregion

		#endregion

		#region Internal

		internal static ImapFolder ParseFolder(ImapNode node)
		{
			// A LIST reply node holds the attribute list at 0, the delimiter at 1 and the name at
			// 2. Anything shorter, or a delimiter or name that is not a string, is a parsing
			// error.
			if (node.Count < 3)
			{
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			}
			var delim = node.GetStringNode(1);
			var folder = node.GetStringNode(2);
			if (delim == null || folder == null)
			{
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			}
			// The name is decoded from modified UTF-7 here. ParseStatus does not decode its folder
			// name.
			var new_folder = new ImapFolder(ImapTools.ConvertFromModUTF7(folder), false, false);
			new_folder._delimiter = delim;

			// Parsing flags
			var flags = node.GetNode(0) as ImapNode;
			// The attribute list may be missing or may not be a node. The folder then keeps no
			// attribute bits.
			if (flags != null)
			{
				for (var i = 0; i < flags.Count; i++)
				{
					var val = flags.GetStringNode(i);
					if (val == null)
					{
						continue;
					}
					// Upper-casing with the invariant culture matches attributes in any letter
					// case regardless of the current culture. Unrecognised attributes are ignored.
					switch (val.ToUpper(CultureInfo.InvariantCulture))
					{
						case "\\HASNOCHILDREN":
							new_folder._type |= FolderFlags.HasNoChildren;
							break;
						case "\\HASCHILDREN":
							new_folder._type |= FolderFlags.HasChildren;
							break;
						case "\\NOINFERIORS":
							new_folder._type |= FolderFlags.NoInferiors;
							break;
						case "\\NOSELECT":
							new_folder._type |= FolderFlags.NoSelect;
							break;
						case "\\MARKED":
							new_folder._type |= FolderFlags.Marked;
							break;
						case "\\UNMARKED":
							new_folder._type |= FolderFlags.NotMarked;
							break;
					}
				}
			}
			return new_folder;
		}

		internal static ImapFolder ParseStatus(string folder, ImapNode node)
		{
			// A STATUS reply node needs at least two items; item 1 is the list of name/value
			// pairs.
			if (node.Count < 2)
			{
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			}

			var new_folder = new ImapFolder(folder, false, false);
			var status_flags = node.GetNode(1) as ImapNode;
			if (status_flags != null)
			{
				// Steps two at a time. The Count - 1 bound drops a trailing name that has no
				// value, so with 5 items the pairs are (0,1) and (2,3) and item 4 is ignored.
				for (var i = 0; i < status_flags.Count - 1; i += 2)
				{
					var name = status_flags.GetStringNode(i);
					var val = status_flags.GetStringNode(i + 1);
					if (name != null && val != null)
					{
						new_folder.SetParameter(name, val, "STATUS");
					}
				}
			}
			return new_folder;
		}


		internal void SetFlags(string name, ImapMessageFlags flags)
		{
			// Names are compared case-sensitively, and any other name leaves both flag sets
			// unchanged.
			switch (name)
			{
				case "FLAGS":
					_flags = flags;
					break;
				case "PERMANENTFLAGS":
					_permanentFlags = flags;
					break;
			}
		}

		internal void SetParameter(string name, string val, string command)
		{
			// Names are matched in any letter case, and unknown names are ignored.
			switch (name.ToUpper(CultureInfo.InvariantCulture))
			{
				case "MESSAGES":
				case "EXISTS":
					_countMessage = ImapTools.ToInt32(val, 0);
					break;
				case "UNSEEN":
					// In STATUS, UNSEEN is a count. Otherwise it is the sequence number of the
					// first unseen message. Each branch clears the other field, so
					// NotSeenMessageCount uses only the latest kind.
					if (command == "STATUS")
					{
						_firstUnseen = 0;
						_unseenCount = ImapTools.ToInt32(val, 0);
					}
					else
					{
						_firstUnseen = ImapTools.ToInt32(val, 0);
						_unseenCount = 0;
					}
					break;
				case "RECENT":
					_countRecent = ImapTools.ToInt32(val, 0);
					break;
				case "UIDNEXT":
					_UIDNext = ImapTools.ToUInt32(val, 0);
					break;
				case "UIDVALIDITY":
					_UIDValidity = ImapTools.ToUInt32(val, 0);
					break;
				case "EXPUNGE":
					{
						// The count is lowered by one only when the number is at most the current
						// count, so a count of 10 with EXPUNGE 4 or 10 gives 9. Int32.MaxValue is passed
						// for this case, and that value never lowers the count.
						var num = ImapTools.ToInt32(val, Int32.MaxValue);
						if (num <= _countMessage)
						{
							_countMessage--;
						}
					}
					break;
			}
		}

		#endregion

		#endregion
	} // ImapFolder
} // Imap4
