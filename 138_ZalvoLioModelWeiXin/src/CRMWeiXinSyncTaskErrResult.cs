using System;

namespace ZalvoLio.Model.WeiXin
{
    /// <summary>
    /// Serializable, so field names and types are part of the stored or transferred shape.
    /// </summary>
    [Serializable]
    public class CRMWeiXinSyncTaskErrResult
    {
        /// <summary>
        /// 操作
        /// </summary>
        private string _Action;
        /// <summary>
        /// 人员
        /// </summary>
        private string _UserId;
        /// <summary>
        /// 部门
        /// </summary>
        private int _PartyId;
        /// <summary>
        /// 错误代码
        /// </summary>
        private int _ErrCode;
        /// <summary>
        /// 错误说明
        /// </summary>
        private string _ErrMsg;
        /// <summary>
        /// 未邀请关注的成员中，受邀请人数上限
        /// </summary>
        private int _InviteType;

        /// <summary>
        ///  操作
        /// </summary>
        public string Action
        {
            get { return _Action; }
            set { _Action = value; }
        }

        /// <summary>
        /// 人员
        /// </summary>
        public string UserId
        {
            get { return _UserId; }
            set { _UserId = value; }
        }
        /// <summary>
        /// 部门
        /// </summary>
        public int PartyId
        {
            // An int, so an unset department reads as 0 and cannot be told apart from an explicit
            // 0.
            get { return _PartyId; }
            set { _PartyId = value; }
        }
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrCode
        {
            // An int that defaults to 0; nothing here treats 0 as success or sets it.
            get { return _ErrCode; }
            set { _ErrCode = value; }
        }
        /// <summary>
        /// 错误说明
        /// </summary>
        public string ErrMsg
        {
            get { return _ErrMsg; }
            set { _ErrMsg = value; }
        }
        /// <summary>
        /// 未邀请关注的成员中，受邀请人数上限
        /// </summary>
        public int InviteType
        {
            // Despite its name the comment calls this an invite count limit; it is a plain int
            // defaulting to 0 and is never checked in this class.
            get { return _InviteType; }
            set { _InviteType = value; }
        }
    }
}
