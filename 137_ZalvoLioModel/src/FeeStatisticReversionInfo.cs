/*
 * Holds one result line of a fee statistics query: the fee's identifier, serial number, subject,
 * creator name and creation date, plus the names of its fee type, payment classification, usage
 * and department, and the amount. Every property is a string or nullable, and the row constructor
 * copies each one from the column of the same name.
 */
using System;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    /// <summary>
    /// 费用统计返回对象
    /// </summary>
    [Serializable]
    public class FeeStatisticReversionInfo
    {
        /// <summary>
        /// 费用ID
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 费用编号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 费用主题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 经办人名称
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 费用类型名称
        /// </summary>
        public string FeeTypeName { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string Classification1Name { get; set; }

        /// <summary>
        /// 费用用途
        /// </summary>
        public string FeeUseName { get; set; }

        /// <summary>
        /// 部门名
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Money { get; set; }

        /// <summary>
        /// Leaves every property null, for callers that assign the values themselves.
        /// </summary>
        public FeeStatisticReversionInfo() { }

        public FeeStatisticReversionInfo(System.Data.DataRow row)
        {
            // A null row yields an instance with every property null instead of an exception.
            if (row != null)
            {
                ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);
                TypeID = db.ReadString("TypeID");
                SerialNumber = db.ReadString("SerialNumber");
                Subject = db.ReadString("Subject");
                CreatorName = db.ReadString("CreatorName");
                CreateDate = db.ReadDateTime("CreateDate");
                FeeTypeName = db.ReadString("FeeTypeName");
                Classification1Name = db.ReadString("Classification1Name");
                FeeUseName = db.ReadString("FeeUseName");
                DepartmentName = db.ReadString("DepartmentName");
                // Money is left null rather than 0 when the reader returns no value, unlike
                // FeeItemInfo.Money, which falls back to 0.
                Money = db.ReadDecimal("Money");
            }
        }
    }
}
