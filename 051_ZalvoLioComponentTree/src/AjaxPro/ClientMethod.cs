using System;
using System.Reflection;

namespace ZalvoLio.Frame.AjaxPro
{
	/// <summary>
	/// A server method as client script calls it: "ClassName.MethodName".
	/// </summary>
	public class ClientMethod
	{
		public string ClassName;

		public string MethodName;

		/// <summary>
		/// The client method of a delegate's target method; null when the delegate is null or its
		/// method is not marked [AjaxMethod].
		/// </summary>
		public static ClientMethod FromDelegate(Delegate d)
		{
			if (d == null)
			{
				return null;
			}
			return FromMethodInfo(d.Method);
		}

		public static ClientMethod FromMethodInfo(MethodInfo method)
		{
			if (method == null || method.GetCustomAttributes(typeof(AjaxMethodAttribute), true).Length == 0)
			{
				return null;
			}
			ClientMethod cm = new ClientMethod();
			cm.ClassName = method.DeclaringType.FullName;
			cm.MethodName = method.Name;
			return cm;
		}
	}
}
