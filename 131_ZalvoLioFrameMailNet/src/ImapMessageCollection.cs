namespace ZalvoLio.Frame.Mail.Net
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	/// <summary>Represents a collection of <see cref="ImapMessageInfo"/> objects.</summary>
	[Serializable]
	public sealed class ImapMessageCollection : IEnumerable, ISerializable
	{
		/// <summary>
		/// The list keeps order. The two tables index messages by unique ID and by sequence number,
		/// and a null ID or a sequence number of 0 is not indexed. All three must stay in step
		/// under the lock on _list.
		/// </summary>
		private readonly ArrayList		_list;

		private readonly Hashtable		_numTable;
		private readonly Hashtable		_uidTable;


		/// <summary>Initializes a new instance of the <see cref="ImapMessageCollection"/> class.</summary>
		public ImapMessageCollection()
			: this(new ArrayList(), new Hashtable(), new Hashtable()) {}

		/// <summary>
		/// Only the list is serialized; the lookup tables are rebuilt from it.
		/// </summary>
		private ImapMessageCollection(SerializationInfo info, StreamingContext context)
		{
			_uidTable = new Hashtable();
			_numTable = new Hashtable();
			_list = (ArrayList) info.GetValue("list", typeof(ArrayList));
			FillTables();
		}

		private ImapMessageCollection(ArrayList itemList,
			Hashtable uidTable, Hashtable numTable)
		{
			_uidTable = uidTable;
			_numTable = numTable;

			_list = itemList;
		}


		/// <summary>Adds an <see cref="ImapMessageInfo"/> object to an <see cref="ImapMessageCollection"/> object.</summary>
		///
		/// <param name="item">A message that will be added to a message collection.</param>
		///
		/// <exception cref="ArgumentNullException">The <i>item</i> parameter is <b>null</b> reference (<b>Nothing</b> in Visual Basic).</exception>
		/// <exception cref="ArgumentException">A message collection already contains message <i>item</i>.</exception>
		public void Add(ImapMessageInfo item)
		{
			lock (_list)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}

				if (item.UniqueId != null)
				{
					if (_uidTable.Contains(item.UniqueId))
					{
						throw new ArgumentException(
							String.Format(CultureInfo.InvariantCulture, "ImapMessageCollection already contains message with unique ID '{0}'.", item.UniqueId),
							"item");
					}
				}

				// IMAP sequence numbers start at 1, so 0 here means the number is unknown.
				if (item.SequenceNumber != 0)
				{
					if (_numTable.Contains(item.SequenceNumber))
					{
						throw new ArgumentException(
							String.Format(CultureInfo.InvariantCulture, "ImapMessageCollection already contains message with sequence number '{0}'.", item.SequenceNumber),
							"item");
					}
					_numTable.Add(item.SequenceNumber, item);
				}

				if (item.UniqueId != null)
				{
					_uidTable.Add(item.UniqueId, item);
				}

				_list.Add(item);
			}
		}

		/// <summary>
		/// After the fields are applied, the index for each key not in fields is emptied, so Find
		/// by that key returns null.
		/// </summary>
		internal void ApplyFields(ImapListFields fields)
		{
			foreach (ImapMessageInfo message in _list)
			{
				message.ApplyFields(fields);
			}
			if ((fields & ImapListFields.UniqueId) != ImapListFields.UniqueId)
			{
				_uidTable.Clear();
			}
			if ((fields & ImapListFields.SequenceNumber) != ImapListFields.SequenceNumber)
			{
				_numTable.Clear();
			}
		}

		/// <summary>Creates a new copy of the message collection.</summary>
		///
		/// <returns>A new copy of the message collection.</returns>
		///
		/// <remarks>
		/// <para>The collection copy will contain the same messages in the same order as the original collection.</para>
		/// </remarks>
		public ImapMessageCollection Clone()
		{
			return new ImapMessageCollection((ArrayList) _list.Clone(),
				(Hashtable) _uidTable.Clone(),
				(Hashtable) _numTable.Clone());
		}

		/// <summary>
		/// When keys repeat, the first message in the list keeps the table entry.
		/// </summary>
		private void FillTables()
		{
			for (var i = 0; i < _list.Count; i++)
			{
				var info = (ImapMessageInfo) _list[i];
				if (info.UniqueId != null)
				{
					if (!_uidTable.Contains(info.UniqueId))
					{
						_uidTable.Add(info.UniqueId, info);
					}
				}
				if (info.SequenceNumber != 0)
				{
					if (!_numTable.Contains(info.SequenceNumber))
					{
						_numTable.Add(info.SequenceNumber, info);
					}
				}
			}
		}

		/// <summary>This method returns the same value as the <see cref="this[int]"/> indexer but searches the message by its sequence number instead of an index.</summary>
		///
		/// <param name="sequenceNumber">An 32-bit integer value that is a sequence number of the message to find.</param>
		///
		/// <returns>An <see cref="ImapMessageInfo"/> object representing a message with the specified sequence number.</returns>
		public ImapMessageInfo Find(int sequenceNumber)
		{
			// The Hashtable indexer returns null for a missing key rather than throwing.
			return (ImapMessageInfo) _numTable[sequenceNumber];
		}

		/// <summary>This method returns the same value as the <see cref="this[int]"/> indexer but searches the message by its unique ID instead of an index.</summary>
		///
		/// <param name="uniqueId">A <see cref="String"/> value that is a unique ID of the message to find.</param>
		///
		/// <returns>An <see cref="ImapMessageInfo"/> object representing a message with the specified unique ID.</returns>
		public ImapMessageInfo Find(string uniqueId)
		{
			// A null uniqueId makes the Hashtable indexer throw ArgumentNullException.
			return (ImapMessageInfo) _uidTable[uniqueId];
		}

		/// <summary>Returns an <see cref="IEnumerator"/> object that can be used to iterate through an <see cref="ImapMessageCollection"/>.</summary>
		///
		/// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through an <see cref="ImapMessageCollection"/>.</returns>
		public IEnumerator GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>Returns an <see cref="IEnumerator"/> object that can be used to iterate through a range of message in a <see cref="ImapMessageCollection"/>.</summary>
		///
		/// <param name="index">A zero-based index. There is the first message in the specified range of messages.</param>
		/// <param name="count">An size of the specified range of messages.</param>
		///
		/// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through the range of messages in an <see cref="ImapMessageCollection"/>.</returns>
		///
		/// <exception cref="ArgumentOutOfRangeException">The <i>index</i> parameter is out of range of the messages list.</exception>
		///
		/// <exception cref="ArgumentException">The sum of <i>index</i> and <i>count</i> values exceeds the number of messages in a message collection.</exception>
		public IEnumerator GetEnumerator(int index, int count)
		{
			// ArrayList checks index and count and throws for a range outside the list.
			return _list.GetEnumerator(index, count);
		}

		/// <summary>Removes the first occurrence of the specified message from a <see cref="ImapMessageCollection"/> object.</summary>
		///
		/// <param name="item">A message that will be removed from a message collection.</param>
		///
		/// <exception cref="ArgumentNullException">The <i>item</i> parameter is <b>null</b> reference (<b>Nothing</b> in Visual Basic).</exception>
		/// <exception cref="ArgumentException">A message collection does not contain specified message.</exception>
		///
		/// <remarks>
		/// <para>The message search calls the <see cref="ImapMessageInfo.Equals(Object)"/> method of each message until a match is found.</para>
		/// </remarks>
		public void Remove(ImapMessageInfo item)
		{
			lock (_list)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}

				// Contains and Remove use Equals, so an equal but distinct instance removes the
				// first equal entry. Its table entries are then removed by the keys of item.
				if (!_list.Contains(item))
				{
					throw new ArgumentException("ImapFolderCollection does not contain the message.", "item");
				}

				_list.Remove(item);

				if (item.UniqueId != null)
				{
					_uidTable.Remove(item.UniqueId);
				}
				if (item.SequenceNumber != 0)
				{
					_numTable.Remove(item.SequenceNumber);
				}
			}
		}

		/// <summary>Removes the message located at the specified position from an <see cref="ImapMessageCollection"/> object.</summary>
		///
		/// <param name="index">A zero-based index of a message to remove.</param>
		///
		/// <exception cref="ArgumentOutOfRangeException">The <i>index</i> parameter is out of range of the message list.</exception>
		public void RemoveAt(int index)
		{
			ImapMessageInfo info;

			lock (_list)
			{
				if (index < 0 || index >= _list.Count)
				{
					throw Messages.CreateArgumentOutOfRangeException("index", index, "Index is out of the bounds of an array.");
				}

				info = (ImapMessageInfo) _list[index];

				_list.RemoveAt(index);
				if (info.UniqueId != null)
				{
					_uidTable.Remove(info.UniqueId);
				}
				if (info.SequenceNumber != 0)
				{
					_numTable.Remove(info.SequenceNumber);
				}
			}
		}

		internal void SetParameter(int number, string name, object val, int fields)
		{
			// Fields at or above 0x10000000 make a new message start with no fields, and shouldAdd
			// false is passed to the message.
			var shouldAdd = fields < 0x10000000;
			var info = Find(number);
			// A message is created the first time its sequence number is seen and is indexed only
			// by that number until a UID arrives.
			if (info == null)
			{
				info = shouldAdd ? new ImapMessageInfo(number, (ImapListFields) fields) : new ImapMessageInfo(number, 0);
				_list.Add(info);
				_numTable.Add(number, info);
			}

			if (name != null)
			{
				if (name == "UID")
				{
					var uid = (string) val;
					// The first message to report a UID keeps the table entry. A later duplicate
					// is still set on its own message below.
					if (!_uidTable.Contains(uid))
					{
						_uidTable.Add(uid, info);
					}
				}

				info.SetParameter(name, val, shouldAdd);
			}
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Only the list is written, and the deserialization constructor rebuilds both tables
			// from it.
			info.AddValue("list", _list);
		}


		/// <summary>Gets a number of messages in this message collection.</summary>
		///
		/// <value>An <see cref="Int32"/> value that is a number of messages contained in this message collection.</value>
		public int Count { get { return _list.Count; } }

		/// <summary>Gets the message that is at the specified position in the message collection.</summary>
		///
		/// <value>An <see cref="ImapMessageInfo"/> object located at the specified position in the message collection.</value>
		///
		/// <exception cref="ArgumentOutOfRangeException">The <i>index</i> parameter is out of range of the message list.</exception>
		public ImapMessageInfo this[int index] { get { return (ImapMessageInfo) _list[index]; } }

		/// <summary>Gets an <see cref="Object"/> object that can be used to synchronize access to the <see cref="ImapMessageCollection"/> object.</summary>
		///
		/// <value>An <see cref="Object"/> object that can be used to synchronize access to the <see cref="ImapMessageCollection"/> object.</value>
		///
		/// <remarks>
		/// <para><see cref="SyncRoot"/> property should be used to synchronize access to the <see cref="ImapMessageCollection"/> object in multy-thread applications.</para>
		/// </remarks>
		public object SyncRoot { get { return _list; } }
	} // ImapMessageCollection
} // Imap4
