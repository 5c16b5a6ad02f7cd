namespace ZalvoLio.Model
{
    /// <summary>
    /// 用户体验表对象
    /// </summary>
    public class UserExperienceInfo
    {
        /// <summary>
        /// 体验用户ID
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 用户体验功能类型
        /// </summary>
        public UserExperienceFunType FunType { get; set; }

        /// <summary>
        /// 功能模块
        /// </summary>
        public string MoudleName { get; set; }

        /// <summary>
        /// 功能关键字key
        /// </summary>
        public string FunKey { get; set; }
    }
}
