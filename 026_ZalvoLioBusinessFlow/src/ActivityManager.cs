using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 业务层：工作活动（按给定用户构造）
    /// </summary>
    public partial class ActivityManager : CrmBllBase
    {
        private ActivityManagerDAL Dal;

        public ActivityManager(LoginUserInfo user)
            : base(user)
        {
            Dal = new ActivityManagerDAL();
        }
    }
}
