/*
 * Holds one payment-collection record, filled column by column from a DataRow through an
 * ISqlDbFieldReader. Most columns are kept as strings, nullable dates or a nullable amount. ID and
 * GatherType get fallback values when the column is null. The check and sign state and method
 * columns are read as text and converted through their DBMap classes. A null row leaves every
 * property at its default.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 收款（回款）记录：CRM_Gather 一行
    /// </summary>
    [Serializable]
    public class GatherInfo
    {
        public GatherInfo()
        {
        }

        public GatherInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // A null ID column becomes 0, so ID is never null. The empty constructor also
                // leaves ID at 0.
                this.ID = reader.ReadInt("ID") ?? 0;
                this.Subject = reader.ReadString("Subject");
                this.CoSaleRegisterTypeID = reader.ReadString("CoSaleRegisterTypeID");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.CreatorName = reader.ReadString("CreatorName");
                this.HandlerTypeID = reader.ReadString("HandlerTypeID");
                this.DepartmentTypeID = reader.ReadString("DepartmentTypeID");
                this.InterunitTypeID = reader.ReadString("InterunitTypeID");
                this.LinkerTypeID = reader.ReadString("LinkerTypeID");
                this.Tel = reader.ReadString("Tel");
                this.Description = reader.ReadString("Description");
                this.nGetMoney = reader.ReadDecimal("nGetMoney");
                // A null column falls back to GatherType.None before the cast. A stored number
                // with no matching member is still cast, because casting an int to an enum does
                // not check its range.
                this.GatherType = (GatherType)(reader.ReadInt("GatherType") ?? (int)GatherType.None);
                // Each of these four columns is read as text and converted by FromDBString2 of its
                // own DBMap class into the matching nullable property.
                this.CheckState = CheckStateTypeDBMap.FromDBString2(reader.ReadString("CheckState"));
                this.SignState = SignStateTypeDBMap.FromDBString2(reader.ReadString("SignState"));
                this.CheckType = CheckMethodTypeDBMap.FromDBString2(reader.ReadString("CheckType"));
                this.SignType = SignMethodTypeDBMap.FromDBString2(reader.ReadString("SignType"));
                this.DealDate = reader.ReadDateTime("DealDate");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.flag = reader.ReadBool("flag");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
            }
        }

        /// <summary>
        /// ID is a plain int, unlike IPAddressInfo.ID which stays nullable.
        /// </summary>
        public int ID { get; set; }

        /// <summary>主题</summary>
        public string Subject { get; set; }

        /// <summary>所收款的交易记录/合同</summary>
        public string CoSaleRegisterTypeID { get; set; }

        public string CreatorTypeID { get; set; }

        public string CreatorName { get; set; }

        /// <summary>经手人</summary>
        public string HandlerTypeID { get; set; }

        public string DepartmentTypeID { get; set; }

        /// <summary>客户</summary>
        public string InterunitTypeID { get; set; }

        /// <summary>联系人</summary>
        public string LinkerTypeID { get; set; }

        public string Tel { get; set; }

        public string Description { get; set; }

        /// <summary>收款金额</summary>
        public decimal? nGetMoney { get; set; }

        public GatherType GatherType { get; set; }

        public CheckStateType? CheckState { get; set; }

        public SignStateType? SignState { get; set; }

        public CheckMethodType? CheckType { get; set; }

        public SignMethodType? SignType { get; set; }

        public DateTime? DealDate { get; set; }

        public DateTime? CreateDate { get; set; }

        public bool? flag { get; set; }

        public DateTime? ModifyDate { get; set; }
    }
}
