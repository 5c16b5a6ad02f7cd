/*
 * Describes a stock-in bill. BillBaseInfoWithSubject supplies the subject and the shared bill
 * fields, and this class adds the registration time, handling person and department, supplier,
 * total amount and last editor. Both constructors call init() for defaults. The DataRow
 * constructor first lets base(row) read the shared columns, then overlays this class's columns
 * from the same row. CRMRegisterTime formats RegisterTime each time it is read.
 */
using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 【办公用品管理系统】物品入库申请单信息
    /// </summary>
    public class OfficeProductStorageInBillInfo : BillBaseInfoWithSubject
    {

        #region 属性集

        #region 登记时间
        /// <summary>
        /// 登记时间
        /// </summary>
        public DateTime RegisterTime { get; set; }
        #endregion

        #region CRM 登记时间
        ///<summary>
        ///CRM登记时间
        /// </summary>
        public string CRMRegisterTime
        {
            get {
                // Computed on every read, so it follows later changes to RegisterTime.
                return CRMBusinessUtil.ToCRMDateTime(RegisterTime, false);
            }
        }
        #endregion

        #region 经手人
        /// <summary>
        /// 经手人
        /// </summary>
        public string HandPersonTypeID { get; set; }
        #endregion

        #region 经手人姓名
        /// <summary>
        /// 经手人姓名
        /// </summary>
        public string HandPersonName { get; set; }
        #endregion

        #region 经手人部门
        /// <summary>
        /// 经手人部门
        /// </summary>
        public string HandPersonDepartmentTypeID { get; set; }
        #endregion

        #region 经手人部门名称
        /// <summary>
        /// 经手人部门名称
        /// </summary>
        public string HandPersonDepartmentName { get; set; }
        #endregion

        #region 供应商ID
        /// <summary>
        /// 供应商ID
        /// </summary>
        public string SupplierTypeID { get; set; }
        #endregion

        #region 供应商名字
        /// <summary>
        /// 供应商名字
        /// </summary>
        public string SupplierName { get; set; }
        #endregion

        #region 总金额
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        #endregion

        #region 最后修改者名
        /// <summary>
        /// 最后修改者名
        /// </summary>
        public string EditorName { get; set; }
        #endregion

        #region 最后修改者TypeID
        /// <summary>
        /// 最后修改者TypeID
        /// </summary>
        public string EditorTypeID { get; set; }
        #endregion


        #endregion

        #region 构造函数
        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        private void init()
        {
            // init() does not touch TotalMoney, EditorName or EditorTypeID. In the parameterless
            // constructor TotalMoney starts at the decimal default 0 and both editor fields start
            // null.
            RegisterTime = DateTime.Now;
            HandPersonTypeID = string.Empty;
            HandPersonName = string.Empty;
            HandPersonDepartmentTypeID = string.Empty;
            HandPersonDepartmentName = string.Empty;
            SupplierTypeID = string.Empty;
            SupplierName = string.Empty;
        }
        #endregion

        /// <summary>
        /// 构造函数 
        /// </summary>
        public OfficeProductStorageInBillInfo()
        {
            // Runs after BillBaseInfoWithSubject(), so base defaults such as CheckBefore,
            // NotSigned and an empty Subject are already set.
            init();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public OfficeProductStorageInBillInfo(System.Data.DataRow row)
            : base(row)
        {
            // init() runs after base(row) and resets only this class's fields, so nothing read by
            // the base constructors is overwritten.
            init();
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // RegisterTime keeps the current-time default from init() when the column is null.
                DateTime? dtValue = reader.ReadDateTime("RegisterTime");

                if (dtValue != null)
                {
                    RegisterTime = dtValue.Value;
                }

                // The handling-person and supplier strings take ReadString's result directly,
                // replacing init()'s empty defaults.
                HandPersonTypeID = reader.ReadString("HandPersonTypeID");
                HandPersonName = reader.ReadString("HandPersonName");
                HandPersonDepartmentTypeID = reader.ReadString("HandPersonDepartmentTypeID");
                HandPersonDepartmentName = reader.ReadString("HandPersonDepartmentName");
                SupplierTypeID = reader.ReadString("SupplierTypeID");
                SupplierName = reader.ReadString("SupplierName");

                // The total is read here but assigned only after the editor fields, and only when
                // non-null; otherwise it stays 0.
                decimal? dcValue = reader.ReadDecimal("TotalMoney");

                // The editor fields have no default from init(), so their value is exactly what
                // ReadString returns.
                EditorTypeID = reader.ReadString("EditorTypeID");

                EditorName = reader.ReadString("EditorName");

                if (dcValue != null)
                {
                    TotalMoney = dcValue.Value;
                }
            }
        }
        #endregion
    }
}
