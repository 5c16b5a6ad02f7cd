/*
 * Holds one set of permissions for a function type. It covers the view scope, the add, edit,
 * delete, audit, receive and sign-view flags, and whether the type counts toward attendance
 * statistics. The DataRow constructor reads each column through an ISqlDbFieldReader and replaces
 * nulls with defaults. A null row leaves all properties at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// Because the type is Serializable, every property type, including the enums and the
    /// List&lt;string&gt;, must remain serializable.
    /// </summary>
    [Serializable]
    public class RightInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { set; get; }
        /// <summary>
        /// 功能类型
        /// </summary>
        public string ObjectTypeID { set; get; }
        /// <summary>
        /// 是否参与考勤统计
        /// </summary>
        public bool AttStaticeis { set; get; }

        /// <summary>
        /// 查看权限
        /// </summary>
        public ViewRightType ViewRigType { set; get; }
        /// <summary>
        /// 新建
        /// </summary>
        public bool Add { set; get; }
        /// <summary>
        /// 编辑自己
        /// </summary>
        public bool EditSelf { set; get; }
        /// <summary>
        /// 编辑所有
        /// </summary>
        public bool EditAll { set; get; }
        /// <summary>
        /// 删除自己
        /// </summary>
        public bool DeleteSelf { set; get; }
        /// <summary>
        /// 删除所有
        /// </summary>
        public bool DeleteAll { set; get; }
        /// <summary>
        /// 审批
        /// </summary>
        public bool Audit { set; get; }
        /// <summary>
        /// 领取
        /// </summary>
        public bool Receiver { set; get; }
        /// <summary>
        /// 查看签报
        /// </summary>
        public bool ViewSign { set; get; }
        /// <summary>
        /// 创建者职位
        /// </summary>
        public string CreateTypeID { set; get; }
        /// <summary>
        /// 权限类型
        /// </summary>
        public RightType RightType { set; get; }
        /// <summary>
        /// 自定义默认为选中的部门
        /// </summary>
        public List<string> MoreDeptment { set; get; }

        public RightInfo()
        { }

        public RightInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // A null ID column becomes 0, and each null permission flag becomes false.
                ID = reader.ReadInt("ID") ?? 0;
                ObjectTypeID = reader.ReadString("ObjectTypeID");
                AttStaticeis = reader.ReadBool("AttStaticeis") ?? false;
                Add = reader.ReadBool("Add") ?? false;
                EditSelf = reader.ReadBool("EditSelf") ?? false;
                EditAll = reader.ReadBool("EditAll") ?? false;
                DeleteSelf = reader.ReadBool("DeleteSelf") ?? false;
                DeleteAll = reader.ReadBool("DeleteAll") ?? false;
                Audit = reader.ReadBool("Audit") ?? false;
                Receiver = reader.ReadBool("Receiver") ?? false;
                ViewSign = reader.ReadBool("ViewSign") ?? false;
                // A null RightType column becomes the enum member numbered 1, and a null
                // ViewRigType becomes the member numbered 0. The cast does not check that the
                // stored number is a defined member.
                RightType = (RightType)(reader.ReadInt("RightType") ?? 1);
                ViewRigType = (ViewRightType)(reader.ReadInt("ViewRigType") ?? 0);
                // MoreDeptment is not read from the row and stays null until a caller fills it.
                CreateTypeID = reader.ReadString("CreateTypeID");
            }
        }
    }

}
