/*
 * Holds one recent change on a sales task, read from a DataRow with lower-case column names. It
 * also keeps a second copy of the change date, formatted for the CRM database.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    [Serializable]
    public class SalesTaskRecentChangeInfo
    {
        #region 成员属性
        /// <summary>
        /// 类型
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 对象B
        /// </summary>
        public string ObjectB { get; set; }
        /// <summary>
        /// 对象B类型
        /// </summary>
        public string ObjectBTypeID { get; set; }

        /// <summary>
        /// CRM数据库的时间格式
        /// </summary>
        public string CrmCreateDate { get; set; }
        #endregion

        #region 构造函数
        public SalesTaskRecentChangeInfo() { }
        public SalesTaskRecentChangeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                TypeName = reader.ReadString("objecttype");
                Description = reader.ReadString("comment");
                CreateDate = reader.ReadDateTime("createdate");
                ObjectB = reader.ReadString("objectb");
                ObjectBTypeID = reader.ReadString("objectbtypeid");
                // This conversion must come after CreateDate is read, because it formats that
                // value. When row is null, both dates stay null.
                CrmCreateDate = CRMBusinessUtil.ToCRMDateTime(CreateDate, false);
            }
        }
        #endregion
    }
}
