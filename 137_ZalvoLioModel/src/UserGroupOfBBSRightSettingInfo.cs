/*
 * Maps a user group's BBS right setting from a data row: the base constructor reads its own
 * columns first, and then the group ID, group name and column type ID are read here.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class UserGroupOfBBSRightSettingInfo : BBSRightInfo
    {
        #region 实体字段属性

        public Int32 GroupID { get; set; }
        public String GroupName { get; set; }

        #endregion 实体字段属性

        public UserGroupOfBBSRightSettingInfo() : base()
        {
            GroupID = 0;
            GroupName = string.Empty;
        }

        /// <summary>
        /// 构造函数：使用数据行对象映射实体
        /// </summary>
        /// <param name="row"></param>
        public UserGroupOfBBSRightSettingInfo(DataRow row) : base(row)
        {
            if (row != null)
            {
                ISqlDbFieldReader dr=DbFieldReaderFactory.CreateReader(row);
                // A missing or null GroupID becomes 0, the same value the parameterless
                // constructor sets.
                GroupID = dr.ReadInt("GroupID") ?? 0;
                GroupName = dr.ReadString("GroupName");
                // ColumnTypeID is inherited and is set after base(row), so this value replaces
                // anything the base constructor assigned.
                ColumnTypeID = dr.ReadString("ColumnTypeID");
            }
        }
    }
}
