namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 联系人实体类
    /// </summary>
    public class CommunicateEmployeeInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Links the contact to CommunicateInfo.Id.
        /// </summary>
        public int CommunicateId { get; set; }
        public string EmployeeTypeId { get; set; }
        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string EmployeeName { get; set; }
        /// <summary>
        /// 联系人头像
        /// </summary>
        public string HeadPicture { get; set; }
    }
}
