namespace ZalvoLio.Model
{
	/// <summary>
	/// 演示账号分享方式
	/// </summary>
	[System.Serializable]
	public enum UserRangeType
	{
		/// <summary>
		/// 使用指定员工指定员工
		/// </summary>
		Employee = 0,

		/// <summary>
		/// 使用指定职务
		/// </summary>
		Duty = 1,

		/// <summary>
		/// 使用指定部门
		/// </summary>
		Department = 2,

		/// <summary>
		/// 使用指定用户组
		/// </summary>
		UserGroup = 3,
	}
}
