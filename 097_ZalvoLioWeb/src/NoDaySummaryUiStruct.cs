namespace ZalvoLio.Web
{
    /// <summary>
    /// 全公司工作日志的显示要求（一级网格结构）
    /// </summary>
    public struct NoDaySummaryUiStruct
    {
        /// <summary>
        /// 第几日日期,用于全局NoDaySummaryUiStruct数组中的
        /// </summary>
        public string Date;

        /// <summary>
        /// 第几日时间的行数
        /// </summary>
        public int DateRowSpan;

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DeptName;

        /// <summary>
        /// 部门编号
        /// </summary>
        public string DeptTypeID;

        /// <summary>
        /// 部门所占的行数
        /// </summary>
        public int DeptRowSpan;

        /// <summary>
        /// 雇员姓名
        /// </summary>
        public string EmployeeName;
    }
}
