using System;
using System.Collections;
using System.Text;

namespace ZalvoLio.Frame.Mail.Net
{
    /// <summary>
    /// Represents a set of messages that is used as an argument to many IMAP operation.
    /// </summary>
    public class ImapMessageSet
    {
        private readonly ArrayList _list;
        /// <summary>
        /// Each read of All builds a new set, so this field holds its own instance made at type
        /// load.
        /// </summary>
        internal static readonly ImapMessageSet InternalAll = All;
        private ImapIdType _type;
        private uint _validity;

        /// <summary>
        /// Initializes a new empty message set.
        /// </summary>
        public ImapMessageSet()
        {
            _list = new ArrayList();
        }

        /// <summary>
        /// Initializes a new instance of message set containing the specified message sequence numbers.
        /// </summary>
        /// <param name="sequenceNumbers">A list of message sequence numbers.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sequenceNumbers"/> is a null reference
        /// (<b>Nothing</b> in Visual Basic).</exception>
        /// <exception cref="ArgumentOutOfRangeException">One or more elements of <paramref name="sequenceNumbers"/> array is less that 1 or greater than <see cref="Int32.MaxValue"/>-1.</exception>
        public ImapMessageSet(params int[] sequenceNumbers)
        {
            _list = new ArrayList();
            if (sequenceNumbers == null)
            {
                throw new ArgumentNullException("sequenceNumbers");
            }
            // All values are checked before any is added, so a bad element leaves the set empty.
            _type = ImapIdType.SequenceNumber;
            for (var i = 0; i < sequenceNumbers.Length; i++)
            {
                // Int32.MaxValue is refused, most likely because All uses it as its upper bound.
                if (sequenceNumbers[i] <= 0 || sequenceNumbers[i] == Int32.MaxValue)
                {
                    throw Messages.CreateArgumentOutOfRangeException("sequenceNumbers[" + i + "]",
                                                                     sequenceNumbers[i],
                                                                     "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
                }
            }
            for (var i = 0; i < sequenceNumbers.Length; i++)
            {
                var number = (uint) sequenceNumbers[i];
                _list.Add(new ImapRange(number, number));
            }
            Optimize();
        }

        /// <summary>
        /// Initializes a new instance of message set containing the specified message unique IDs.
        /// </summary>
        /// <param name="uniqueIds">A list of message unique IDs.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uniqueIds"/> is a null reference
        /// (<b>Nothing</b> in Visual Basic).</exception>
        /// <exception cref="ArgumentException">All unique IDs specified by <paramref name="uniqueIds"/> array do not describe a single folder or are invalid.</exception>
        public ImapMessageSet(params string[] uniqueIds)
        {
            _list = new ArrayList();
            if (uniqueIds == null)
            {
                throw new ArgumentNullException("uniqueIds");
            }
            _type = ImapIdType.UniqueID;
            var ids = new uint[uniqueIds.Length];
            // Every ID must decode, have a nonzero message part, and share the first ID's
            // validity. Otherwise the whole array is rejected.
            for (var i = 0; i < uniqueIds.Length; i++)
            {
                uint validity;
                uint id;
                if (!ParseUniqueId(uniqueIds[i], out validity, out id))
                {
                    throw new ArgumentException("Specified unique ID is invalid.", "uniqueIds");
                }
                if (id == 0)
                {
                    throw new ArgumentException("Specified unique ID is invalid.", "uniqueIds");
                }
                if (i == 0)
                {
                    _validity = validity;
                }
                else if (validity != _validity)
                {
                    throw new ArgumentException("Specified unique IDs do not describe messages in a single folder.", "uniqueIds");
                }
                ids[i] = id;
            }
            for (var j = 0; j < ids.Length; j++)
            {
                _list.Add(new ImapRange(ids[j], ids[j]));
            }
            Optimize();
        }

        internal ImapMessageSet(ImapIdType type, uint validity)
        {
            _list = new ArrayList();
            _type = type;
            _validity = validity;
        }

        /// <summary>
        /// Adds a message with the specified sequence number to the message set.
        /// </summary>
        /// <param name="sequenceNumber">A message sequence number.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="sequenceNumber"/> is less that 1 or greater than
        /// <see cref="Int32.MaxValue"/> - 1.</exception>
        /// <exception cref="InvalidOperationException">Unique IDs and sequence numbers cannot be combined in a single message set.</exception>
        public void Add(int sequenceNumber)
        {
            // The first addition fixes the set's kind; after that, sequence numbers and unique IDs
            // cannot be mixed.
            if (_type == ImapIdType.Undefined)
            {
                _type = ImapIdType.SequenceNumber;
                _validity = 0;
            }
            else if (_type != ImapIdType.SequenceNumber)
            {
                throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");
            }
            if (sequenceNumber <= 0 || sequenceNumber == Int32.MaxValue)
            {
                throw Messages.CreateArgumentOutOfRangeException("sequenceNumber",
                                                                 sequenceNumber,
                                                                 "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }
            _list.Add(new ImapRange((uint) sequenceNumber, (uint) sequenceNumber));
            Optimize();
        }

        /// <summary>
        /// Adds a message with the specified unique ID to the message set.
        /// </summary>
        /// <param name="uniqueId">A message unique ID.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uniqueId"/> is a null reference
        /// (<b>Nothing</b> in Visual Basic).</exception>
        /// <exception cref="ArgumentException"><paramref name="uniqueId"/> describes a message in a different
        /// folder.</exception>
        /// <exception cref="InvalidOperationException">Unique IDs and sequence numbers cannot be combined in a single message set.</exception>
        public void Add(string uniqueId)
        {
            if (uniqueId == null)
            {
                throw new ArgumentNullException("uniqueId");
            }
            uint id;
            uint validity;
            if (!ParseUniqueId(uniqueId, out validity, out id))
            {
                throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
            }
            if (_type == ImapIdType.Undefined)
            {
                _type = ImapIdType.UniqueID;
                _validity = validity;
            }
            else
            {
                if (_type != ImapIdType.UniqueID)
                {
                    throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");
                }
                if (validity != _validity)
                {
                    throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "uniqueId");
                }
            }
            _list.Add(new ImapRange(id, id));
            Optimize();
        }

        /// <summary>
        /// Adds without validation or Optimize. The callers pass a single value, so the list stays
        /// sorted.
        /// </summary>
        internal void AddInternal(uint id)
        {
            _list.Add(new ImapRange(id, id));
        }

        /// <summary>
        /// Adds an inclusive range of messages to a message set.
        /// </summary>
        /// <param name="from">The sequence number of the first message in the range.</param>
        /// <param name="to">The sequence number of the last message in the range.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="from"/> is less that 1 or greater than
        /// <see cref="Int32.MaxValue"/> - 1 or <paramref name="to"/> is less than 1.</exception>
        /// <exception cref="ArgumentException">Lower bound is greater than upper bound.</exception>
        /// <exception cref="InvalidOperationException">Unique IDs and sequence numbers cannot be combined in a single message set.</exception>
        public void AddRange(int from, int to)
        {
            if (_type == ImapIdType.Undefined)
            {
                _type = ImapIdType.SequenceNumber;
                _validity = 0;
            }
            else if (_type != ImapIdType.SequenceNumber)
            {
                throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");
            }
            if (from <= 0 || from == Int32.MaxValue)
            {
                throw Messages.CreateArgumentOutOfRangeException("from",
                                                                 from,
                                                                 "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }
            // The upper bound may be Int32.MaxValue, and All relies on that.
            if (to <= 0)
            {
                throw Messages.CreateArgumentOutOfRangeException("to",
                                                                 to,
                                                                 "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }
            if (to < from)
            {
                throw new ArgumentException("Lower bound is greater that upper bound.", "to");
            }
            _list.Add(new ImapRange((uint) from, (uint) to));
            Optimize();
        }

        /// <summary>
        /// Adds an inclusive range of messages to a message set.
        /// </summary>
        /// <param name="first">The unique ID of the first message in the range.</param>
        /// <param name="last">The unique ID of the last message in the range.</param>
        /// <exception cref="InvalidOperationException">Unique IDs and sequence numbers cannot be combined in a single message set.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="first"/> is a null reference
        /// (<b>Nothing</b> in Visual Basic); or <paramref name="last"/> is a null reference
        /// (<b>Nothing</b> in Visual Basic).</exception>
        /// <exception cref="ArgumentException"><paramref name="first"/> describes a message in a different
        /// folder; or <paramref name="last"/> describes a message in a different
        /// folder.</exception>
        public void AddRange(string first, string last)
        {
            if (first == null)
            {
                throw new ArgumentNullException("first");
            }
            if (last == null)
            {
                throw new ArgumentNullException("last");
            }
            uint firstId;
            uint lastId;
            uint firstValidity;
            if (!ParseUniqueId(first, out firstValidity, out firstId))
            {
                throw new ArgumentException("Specified unique ID is invalid.", "first");
            }
            uint lastValidity;
            if (!ParseUniqueId(last, out lastValidity, out lastId))
            {
                throw new ArgumentException("Specified unique ID is invalid.", "last");
            }
            // Both ends of a range must come from the same folder validity.
            if (firstValidity != lastValidity)
            {
                throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "last");
            }
            if (_type == ImapIdType.Undefined)
            {
                _type = ImapIdType.UniqueID;
                _validity = firstValidity;
            }
            else
            {
                if (_type != ImapIdType.UniqueID)
                {
                    throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");
                }
                if (firstValidity != _validity)
                {
                    throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "last");
                }
            }
            // The two ends are not checked for order here.
            _list.Add(new ImapRange(firstId, lastId));
            Optimize();
        }

        internal static ImapMessageSet Build(int sequenceNumber)
        {
            if (sequenceNumber <= 0 || sequenceNumber == Int32.MaxValue)
            {
                throw Messages.CreateArgumentOutOfRangeException("sequenceNumber",
                                                                 sequenceNumber,
                                                                 "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }
            var set = new ImapMessageSet(ImapIdType.SequenceNumber, 0);
            set.AddInternal((uint) sequenceNumber);
            return set;
        }

        internal static ImapMessageSet Build(string uniqueId)
        {
            if (uniqueId == null)
            {
                throw new ArgumentNullException("uniqueId");
            }
            uint validity;
            uint id;
            if (!ParseUniqueId(uniqueId, out validity, out id))
            {
                throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
            }
            var set = new ImapMessageSet(ImapIdType.UniqueID, validity);
            set.AddInternal(id);
            return set;
        }

        /// <summary>
        /// Builds a message unique ID from the specified parts.
        /// </summary>
        /// <param name="validity">Current folder's unique message ID validity value.</param>
        /// <param name="id">Message's unique ID as it is specified in envelope.</param>
        /// <returns>Full message unique ID.</returns>
        /// <exception cref="ArgumentOutOfRangeException">One of values is out of range of valid values.</exception>
        public static string BuildUniqueId(long validity, long id)
        {
            if (validity < 0L || validity > 0xffffffffL)
            {
                throw Messages.CreateArgumentOutOfRangeException("validity", validity,
                                                                 "Argument is out of range of valid values.");
            }
            if (id < 0L || id > 0xffffffffL)
            {
                throw Messages.CreateArgumentOutOfRangeException("id", id, "Argument is out of range of valid values.");
            }
            return BuildUniqueId((uint) validity, (uint) id);
        }

        /// <summary>
        /// Packs the validity and ID big-endian into bytes 1 to 8 after a zero byte, giving 12
        /// Base64 characters. Leading 'A's, which encode zero bits, are then trimmed. ParseUniqueId
        /// pads them back to get the same values.
        /// </summary>
        internal static string BuildUniqueId(uint validity, uint id)
        {
            var buffer = new byte[9];
            buffer[1] = (byte) ((validity >> 24) & 0xff);
            buffer[2] = (byte) ((validity >> 16) & 0xff);
            buffer[3] = (byte) ((validity >> 8) & 0xff);
            buffer[4] = (byte) (validity & 0xff);
            buffer[5] = (byte) ((id >> 24) & 0xff);
            buffer[6] = (byte) ((id >> 16) & 0xff);
            buffer[7] = (byte) ((id >> 8) & 0xff);
            buffer[8] = (byte) (id & 0xff);
            return Convert.ToBase64String(buffer, 0, buffer.Length).TrimStart(new[] {'A'});
        }

        /// <summary>
        /// Formats the set as an IMAP sequence such as "1:5,9". A set that never had an item added
        /// gives the full range. A set with a nonzero validity must match the given folder
        /// validity.
        /// </summary>
        internal StringBuilder GetSequence(uint validity)
        {
            if (_type == ImapIdType.Undefined)
            {
                return new StringBuilder(ImapRange.All.ToString());
            }
            if (_validity > 0 && validity != _validity)
            {
                throw new ArgumentException("Specified message set contains messages that do not belong to the current folder.");
            }
            if (_list.Count == 0)
            {
                throw new ImapException("Message set is empty.", ImapExceptionStatus.OperationFailure);
            }
            var builder = new StringBuilder();
            for (var i = 0; i < _list.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                builder.Append(_list[i].ToString());
            }
            return builder;
        }

        /// <summary>
        /// Sorts the ranges and merges neighbours that Combine can join. After a merge, the index
        /// steps back so the merged range is tried against the next one.
        /// </summary>
        internal void Optimize()
        {
            _list.Sort();
            for (var i = 0; i < (_list.Count - 1); i++)
            {
                var range = (ImapRange) _list[i];
                var other = (ImapRange) _list[i + 1];
                var combined = range.Combine(other);
                if (combined != null)
                {
                    // Drops the first range and replaces the second with the merged one, e.g. 1:3
                    // and 4:6 become a single 1:6 when Combine joins them.
                    _list.RemoveAt(i);
                    _list[i] = combined;
                    i--;
                }
            }
        }

        /// <summary>
        /// Parses message's unique ID to flags and unique ID.
        /// </summary>
        /// <param name="uniqueId">A message's full unique ID.</param>
        /// <param name="validity">Message's folder unique ID validity value.</param>
        /// <param name="id">Message's unique ID.</param>
        /// <returns>Returns true if parsing is successful; otherwise - false.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="uniqueId"/> is a null reference
        /// (<b>Nothing</b> in Visual Basic).</exception>
        public static bool ParseUniqueId(string uniqueId, out long validity, out long id)
        {
            if (uniqueId == null)
            {
                throw new ArgumentNullException("uniqueId");
            }
            validity = 0L;
            id = 0L;
            uint folderValidity;
            uint messageId;
            if (!ParseUniqueId(uniqueId, out folderValidity, out messageId))
            {
                return false;
            }
            validity = folderValidity;
            id = messageId;
            return true;
        }

        internal static bool ParseUniqueId(string uniqueId, out uint validity, out uint id)
        {
            validity = 0;
            id = 0;
            // More than 12 characters cannot decode to 9 bytes.
            if (uniqueId.Length == 0)
            {
                return false;
            }
            if (uniqueId.Length > 12)
            {
                return false;
            }
            try
            {
                // Puts back the 'A's trimmed by BuildUniqueId, so that 12 characters decode to
                // exactly 9 bytes.
                uniqueId = uniqueId.PadLeft(12, 'A');
                var buffer = Convert.FromBase64String(uniqueId);
                if (buffer.Length != 9)
                {
                    return false;
                }
                // The leading byte must be zero, as BuildUniqueId writes it.
                if (buffer[0] != 0)
                {
                    return false;
                }
                id = (uint) ((((buffer[5] << 0x18) + (buffer[6] << 0x10)) + (buffer[7] << 8)) + buffer[8]);
                // A zero message ID is refused, so BuildUniqueId output with id 0 does not parse
                // back.
                if (id == 0)
                {
                    return false;
                }
                validity = (uint) ((((buffer[1] << 0x18) + (buffer[2] << 0x10)) + (buffer[3] << 8)) + buffer[4]);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        internal static void Validate(int sequenceNumber)
        {
            if (sequenceNumber <= 0 || sequenceNumber == Int32.MaxValue)
            {
                throw Messages.CreateArgumentOutOfRangeException("sequenceNumber",
                                                                 sequenceNumber,
                                                                 "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }
        }

        internal static void Validate(string uniqueId)
        {
            if (uniqueId == null)
            {
                throw new ArgumentNullException("uniqueId");
            }
            uint validity;
            uint id;
            if (!ParseUniqueId(uniqueId, out validity, out id))
            {
                throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
            }
        }

        /// <summary>
        /// Gets the set that includes all available messages.
        /// </summary>
        public static ImapMessageSet All
        {
            get
            {
                var set = new ImapMessageSet();
                set.AddRange(1, Int32.MaxValue);
                return set;
            }
        }

        internal int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Only the first range is checked; after sorting, a full range would come first.
        /// </summary>
        internal bool IsAll
        {
            get
            {
                if (_list.Count == 0)
                {
                    return false;
                }
                var range = (ImapRange) _list[0];
                return range.IsAll;
            }
        }

        /// <summary>
        /// A set with nothing added is reported as sequence numbers.
        /// </summary>
        internal ImapIdType Type
        {
            get
            {
                if (_type == ImapIdType.Undefined)
                {
                    return ImapIdType.SequenceNumber;
                }
                return _type;
            }
        }
    }
}
