namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 社区凭证设置（发帖权限、回帖权限、看帖权限）权限Info类
    /// </summary>
    public class CommunityArticleAuthInfo
    {
        /// <summary>
        /// 自动编号
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 社区板块类型ID
        /// </summary>
        public string BbsTypeID { get; set; }
        /// <summary>
        /// 雇员类型：0 内部员工，1 小区业主
        /// </summary>
        public int EmployeeStyle { get; set; }
    }
}
