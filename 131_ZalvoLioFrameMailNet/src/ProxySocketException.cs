namespace ZalvoLio.Frame.Mail.Net
{
	using System;
	using System.Globalization;
	using System.Net.Sockets;

	/// <summary>
	/// Socket errors of the mail connections.
	/// </summary>
	[Serializable]
	public class ProxySocketException : Exception
	{
		/// <summary>
		/// Message for a socket error, e.g. "Socket error 10061 (ConnectionRefused): No connection could be made...".
		/// </summary>
		public static string GetSocketExceptionMessage(SocketException e)
		{
			if (e == null)
				return "Socket error.";
			return string.Format(CultureInfo.InvariantCulture, "Socket error {0} ({1}): {2}", e.ErrorCode, e.SocketErrorCode, e.Message);
		}
	}
}
