/*
 * Personal group entity built from a data row, optionally with the list of types that reference
 * the group. The two-argument constructor runs the one-argument constructor first and then stores
 * the list name. GroupType and GroupTypeLst are left for callers to set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（PersonalGroupInfo）
    /// </summary>
    [Serializable]
    public class PersonalGroupInfo
    {
        public PersonalGroupInfo()
        {
        }

        public PersonalGroupInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.GroupMember = reader.ReadString("GroupMember");
                this.GroupName = reader.ReadString("GroupName");
                this.ID = reader.ReadInt("ID");
                this.OwnerTypeID = reader.ReadString("OwnerTypeID");
                this.ReceiverTypeID = reader.ReadString("ReceiverTypeID");
                // A null IsDefault reads as false, so a group is default only when the row says
                // so.
                this.IsDefault = reader.ReadBool("IsDefault") ?? false;
            }
        }

        /// <summary>
        /// 由分组行和引用该分组的类型列表（"a,b,c,"）构造
        /// </summary>
        public PersonalGroupInfo(DataRow dr, string groupTypeLstName)
            : this(dr)
        {
            // This assignment runs even when dr is null, so a null row still gives an object that
            // carries the list name.
            this.GroupTypeLstName = groupTypeLstName;
        }

        public string GroupMember { get; set; }

        public string GroupName { get; set; }

        public CommonPersonalGroupType GroupType { get; set; }

        public int? ID { get; set; }

        public string OwnerTypeID { get; set; }

        public string ReceiverTypeID { get; set; }

        /// <summary>
        /// 是否为该类型的默认分组
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// 引用该分组的类型列表
        /// </summary>
        public string GroupTypeLstName { get; set; }

        /// <summary>
        /// 引用该分组的类型列表(逗号分隔的类型值，保存时去掉末尾逗号)
        /// </summary>
        public string GroupTypeLst { get; set; }
    }
}
