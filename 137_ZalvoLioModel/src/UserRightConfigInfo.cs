/*
 * Declares an empty serializable class that has only a parameterless constructor.
 */
using System;

namespace ZalvoLio.Model
{
	/// <summary>
	/// 工作流权限设置中用户权限类
	/// </summary>
	[Serializable]
	public class UserRightConfigInfo
	{
		public UserRightConfigInfo()
		{ }
	} 
}
