/*
 * Base for business-logic classes that keeps the logged-in user's information passed to the
 * constructor and exposes it read-only. It also supplies a logger that is created on first use.
 * AppMessageInit prepares a message entity in one of two ways: it either gives the message a
 * typeid parameter or clears the caller's reference when the message lacks what it needs.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System.Collections.Generic;

namespace ZalvoLio.Common
{
    /// <summary>
    /// 基类（继承基类将自动实现数据库初始化）
    /// </summary>
    public abstract class CrmBllBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="m_LoginUserInfo">当前登录用户信息</param>
        public CrmBllBase(LoginUserInfo m_LoginUserInfo)
        {
            // The value is stored as given, including null, and CurrentUserInfo hands back this
            // same reference.
            _loginuserinfo = m_LoginUserInfo;
        }

        private CrmLogger _logger;
        /// <summary>
        /// 日志
        /// </summary>
        protected CrmLogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new CrmLogger();
                }
                return _logger;
            }
        }

        private LoginUserInfo _loginuserinfo;
        /// <summary>
        /// 当前用户信息
        /// </summary>
        protected LoginUserInfo CurrentUserInfo
        {
            get { return _loginuserinfo; }
        }

        /// <summary>
        /// 信息初始化
        /// </summary>
        /// <param name="typeId">信息来源</param>
        /// <param name="wxmessageinfo">实体</param>
        protected void AppMessageInit(string typeId, ref CRMWeiXinNewsInfo wxmessageinfo)
        {
            // The message is kept only if it exists and both AppKey and JumpPageUrl are non-blank.
            if (wxmessageinfo != null && !string.IsNullOrWhiteSpace(wxmessageinfo.AppKey) && !string.IsNullOrWhiteSpace(wxmessageinfo.JumpPageUrl))
            {
                // Any earlier Parameter list is replaced by a list holding one pair; for example,
                // typeId "5" gives [("typeid","5")].
                wxmessageinfo.Parameter = new List<System.Collections.Generic.KeyValuePair<string, string>>()
                {
                    new System.Collections.Generic.KeyValuePair<string,string>("typeid",typeId),
                };
            }
            else
            {
                // Because the argument is passed by ref, this sets the caller's own variable to
                // null.
                wxmessageinfo = null;
            }
        }

    }
}
