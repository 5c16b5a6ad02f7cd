/*
 * Builds one body line of a bill page from a DataRow, reading the same column names into the same
 * properties as K3GridIncome: source bill, contract and order numbers, quantities, amounts,
 * discount, account and tax-inclusive price. Strings are copied as read, and ints and decimals
 * that read as null stay 0. Nothing is derived; each property mirrors one column.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 分页获取单据表体数据Model
    /// </summary>
    public class K3GridPayment
    {
        /// <summary>
        /// 源单类型
        /// </summary>
        public string FClassID_SRC_FNDName { get; set; }

        /// <summary>
        /// 源单编号
        /// </summary>
        public string FBillNo_SRC { get; set; }

        /// <summary>
        /// 核算合同编号
        /// </summary>
        public string FEntryContractNo { get; set; }

        /// <summary>
        /// 核算订单号
        /// </summary>
        public string FEntryOrderNo { get; set; }

        /// <summary>
        /// 核销数量
        /// </summary>
        public int FsettleQuantity { get; set; }

        /// <summary>
        /// 核销金额（系统）
        /// </summary>
        public decimal FamountFor_Entry { get; set; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal Fdiscount { get; set; }

        /// <summary>
        /// 核算科目
        /// </summary>
        public string FentryAccountId_dspName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Fquantity { get; set; }

        /// <summary>
        /// 单价(含税)（系统）
        /// </summary>
        public decimal FtaxPrice { get; set; }

        /// <summary>
        /// 收款金额(本币)
        /// </summary>
        public decimal Famount_src { get; set; }

        /// <summary>
        /// 收款金额（系统）
        /// </summary>
        public decimal FamountFor_src { get; set; }

        public K3GridPayment()
        {
        }

        public K3GridPayment(DataRow row)
        {
            // For a null row nothing is read, and all properties keep their defaults.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);

                FClassID_SRC_FNDName = reader.ReadString("FClassID_SRC_FNDName");
                FBillNo_SRC = reader.ReadString("FBillNo_SRC");
                FEntryContractNo = reader.ReadString("FEntryContractNo");
                FEntryOrderNo = reader.ReadString("FEntryOrderNo");

                // The settled quantity is read with ReadInt into an int, so only whole quantities
                // are kept; a null read leaves 0.
                int? FsettleQuantity0 = reader.ReadInt("FsettleQuantity");
                if (FsettleQuantity0 != null)
                {
                    FsettleQuantity = (int)FsettleQuantity0;
                }
                // ReadDecimal reads the entry amount column, and a null result leaves the property
                // at 0.
                decimal? FamountFor_Entry0 = reader.ReadDecimal("FamountFor_Entry");
                if (FamountFor_Entry0 != null)
                {
                    FamountFor_Entry = (decimal)FamountFor_Entry0;
                }
                // The discount column is read through ReadDecimal into the decimal
                // property.
                decimal? Fdiscount0 = reader.ReadDecimal("Fdiscount");
                if (Fdiscount0 != null)
                {
                    Fdiscount = (decimal) Fdiscount0;
                }
                // The account display name is copied as a plain string.
                FentryAccountId_dspName = reader.ReadString("FentryAccountId_dspName");
                // The plain quantity goes through ReadInt like the settled quantity, and a null
                // read also leaves 0.
                int ? Fquantity0 = reader.ReadInt("Fquantity");
                if (Fquantity0 != null)
                {
                    Fquantity = (int)Fquantity0;
                }
                // The tax-inclusive price comes from its own column; it is not derived from the
                // amount and quantity.
                decimal? FtaxPrice0 = reader.ReadDecimal("FtaxPrice");
                if (FtaxPrice0!=null)
                {
                    FtaxPrice = (decimal) FtaxPrice0;
                }
                // The two source amounts come from separate columns, and this constructor does not
                // check one against the other.
                decimal? Famount_src0 = reader.ReadDecimal("Famount_src");
                if (Famount_src0 !=null)
                {
                    Famount_src = (decimal) Famount_src0;

                }
                decimal? FamountFor_src0 = reader.ReadDecimal("FamountFor_src");
                if (FamountFor_src0 !=null)
                {
                    FamountFor_src = (decimal)FamountFor_src0;
                }


            }
        }

    }
}
