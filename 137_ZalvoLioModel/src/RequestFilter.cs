using System;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务记录
    /// </summary>
    public class RequestFilter
    {
        /// <summary>
        /// InterunitTypeID(客户)
        /// </summary>
        public string InterunitTypeID { get; set; }
        /// <summary>
        /// ManagerTypeID(客服负责人)
        /// </summary>
        public string Manager { get; set; }
        /// <summary>
        /// RequestState(状态)
        /// </summary>
        public int RequestState { get; set; }
        /// <summary>
        /// startDate(开始时间)
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// EndDate(结束时间)
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// PageIndex(页数)
        /// </summary>
        public Int32 PageIndex { get; set; }
        /// <summary>
        /// PageSize(每页大小)
        /// </summary>
        public Int32 PageSize { get; set; }
        /// <summary>
        /// Opertype(发起类型)
        /// </summary>
        public Int32 OperType { get; set; }
        /// <summary>
        /// 联系人id
        /// </summary>
        public string LinkerTypeID { get; set; }
    }
}
