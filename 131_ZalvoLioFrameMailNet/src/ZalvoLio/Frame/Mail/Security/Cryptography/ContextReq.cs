namespace ZalvoLio.Frame.Mail.Security.Cryptography {
	/// <summary>
	/// Specifies requirements for handling the context.
	/// </summary>
	internal enum ContextReq {
		/// <summary>
		/// Indicates that the security package allocates output buffers for you.
		/// When you have finished using the output buffers, free them by calling the DeleteSecurityContext function.
		/// </summary>
		ALLOCATE_MEMORY = 0x00000100,
		/// <summary>
		/// Indicates that the server in the transaction can perform impersonation on the client's security context on this server.
		/// </summary>
		CALL_LEVEL = 0x00001000,
		/// <summary>
		/// Indicates that the security package allows the caller to encrypt messages.
		/// </summary>
		CONFIDENTIALITY = 0x00000010,
		/// <summary>
		/// Indicates that the security context requires a new connection for each call to the server.
		/// </summary>
		CONNECTION = 0x00000800,
		/// <summary>
		/// Indicates that the context is for datagram (message) oriented connection.
		/// </summary>
		DATAGRAM = 0x00000400,
		/// <summary>
		/// Indicates that datagram contexts should use the delegation access control check, if it is available.
		/// </summary>
		DELEGATE = 0x00000001,
		/// <summary>
		/// Indicates that the target should be allowed to generate errors, in addition
		/// to the any error that the call generates. The target can then send the error messages
		/// to the client for handling.
		/// </summary>
		EXTENDED_ERROR = 0x00004000,
		/// <summary>
		/// Indicates that this security context is for message (datagram) oriented connections,
		/// allowing partially full input buffers to be used on return. This means that, on
		/// return, an input buffer may contain only a portion of the input required by message functions.
		/// The remainder of the message is obtained progressively later while the function requests the buffer.
		/// </summary>
		FRAGMENT_SUPPLIED = 0x00002000,
		/// <summary>
		/// Indicates that the context should allow fragmentation of messages in order to support
		/// message integrity or privacy.
		/// </summary>
		FRAGMENT_TO_FIT = 0x00200000,
		/// <summary>
		/// Indicates that the server can identify the client.
		/// </summary>
		IDENTIFY = 0x00020000,
		/// <summary>
		/// Indicates the security package allows the caller to use the integrity service specified by the security package.
		/// </summary>
		INTEGRITY = 0x00010000,
		/// <summary>
		/// For schannel SSL clients only.
		/// </summary>
		MANUAL_CRED_VALIDATION = 0x00080000,
		/// <summary>
		/// Indicates that the communication channel is mutually authenticated.
		/// </summary>
		MUTUAL_AUTH = 0x00000002,
		/// <summary>
		/// Indicates the context should be flagged as anonymous.
		/// </summary>
		NULL_SESSION = 0x00040000,
		/// <summary>
		/// Indicates that InitializeSecurityContext function is prompt the user for credentials.
		/// This flag cannot be used with the ISC_REQ_USE_SUPPLIED_CREDS flag
		/// </summary>
		PROMPT_FOR_CREDS = 0x00000040,
		/// <summary>
		/// Indicates that the security package should turn on replay detection on the message.
		/// </summary>
		REPLAY_DETECT = 0x00000004,
		/// <summary>
		/// For SSL/PCT
		/// </summary>
		RESERVED1 = 0x00100000,
		/// <summary>
		/// Indicates that the security package should turn on sequence detection on the message.
		/// </summary>
		SEQUENCE_DETECT = 0x00000008,
		/// <summary>
		/// Indicates to the security package to create a security context whose capabilities appear as a byte stream rather than a sequence of messages.
		/// Byte stream security contexts are not supported for the Negotiate security package.
		/// </summary>
		STREAM = 0x00008000,
		/// <summary>
		/// Indicates to the security package to create a security context that has the correct data
		/// representation model and replay detection model for DCE RPC request authentication.
		/// Contexts created by this attribute can only be used for per-packet authentication services clients
		///	and servers, and cannot be used in EncryptMessage or DecryptMessage.
		/// </summary>
		USE_DCE_STYLE = 0x00000200,
		/// <summary>
		/// Indicates that the package should use the session key.
		/// </summary>
		USE_SESSION_KEY = 0x00000020,
		/// <summary>
		/// Indicates that InitializeSecurityContext should not use the default credentials of the caller.
		/// Instead it should use a logon context that was set up previously with AcquireCredentialsHandle function.
		/// </summary>
		USE_SUPPLIED_CREDS = 0x00000080,
	} //enum
} //namespace
