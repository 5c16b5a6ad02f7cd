/*
 * Represents one work-errand record: the employee, department, period, errand type, approval and
 * sign-off states, creator and editor, plus a list of itinerary items. The DataRow constructor
 * copies plain columns through an ISqlDbFieldReader and converts four string columns into enums
 * with the DBMap helpers. Display names for the approval and sign states are computed once in the
 * constructor and stored. The names for check order and message method are computed on each read
 * from the current enum value. Items is not filled from the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// Because the type is Serializable, the Items list and every property type must remain
    /// serializable.
    /// </summary>
    [Serializable]
    public class WorkErrandInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { set; get; }
        /// <summary>
        /// 工作外出编号
        /// </summary>
        public string TypeId { set; get; }
        /// <summary>
        /// 工作外出主题
        /// </summary>
        public string Subject { set; get; }
        /// <summary>
        /// 外出员工
        /// </summary>
        public string WorkErrandUser { set; get; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string WorkErrandUserName { set; get; }
        /// <summary>
        /// 外出部门
        /// </summary>
        public string Department { set; get; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { set; get; }
        /// <summary>
        /// 外出天数
        /// </summary>
        public decimal? WorkErrandDay { set; get; }
        /// <summary>
        /// 外出开始时间
        /// </summary>
        public DateTime? WorkErrandStartTime { set; get; }
        /// <summary>
        /// 外出结束时间
        /// </summary>
        public DateTime? WorkErrandEndTime { set; get; }
        /// <summary>
        /// 外出类型
        /// </summary>
        public int? LeaveType { set; get; }
        /// <summary>
        /// 外出类型名称
        /// </summary>
        public string LeaveTypeName { set; get; }
        /// <summary>
        /// 外出审批状态
        /// </summary>
        public CheckStateType? CheckStatus { set; get; }
        /// <summary>
        /// 外出审批状态名称
        /// </summary>
        public string CheckStatusName { set; get; }
        /// <summary>
        /// 签报状态
        /// </summary>
        public SignStateType? SignStatus { set; get; }
        /// <summary>
        /// 外出签状态名称
        /// </summary>
        public string SignStatusName { set; get; }
        /// <summary>
        /// 审批顺序
        /// </summary>
        public CheckMethodType? CheckType { set; get; }
        /// <summary>
        /// Recomputed on every read, so it always follows the current CheckType. A null CheckType
        /// gives an empty string.
        /// </summary>
        public string CheckTypeName
        {
            get
            {
                if (!CheckType.HasValue)
                {
                    return string.Empty;
                }
                return EnumNameConvert.GetNamedEnumItemDisplayName(CheckType.Value);
            }
        }
        /// <summary>
        /// 消息提示方式
        /// </summary>
        public SignMethodType? SignType { set; get; }
        /// <summary>
        /// Follows SignType on each read in the same way that CheckTypeName follows CheckType.
        /// </summary>
        public string SignTypeName
        {
            get
            {
                if (!SignType.HasValue)
                {
                    return string.Empty;
                }
                return EnumNameConvert.GetNamedEnumItemDisplayName(SignType.Value);
            }
        }
        /// <summary>
        ///制单人
        /// </summary>
        public string CreateTypeId { set; get; }
        public string CreateName { set; get; }
        public DateTime? CreateDate { set; get; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string EditorTypeId { set; get; }
        public string EditorName { set; get; }
        public DateTime? ModifyDate { set; get; }

        /// <summary>
        /// Items stays null after either constructor. Callers load and attach the
        /// WorkErrandItemInfo entries themselves.
        /// </summary>
        public List<WorkErrandItemInfo> Items { set; get; }

        public WorkErrandInfo() { }

        /// <summary>
        /// A null row leaves every property at its default instead of throwing.
        /// </summary>
        public WorkErrandInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                ID = reader.ReadInt("ID");
                TypeId = reader.ReadString("TypeId");
                Subject = reader.ReadString("Subject");
                WorkErrandUser = reader.ReadString("WorkErrandUser");
                WorkErrandUserName = reader.ReadString("WorkErrandUserName");
                Department = reader.ReadString("Department");
                DepartmentName = reader.ReadString("DepartmentName");
                WorkErrandDay = reader.ReadDecimal("WorkErrandDay");
                WorkErrandStartTime = reader.ReadDateTime("WorkErrandStartTime");
                WorkErrandEndTime = reader.ReadDateTime("WorkErrandEndTime");
                LeaveType = reader.ReadInt("LeaveType");
                LeaveTypeName = reader.ReadString("LeaveTypeName");
                CreateTypeId = reader.ReadString("CreateTypeId");
                CreateName = reader.ReadString("CreateName");
                CreateDate = reader.ReadDateTime("CreateDate");
                EditorTypeId = reader.ReadString("EditorTypeId");
                EditorName = reader.ReadString("EditorName");
                ModifyDate = reader.ReadDateTime("ModifyDate");
                // CheckType comes from the OrderOfSign column and SignType from the
                // WayOfSendMessage column. The DBMap helpers turn the stored strings into nullable
                // enums.
                this.CheckType = CheckMethodTypeDBMap.FromDBString2(reader.ReadString("OrderOfSign"));
                this.SignType = SignMethodTypeDBMap.FromDBString2(reader.ReadString("WayOfSendMessage"));
                this.CheckStatus = CheckStateTypeDBMap.FromDBString2(reader.ReadString("CheckStatus"));
                // The name is captured here only once. Setting CheckStatus later does not update
                // CheckStatusName, so code that changes the status must set the name too. A null
                // status gives string.Empty.
                this.CheckStatusName = this.CheckStatus.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(this.CheckStatus.Value) : string.Empty;
                this.SignStatus = SignStateTypeDBMap.FromDBString2(reader.ReadString("SignStatus"));
                // SignStatusName is captured once in the same way, so it must be updated alongside
                // any later change to SignStatus.
                this.SignStatusName = this.SignStatus.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(this.SignStatus.Value) : string.Empty;
            }
        }

    }
}
