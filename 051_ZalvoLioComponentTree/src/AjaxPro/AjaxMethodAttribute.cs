using System;

namespace ZalvoLio.Frame.AjaxPro
{
	/// <summary>
	/// Marks a server method that client script may call through AjaxPro; only marked methods are
	/// given to the client (ClientMethod.FromDelegate gives null for the others).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class AjaxMethodAttribute : Attribute
	{
	}
}
