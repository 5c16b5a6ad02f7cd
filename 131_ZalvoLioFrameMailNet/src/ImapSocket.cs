/*
 * Wraps one connected socket for the IMAP client, reading CRLF-terminated lines and raw data
 * through a shared receive buffer. ReceiveLine may read past a line's end; the surplus stays at
 * the front of _buffer, and ReceiveData hands it out before reading the socket again, so line and
 * data reads can alternate without losing bytes. Every blocking wait calls the owning Imap
 * object's CheckTimeout.
 */
namespace ZalvoLio.Frame.Mail.Net {
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    internal class ImapSocket : IDisposable {

        #region Fields

        private const int ResponseBufferInitialLength = 32768;
        private byte[] _buffer = new byte[ResponseBufferInitialLength];
        /// <summary>
        /// Counts the valid bytes at the start of _buffer; anything past it is stale.
        /// </summary>
        private int _bufferLength;
        private Imap _imap;
        private EndPoint _remoteEndPoint;
        private ISocket _socket;

        #endregion

        #region Constructors

        public ImapSocket(Imap imap, ISocketFactory factory, string serverName, int serverPort) {
            var proxy = factory as Proxy;
            // A missing factory, or a Proxy that is bypassed for this server and port, is replaced
            // by a new default Proxy.
            if(factory == null || proxy != null && proxy.IsBypassed(serverName, serverPort)) {
                factory = new Proxy();
            }
            _imap = imap;
            var newSocket = factory.CreateSocket();
            IAsyncResult result = newSocket.BeginConnect(serverName, serverPort, null, null);

            // _socket is assigned only after EndConnect succeeds; any failure, including one from
            // WaitForCompletion, closes the new socket and rethrows.
            try {
                WaitForCompletion(result);
                newSocket.EndConnect(result);
                _remoteEndPoint = newSocket.RemoteEndPoint;
                _socket = newSocket;
            }
            catch {
                newSocket.Close();
                throw;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Once _socket is null, further calls do nothing.
        /// </summary>
        public void Dispose() {
            if(_socket != null) {
                _socket.Close();
                _socket = null;
                GC.SuppressFinalize(this);
            }
        }

        #endregion
        
        #region Implementation

        private static int FindEnd(byte[] buffer, int offset, int count) {
            int limit = offset + count;
            // Starting one past offset keeps buffer[i - 1] in range; the result is the index after
            // LF, e.g. 7 for "A1 OK\r\n", or -1 while no CRLF is complete.
            for(int i = offset + 1; i < limit; i++) {
                if(buffer[i] == '\n' && buffer[i - 1] == '\r') {
                    return i + 1;
                }
            }
            return -1;
        }

        internal bool Poll(int microSeconds) {
            return _socket.Poll(microSeconds, SocketSelectMode.SelectRead);
        }

        private int Receive(byte[] buffer, int offset, int count) {
            // Polls in one-second steps so CheckTimeout runs about once a second; a zero-byte read
            // means the peer closed the connection.
            while(!Poll(1000000)) {
                _imap.CheckTimeout();
            }
            int result = _socket.Receive(buffer, offset, count, SocketFlags.None);
            if(0 == result) {
                throw new ImapException(ImapStrings.ConnectionClosed, ImapExceptionStatus.ConnectionClosed);
            }
            return result;
        }

        public int ReceiveData(byte[] buffer, int offset, int count) {
            // Leftover bytes are served first, at most count of them, and the rest shifted down;
            // only an empty buffer leads to a socket read.
            int read = Math.Min(count, _bufferLength);
            if(read > 0) {
                Array.Copy(_buffer, 0, buffer, offset, read);
                _bufferLength -= read;
                Array.Copy(_buffer, read, _buffer, 0, _bufferLength);
                return read;
            }
            return Receive(buffer, offset, count);
        }

        public string ReceiveLine(out int total) {
            // Counts only bytes read from the socket during this call, not bytes already buffered.
            total = 0;
            int end = FindEnd(_buffer, 0, _bufferLength);

            while(end < 0) {
                int read = Receive(_buffer, _bufferLength, _buffer.Length - _bufferLength);
                _bufferLength += read;
                total = total + read;
                end = FindEnd(_buffer, 0, _bufferLength);
                if(end >= 0) {
                    break;
                }
                // A full buffer with no line end doubles, e.g. 32768 to 65536, keeping what was
                // read.
                if(_bufferLength >= _buffer.Length) {
                    var newBuffer = new byte[_buffer.Length * 2];
                    _buffer.CopyTo(newBuffer, 0);
                    _buffer = newBuffer;
                }
            }

            // end - 2 drops the CRLF before decoding; bytes after end move to the front for the
            // next read.
            var result = _imap.Encoding.GetString(_buffer, 0, end - 2);
            _bufferLength -= end;
            Array.Copy(_buffer, end, _buffer, 0, _bufferLength);

            return result;
        }

        public int SendData(byte[] buffer, int offset, int length) {
            return _socket.Send(buffer, offset, length, SocketFlags.None);
        }

        public int SendLine(byte[] ln) {
            return _socket.Send(ln, 0, ln.Length, SocketFlags.None);
        }

        private void WaitForCompletion(IAsyncResult result) {
            while(!result.IsCompleted) {
                _imap.CheckTimeout();
                // Its only exits are completion or an exception from CheckTimeout.
                Thread.Sleep(1);
            }
        }

        #endregion

        #region Properties

        public EndPoint LocalEndPoint {
            get {
                return _socket.LocalEndPoint;
            }
        }

        /// <summary>
        /// Captured at connect time, whereas LocalEndPoint is read from the socket on each call.
        /// </summary>
        public EndPoint RemoteEndPoint {
            get {
                return _remoteEndPoint;
            }
        }

        public ISocket Socket {
            get { return _socket; }
        }

        #endregion
    }
}
