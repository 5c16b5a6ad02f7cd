namespace ZalvoLio.Frame.Mail.Net {
	using System;

	/// <summary>
	/// Builds the exceptions that argument checks of the mail classes throw.
	/// </summary>
	internal static class Messages {
		/// <summary>
		/// An ArgumentOutOfRangeException naming the parameter and its value.
		/// </summary>
		public static ArgumentOutOfRangeException CreateArgumentOutOfRangeException(string paramName, object actualValue, string message) {
			return new ArgumentOutOfRangeException(paramName, actualValue, message);
		}
	}
}
