namespace ZalvoLio.Frame.Mail.Net
{
	using System;
	using System.Net.Sockets;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	/// <summary>Represents the exception that is thrown when an error occurs during Imap action.</summary>
	[Serializable]
	public class ImapException : Exception
	{
		private ImapResponse    _response;
		private ImapExceptionStatus _status;


		/// <summary>Initializes a new instance of the <see cref="ImapException"/> class.</summary>
		public ImapException()
			: this("Unclassifiable IMAP error.", null, ImapExceptionStatus.UnclassifiableError) {}

		/// <summary>
		/// Wraps another ImapException, keeping its message, status and response, and puts the
		/// original in InnerException.
		/// </summary>
		internal ImapException(ImapException e)
			: base(e.Message, e)
		{
			_status = e._status;
			_response = e._response;
		}

		/// <summary>Initializes a new instance of the <see cref="ImapException"/> class.</summary>
		///
		/// <param name="response">Information about an error that occurred when processing the last command sent to an IMAP server.</param>
		///
		/// <exception cref="ArgumentNullException">The <i>response</i> parameter is <see langword="null"/> (<b>Nothing</b> in Visual Basic).</exception>
		public ImapException(ImapResponse response)
			: base(response == null ? "": response.Description.Trim(' ', '.') + " (" + response.RawCode + ").")
		{
			if (response == null)
			{
				throw new ArgumentNullException("response");
			}
			_response = response;
			// This is the only public constructor that sets a response; it always marks the error
			// as a protocol error.
			_status = ImapExceptionStatus.ProtocolError;
		}

		/// <summary>Initializes a new instance of the <see cref="ImapException"/> class.</summary>
		///
		/// <param name="message">A message that describes the exception.</param>
		public ImapException(string message)
			: this(message, null, ImapExceptionStatus.UnclassifiableError) {}

		/// <summary>
		/// The message text comes from the socket exception, and the caller picks the client-side
		/// status.
		/// </summary>
		internal ImapException(SocketException innerException, ImapExceptionStatus status)
			: this(ProxySocketException.GetSocketExceptionMessage(innerException), innerException, status) {}

		/// <summary>Initializes a new instance of the <see cref="ImapException"/> class with serialized data.</summary>
		///
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context for serialization.</param>
		protected ImapException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// The keys "status" and "response" must match the names written in GetObjectData, or
			// deserialization fails.
			_status = (ImapExceptionStatus) info.GetValue("status", typeof(ImapExceptionStatus));
			_response = (ImapResponse) info.GetValue("response", typeof(ImapResponse));
		}

		/// <summary>Initializes a new instance of the <see cref="ImapException"/> class.</summary>
		///
		/// <param name="message">A message that describes the exception.</param>
		/// <param name="status">A client-side error that caused the exception.</param>
		public ImapException(string message, ImapExceptionStatus    status)
			: this(message, null, status) {}

		/// <summary>Initializes a new instance of the <see cref="ImapException"/> class.</summary>
		///
		/// <param name="message">A message that describes the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public ImapException(string message, Exception     innerException)
			: this(message, innerException, ImapExceptionStatus.UnclassifiableError) {}

		/// <summary>Initializes a new instance of the <see cref="ImapException"/> class.</summary>
		///
		/// <param name="message">A message that describes the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		/// <param name="status">A client-side error that caused the exception.</param>
		public ImapException(string message, Exception innerException, ImapExceptionStatus status)
			: base(message, innerException)
		{
			// Response stays null on this path. Only the response, copy and serialization
			// constructors set it.
			_status = status;
		}

		/// <summary>Sets the <see cref="SerializationInfo"/> with information about the exception.</summary>
		///
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context for serialization.</param>
		///
		/// <exception cref="ArgumentNullException">The <i>info</i> parameter is <see langword="null"/> (<b>Nothing</b> in Visual Basic).</exception>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// The base call stores the message and inner exception before the two extra fields are
			// added to the same info.
			base.GetObjectData(info, context);
			info.AddValue("status",     _status);
			info.AddValue("response",   _response);
		}


		/// <summary>Gets information about an error that occurred when processing the last command sent to an IMAP server.</summary>
		///
		/// <value>An <see cref="ImapResponse"/> object that describes an error that occurred when processing the last command sent to an IMAP server.</value>
		public ImapResponse Response
		{
			get { return _response; }
		}

		/// <summary>Gets a client-side error that caused the exception.</summary>
		///
		/// <value>An <see cref="ImapExceptionStatus"/> value that identifies a client-side error that caused the exception.</value>
		public ImapExceptionStatus Status
		{
			get { return _status; }
		}
	} // ImapException
} // Imap4
