using System;
using System.Collections.Generic;
using System.Collections;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    /// <summary>
    /// Name/value pair of one extended member attribute.
    /// </summary>
    public class WeiXinUserExtAttrField
    {
        /// <summary>
        /// 属性名称： 需要先确保在微信后台已添加该属性，否则会忽略
        /// </summary>
        public string name { get; set; }
       /// <summary>
        /// 属性值： 长度必须小于64个字节
        /// </summary>
        public string value { get; set; }
    }

    /// <summary>
    /// 成员扩展属性
    /// </summary>
    public class WeiXinUserExtattr
    {
        /// <summary>
        /// 企业通讯录中已显示的扩展属性，如果根本没有该字段，说明该通讯录权限不包含“通讯录查看权限”
        /// </summary>
        public IEnumerable<WeiXinUserExtAttrField> attrs { get; set; }
    }

    /// <summary>
    /// 微信企业号用户基本信息
    /// </summary>
    public class WeiXinUserBasic
    {
        /// <summary>
        /// 成员UserID。对应管理端的帐号，企业内必须唯一。长度为1~64个字节 
        /// </summary>
        public string userid { get; set; }
        /// <summary>
        /// 成员名称。长度为1~64个UTF8字符
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 成员所属部门id列表。不超过20个
        /// </summary>
        public List<int> department { get; set; }
    }

    /// <summary>
    /// 微信企业号用户信息
    /// </summary>
    [Serializable]
    public class WeiXinUser : WeiXinUserBasic
    {
        /// <summary>
        /// 职位信息。长度为0~64个字符
        /// </summary>
        public string position { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string mobile { get; set; }
        /// <summary>
        /// 性别。0表示未定义，1表示男性，2表示女性
        /// </summary>
        public WeixinSex gender { get; set; }
        /// <summary>
        /// 邮箱。长度为0~64个字节
        /// </summary>
        public string email { get; set; }
        /// <summary>
        /// 微信号
        /// </summary>
        public string weixinid { get; set; }
        /// <summary>
        /// 成员头像的mediaid，通过素材管理接口上传图片获得的mediaid
        /// </summary>
        public string avatar_mediaid { get; set; }
        /// <summary>
        /// 成员扩展属性。扩展属性需要在微信管理后台开启对应字段才有效
        /// </summary>
        public WeiXinUserExtattr extattr { get; set; }
        /// <summary>
        /// 是否启用。启用：1表示；禁用：0表示禁用
        /// </summary>
        public int enable { get; set; }
        /// <summary>
        /// 关注状态: 1=已关注，2=已冻结，4=未关注 
        /// </summary>
        public int status { get; set; }
    }

    /// <summary>
    /// User detail that also carries errcode and errmsg directly instead of inheriting
    /// WeiXinErrResult, so one JSON reply fills both.
    /// </summary>
    [Serializable]
    public class WeiXinUserResult : WeiXinUser
    {
        public int errcode { get; set; }
        public string errmsg { get; set; }
    }

    //将企业内部userid转换为openid
    public class WeiXinUserID2OpenIDResult : WeiXinErrResult
    {
        /// <summary>
        /// Result of the userid-to-openid conversion.
        /// </summary>
        public string openid { get; set; }
        public string appid { get; set; }
    }
}
