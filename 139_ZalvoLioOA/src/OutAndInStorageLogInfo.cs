/*
 * Row model for one office-supply stock movement. The parameterless constructor sets defaults, and
 * the DataRow constructor chains to it, then overwrites fields from the row through an
 * ISqlDbFieldReader. Two read-only properties derive display text: the storage time through
 * CRMBusinessUtil, and the bill type name through a resource dictionary keyed by enum name.
 */
using System;
using System.Collections;
using System.Data;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Resources = ZalvoLio.Common.Resources;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 出入库流水账
    /// </summary>
    public class OutAndInStorageLogInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public int BillID { get; set; }

        /// <summary>
        /// 单据标题
        /// </summary>
        public string BillSubject { get; set; }

        /// <summary>
        /// 经手人TypeID
        /// </summary>
        public string OperatorTypeID { get; set; }

        /// <summary>
        /// 经手人姓名
        /// </summary>
        public string OperatorName { get; set; }

        /// <summary>
        /// 确认入库/出库经手时间
        /// </summary>
        public DateTime StorageTime { get; set; }

        /// <summary>
        /// Recomputed on every read, so it follows any later change to StorageTime.
        /// </summary>
        public string CrmStorageTime { get { return CRMBusinessUtil.ToCRMDateTime(StorageTime, false); } }

        /// <summary>
        /// 办公用品类型ID
        /// </summary>
        public string ProductTypeID { get; set; }

        /// <summary>
        /// 办公用品名
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 申领数量
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public OfficeProductBillType BillType { get; set; }

        public string BillTypeName
        {
            get
            {
                // The key is the enum member's name, such as Register, not its number. A key
                // missing from the dictionary gives an empty string instead of an exception.
                if (!BILLTYPE_DICT.ContainsKey(BillType.ToString()))
                    return string.Empty;

                return BILLTYPE_DICT[BillType.ToString()].ToString();
            }
        }

        /// <summary>
        /// 仓库余额
        /// </summary>
        public decimal StorageBalance { get; set; }

        /// <summary>
        /// This instance field is set before each constructor body runs, so every object reads the
        /// resource dictionary. The as cast leaves it null if the entry is not a Hashtable, and
        /// BillTypeName would then throw NullReferenceException.
        /// </summary>
        private Hashtable BILLTYPE_DICT = Resources.UILang.CrmCommonWidgets.NAMED_ENUMNAME_DICT["OfficeProductBillType"] as Hashtable;

        /// <summary>
        /// OperatorTypeID and OperatorName are not set here and stay null. StorageTime starts as
        /// the construction time.
        /// </summary>
        public OutAndInStorageLogInfo()
        {
            ID = 0;

            BillID = 0;

            BillSubject = string.Empty;

            StorageTime = DateTime.Now;

            ProductTypeID = string.Empty;

            ProductName = string.Empty;

            Amount = 0;

            Price = 0;

            TotalMoney = 0;

            StorageBalance = 0;

            BillType = OfficeProductBillType.Register;
        }

        public OutAndInStorageLogInfo(DataRow row)
            : this()
        {
            // A null row keeps every default. Nullable numeric and date reads replace a default
            // only when the column has a value, so a NULL StorageTime keeps the construction time.
            // String columns take whatever ReadString returns.
            if (row != null)
            {
                #region 属性赋值
                ISqlDbFieldReader _reader = DbFieldReaderFactory.CreateReader(row);

                int? ID_NULL = _reader.ReadInt("ID");
                if (ID_NULL.HasValue) ID = ID_NULL.Value;

                int? BillID_NULL = _reader.ReadInt("BillID");
                if (BillID_NULL.HasValue) BillID = BillID_NULL.Value;

                BillSubject = _reader.ReadString("BillSubject");
                OperatorTypeID = _reader.ReadString("OperatorTypeID");

                OperatorName = _reader.ReadString("OperatorName");

                DateTime? StorageTime_NULL = _reader.ReadDateTime("StorageTime");
                if (StorageTime_NULL.HasValue) StorageTime = StorageTime_NULL.Value;

                ProductTypeID = _reader.ReadString("ProductTypeID");
                ProductName = _reader.ReadString("ProductName");

                decimal? Amount_NULL = _reader.ReadDecimal("Amount");
                if (Amount_NULL.HasValue) Amount = Amount_NULL.Value;

                decimal? Price_NULL = _reader.ReadDecimal("Price");
                if (Price_NULL.HasValue) Price = Price_NULL.Value;

                decimal? TotalMoney_NULL = _reader.ReadDecimal("TotalMoney");
                if (TotalMoney_NULL.HasValue) TotalMoney = TotalMoney_NULL.Value;

                decimal? StorageBalance_NULL = _reader.ReadDecimal("StorageBalance");
                if (StorageBalance_NULL.HasValue) StorageBalance = StorageBalance_NULL.Value;

                int? BillType_NULL = _reader.ReadInt("BillType");
                // The cast has no range check. An undefined number gives an enum whose ToString is
                // that number, and BillTypeName looks it up like any other key.
                if (BillType_NULL.HasValue) BillType = (OfficeProductBillType)BillType_NULL.Value;

                #endregion
            }
        }
    }
}
