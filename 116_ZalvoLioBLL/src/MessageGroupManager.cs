/*
 * Adds, edits, removes and loads message groups through MessageGroupManagerDAL, making a new DAL
 * for each call. Add and Edit reject a blank name and then ask the DAL whether the name is already
 * in use before writing. Loading returns each group with its member rows, taken from a second
 * table in the DAL's result. There is no try/catch here: name and lookup failures raise
 * BusinessException, and DAL errors reach the caller as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class MessageGroupManager : CrmBllBase
    {
        #region 添加，删除，修改分组

        public void Add(CrmMessageGroupInfo group)
        {
            // Null, empty and whitespace-only names are rejected before the uniqueness query, so
            // the DAL is never asked about a blank name.
            if (string.IsNullOrWhiteSpace(group.Name))
            {
                throw new BusinessException(Resources.UILang.CrmIm.MessageGroup_NameIsEmpty);
            }

            if (NameIsExisted(group.Name))
            {
                throw new BusinessException(Resources.UILang.CrmIm.MessageGroup_NameIsExisted);
            }

            // The duplicate check and the insert are separate DAL calls with nothing here holding
            // them together.
            new MessageGroupManagerDAL().Insert(group);
        }

        public void Remove(List<int> groupIDs)
        {
            // An empty list makes no DAL call; a null list throws NullReferenceException at Count.
            if (groupIDs.Count > 0)
            {
                new MessageGroupManagerDAL().Delete(groupIDs);
            }
        }

        public void Edit(CrmMessageGroupInfo group)
        {
            if (string.IsNullOrWhiteSpace(group.Name))
            {
                throw new BusinessException(Resources.UILang.CrmIm.MessageGroup_NameIsEmpty);
            }

            // Passes true and the group's ID so the lookup leaves out the group's current name;
            // otherwise saving a group under its own name would count as a duplicate.
            if (NameIsExisted(group.Name, true, group.ID))
            {
                throw new BusinessException(Resources.UILang.CrmIm.MessageGroup_NameIsExisted);
            }

            new MessageGroupManagerDAL().Update(group);
        }

        /// <summary>
        /// 获取所有分组，包括用户列表
        /// </summary>
        /// <returns></returns>
        public List<CrmMessageGroupInfo> GetList()
        {
            List<CrmMessageGroupInfo> groupList = new List<CrmMessageGroupInfo>();
            DataSet ds = new MessageGroupManagerDAL().SelectList();

            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow item in ds.Tables[0].Rows)
                {
                    // Member rows are picked from the second table with the filter expression
                    // "GroupID=" plus the group's ID, so ID 7 gives "GroupID=7". A group with no
                    // members gets an empty array.
                    groupList.Add(new CrmMessageGroupInfo(item, ds.Tables[1].Select("GroupID=" + item["ID"].ToString())));
                }
            }

            return groupList;
        }

        /// <summary>
        /// 根据权限类型获取组列表
        /// </summary>
        /// <param name="userTypeID"></param>
        /// <returns></returns>
        public List<CrmMessageGroupInfo> GetGroupList(string userTypeID)
        {
            List<CrmMessageGroupInfo> groupList = new List<CrmMessageGroupInfo>();
            DataTable dt = new MessageGroupManagerDAL().SelectGroupList(userTypeID);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow item in dt.Rows)
                {
                    // Null is passed for the member rows, so groups from this method carry no
                    // member list.
                    groupList.Add(new CrmMessageGroupInfo(item, null));
                }
            }
            return groupList;
        }

        /// <summary>
        /// 获取组内信息及分组内的用户列表
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public CrmMessageGroupInfo GetGroupInfo(int groupID)
        {
            // The DAL returns the group row in the first table and its members in the second.
            DataSet dsInfo = new MessageGroupManagerDAL().SelectItemByGroupID(groupID);

            if (dsInfo.Tables[0].Rows.Count <= 0)
            {
                throw new BusinessException(Resources.UILang.CrmIm.MessageGroup_NotFound);
            }
            //Query all employees under this group
            return new CrmMessageGroupInfo(dsInfo.Tables[0].Rows[0], dsInfo.Tables[1].Select());
        }
        #endregion

        #region 辅助方法

        /// <summary>
        /// 验证该分组名称是否已存在
        /// </summary>
        /// <param name="groupName"></param>
        private bool NameIsExisted(string groupName)
        {
            // Passing false means no group is excluded, so any existing row with this name counts
            // as a duplicate.
            return new MessageGroupManagerDAL().SelectItemByName(groupName, false).Rows.Count > 0;
        }

        /// <summary>
        /// 修改验证组名是否已存在
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="exOldName">修改前的组名</param>
        /// <param name="groupID">组ID</param>
        /// <returns></returns>
        private bool NameIsExisted(string groupName, bool exOldName, int? groupID)
        {
            // Row count is the only thing checked: one or more matching rows means the name is
            // taken.
            return new MessageGroupManagerDAL().SelectItemByName(groupName, exOldName, groupID).Rows.Count > 0;
        }
        #endregion
    }
}
