/*
 * Holds one stock record for a product: its storage id, type id, serial number, name and unit, the
 * quantity on hand and the stock value. The DataRow constructor chains to the parameterless one,
 * so null columns keep its zero and empty defaults. AVGPrice is derived from the stored value and
 * quantity rather than read as a column.
 */
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 【办公用品管理系统】物品信息
    /// </summary>
    public class OfficeProductStorageInfo
    {
        #region 物品在库存表中的ID
        /// <summary>
        /// 物品在库存表中的ID
        /// </summary>
        public int ID { get; set; }
        #endregion

        #region 物品类型ID
        /// <summary>
        /// 物品类型ID
        /// </summary>
        public string ProductTypeID { get; set; }
        #endregion

        #region 物品编号
        /// <summary>
        /// 物品编号
        /// </summary>
        public string ProductSerialNumber { get; set; }
        #endregion

        #region 名称
        /// <summary>
        /// 名称
        /// </summary>
        public string ProductName { get; set; }
        #endregion

        #region 计量单位
        /// <summary>
        /// 计量单位
        /// </summary>
        public string ProductUnit { get; set; }
        #endregion

        #region 库存数量
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal Amount { get; set; }
        #endregion

        #region 库存金额 
        /// <summary>
        /// 库存金额 
        /// </summary>
        public decimal Balance { get; set; }
        #endregion

        #region 库存平均单价
        /// <summary>
        /// 库存平均单价
        /// </summary>
        public decimal AVGPrice
        {
            get
            {
                // The average is Balance divided by Amount, so a Balance of 150 with an Amount of
                // 4 gives 37.5. A zero or negative Amount returns 0, which also avoids dividing by
                // zero.
                if (Amount > 0)
                {
                    return Balance / Amount;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public OfficeProductStorageInfo()
        {
            // These zero and empty defaults are what any null column falls back to in the DataRow
            // constructor.
            ID = 0;
            ProductTypeID = string.Empty;
            ProductSerialNumber = string.Empty;
            ProductName = string.Empty;
            ProductUnit = string.Empty;
            Amount = 0;
            Balance = 0;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public OfficeProductStorageInfo(System.Data.DataRow row)
            : this()
        {
            // A null row leaves every default in place, so AVGPrice is then 0.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // ID is a non-nullable int and keeps 0 when the column is null.
                int? iValue = reader.ReadInt("ID");

                if (iValue != null)
                {
                    ID = iValue.Value;
                }

                ProductTypeID = reader.ReadString("ProductTypeID");
                ProductSerialNumber = reader.ReadString("ProductSerialNumber");
                ProductName = reader.ReadString("ProductName");
                ProductUnit = reader.ReadString("ProductUnit");

                // Amount and Balance each keep 0 when their column is null. A null Amount with a
                // stored Balance therefore still makes AVGPrice return 0.
                decimal? dcValue = reader.ReadDecimal("Amount");

                if (dcValue != null)
                {
                    Amount = dcValue.Value;
                }

                // The nullable holder is reused for Balance; it is overwritten before the check,
                // so Amount's value cannot carry over.
                dcValue = reader.ReadDecimal("Balance");

                if (dcValue != null)
                {
                    Balance = dcValue.Value;
                }
            }
        }
        #endregion
    }
}
