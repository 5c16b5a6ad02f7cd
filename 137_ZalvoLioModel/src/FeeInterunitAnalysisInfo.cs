/*
 * Carries one row of internal-unit fee statistics in two groups of properties. The first group
 * holds the internal unit, the fee type and the amount. The second holds a single fee's ID, type,
 * serial number, subject, dates and creator. The constructor reads all thirteen columns from any
 * row it is given.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 内部单位经费统计分析类
    /// </summary>
    public class FeeInterunitAnalysisInfo
    {
        /// <summary>
        /// 内部单位Id
        /// </summary>
        public string InterunitTypeId { get; set; }

        /// <summary>
        /// 内部单位名称
        /// </summary>
        public string InterunitName { get; set; }

        /// <summary>
        /// 费用类型Id
        /// </summary>
        public string FeeType { get; set; }

        /// <summary>
        /// 费用类型名称
        /// </summary>
        public string FeeTypeName { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Money { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 费用类型
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 费用编号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 费用标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime? RealDate { get; set; }

        /// <summary>
        /// 创建人类型
        /// </summary>
        public string CreateTypeID { get; set; }

        /// <summary>
        /// 创建人名字
        /// </summary>
        public string CreateName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }




        /// <summary>
        /// Leaves every property null, since each one is a string or a nullable value, for callers
        /// that fill an instance by hand.
        /// </summary>
        public FeeInterunitAnalysisInfo()
        {
        }

        /// <summary>
        /// No null check is made on row before the reader is created; all properties are strings or
        /// nullable, so none needs a fallback when a column yields no value.
        /// </summary>
        public FeeInterunitAnalysisInfo(DataRow row, int i = 0)
        {
            ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);
            InterunitTypeId = db.ReadString("InterunitTypeId");
            InterunitName = db.ReadString("InterunitName");
            FeeType = db.ReadString("FeeType");
            FeeTypeName = db.ReadString("FeeTypeName");
            Money = db.ReadDecimal("Money");

            // The per-fee group starts here; ID is a nullable int here, unlike the non-null
            // integer IDs in AllowModifyFieldInfo.
            ID = db.ReadInt("ID");
            TypeID = db.ReadString("TypeID");
            SerialNumber = db.ReadString("SerialNumber");
            Subject = db.ReadString("Subject");
            RealDate = db.ReadDateTime("RealDate");
            CreateTypeID = db.ReadString("CreateTypeID");
            CreateName = db.ReadString("CreateName");
            CreateDate = db.ReadDateTime("CreateDate");
        }
    }
}
