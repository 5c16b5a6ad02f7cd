using System;
using ZalvoLio.Model;


namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 设置社区权限Info类
    /// </summary>
    [Serializable]
    public class CommunityInterunitRightInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 操作对象编号
        /// </summary>
        public string ObjectTypeID { get; set; }
        /// <summary>
        /// 关注菜单权限
        /// </summary>
        public bool AttentionManager { get; set; }
        /// <summary>
        /// 增加权限
        /// </summary>
        public bool Add { get; set; }
        /// <summary>
        /// 编辑自身权限
        /// </summary>
        public bool EditSelf { get; set; }
        /// <summary>
        /// 编辑所有权限
        /// </summary>
        public bool EditAll { get; set; }
        /// <summary>
        /// 删除自身权限
        /// </summary>
        public bool DeleteSelf { get; set; }
        /// <summary>
        /// 删除所有权限
        /// </summary>
        public bool DeleteAll { get; set; }
        /// <summary>
        /// 操作对象类型 1 个人， 2 群组
        /// </summary>
        public InterunitCircleRightObjectType RightType { get; set; }
    }


}
