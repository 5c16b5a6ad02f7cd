using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 用户管理-用户组
    /// </summary>
    public class WeiXinUserGroup
    {
        /// <summary>
        /// 用户组id，由微信分配
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 用户组名字，UTF8编码
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 用户组内用户数量
        /// </summary>
        public int count { get; set; }
    }


    /// <summary>
    /// 用户管理-用户组
    /// </summary>
    class WeiXinUserGroupid
    {
        /// <summary>
        /// Internal body that serializes as {"groupid":N}.
        /// </summary>
        public int groupid { get; set; }
    }


    /// <summary>
    /// Create-group response, where the group is wrapped under the key "group".
    /// </summary>
    public class WeiXinUserCreateGroupResult
    {
        public WeiXinUserGroup group { get; set; }
    }


    /// <summary>
    /// Group-list response, where the groups sit under the key "groups".
    /// </summary>
    public class WeiXinUserGroupList
    {
        public List<WeiXinUserGroup> groups { get; set; }
    }
    /// <summary>
    /// 用户信息列表
    /// </summary>
    public class WeiXinUserInfoList
    {
        /// <summary>
        /// 用户列表
        /// </summary>
        public List<WeiXinUserInfo> user_info_list { get; set; }
    }
    /// <summary>
    /// Nested data object of the user list, holding the openids under the key "openid".
    /// </summary>
    public class WeiXinUserOpenid
    {
        /// <summary>
        /// 列表数据，OPENID的列表
        /// </summary>
        public List<string> openid { get; set; }
    }
    /// <summary>
    /// 获取关注用户列表
    /// 用户管理-获取用户列表
    /// </summary>
    public class WeiXinUserList
    {
        /// <summary>
        /// 关注该公众账号的总用户数
        /// </summary>
        public int total { get; set; }
        /// <summary>
        /// 拉取的OPENID个数，最大值为10000
        /// </summary>
        public int count { get; set; }
        /// <summary>
        /// 拉取列表的后一个用户的OPENID
        /// </summary>
        public string next_openid { get; set; }

        /// <summary>
        /// 列表数据
        /// </summary>
        public WeiXinUserOpenid data { get; set; }
        
    }
}
