using System;
using System.Collections.Generic;
using ZalvoLio.Common.DataReader;
using System.Data.Common;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 跟踪/交办记录信息类基类
    /// </summary>
    [Serializable]
    public abstract class ProgressRecordInfo
    {
        /// <summary>
        /// 系统唯一标识
        /// </summary>
        public Int32? ID { get; set; }

        /// <summary>
        /// 协作对象标识
        /// </summary>
        public String CoObjectTypeID { get; set; }
        /// <summary>
        /// 跟踪/交办反馈
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// 附件信息
        /// </summary>
        public List<AnnexInfo> AnnexInfoList { get; set; }
        /// <summary>
        /// 创建人标识
        /// </summary>
        public String CreatorTypeID { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 创建人名
        /// </summary>
        public String CreatorName { get; set; }
    }
}
