/*
 * Represents one work-out record: the employee, department, period, accumulated days, type,
 * content, approval and sign-off states, creator and editor. The DataRow constructor copies plain
 * columns through an ISqlDbFieldReader and converts four string columns into nullable enums with
 * the DBMap helpers. CheckStatusName and SignStatusName are computed once in the constructor and
 * stored. CheckTypeName and SignTypeName are computed on every read from the current enum value. A
 * null row leaves every property at its default.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// Because the type is Serializable, every property type must remain serializable.
    /// </summary>
    [Serializable]
    public class WorkOutInfo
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
        public string WorkOutUser { set; get; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string WorkOutUserName { set; get; }
        /// <summary>
        /// 外出部门
        /// </summary>
        public string Department { set; get; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { set; get; }
        /// <summary>
        /// 累计天数
        /// </summary>
        public decimal? WorkOutDay { set; get; }
        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime? WorkOutStartTime { set; get; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? WorkOutEndTime { set; get; }
        /// <summary>
        /// 外出类型
        /// </summary>
        public int? LeaveType { set; get; }
        /// <summary>
        /// 外出类型名称
        /// </summary>
        public string LeaveTypeName { set; get; }
        /// <summary>
        /// 外出内容
        /// </summary>
        public string WorkOutContent { set; get; }
        /// <summary>
        /// 审批状态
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
        /// Recomputed on each read, so it always matches the current CheckType. A null CheckType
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
        /// Follows SignType in the same way and returns an empty string when SignType is null.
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

        public WorkOutInfo() { }
        /// <summary>
        /// Reads each column under the same name as its property, apart from the four enum columns
        /// converted at the end.
        /// </summary>
        public WorkOutInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                ID = reader.ReadInt("ID");
                TypeId = reader.ReadString("TypeId");
                Subject = reader.ReadString("Subject");
                WorkOutUser = reader.ReadString("WorkOutUser");
                WorkOutUserName = reader.ReadString("WorkOutUserName");
                Department = reader.ReadString("Department");
                DepartmentName = reader.ReadString("DepartmentName");
                WorkOutDay = reader.ReadDecimal("WorkOutDay");
                WorkOutStartTime = reader.ReadDateTime("WorkOutStartTime");
                WorkOutEndTime = reader.ReadDateTime("WorkOutEndTime");
                LeaveType = reader.ReadInt("LeaveType");
                LeaveTypeName = reader.ReadString("LeaveTypeName");
                // WorkOutContent is the only text column this record has beyond the fields that
                // WorkErrandInfo also reads.
                WorkOutContent = reader.ReadString("WorkOutContent");
                CreateTypeId = reader.ReadString("CreateTypeId");
                CreateName = reader.ReadString("CreateName");
                CreateDate = reader.ReadDateTime("CreateDate");
                EditorTypeId = reader.ReadString("EditorTypeId");
                EditorName = reader.ReadString("EditorName");
                ModifyDate = reader.ReadDateTime("ModifyDate");
                // CheckType is parsed from the OrderOfSign column and SignType from the
                // WayOfSendMessage column.
                this.CheckType = CheckMethodTypeDBMap.FromDBString2(reader.ReadString("OrderOfSign"));
                this.SignType = SignMethodTypeDBMap.FromDBString2(reader.ReadString("WayOfSendMessage"));
                this.CheckStatus = CheckStateTypeDBMap.FromDBString2(reader.ReadString("CheckStatus"));
                // The name is fixed at construction time. Assigning CheckStatus afterwards leaves
                // CheckStatusName unchanged, so both must be set together. A null status yields
                // string.Empty.
                this.CheckStatusName = this.CheckStatus.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(this.CheckStatus.Value) : string.Empty;
                this.SignStatus = SignStateTypeDBMap.FromDBString2(reader.ReadString("SignStatus"));
                // SignStatusName follows the same one-time rule as CheckStatusName.
                this.SignStatusName = this.SignStatus.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(this.SignStatus.Value) : string.Empty;
            }
        }
    }
}
