/*
 * Models one exchange record: the selling date, the creator, editor and department, descriptive
 * text fields, the buyer and linkman, the handler and seller, amounts (total, paid, outstanding,
 * virtual profit) and lists of delivery and payment dates. The parameterless constructor only
 * creates the two date lists. The DataRow constructor reads each scalar column through a reader
 * from DbFieldReaderFactory and leaves the lists null. Init then uses reflection to normalize the
 * string properties in place, turning null into an empty string and trimming and filtering the
 * rest, so it acts only on values already assigned when it runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.JSON;
using ZalvoLio.Common.Util;
using Newtonsoft.Json;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 互换表
    /// </summary>
    public class ExchangeLogInfo
    {
        /// <summary>
        /// Nullable and assigned straight from ReadInt without .Value, so a read with no value
        /// leaves it null instead of throwing.
        /// </summary>
        public int? ID
        {
            get;
            set;
        }
        /// <summary>
        /// 日期
        /// </summary>
        [JsonConverter(typeof(JsonChinaDateTimeConverter))]
        public DateTime? SellingDate
        {
            get;
            set;
        }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate
        {
            get;
            set;
        }
        /// <summary>
        /// 最后一次修改日期
        /// </summary>
        public DateTime? ModifyDate
        {
            get;
            set;
        }
        /// <summary>
        /// 最后一次修改人
        /// </summary>
        public string EditorTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 最后一次修改人
        /// </summary>
        public string EditorName
        {
            get;
            set;
        }
        /// <summary>
        /// 部门
        /// </summary>
        public string Department
        {
            get;
            set;
        }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }
        public int? DepartmentRange { get; set; }
        /// <summary>
        /// 互换描述
        /// </summary>
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// Field1 to Field5 are plain strings copied from columns of the same names, and Init trims
        /// and filters them like every other string property.
        /// </summary>
        public string Field1
        {
            get;
            set;
        }
        public string Field2
        {
            get;
            set;
        }
        public string Field3
        {
            get;
            set;
        }
        /// <summary>
        /// 类型Id
        /// </summary>
        public string TypeID
        {
            get;
            set;
        }
        public string Field4
        {
            get;
            set;
        }
        public string Field5
        {
            get;
            set;
        }
        /// <summary>
        /// 交货期
        /// </summary>
        public string DeliveryDate
        {
            // Kept as the string read from the DeliveryDate column. It is separate from
            // DeliveryDateList, which the DataRow constructor never fills.
            get;
            set;
        }
        /// <summary>
        /// 收款日期
        /// </summary>
        public string GetMoneyDate
        {
            get;
            set;
        }
        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkManTypeID
        {
            get;
            set;
        }
        public string Subject
        {
            get;
            set;
        }
        /// <summary>
        /// 客户
        /// </summary>
        public string BuyerTypeID
        {
            get;
            set;
        }
        public string Type
        {
            get;
            set;
        }
        /// <summary>
        /// 交易金额
        /// </summary>
        public decimal? Sum
        {
            get;
            set;
        }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal? PayMoney
        {
            get;
            set;
        }
        /// <summary>
        /// 待收款
        /// </summary>
        public decimal? ArMoney
        {
            get;
            set;
        }
        /// <summary>
        /// 处理人TypeId
        /// </summary>
        public string HandlerTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 处理人
        /// </summary>
        public string HandlerName
        {
            get;
            set;
        }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string BuyerName
        {
            get;
            set;
        }
        public string LinkManName
        {
            get;
            set;
        }
        public string CreatorName
        {
            get;
            set;
        }

        ///<summary>
        /// 销售代表
        /// </summary>
        public string Seller
        {
            get;
            set;
        }

        /// <summary>
        /// 销售毛利
        /// </summary>
        public decimal? VirtualProfit
        {
            get;
            set;
        }


        /// <summary>
        /// 交货日期列表
        /// </summary>
        public List<SalesRegisterCoDateInfo> DeliveryDateList
        {
            // Created empty only by the parameterless constructor. After the DataRow constructor
            // both date lists are null, and Init leaves them untouched because it only rewrites
            // string properties.
            get;
            set;
        }
        /// <summary>
        /// 收款日期列表
        /// </summary>
        public List<SalesRegisterCoDateInfo> GetMoneyDateList
        {
            get;
            set;
        }
        /// <summary>
        /// 是否转换到
        /// 销售登记
        /// </summary>
        public bool isToSalesRegister
        {
            // The DataRow constructor stores a missing value as false, so false here can mean
            // either a stored false or no value.
            get;
            set;
        }
        /// <summary>
        /// 代替人
        /// </summary>
        public string Replacement
        {
            set;
            get;
        }
        public string ReplacementName
        {
            set;
            get;
        }

        /// <summary>
        /// Only the two date lists are initialized; every other property starts null or false.
        /// </summary>
        public ExchangeLogInfo()
        {
            this.DeliveryDateList = new List<SalesRegisterCoDateInfo>();
            this.GetMoneyDateList = new List<SalesRegisterCoDateInfo>();

        }

        /// <summary>
        /// With a null row nothing is read, and every property, including both date lists, stays
        /// null or false.
        /// </summary>
        public ExchangeLogInfo(DataRow row)
        {
            if (row != null)
            {
                // The factory picks the reader for the row. Each Read call below names the column
                // that feeds the property of the same name.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.SellingDate = reader.ReadDateTime("SellingDate");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.EditorTypeID = reader.ReadString("EditorTypeID");
                this.EditorName = reader.ReadString("EditorName");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.DepartmentRange = reader.ReadInt("DepartmentRange");
                this.Description = reader.ReadString("Description");
                this.Field1 = reader.ReadString("Field1");
                this.Field2 = reader.ReadString("Field2");
                this.Field3 = reader.ReadString("Field3");
                this.TypeID = reader.ReadString("TypeID");
                this.Field4 = reader.ReadString("Field4");
                this.Field5 = reader.ReadString("Field5");
                this.DeliveryDate = reader.ReadString("DeliveryDate");
                this.GetMoneyDate = reader.ReadString("GetMoneyDate");
                this.LinkManTypeID = reader.ReadString("LinkManTypeID");
                this.Subject = reader.ReadString("Subject");
                this.BuyerTypeID = reader.ReadString("BuyerTypeID");
                this.Type = reader.ReadString("Type");
                this.Sum = reader.ReadDecimal("Sum");
                this.PayMoney = reader.ReadDecimal("PayMoney");
                this.ArMoney = reader.ReadDecimal("ArMoney");
                this.BuyerName = reader.ReadString("BuyerName");
                this.LinkManName = reader.ReadString("LinkManName");
                this.CreatorName = reader.ReadString("CreatorName");
                this.Seller = reader.ReadString("Seller");
                this.HandlerTypeID = reader.ReadString("HandlerTypeID");
                this.HandlerName = reader.ReadString("HandlerName");
                // Assigned only when the read has a value; otherwise VirtualProfit keeps its
                // initial null.
                decimal? virtualProfit = reader.ReadDecimal("VirtualProfit");
                if (virtualProfit.HasValue)
                {
                    this.VirtualProfit = virtualProfit.Value;
                }

                bool? _isToSalesRegister = reader.ReadBool("isToSalesRegister");
                // Example: a stored true gives true, while a stored false or no value gives false.
                isToSalesRegister = _isToSalesRegister.HasValue ? _isToSalesRegister.Value : false;
                this.Replacement = reader.ReadString("Replacement");
                this.ReplacementName = reader.ReadString("ReplacementName");
            }
        }

        /// <summary>
        /// Normalizes every string property in place, so call it after the values are set.
        /// Non-string properties, including the nullable amounts and the lists, are never changed.
        /// </summary>
        public void Init()
        {
            // GetProperties returns the public properties of ExchangeLogInfo, so a string property
            // added to the class is normalized too without changes here.
            foreach (PropertyInfo pi in typeof(ExchangeLogInfo).GetProperties())
            {
                // A null string becomes an empty string and is not passed through
                // ReplaceSqlInjectChar. The type check in both branches keeps non-string
                // properties out.
                if (pi.GetValue(this, null) == null && pi.PropertyType == typeof(string))
                {
                    pi.SetValue(this, "", null);
                }
                else
                    if (pi.PropertyType == typeof(string))
                    {
                        // Non-null strings are trimmed and then passed through
                        // ReplaceSqlInjectChar. Example: a Subject of "  Order A  " is trimmed to
                        // "Order A" before that call. The null check above keeps ToString from
                        // being called on null.
                        pi.SetValue(this, pi.GetValue(this, null).ToString().Trim().ReplaceSqlInjectChar(), null);
                    }
            }
        }
    }
}
