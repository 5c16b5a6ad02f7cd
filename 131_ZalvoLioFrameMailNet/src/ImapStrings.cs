/*
 * Holds the message texts that the IMAP classes put into exceptions and errors. The class is
 * sealed and has only a private constructor, so it is never instantiated and its members are read
 * statically. Texts with numbered placeholders are meant for string.Format, and callers must pass
 * arguments at the positions the placeholders name.
 */
namespace ZalvoLio.Frame.Mail.Net {
    internal sealed class ImapStrings {

        private ImapStrings() {            
        }

        /// <summary>
        /// These two are static readonly fields rather than constants, so their values are read at
        /// run time instead of being copied into each calling assembly when it is built.
        /// </summary>
        public static readonly string DemoExpired = "Trial version of Contoso Mail for .NET has expired. Please consider registering at http://www.ZalvoLio.Frame.Mail.example/.";
        public static readonly string WrongPlatform = "This version of Contoso IMAP does not support .NET Compact Framework. Please use the CF version.";

        // IMAP messages
        public const string AbortTimeout = "Abort timeout exceeded.";
        /// <summary>
        /// The remaining members are constants, so callers embed their text directly.
        /// </summary>
        public const string AlreadyAuthenticated = "Already authenticated.";
        public const string AlreadyConnected = "Already connected to the server.";
        /// <summary>
        /// {0} receives the folder name that was found already present, or that was not found.
        /// </summary>
        public const string ArgumentFolderAlreadyInList = "ImapFolderCollection already contains folder '{0}'.";
        public const string ArgumentFolderNotInList = "ImapFolderCollection does not contain folder '{0}'.";
        /// <summary>
        /// {0} is the sequence number already in the collection; ArgumentUidAlreadyInList below is
        /// the unique-ID counterpart.
        /// </summary>
        public const string ArgumentIdAlreadyInList = "ImapMessageCollection already contains message with sequence number '{0}'.";
        /// <summary>
        /// Thrown by ImapSearchParameter.Header when the header name holds any character other than
        /// an ASCII letter, digit or hyphen.
        /// </summary>
        public const string ArgumentInvalidHeaderName = "Header name is invalid.";
        /// <summary>
        /// Used by the date and size range factories of ImapSearchParameter when the lower bound
        /// exceeds the upper; for dates the check runs after both are cut to whole days.
        /// </summary>
        public const string ArgumentLowerBoundGreaterThanUpperBound = "Lower bound is greater that upper bound.";
        public const string ArgumentMessageNotInList = "ImapFolderCollection does not contain the message.";
        /// <summary>
        /// Thrown by ImapSearchParameter.And and Or when the array is empty or holds only nulls.
        /// </summary>
        public const string ArgumentMissingSearchParameters = "At least one search parameter must be specified.";
        public const string ArgumentNoFieldsSpecified = "No fields specified.";
        public const string ArgumentNullProxy = "Cannot set null proxy.";
        public const string ArgumentRecentFlagCannotBeSet = "The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.";
        /// <summary>
        /// States the accepted sequence number range: greater than 0 and less than Int32.MaxValue.
        /// </summary>
        public const string ArgumentSequenceNumberOutOfRange = "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.";
        public const string ArgumentUidAlreadyInList = "ImapMessageCollection already contains message with unique ID '{0}'.";
        public const string ArgumentUnableToEncodeCriteria = "The specified criteria contains characters that cannot be encoded using the current encoding.";
        /// <summary>
        /// {0} receives the authentication method's name; AuthenticationMethodUnsupported uses {0}
        /// the same way.
        /// </summary>
        public const string AuthenticationMethodNeedsCredentials = "You have to specify username and password for '{0}' authentication method.";
        public const string AuthenticationMethodUnknown = "Unknown authentication method.";
        public const string AuthenticationMethodUnsupported = "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.";
        public const string BadDigestResponse = "Bad DIGEST-MD5 response was received from the server.";
        public const string CannotDetermineMachineDomain = "Cannot determine machine domain.";
        /// <summary>
        /// CannotRead and CannotSend describe reading with no command outstanding and sending
        /// before the previous response has been received.
        /// </summary>
        public const string CannotRead = "Cannot read response from the server because the no command was sent previously.";
        public const string CannotSend = "Cannot send command to the server because the response for previous one was not received.";
        /// <summary>
        /// Thrown by ImapSocket.Receive when a socket read returns zero bytes.
        /// </summary>
        public const string ConnectionClosed = "The server has closed the connection.";
        public const string DelimiterNotAvailable = "Delimiter is only available in ImapFolder objects returned by a call to Imap.GetFolderList.";
        public const string EmptyMessageSet = "Message set is empty.";
        public const string ExpungeNotAllowed = "Expunge response received from the server, but it is not allowed at the moment.";
        public const string FlagsNotAvailable = "SupportedFlags and PermanentFlags properties are only available in ImapFolder object returned by Imap.CurrentFolder property.";
        public const string FolderNotFound = "Folder not found.";
        public const string InvalidLiteral = "Server response contains invalid literal.";
        public const string InvalidResponse = "Invalid IMAP response.";
        public const string InvalidUniqueId = "Specified unique ID is invalid.";
        public const string IsDisposed = "Imap object was disposed.";
        public const string LoginRequired = "The operation cannot be performed before a successful login.";
        public const string MessageSetIsWrongType = "Unique IDs and sequence numbers cannot be combined in a single message set.";
        /// <summary>
        /// {0} names the response that was expected but not received.
        /// </summary>
        public const string MissingResponse = "Missing expected '{0}' response.";
        public const string NoMailboxSelected = "No folder is selected.";
        public const string NoMessageDataFound = "No message data found in response.";
        public const string NoMessageFlags = "Message has no flags.";
        public const string NoMessageFound = "Message not found.";
        public const string NonWritableStream = "Stream is not writable.";
        public const string NoSuitableAuthentication = "Clear text login is disabled and none of other supported authentication methods is accepted by the server.";
        public const string NotConnected = "Not connected to the server.";
        public const string NotLocked = "Imap object is not locked.";
        /// <summary>
        /// Only {1} appears here, so the parameter index must be passed as the second format
        /// argument even though the first is not shown in the text.
        /// </summary>
        public const string NullParameter = "Parameter at index '{1}' is null.";
        public const string OperationAborted = "The operation was aborted.";
        public const string OperationPending = "Another operation is pending.";
        public const string PrematureResponseEnd = "Server response ended prematurely.";
        public const string ResponseUnparsable = "Unable to parse server response.";
        public const string Timeout = "Timeout exceeded.";
        public const string UnclassifiableError = "Unclassifiable IMAP error.";
        public const string UnexpectedContinuationRequest = "Unexpected continuation request received from the server.";
        public const string UnexpectedExpunge = "Unexpected IMAP EXPUNGE response.";
        public const string UnexpectedResponse = "Unexpected IMAP response.";
        /// <summary>
        /// {0} is the response code the parser did not recognise.
        /// </summary>
        public const string UnknownCode = "IMAP response code '{0}' is unknown.";
        /// <summary>
        /// {0} is the unsupported type and {1} its index, the same index position NullParameter
        /// uses.
        /// </summary>
        public const string UnsupportedParameterType = "Unsupported parameters type '{0}' at index '{1}'.";
        /// <summary>
        /// This and the two ValidityMismatch texts cover unique IDs or message sets that do not
        /// belong to one folder or to the current folder.
        /// </summary>
        public const string ValidityCheckFailed = "Specified unique IDs do not describe messages in a single folder.";
        public const string ValidityMismatchSet = "Specified message set contains messages that do not belong to the current folder.";
        public const string ValidityMismatchUid = "Specified message unique ID is not valid in the current folder.";
    }
}
