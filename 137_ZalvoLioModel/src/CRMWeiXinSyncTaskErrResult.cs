using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 当与微信通讯录设置失败时，返回的出现时，对应存储此对象，之后展示于企业微信的对应用中
    /// </summary>
    [Serializable]
    public class CRMWeiXinSyncTaskErrResult
    {

        /// <summary>
        /// 被更改的ErrResult 表中存储的请用此字段 用来展示是从那个功能模块中出现的错误，是修改名片还上线人员还是修改成员关系
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// 成员UserID。对应管理端的帐号
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 成员表示所属部门
        /// </summary>
        public int PartyId { get; set; }


        /// <summary>
        /// 出错信息代码
        /// </summary>
        public int ErrCode { get; set; }

        /// <summary>
        /// 出错信息描述
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 操作类型：诸如上线、修改基本信息、启用、禁用，具体请参考CRMWeiXinSyncTaskErrType
        /// </summary>
        public int InviteType { get; set; }
    }
}
