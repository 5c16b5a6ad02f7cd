using System;
using System.Web.UI;

namespace ZalvoLio.Frame.AjaxPro
{
	/// <summary>
	/// AjaxPro page helpers.
	/// </summary>
	public sealed class Utility
	{
		/// <summary>
		/// The folder (under the application root) whose .ashx requests the AjaxPro handler
		/// answers.
		/// </summary>
		public static string HandlerPath = "ajaxpro";

		private Utility()
		{
		}

		/// <summary>
		/// Adds to the page the client scripts that make the type's [AjaxMethod] methods callable
		/// as "Namespace.Type.Method(args..., callback)": AjaxPro's common scripts once per page,
		/// then the type's proxy script, ajaxpro/{Type full name},{assembly name}.ashx.
		/// </summary>
		public static void RegisterTypeForAjax(Type type, Page page)
		{
			if (type == null) throw new ArgumentNullException("type");
			if (page == null) throw new ArgumentNullException("page");

			string root = page.ResolveUrl("~/" + HandlerPath + "/");
			foreach (string common in new string[] { "prototype", "core", "converter" })
			{
				page.ClientScript.RegisterClientScriptInclude(typeof(Utility), "ajaxpro_" + common, root + common + ".ashx");
			}
			page.ClientScript.RegisterClientScriptInclude(typeof(Utility), "ajaxpro_type_" + type.FullName,
				root + type.FullName + "," + type.Assembly.GetName().Name + ".ashx");
		}
	}
}
