namespace ZalvoLio.Frame.Mail.Net
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Runtime.Serialization;
	using System.Security.Permissions;


	/// <summary>Represents a collection of <see cref="ImapFolder"/> objects.</summary>
	[Serializable]
	public sealed class ImapFolderCollection: IEnumerable, ISerializable
	{
		/// <summary>
		/// The list keeps insertion order and also holds folders with a null name. The name table
		/// indexes named folders for duplicate checks, and both must change together under the lock
		/// on _list.
		/// </summary>
		private readonly ArrayList		_list;
		private readonly Hashtable		_nameTable;


		/// <summary>Initializes a new instance of the <see cref="ImapFolderCollection"/> class.</summary>
		public ImapFolderCollection()
			: this(new ArrayList(), new Hashtable()) {}

		/// <summary>
		/// Only the list is serialized, so the name table is rebuilt here. When names repeat, the
		/// first folder in the list keeps the name.
		/// </summary>
		private ImapFolderCollection(SerializationInfo info, StreamingContext context)
		{
			_nameTable = new Hashtable();
			_list = (ArrayList) info.GetValue("folderList", typeof(ArrayList));
			for (var i = 0; i < _list.Count; i++)
			{
				var folder = (ImapFolder) _list[i];
				if (folder.Name != null && !_nameTable.Contains(folder.Name))
				{
					_nameTable.Add(folder.Name, folder);
				}
			}
		}

		private ImapFolderCollection(ArrayList folderList, Hashtable nameTable)
		{
			_nameTable = nameTable;
			_list = folderList;
		}


		/// <summary>Adds an <see cref="ImapFolder"/> object to an <see cref="ImapFolderCollection"/> object.</summary>
		///
		/// <param name="item">A folder to add to a folder collection.</param>
		///
		/// <exception cref="ArgumentNullException">The <i>item</i> parameter is <b>null</b> reference (<b>Nothing</b> in Visual Basic).</exception>
		/// <exception cref="ArgumentException">A folder collection already contains folder <i>item</i>.</exception>
		public void Add(ImapFolder item)
		{
			// The lock is on _list, the same object SyncRoot returns, so callers locking SyncRoot
			// are excluded from Add and RemoveAt.
			lock (_list)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}
				// A folder with a null name goes into the list only, without any duplicate check.
				if (item.Name != null)
				{
					if (_nameTable.Contains(item.Name))
					{
						throw new ArgumentException(
							String.Format(CultureInfo.InvariantCulture, "ImapFolderCollection already contains folder '{0}'.", item.Name),
							"item");
					}
					_nameTable.Add(item.Name, item);
				}
				_list.Add(item);
			}
		}

		/// <summary>Creates a new copy of the folder collection.</summary>
		///
		/// <returns>A new copy of the folder collection.</returns>
		///
		/// <remarks>
		/// <para>The collection copy will contain the same folders in the same order as the original collection.</para>
		/// </remarks>
		public ImapFolderCollection Clone()
		{
			// A shallow copy: both collections share the same ImapFolder objects, but adding or
			// removing in one leaves the other unchanged.
			return new ImapFolderCollection((ArrayList) _list.Clone(), (Hashtable) _nameTable.Clone());
		}

		/// <summary>Returns an <see cref="IEnumerator"/> object that can be used to iterate through a <see cref="ImapFolderCollection"/>.</summary>
		///
		/// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through a <see cref="ImapFolderCollection"/>.</returns>
		public IEnumerator GetEnumerator()
		{
			// Enumerates the live list. The ArrayList enumerator throws InvalidOperationException
			// if the list changes during enumeration.
			return _list.GetEnumerator();
		}

		/// <summary>Removes a folder located at the specified position from a <see cref="ImapFolderCollection"/> object.</summary>
		///
		/// <param name="index">A zero-based index of a folder to remove.</param>
		///
		/// <exception cref="ArgumentOutOfRangeException">The <i>index</i> parameter is out of range of a folder list.</exception>
		public void RemoveAt(int index)
		{
			ImapFolder folder;

			lock (_list)
			{
				if (index < 0 || index >= _list.Count)
				{
					throw Messages.CreateArgumentOutOfRangeException("index", index, "Index is out of the bounds of an array.");
				}

				folder = (ImapFolder) _list[index];

				_list.RemoveAt(index);
				// Add rejects duplicate names, so this name maps to the folder just removed.
				if (folder.Name != null)
				{
					_nameTable.Remove(folder.Name);
				}
			}
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("folderList", _list);
		}


		/// <summary>Gets a number of folders in this folder collection.</summary>
		///
		/// <value>An <see cref="Int32"/> value that is a number of folders contained in this folder collection.</value>
		public int Count { get { return _list.Count; } }

		/// <summary>Gets the folder that is located at the specified position in the folder collection.</summary>
		///
		/// <value>An <see cref="ImapFolder"/> object located at the specified position in the folder collection.</value>
		///
		/// <exception cref="ArgumentOutOfRangeException">The <i>index</i> parameter is out of range of the folder list.</exception>
		public ImapFolder this[int index] { get { return (ImapFolder) _list[index]; } }

		/// <summary>Gets an <see cref="Object"/> object that can be used to synchronize access to the <see cref="ImapFolderCollection"/> object.</summary>
		///
		/// <value>An <see cref="Object"/> object that can be used to synchronize access to the <see cref="ImapFolderCollection"/> object.</value>
		///
		/// <remarks>
		/// <para><see cref="SyncRoot"/> property should be used to synchronize access to the <see cref="ImapFolderCollection"/> object in multy-thread applications.</para>
		/// </remarks>
		public object SyncRoot { get { return _list; } }
	} // ImapFolderCollection
} // Imap4
