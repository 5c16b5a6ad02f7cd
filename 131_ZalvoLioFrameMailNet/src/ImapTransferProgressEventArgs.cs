using System;

namespace ZalvoLio.Frame.Mail.Net {
	/// <summary>
	/// Event arguments for the ImapMailbox.TransferProgress event.
	/// </summary>
	[Serializable]
	public class ImapTransferProgressEventArgs : System.EventArgs {
		private long _bytesSinceLastEvent;
		private long _bytesTotal;
		private long _bytesTransferred;
		private ImapTransferState _state;

		/// <summary>
		/// Initializes a new instance of the <see cref="ImapTransferProgressEventArgs"/> class.
		/// </summary>
		public
			ImapTransferProgressEventArgs(ImapTransferState state, long bytesTransferred,
				long bytesSinceLastEvent, long bytesTotal) {
			_state = state;
			// With state None the byte counts stay zero, whatever is passed.
			if (state != ImapTransferState.None) {
				_bytesTransferred = bytesTransferred;
				_bytesSinceLastEvent = bytesSinceLastEvent;
				_bytesTotal = bytesTotal;
			}
		}

		/// <summary>
		/// Number of bytes transferred since last progress report event.
		/// </summary>
		public long BytesSinceLastEvent {
			get {
				return _bytesSinceLastEvent;
			}
		}

		/// <summary>
		/// Gets the total length of the data being transferred.
		/// </summary>
		/// <value>The bytes total.</value>
		public long BytesTotal {
			get {
				return _bytesTotal;
			}
		}

		/// <summary>
		/// Gets the bytes transferred.
		/// </summary>
		/// <value>The bytes transferred.</value>
		public long BytesTransferred {
			get {
				return _bytesTransferred;
			}
		}

		/// <summary>
		/// Gets the state of the transfer operation.
		/// </summary>
		/// <value>The state.</value>
		public ImapTransferState State {
			get {
				return _state;
			}
		}
	}
}
