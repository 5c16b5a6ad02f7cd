/*
 * Builds an in-memory header for a goods storage-in bill, either with defaults or filled from a
 * database row, on top of the subject-bearing bill base class. Both constructors run init first,
 * so every string starts as an empty string and RegisterTime starts at the current local time. The
 * row constructor then reads columns through a field reader built from the row. CRMRegisterTime
 * offers RegisterTime as a formatted string.
 */
using System;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 物品入库单信息
    /// </summary>
    public class OfficeProductStorageInBillInfo : BillBaseInfoWithSubject
    {
        #region 构造函数
        public OfficeProductStorageInBillInfo()
        {
            // A new instance therefore starts with empty strings, the current time and a
            // TotalMoney of 0.
            init();
        }

        /// <summary>
        /// 从数据行构造
        /// </summary>
        /// <param name="row"></param>
        public OfficeProductStorageInBillInfo(DataRow row)
            : base(row)
        {
            // init runs after base(row) and before the column reads, so the reads below replace
            // the defaults.
            init();
            // With a null row, the instance keeps only the defaults that init set.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? val = reader.ReadDateTime("RegisterTime");
                // A null RegisterTime column keeps the DateTime.Now default from init rather than
                // DateTime.MinValue.
                if (val.HasValue)
                {
                    RegisterTime = val.Value;
                }
                HandPersonTypeID = reader.ReadString("HandPersonTypeID");
                HandPersonName = reader.ReadString("HandPersonName");
                HandPersonDepartmentTypeID = reader.ReadString("HandPersonDepartmentTypeID");
                HandPersonDepartmentName = reader.ReadString("HandPersonDepartmentName");
                SupplierTypeID = reader.ReadString("SupplierTypeID");
                SupplierName = reader.ReadString("SupplierName");
                decimal? totalMoney = reader.ReadDecimal("TotalMoney");
                // A null TotalMoney column leaves the property at the decimal default of 0.
                if (totalMoney.HasValue)
                {
                    TotalMoney = totalMoney.Value;
                }
            }
        }

        private void init()
        {
            // TotalMoney is not set here, so it stays at 0 unless the row supplies it.
            this.RegisterTime = DateTime.Now;
            this.HandPersonTypeID = string.Empty;
            this.HandPersonName = string.Empty;
            this.HandPersonDepartmentTypeID = string.Empty;
            this.HandPersonDepartmentName = string.Empty;
            this.SupplierTypeID = string.Empty;
            this.SupplierName = string.Empty;
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// 入库登记时间
        /// </summary>
        public DateTime RegisterTime { get; set; }

        /// <summary>
        /// 经手人类型ID
        /// </summary>
        public string HandPersonTypeID { get; set; }

        /// <summary>
        /// 经手人类型名称
        /// </summary>
        public string HandPersonName { get; set; }

        /// <summary>
        /// 经手人部门类型ID
        /// </summary>
        public string HandPersonDepartmentTypeID { get; set; }

        /// <summary>
        /// 经手人部门类型名称
        /// </summary>
        public string HandPersonDepartmentName { get; set; }

        /// <summary>
        /// 供应商类型ID
        /// </summary>
        public string SupplierTypeID { get; set; }

        /// <summary>
        /// 供应商类型名称
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// 合计入库金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        #endregion

        #region 内部属性

        /// <summary>
        /// 入库登记时间 CRM统一格式
        /// </summary>
        public string CRMRegisterTime
        {
            // The format comes entirely from the shared CRM helper, and the false flag is handed
            // to it as it stands.
            get { return CRMBusinessUtil.ToCRMDateTime(this.RegisterTime, false); }
        }

        #endregion
    }
}
