/*
 * Models a person attached to a flow, such as a checker or a signer, together with that person's
 * opinion. The opinion is normalised so that a blank value is stored and returned as the literal
 * "Null". A display property then maps the stored opinion to a localized label, depending on
 * whether the person checks or signs. The row constructor decides the person's role from the Style
 * column and routes the opinion through the normalising setter.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Model
{
    /// 相关人类型:抄送:0,共同人：1
    //私有, 公开
    //公开的审核结果: 同意, 不同意, 取消
    //私有的审核结果: 通过, 不通过 

    /// <summary>
    /// 相关人实体
    /// </summary>
    [Serializable]
    public class FlowCoEmployeeInfo
    {

        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// This value decides which set of labels OpinionDisplayText uses.
        /// </summary>
        public FlowCoEmployeeType FlowCoEmployeeType { get; set; }

        /// <summary>
        /// 相关对象ID
        /// </summary>
        public string CoObjectID { get; set; }

        /// <summary>
        /// 相关对象类型
        /// </summary>
        public CrmBizObjectType CoObjectType { get; set; }

        /// <summary>
        /// 会签意见
        /// </summary>
        private string _Opinion = string.Empty;
        /// <summary>
        /// 会签意见
        /// </summary>
        public string Opinion
        {
            get { 
                // A blank or whitespace opinion is reported as the text "Null", never as an empty
                // string.
                if (String.IsNullOrWhiteSpace(this._Opinion))
                    return "Null";
                else
                    return this._Opinion ;  
            }
            set
            {
                // Blank input is stored as "Null" and anything else is trimmed, so "  yes " is
                // stored as "yes".
                if (String.IsNullOrWhiteSpace(value))
                    this._Opinion = "Null";
                else
                    this._Opinion = value.Trim();
            }
        }


        /// <summary>
        /// Reads the backing field directly, so a new instance whose Opinion was never set still
        /// holds an empty string and gets "" instead of the unchecked label.
        /// </summary>
        public string OpinionDisplayText { 
            get {

                if (this.FlowCoEmployeeType == FlowCoEmployeeType.Check )//流程审批时
                {
                    // Lower-casing lets "YES", "Yes" and "yes" map to the same label, and lets the
                    // stored "Null" match "null".
                    switch (this._Opinion.ToLower())
                    {
                        case "yes":
                            return UILang.CrmCommon.CHECKED;
                        case "no":
                            return UILang.CrmCommon.CHECKEDNO;
                        case "cancel":
                            return UILang.CrmCommon.CANCEL;
                        case "null":
                            return UILang.CrmCommon.UNCHECKED;
                    }
                }
                else if (this.FlowCoEmployeeType == ZalvoLio.Model.FlowCoEmployeeType.Sign)//签收时
                {
                    // Sign has no "null" case, so a signer with no opinion falls through to an
                    // empty label.
                    switch (this._Opinion.ToLower())
                    {
                        case "yes":
                            return UILang.CrmCommon.SIGN;
                        case "no":
                            return UILang.CrmCommon.UNSIGN;
                        case "cancel":
                            return UILang.CrmCommon.CANCEL;
                    }
                }
                // Roles other than Check and Sign, and opinions outside the listed values, all
                // produce an empty string.
                return "";
            }
        }

        /// <summary>
        /// 相关人类型ID
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 相关人名称
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastModifyDate { get; set; }

        public FlowCoEmployeeInfo() { }

        public FlowCoEmployeeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                // The Style column text is converted to the enum by the DB map, which sets the
                // role used for display.
                this.FlowCoEmployeeType = ZalvoLio.Model.FlowCoEmployeeTypeDBMap.FromDBString(reader.ReadString("Style"));
                // The ID comes from the CoTypeID column; CoObjectType and LastModifyDate are not
                // read from the row and stay at their defaults.
                this.CoObjectID = reader.ReadString("CoTypeID");
                // Assigned through the property so that a blank value becomes "Null" and other
                // values are trimmed.
                this.Opinion = reader.ReadString("Opinion");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                // The name comes from the CoEmployeeName column.
                this.EmployeeName = reader.ReadString("CoEmployeeName");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                this.Remark = reader.ReadString("Remark");               
            }
        }
    }


}
