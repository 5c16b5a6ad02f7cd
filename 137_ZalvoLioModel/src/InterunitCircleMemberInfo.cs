namespace ZalvoLio.Model
{
    /// <summary>
    /// 往来单位互动圈参与人
    /// </summary>
    public class InterunitCircleMemberInfo
    {
        /// <summary>
        /// 参与人类型,但这个参与人类型这里返回的不是企业成员的TypeId，企业成员——"03"，企业联系人——联系人的TypeId
        /// </summary>
        public string LinkManTypeId { get; set; }
        /// <summary>
        /// 参与人的成员类型
        /// </summary>
        public string MemberTypeId { get; set; }

        /// <summary>
        /// 参与人昵称
        /// </summary>
        public string LinkManName { get; set; }
        /// <summary>
        /// 参与人性别
        /// </summary>
        public string LinkManSex { get; set; }
        /// <summary>
        /// 往来单位联系人所属的往来单位
        /// </summary>
        public string InterunitName { get; set; }
    }
}
