/*
 * Maps one row of a data table to an opinion recorded against a request: its quality rating, text,
 * creator, whether it was viewed, and the service type. The DataRow constructor fills the
 * properties from named columns, and only ID may be left empty.
 */
using System;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    /// <summary>
    /// OpinionInfo
    /// </summary>
    public class OpinionInfo
    {
        /// <summary>
        /// 初始化 OpinionInfo 类新实例。
        /// </summary>
        public OpinionInfo() { }

        public OpinionInfo(System.Data.DataRow row)
        {
            // Every field below is read from this one reader by column name.
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            // ID keeps the nullable result, so a row without an ID still builds an object with a
            // null ID.
            this.ID = reader.ReadInt("ID");
            // RequestID, CreateDate, QualityID and IsVisit all go through .Value, so each of those
            // columns must have a value or the constructor throws InvalidOperationException.
            this.RequestID = reader.ReadInt("RequestID").Value;
            this.CreateDate = reader.ReadDateTime("CreateDate").Value;
            // QualityID is read from the column named Satisfied, not from a column named
            // QualityID; renaming either side breaks this mapping.
            this.QualityID = reader.ReadInt("Satisfied").Value;
            this.QualityName = reader.ReadString("QualityName");
            this.Opinion = reader.ReadString("Opinion");
            this.CreatorName = reader.ReadString("CreatorName");
            this.CreatorTypeID = reader.ReadString("CreatorTypeID");
            // IsVisit is kept as an int, not a bool, so any number the row holds passes through
            // unchanged.
            this.IsVisit = reader.ReadInt("IsVisit").Value;
            this.ServiceTypeID = reader.ReadString("ServiceTypeID");
        }
        /// <summary>
        /// ID(id);
        /// </summary>

        public System.Int32? ID { get; set; }
        /// <summary>
        /// RequestID(工作安排ID);
        /// </summary>

        public Int32 RequestID { get; set; }
        /// <summary>
        /// SatisFied(那些原因导致面谈失败);
        /// </summary>

        public Int32 QualityID { get; set; }
        /// <summary>
        /// SatisFied(那些原因导致面谈失败);
        /// </summary>

        public String QualityName { get; set; }
        /// <summary>
        /// Opinion(面谈摘要);
        /// </summary>

        public String Opinion { get; set; }
        /// <summary>
        /// AddInDate(首次建立时间);
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// AddInID(建立人员ID);
        /// </summary>
        public String CreatorTypeID { get; set; }
        /// <summary>
        /// AddInName(建立人员姓名);
        /// </summary>
        public String CreatorName { get; set; }
        /// <summary>
        /// 是否查看
        /// </summary>
        public Int32 IsVisit { get; set; }
        /// <summary>
        /// 客户服务ID
        /// </summary>
        public String ServiceTypeID { get; set; }
    }
}
