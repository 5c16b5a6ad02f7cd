using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;

namespace ZalvoLio.Model
{
    #region 下拉选项信息
    /// <summary>
    /// 下拉选项
    /// </summary>
    public class CommBoxInfo
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 类别名
        /// </summary>
        public string Name { get; set; }

    }
    #endregion 下拉选项信息

    #region 关联项信息
    /// <summary>
    /// 关联信息
    /// </summary>
    public class CoObjectTypeInfo
    {
        /// <summary>
        /// 类型
        /// </summary>
        public Nullable<CrmBizObjectType> ObjectType { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Link to the related object; set by the caller, since nothing here builds it.
        /// </summary>
        public string Url { get; set; }
    }
    #endregion 关联信息
}
