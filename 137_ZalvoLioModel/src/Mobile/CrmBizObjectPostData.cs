using System.Collections.Generic;

namespace ZalvoLio.Model.Mobile
{
    /// <summary>
    /// 移动端提交的业务对象数据：主表数据
    /// </summary>
    public class CrmBizObjectPostData<TMaster>
    {
        /// <summary>
        /// 主表数据
        /// </summary>
        public TMaster MasterData { get; set; }
    }

    /// <summary>
    /// 移动端提交的业务对象数据：主表数据与明细数据
    /// </summary>
    public class CrmBizObjectPostData<TMaster, TDetail1> : CrmBizObjectPostData<TMaster>
    {
        /// <summary>
        /// 明细数据
        /// </summary>
        public List<TDetail1> Detail1Data { get; set; }
    }
}
