/*
 * Represents one service-fee record together with its display names, and builds it from a DataRow
 * through ISqlDbFieldReader. The constructor copies most columns directly and drops the time part
 * of ChargeDate. It maps the check and sign status strings to enums through their DBMap helpers
 * and then derives display names from those enums. CoObject is set only from a matching enum name.
 * ServiceFeeItemList and the annex strings are not touched by the constructor and remain null
 * until a caller fills them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费对象类
    /// </summary>
    [Serializable]
    public class ServiceFeeInfo
    {
        //---------------------------------------------------------
        //表T_CRM_ServiceFee表中的字段
        //---------------------------------------------------------

        /// <summary>
        /// Id
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// 主题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 往来单位TypeId
        /// </summary>
        public string InterunitTypeId { get; set; }

        /// <summary>
        /// 收款人TypeId
        /// </summary>
        public string ChargeEmployeeTypeId { get; set; }

        /// <summary>
        /// 收款时间
        /// </summary>
        public DateTime? ChargeDate { get; set; }

        /// <summary>
        /// 部门TypeId
        /// </summary>
        public string DepartmentTypeId { get; set; }

        /// <summary>
        /// 合同TypeId
        /// </summary>
        public string ContractTypeId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 创建者TypeId
        /// </summary>
        public string CreatorTypeId { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public CheckStateType? CheckStatus { get; set; }

        /// <summary>
        /// 审核状态，字符串类型，用于显示
        /// </summary>
        public string CheckStatusName { get; set; }

        /// <summary>
        /// 签收状态
        /// </summary>
        public SignStateType? SignStatus { get; set; }

        /// <summary>
        /// 签收状态，字符串类型，用于显示
        /// </summary>
        public string SignStatusName { get; set; }

        //---------------------------------------------------------
        //关联信息
        //---------------------------------------------------------

        /// <summary>
        /// 服务费明细列表
        /// </summary>
        public List<ServiceFeeItem> ServiceFeeItemList { get; set; }

        /// <summary>
        /// 服务费关联业务类型
        /// </summary>
        public CrmBizObjectType? CoObject { get; set; }
        //-----------------------------------
        //显示相关
        //-----------------------------------

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string InterunitName { get; set; }

        /// <summary>
        /// 收款人名称
        /// </summary>
        public string ChargeEmployeeName { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 合同名称
        /// </summary>
        public string ContractName { get; set; }

        /// <summary>
        /// 创建者名称
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 关联的业务类型ID
        /// </summary>
        public string CoObjectTypeId { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public string EditorTypeId { get; set; }

        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string EditorName { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 该合同回款计划总金额
        /// </summary>
        public decimal? Total { get; set; }
        //----------------------------------------------------------------
        //附件相关
        //----------------------------------------------------------------
        /// <summary>
        /// 需要添加的附件字符串
        /// </summary>
        public string AddAnnexLst { get; set; }

        /// <summary>
        /// 需要删除的附件字符串
        /// </summary>
        public string DeletedAnnexLst { get; set; }

        //----------------------------------------------------------------
        //方法相关
        //----------------------------------------------------------------
        public ServiceFeeInfo()
        { }

        public ServiceFeeInfo(DataRow row)
        {
            // A null row leaves every property null, including both status names.
            if (row != null)
            {
                // One reader is created for the row and used for every column below.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // Id stays null when the reader yields null rather than becoming 0.
                this.Id = reader.ReadInt("Id");
                this.Subject = reader.ReadString("Subject");
                this.InterunitTypeId = reader.ReadString("InterunitTypeId");
                this.ChargeEmployeeTypeId = reader.ReadString("ChargeEmployeeTypeId");

                //忽略时分秒
                DateTime? chargeDate = reader.ReadDateTime("ChargeDate");
                // When the date is missing, ChargeDate stays null. Otherwise a value at 15:30 on
                // some day becomes 00:00 of that day.
                if (chargeDate != null && chargeDate.HasValue)
                {
                    this.ChargeDate = chargeDate.Value.Date;
                }

                this.DepartmentTypeId = reader.ReadString("DepartmentTypeId");
                this.ContractTypeId = reader.ReadString("ContractTypeId");
                this.Remark = reader.ReadString("Remark");


                // CreateTime keeps its full time of day, unlike ChargeDate.
                this.CreateTime = reader.ReadDateTime("CreateTime");
                this.CreatorTypeId = reader.ReadString("CreatorTypeId");
                // The status arrives as a DB string and is mapped by
                // CheckStateTypeDBMap.FromDBString2. The name is computed next from the mapped
                // enum, so these two lines must stay in this order, and a null status gives an
                // empty name rather than null.
                this.CheckStatus = CheckStateTypeDBMap.FromDBString2(reader.ReadString("CheckStatus"));
                this.CheckStatusName = this.CheckStatus != null ? EnumNameConvert.GetNamedEnumItemDisplayName(this.CheckStatus.Value) : string.Empty;

                // Sign status follows the same pattern with SignStateTypeDBMap and its own display
                // name.
                this.SignStatus = SignStateTypeDBMap.FromDBString2(reader.ReadString("SignStatus"));
                this.SignStatusName = this.SignStatus != null ? EnumNameConvert.GetNamedEnumItemDisplayName(this.SignStatus.Value) : string.Empty;

                // Display names are copied from the row as they are; nothing here checks that they
                // match the TypeId fields read above.
                this.InterunitName = reader.ReadString("InterunitName");
                this.ChargeEmployeeName = reader.ReadString("ChargeEmployeeName");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.ContractName = reader.ReadString("ContractName");
                this.CreatorName = reader.ReadString("CreatorName");
                // CoObjectTypeId is read separately from CoObject and is kept even when the
                // CoObject text fails to match an enum name.
                this.CoObjectTypeId = reader.ReadString("CoObjectTypeId");
                string temp = reader.ReadString("CoObject");
                // CoObject is set only when the text matches a defined enum name or number
                // exactly. Case matters here, even though Enum.Parse below ignores case. Otherwise
                // CoObject stays null. A null temp also leaves CoObject null.
                if (temp != null && Enum.IsDefined(typeof(CrmBizObjectType), temp))
                {
                    // After the exact IsDefined match, ignoring case in Parse cannot pick a
                    // different member, so the result is the member named by temp.
                    this.CoObject = (CrmBizObjectType)Enum.Parse(typeof(CrmBizObjectType), temp, true);
                }
                // Editor id and name are copied as read, and ModifyDate keeps its time of day.
                this.EditorTypeId = reader.ReadString("EditorTypeId");
                this.EditorName = reader.ReadString("EditorName");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                // Total is decimal?, so a missing sum stays null, distinct from 0.
                // ServiceFeeItemList, AddAnnexLst and DeletedAnnexLst are not read here and stay
                // null.
                this.Total = reader.ReadDecimal("Total");
            }
        }
    }
}
