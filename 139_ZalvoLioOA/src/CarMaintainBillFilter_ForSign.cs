using ZalvoLio.Model;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 维修单过滤条件
    /// </summary>
    public class CarMaintainBillFilter_ForSign : CarMaintainBillFilter
    {
        /// <summary> 
        /// 签收状态 
        /// </summary>
        public SignActionType? SignState { get; set; }

    }
}
