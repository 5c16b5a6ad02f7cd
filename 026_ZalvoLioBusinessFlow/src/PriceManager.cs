using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 业务层：报价（按给定用户构造）
    /// </summary>
    public partial class PriceManager : CrmBllBase
    {
        private PriceManagerDAL Dal;

        public PriceManager(LoginUserInfo user)
            : base(user)
        {
            Dal = new PriceManagerDAL();
        }
    }
}
