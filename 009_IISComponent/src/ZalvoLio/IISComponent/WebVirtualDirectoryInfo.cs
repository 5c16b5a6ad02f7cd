/*
 * Site settings flagged as a virtual directory, which makes VdirConfig append the name to AppRoot.
 */
using System;

namespace ZalvoLio.IISComponent
{
	[Serializable]
	public class WebVirtualDirectoryInfo : WebSiteBaseInfo
	{
		public WebVirtualDirectoryInfo()
		{
			base.IsVirtualDirectory = true;
		}
	}
}
