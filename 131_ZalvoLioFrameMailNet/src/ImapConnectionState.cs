namespace ZalvoLio.Frame.Mail.Net
{
	using System;

	/// <summary>Represents a state of the <see cref="ImapClient"/> object's IMAP connection.</summary>
	[Serializable]
	public class ImapConnectionState
	{
		private readonly bool _connected;
		private readonly int _errorCode;


		/// <summary>
		/// Only code in this assembly creates states; errorCode carries the native socket error
		/// when the system closed the connection, and 0 otherwise.
		/// </summary>
		internal ImapConnectionState(bool connected, int errorCode)
		{
			_connected = connected;
			_errorCode = errorCode;
		}


		/// <summary>Gets a value indicating whether a connection with the IMAP server is being kept alive.</summary>
		///
		/// <value><see langword="true"/> if a connection with the IMAP server is kept alive and <see langword="false"/> otherwise.</value>
		public bool Connection
		{
			get { return _connected; }
		}

		/// <summary>Gets the native error code that describes a reason why a connection has been closed.</summary>
		///
		/// <value>An <see cref="Int32"/> value that is the native socket exception error code.</value>
		///
		/// <remarks>
		/// <para>A value of this property is always <b>0</b> in the case, when a connection has been closed by the server or normally by the <see cref="ImapClient.Disconnect"/> method. A connection can be closed by the system because of a network error. Assume that the closure reason is contained in the error code. One can find more information about native socket errors in Winsock API documentation.</para>
		/// </remarks>
		public int NativeErrorCode
		{
			get { return _errorCode; }
		}


		/// <summary>
		/// Shared instance for a live connection with no error. Both fields are readonly, so no
		/// holder of this object can change it for the others.
		/// </summary>
		internal static readonly ImapConnectionState OK = new ImapConnectionState(true, 0);
	} // ImapConnectionState
} // Imap4
