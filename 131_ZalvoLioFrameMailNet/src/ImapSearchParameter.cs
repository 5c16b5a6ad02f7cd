namespace ZalvoLio.Frame.Mail.Net {
    using System;
    using System.Collections;

    /// <summary>
    /// Provides support for creating mail clients by providing methods that construct IMAP SEARCH parameters.
    /// </summary>
    /// <remarks><para>
    /// IMAP search syntax is too complex and generic to provide explicit support for all parameters.
    /// This class provides all the major parameters and allows combining them via the And and Or methods.
    /// </para><para>
    /// All parameters are converted to protocol defined format according to RFC 3501.
    /// </para></remarks>
    public class ImapSearchParameter {

        #region Arrays

        /// <summary>
        /// Fixed English month abbreviations, so the date format never depends on the current
        /// culture's month names.
        /// </summary>
        private static readonly string[] _months = {
                                                      "Jan", "Feb", "Mar", "Apr", "May", "Jun",
                                                      "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"
                                                  };

        #endregion

        #region Fields

        /// <summary>
        /// Each entry is a string, null, or an ImapSpecialString. DateTime values and other objects
        /// are already turned into text by the constructor.
        /// </summary>
        private readonly object[] _query;

        #endregion

        #region Constructors

        /// <summary>
        /// Turns each argument into its stored form once, at construction, so combining criteria
        /// later only copies entries. A null stays null.
        /// </summary>
        private ImapSearchParameter(Array args) {
            //
            // Convert arguments to strings
            //
            _query = new object[args.Length];
            for(int i = 0; i < args.Length; i++) {
                object value;

                object o = args.GetValue(i);
                if(o == null) {
                    value = null;
                }
                else if(o is DateTime) {
                    DateTime d = (DateTime)o;
                    value = Format(d);
                }
                else if(o is ImapSpecialString) {
                    value = o;
                }
                else {
                    // Numbers and other values use their own ToString; Size relies on this for its
                    // long limits.
                    value = o.ToString();
                }

                _query[i] = value;
            }
        }

        #endregion

        #region Factories

        /// <summary>
        /// Constructs combined criteria entry that is 
        /// matched only if all specified criteria are matched.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Null parameters are ignored.
        /// </para>
        /// </remarks>
        /// <example>
        /// <para>
        /// And &quot;Answered&quot; &quot;Unanswered&quot; 
        /// returns ANSWERED UNANSWERED which always fails.
        /// </para>
        /// <para>
        /// And &quot;Answered&quot; &quot;Recent&quot; 
        /// returns ANSWERED RECENT which means that Answered AND Recent must be true.
        /// </para>
        /// </example>
        public static ImapSearchParameter And(params ImapSearchParameter[] parameters) {
            if(parameters == null) {
                throw new ArgumentNullException("parameters");
            }

            // Builds a trimmed copy only when a null is actually present. Otherwise the caller's
            // array is used as it is.
            if(Array.IndexOf(parameters, null, 0, parameters.Length) >= 0) {
                //
                // Remove null parameters
                //
                var list = new ArrayList();

                foreach (ImapSearchParameter t in parameters) {
                    if(t != null) {
                        list.Add(t);
                    }
                }

                parameters = (ImapSearchParameter[])list.ToArray(typeof(ImapSearchParameter));
            }

            // An array with nothing but nulls ends up empty here and is rejected, just like an
            // empty array.
            if(parameters.Length == 0) {
                throw new ArgumentException(ImapStrings.ArgumentMissingSearchParameters, "parameters");
            }
            if(parameters.Length == 1) {
                // A single parameter is returned as the same instance, not copied.
                return parameters[0];
            }

            int length = 0;

            // The total length is summed first so the combined array can be allocated once.
            for(int i = 0; i < parameters.Length; i++) {
                length += parameters[i].Length;
            }

            var args = new object[length];

            int index = 0;

            for(int i = 0; i < parameters.Length; i++) {
                // CopyTo returns how many entries it wrote, which moves the write position on for
                // the next parameter.
                index += parameters[i].CopyTo(args, index);
            }

            return new ImapSearchParameter(args);

        }

        /// <summary>
        /// Adds an ON criteria to the SEARCH IMAP command that
        /// can be used to specify messages sent (arrived in mailbox)
        /// exactly on the specified day.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Only day part of the specified date is used.
        /// </para>
        /// </remarks>
        public static ImapSearchParameter Arrived(DateTime on) {
            // Dates before 1970 are rejected; the time of day is dropped later by Format.
            if(on.Year < 1970) {
                throw Messages.CreateArgumentOutOfRangeException("on", on, "Argument is out of range of valid values.");
            }

            return Query("ON", on);
        }

        /// <summary>
        /// Adds combined criteria to the SEARCH IMAP command that
        /// can be used to specify messages sent (arrived in mailbox)
        /// between (but not including) the specified days.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If the valid start date is later than the valid end date.
        /// </exception>
        /// <remarks>
        /// <para>
        /// Message arrival is described in day accuracy according
        /// to the RFC 3501.
        /// </para>
        /// <para>
        /// If the 2 parameters specify the same day,
        /// only the 'since' date is used for the SEARCH execution.
        /// </para>
        /// </remarks>
        public static ImapSearchParameter Arrived(DateTime since, DateTime before) {
            // IMAP searches by day precision that's why we throw away the time
            since = since.Date;
            // Both bounds are truncated before they are compared. Two different times on one day
            // therefore compare equal and go to the single-day ON form below.
            before = before.Date;

            // The order check runs on the truncated dates, so since may be later than before
            // within the same day without an exception.
            if(since > before) {
                throw new ArgumentException(ImapStrings.ArgumentLowerBoundGreaterThanUpperBound, "since");
            }
            if(since.Year < 1970) {
                throw Messages.CreateArgumentOutOfRangeException("since", since, "Argument is out of range of valid values.");
            }
            if(before.Year < 1970) {
                throw Messages.CreateArgumentOutOfRangeException("before", before, "Argument is out of range of valid values.");
            }

            // An equal pair can't express a range with the exclusive SINCE/BEFORE keys, so it
            // turns into an ON search for that day.
            if(since == before) {
                return Arrived(since);
            }
            else if(since > DateTime.MinValue) {
                if(before < DateTime.MaxValue) {
                    return Query("SINCE", since, "BEFORE", before);
                }
                else {
                    return Query("SINCE", since);
                }
            }
            else if(before < DateTime.MaxValue) {
                return Query("BEFORE", before);
            }
            else {
                return All;
            }
        }

        /// <summary>
        /// Adds a BCC criteria to the SEARCH IMAP command that
        /// can be used to specify messages that contain the specified 
        /// string in the BCC field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="address"/> is an empty string.
        /// </exception>
        /// <seealso cref="NotBcc"/>
        public static ImapSearchParameter Bcc(string address) {
            if(address == null) {
                throw new ArgumentNullException("address");
            }
            if(address.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "address");
            }

            return Query("BCC", address);
        }

        /// <summary>
        /// Adds a BODY criteria to the SEARCH IMAP command that
        /// can be used to specify messages that contain the specified
        /// string in the body.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="queryTerm"/> is an empty string.
        /// </exception>
        public static ImapSearchParameter Body(string queryTerm) {
            if(queryTerm == null) {
                throw new ArgumentNullException("queryTerm");
            }
            if(queryTerm.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "queryTerm");
            }

            return Query("BODY", queryTerm);
        }

        /// <summary>
        /// Adds a CC criteria to the SEARCH IMAP command that
        /// can be used to specify messages that contain the specified 
        /// string in the CC field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="address"/> is an empty string.
        /// </exception>
        /// <seealso cref="NotCC"/>
        public static ImapSearchParameter CC(string address) {
            if(address == null) {
                throw new ArgumentNullException("address");
            }
            if(address.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "address");
            }

            return Query("CC", address);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Returns false as soon as one string fails to survive an encode/decode round trip,
        /// meaning it holds characters the encoding cannot represent. The ascii flag is only ever
        /// cleared, never set, so a caller can carry it across several parameters. It may be left
        /// partly updated when false is returned.
        /// </summary>
        internal bool CheckEncoding(System.Text.Encoding encoding, ref bool ascii) {
            for(int i = 0; i < _query.Length; i++) {
                var str = _query[i] as string;

                if(str != null) {
                    // Check ASCII
                    if(ascii) {
                        // The scan stops at the first character above 127, since one is enough to
                        // clear the flag.
                        for(int j = 0; j < str.Length; j++) {
                            char ch = str[j];
                            if(ch > 127) {
                                ascii = false;
                                break;
                            }
                        }
                    }

                    // Check current charset
                    byte[] buffer = encoding.GetBytes(str);
                    // A character the encoding cannot map decodes to something else, so the round
                    // trip differs from the original.
                    string decoded = encoding.GetString(buffer, 0, buffer.Length);
                    if(str != decoded) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes all entries starting at index and returns their count. The target must have room
        /// for Length entries from index onward.
        /// </summary>
        internal int CopyTo(object[] array, int index) {
            _query.CopyTo(array, index);
            return _query.Length;
        }

        /// <summary>
        /// Produces the dd-Mon-yyyy search date: day 7 of the third month comes out as "07-Mar-"
        /// followed by the four-digit year. Invariant culture keeps the digits ASCII.
        /// </summary>
        private static string Format(DateTime date) {
            string month = _months[date.Month - 1];
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                "{0:00}-{1}-{2:0000}", date.Day, month, date.Year);
        }

        #endregion
  
        #region Factories

        /// <summary>
        /// Adds a FROM criteria to the SEARCH IMAP command that
        /// can be used to specify messages that contain the specified 
        /// string in the FROM field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="address"/> is an empty string.
        /// </exception>
        /// <seealso cref="NotFrom"/>
        public static ImapSearchParameter From(string address) {
            if(address == null) {
                throw new ArgumentNullException("address");
            }
            if(address.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "address");
            }

            return Query("FROM", address);
        }

        /// <summary>
        /// Adds a TEXT criteria to the SEARCH IMAP command that
        /// can be used to specify messages that contain the specified
        /// string in the header or body.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="queryTerm"/> is an empty string.
        /// </exception>
        public static ImapSearchParameter FullText(string queryTerm) {
            if(queryTerm == null) {
                throw new ArgumentNullException("queryTerm");
            }
            if(queryTerm.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "queryTerm");
            }

            return Query("TEXT", queryTerm);
        }

        /// <summary>
        /// Constructs positive criteria entry that is 
        /// matched if all of the specified flags are set.
        /// </summary>
        /// <example>
        /// HasFlagsAllOf(ImapMessageFlags.Answered | ImapMessageFlags.Draft)
        /// returns ANSWERED DRAFT means
        /// message is answered AND message is draft.
        /// </example>
        public static ImapSearchParameter HasFlagsAllOf(ImapMessageFlags flags) {
            // Keywords are added in a fixed order whatever the order of the flag bits.
            var keywords = new ArrayList();

            if((flags & ImapMessageFlags.Answered) != 0) {
                keywords.Add("ANSWERED");
            }

            if((flags & ImapMessageFlags.Deleted) != 0) {
                keywords.Add("DELETED");
            }

            if((flags & ImapMessageFlags.Draft) != 0) {
                keywords.Add("DRAFT");
            }

            if((flags & ImapMessageFlags.Flagged) != 0) {
                keywords.Add("FLAGGED");
            }

            if((flags & ImapMessageFlags.Seen) != 0) {
                keywords.Add("SEEN");
            }

            if((flags & ImapMessageFlags.Recent) != 0) {
                keywords.Add("RECENT");
            }

            // Flags with none of the known bits set match everything, so ALL is returned rather
            // than an empty criterion.
            if(keywords.Count == 0) {
                return All;
            }
            else {
                return Query(keywords.ToArray());
            }
        }

        /// <summary>
        /// Constructs negative criteria entry that is 
        /// matched if all of the specified flags are NOT set; other keys are NOT checked.
        /// </summary>
        /// <example>
        /// HasFlagsNoneOf(ImapMessageFlags.Deleted | ImapMessageFlags.Seen)
        /// returns UNDELETED UNSEEN means
        /// message is undeleted AND message is unseen.
        /// </example>
        public static ImapSearchParameter HasFlagsNoneOf(ImapMessageFlags flags) {
            var keywords = new ArrayList();

            if((flags & ImapMessageFlags.Answered) != 0) {
                keywords.Add("UNANSWERED");
            }

            if((flags & ImapMessageFlags.Deleted) != 0) {
                keywords.Add("UNDELETED");
            }

            if((flags & ImapMessageFlags.Draft) != 0) {
                keywords.Add("UNDRAFT");
            }

            if((flags & ImapMessageFlags.Flagged) != 0) {
                keywords.Add("UNFLAGGED");
            }

            if((flags & ImapMessageFlags.Seen) != 0) {
                keywords.Add("UNSEEN");
            }

            // IMAP has no UNRECENT key; OLD is the negated form of RECENT.
            if((flags & ImapMessageFlags.Recent) != 0) {
                keywords.Add("OLD");
            }

            // As in HasFlagsAllOf, no known bits means no restriction.
            if(keywords.Count == 0) {
                return All;
            }
            else {
                return Query(keywords.ToArray());
            }
        }

        /// <summary>
        /// Adds a HEADER criteria to the SEARCH IMAP command that
        /// can be used to specify messages that contain a header with specified 
        /// name and a string value in the header.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="queryTerm"/> is an empty string.
        /// </exception>
        public static ImapSearchParameter Header(string headerName, string queryTerm) {
            // A null header name is treated as empty and passes the character check below.
            if(headerName == null) {
                headerName = "";
            }
            if(queryTerm == null) {
                throw new ArgumentNullException("queryTerm");
            }
            if(queryTerm.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "queryTerm");
            }

            // Only ASCII letters, digits and hyphens are allowed in the header name; any other
            // character throws.
            foreach (char ch in headerName) {
                if (ch < 'a' || ch > 'z') {
                    // not lower ASCII character
                    if (ch < 'A' || ch > 'Z') {
                        // not upper ASCII character
                        if (ch < '0' || ch > '9') {
                            // not numeric
                            if (ch != '-') {
                                // not a hyphen
                                throw new ArgumentException(ImapStrings.ArgumentInvalidHeaderName, "headerName");
                            }
                        }
                    }
                }
            }

            return Query("HEADER", headerName, queryTerm);
        }

        /// <summary>
        /// Adds a NOT BCC criteria to the SEARCH IMAP command that
        /// can be used to specify messages that do not contain the specified
        /// string in the BCC field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="address"/> is an empty string.
        /// </exception>
        /// <seealso cref="Bcc"/>
        public static ImapSearchParameter NotBcc(string address) {
            if(address == null) {
                throw new ArgumentNullException("address");
            }
            if(address.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "address");
            }

            return Query("NOT", "BCC", address);
        }

        /// <summary>
        /// Adds a NOT CC criteria to the SEARCH IMAP command that
        /// can be used to specify messages that do not contain the specified
        /// string in the CC field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="address"/> is an empty string.
        /// </exception>
        /// <seealso cref="CC"/>
        public static ImapSearchParameter NotCC(string address) {
            if(address == null) {
                throw new ArgumentNullException("address");
            }
            if(address.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "address");
            }

            return Query("NOT", "CC", address);
        }

        /// <summary>
        /// Adds a NOT FROM criteria to the SEARCH IMAP command that
        /// can be used to specify messages that do not contain the specified
        /// string in the FROM field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="address"/> is an empty string.
        /// </exception>
        /// <seealso cref="From"/>
        public static ImapSearchParameter NotFrom(string address) {
            if(address == null) {
                throw new ArgumentNullException("address");
            }
            if(address.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "address");
            }

            return Query("NOT", "FROM", address);
        }

        /// <summary>
        /// Adds a NOT TO criteria to the SEARCH IMAP command that
        /// can be used to specify messages that do not contain the specified 
        /// string in the TO field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="address"/> is an empty string.
        /// </exception>
        /// <seealso cref="To"/>
        public static ImapSearchParameter NotTo(string address) {
            if(address == null) {
                throw new ArgumentNullException("address");
            }
            if(address.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "address");
            }

            return Query("NOT", "TO", address);
        }

        /// <summary>
        /// Constructs criteria entry that is 
        /// matched only if at least one of the specified criteria is matched.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Null parameters are ignored.
        /// </para>
        /// </remarks>
        /// <example>
        /// <para>
        /// Or "Answered" "Unanswered" 
        /// returns OR ANSWERED UNANSWERED meaning
        /// Answered OR Unanswered.
        /// </para>
        /// <para>
        /// Or "Answered" "Recent" 
        /// returns OR ANSWERED RECENT meaning
        /// Answered OR Recent.
        /// </para>
        /// </example>
        public static ImapSearchParameter Or(params ImapSearchParameter[] parameters) {
            if(parameters == null) {
                throw new ArgumentNullException("parameters");
            }

            // Nulls are removed before counting, as in And.
            if(Array.IndexOf(parameters, null, 0, parameters.Length) >= 0) {
                //
                // Remove null parameters
                //
                var list = new ArrayList();

                foreach (ImapSearchParameter t in parameters) {
                    if(t != null) {
                        list.Add(t);
                    }
                }

                parameters = (ImapSearchParameter[])list.ToArray(typeof(ImapSearchParameter));
            }

            if(parameters.Length == 0) {
                throw new ArgumentException(ImapStrings.ArgumentMissingSearchParameters, "parameters");
            }
            if(parameters.Length == 1) {
                return parameters[0];
            }
            if(parameters.Length == 2) {
                return OrInternal(parameters[0], parameters[1]);
            }

            // The first half gets the smaller share when the count is odd.
            var parameters1 = new ImapSearchParameter[parameters.Length / 2];
            var parameters2 = new ImapSearchParameter[parameters.Length - parameters1.Length];

            Array.Copy(parameters, 0, parameters1, 0, parameters1.Length);
            Array.Copy(parameters, parameters1.Length, parameters2, 0, parameters2.Length);

            return OrInternal(Or(parameters1), Or(parameters2));
        }

        /// <summary>
        /// Wraps each operand in brackets so an operand of several keys stays one OR operand.
        /// </summary>
        private static ImapSearchParameter OrInternal(ImapSearchParameter parameterOne, ImapSearchParameter parameterTwo) {
            // Five extra entries: the OR keyword plus an opening and closing bracket for each
            // operand.
            int length = 5 + parameterOne.Length + parameterTwo.Length;
            var args = new object[length];
            
            int index = 0;
            args[index++] = "OR";
            args[index++] = ImapSpecialString.LeftBracket;
            index += parameterOne.CopyTo(args, index);
            args[index++] = ImapSpecialString.RightBracket;
            args[index++] = ImapSpecialString.LeftBracket;
            index += parameterTwo.CopyTo(args, index);
            args[index++] = ImapSpecialString.RightBracket;

            return new ImapSearchParameter(args);
        }

        private static ImapSearchParameter Query(params object[] args) {
            return new ImapSearchParameter(args);
        }

        /// <summary>
        /// Adds an SENTON criteria to the SEARCH IMAP command that
        /// can be used to specify messages sent (Date header)
        /// exactly on the specified day.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Only day part of the specified date is used.
        /// </para>
        /// </remarks>
        public static ImapSearchParameter Sent(DateTime on) {
            // Same 1970 lower limit as Arrived.
            if(on.Year < 1970) {
                throw Messages.CreateArgumentOutOfRangeException("on", on, "Argument is out of range of valid values.");
            }
            return Query("SENTON", on);
        }

        /// <summary>
        /// Adds combined criteria to the SEARCH IMAP command that
        /// can be used to specify messages sent (Date header)
        /// between (but not including) the specified days.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If the valid start date is later than the valid end date.
        /// </exception>
        /// <remarks>
        /// <para>
        /// Message sending date is described in day accuracy according
        /// to the RFC 3501.
        /// </para>
        /// <para>
        /// If the 2 parameters specify the same day,
        /// only the 'since' date is used for the SEARCH execution.
        /// </para>
        /// </remarks>
        public static ImapSearchParameter Sent(DateTime since, DateTime before) {
            // IMAP searches by day precision that's why we throw away the time
            since = since.Date;
            // Same truncation and equal-day handling as Arrived, but with the SENT* keys, which
            // search the Date header.
            before = before.Date;

            if(since > before) {
                throw new ArgumentException(ImapStrings.ArgumentLowerBoundGreaterThanUpperBound, "since");
            }
            if(since.Year < 1970) {
                throw Messages.CreateArgumentOutOfRangeException("since", since, "Argument is out of range of valid values.");
            }
            if(before.Year < 1970) {
                throw Messages.CreateArgumentOutOfRangeException("before", before, "Argument is out of range of valid values.");
            }

            if(since == before) {
                return Sent(since);
            }
            if(since > DateTime.MinValue) {
                return before < DateTime.MaxValue ? Query("SENTSINCE", since, "SENTBEFORE", before) : Query("SENTSINCE", since);
            }

            return before < DateTime.MaxValue ? Query("SENTBEFORE", before) : All;
        }

        /// <summary>
        /// Adds combined criteria to the SEARCH IMAP command that
        /// can be used to search for a message with the specified message size range.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Valid sizes are non-negative integers.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentException">If the start of the range is higher than the end of the range</exception>
        /// <exception cref="ArgumentOutOfRangeException">If the size is not a non-negative integer.</exception>
        public static ImapSearchParameter Size(long min, long max) {
            // Both limits must be non-negative and min must not exceed max. The range is inclusive
            // at both ends.
            if(min < 0) {
                throw Messages.CreateArgumentOutOfRangeException("min", min, "Argument is out of range of valid values.");
            }
            if(max < 0) {
                throw Messages.CreateArgumentOutOfRangeException("max", max, "Argument is out of range of valid values.");
            }

            if(min > max) {
                throw new ArgumentException(ImapStrings.ArgumentLowerBoundGreaterThanUpperBound, "min");
            }

            // these are strict operators, need to move limits by one
            min--;
            // max is left alone at long.MaxValue so the increment cannot overflow. That value then
            // means no upper limit.
            if(max < long.MaxValue) {
                max++;
            }

            // When min was 0 or 1 it is now at most 0, so no LARGER key is sent; with SMALLER
            // absent too, the result is ALL.
            if(min > 0) {
                return max < long.MaxValue ? Query("LARGER", min, "SMALLER", max) : Query("LARGER", min);
            }

            return max < long.MaxValue ? Query("SMALLER", max) : All;
        }

        /// <summary>
        /// Adds a SUBJECT criteria to the SEARCH IMAP command that
        /// can be used to specify messages that contain the specified 
        /// string in the Subject field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="queryTerm"/> is an empty string.
        /// </exception>
        public static ImapSearchParameter Subject(string queryTerm) {
            if(queryTerm == null) {
                throw new ArgumentNullException("queryTerm");
            }
            if(queryTerm.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "queryTerm");
            }

            return Query("SUBJECT", queryTerm);
        }

        /// <summary>
        /// Adds a TO criteria to the SEARCH IMAP command that
        /// can be used to specify messages that contain the specified 
        /// string in the TO field.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If <paramref name="address"/> is an empty string.
        /// </exception>
        /// <seealso cref="NotTo"/>
        public static ImapSearchParameter To(string address) {
            if(address == null) {
                throw new ArgumentNullException("address");
            }
            if(address.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "address");
            }

            return Query("TO", address);
        }

        #endregion                

        #region Properties

        /// <summary>
        /// Finds all messages in the mailbox. This is the default initial key for ANDing.
        /// </summary>
        private static ImapSearchParameter All {
            get {
                return Query("ALL");
            }
        }

        /// <summary>
        /// Adds a DELETED criteria to the SEARCH IMAP command that
        /// can be used to specify deleted messages.
        /// </summary>
        public static ImapSearchParameter Deleted {
            get {
                return Query("DELETED");
            }
        }

        /// <summary>
        /// Number of stored entries, used to size arrays when parameters are combined.
        /// </summary>
        internal int Length {
            get { return _query.Length; }
        }

        /// <summary>
        /// Adds a NEW criteria to the SEARCH IMAP command that
        /// can be used to specify new messages.
        /// </summary>
        public static ImapSearchParameter New {
            get {
                return Query("NEW");
            }
        }

        /// <summary>
        /// Adds a OLD criteria to the SEARCH IMAP command that
        /// can be used to specify non-recent messages.
        /// </summary>
        public static ImapSearchParameter NotRecent {
            get {
                return Query("OLD");
            }
        }

        /// <summary>
        /// Adds a RECENT criteria to the SEARCH IMAP command that
        /// can be used to specify new messages since the last access.
        /// </summary>
        public static ImapSearchParameter Recent {
            get {
                return Query("RECENT");
            }
        }

        #endregion
    }
}
