using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
	/// <summary>
	/// 社区联系人Info类
	/// </summary>
	public class CommunityCoLinkMan
	{
		/// <summary>
		/// (虚拟字段)联系人类型ID
		/// </summary>
		public string LinkManTypeID { get; set; }

		/// <summary>
		/// 联系人ID
		/// </summary>
		public int LinkManID { get; set; }

		/// <summary>
		/// 联系人姓名
		/// </summary>
		public string LinkManName { get; set; }

		/// <summary>
		/// 联系人手机
		/// </summary>
		public string LinkManMobilePhone { get; set; }

		/// <summary>
		/// 联系人性别
		/// </summary>
		public string LinkManSex { get; set; }

		/// <summary>
		/// 联系人职务
		/// </summary>
		public string LinkManJob { get; set; }

		/// <summary>
		/// (虚拟字段)小区类型ID
		/// </summary>
		public string InterunitTypeID { get; set; }

		/// <summary>
		/// 小区ID
		/// </summary>
		public int InterunitID { get; set; }

		/// <summary>
		/// 小区名称
		/// </summary>
		public string InterunitName { get; set; }

		/// <summary>
		/// 小区电话
		/// </summary>
		public string InterunitPhone { get; set; }

		/// <summary>
		/// 小区地址
		/// </summary>
		public string InterunitAddress { get; set; }

		/// <summary>
		/// 小区经度
		/// </summary>
		public float Longitude { get; set; }

		/// <summary>
		/// 小区纬度
		/// </summary>
		public float Latitude { get; set; }

        /// <summary>
        /// 所属外勤员工
        /// </summary>
        public string ExternalEmployeeTypeID { get; set; }
	}
}
