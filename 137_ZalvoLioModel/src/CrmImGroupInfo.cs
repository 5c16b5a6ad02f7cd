/*
 * Describes a chat group and the members loaded with it, built either empty or from data rows read
 * through a field reader made by DbFieldReaderFactory. The two-argument constructor also turns
 * each employee row into a CrmImGroupMemberInfo, so the group and its member list come out of one
 * call. AddMemberTypeIds and DelMemberTypeIds are not set by any constructor here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 聊天群群组实体
    /// </summary>
    [Serializable]
    public class CrmImGroupInfo
    {
        /// <summary>
        /// 聊天群内部ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 聊天群ID
        /// </summary>
        public string Chatid { get; set; }

        /// <summary>
        /// 聊天群名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 聊天群群主类型
        /// </summary>
        public string OwnerTypeID { get; set; }

        /// <summary>
        /// 聊天群中包含的成员
        /// </summary>
        public List<CrmImGroupMemberInfo> Member { get; set; }

        /// <summary>
        /// 要添加的成员ID
        /// </summary>
        public string AddMemberTypeIds { get; set; }

        /// <summary>
        /// 要删除的成员ID
        /// </summary>
        public string DelMemberTypeIds { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 最后编辑时间
        /// </summary>
        public DateTime? ModifyTime { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CrmImGroupInfo()
        {
            // Starting with an empty list lets callers add members without a null check; both
            // timestamps come from the local clock, read by two separate calls.
            this.Member = new List<CrmImGroupMemberInfo>();
            this.CreateTime = DateTime.Now;
            this.ModifyTime = DateTime.Now;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public CrmImGroupInfo(DataRow row)
        {
            // A call with one argument binds here rather than to the overload with the optional
            // array, because C# prefers the candidate that omits no optional parameters; this path
            // leaves Member null.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.Chatid = reader.ReadString("Chatid");
                this.CreateTime = reader.ReadDateTime("CreateTime");
                this.ModifyTime = reader.ReadDateTime("ModifyTime");
                this.Name = reader.ReadString("Name");
                this.OwnerTypeID = reader.ReadString("OwnerTypeID");
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        /// <param name="employeeList"></param>
        public CrmImGroupInfo(DataRow row, DataRow[] employeeList = null)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.Chatid = reader.ReadString("Chatid");
                this.CreateTime = reader.ReadDateTime("CreateTime");
                this.ModifyTime = reader.ReadDateTime("ModifyTime");
                this.Name = reader.ReadString("Name");
                this.OwnerTypeID = reader.ReadString("OwnerTypeID");
            }
            // Member is set whether or not row was null; an empty array gives an empty list, and
            // three employee rows give three members in array order.
            if (employeeList != null)
            {
                List<CrmImGroupMemberInfo> listMember = new List<CrmImGroupMemberInfo>();
                foreach (DataRow dr in employeeList)
                {
                    listMember.Add(new CrmImGroupMemberInfo(dr));
                }
                this.Member = listMember;
            }
            else
            {
                this.Member = new List<CrmImGroupMemberInfo>();
            }

        }
    }
}
