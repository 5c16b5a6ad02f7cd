/*
 * Applies the rules for the current user's message groups and passes checked data to
 * MessageGroupManagerDAL, creating a new DAL object for each call. Add and Edit reject blank names
 * and names that the user's other groups already use. The lookups build CrmMessageGroupInfo
 * objects from the group rows and, where the data set has them, the matching member rows.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.Message
{
    public class MessageGroupManager : CrmBllBase
    {
        #region 初始化函数

        public MessageGroupManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {

        }

        #endregion

        #region 业务函数

        /// <summary>
        /// 添加组
        /// </summary>
        /// <param name="group">组</param>
        public void Add(CrmMessageGroupInfo group)
        {
            // IsNullOrWhiteSpace also rejects names made only of spaces, such as "  ".
            if (string.IsNullOrWhiteSpace(group.Name))
            {
                // 组名不能为空！
                throw new BusinessException(UILang.CrmIm.MessageGroup_NameIsEmpty);
            }

            // Names are checked against the current user's TypeID, so the same name may exist
            // under another user.
            if (this.NameIsExisted(this.CurrentUserInfo, group.Name))
            {
                // 该组名已经存在！
                throw new BusinessException(UILang.CrmIm.MessageGroup_NameIsExisted);
            }

            new ZalvoLio.PubBusiness.Message.MessageGroupManagerDAL().Insert(group);
        }

        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="groupIDs">组id</param>
        public void Remove(List<int> groupIDs)
        {
            // An empty list skips the database call entirely.
            if (groupIDs.Count > 0)
            {
                new ZalvoLio.PubBusiness.Message.MessageGroupManagerDAL().Delete(groupIDs);
            }
        }

        /// <summary>
        /// 编辑组
        /// </summary>
        /// <param name="group">组</param>
        public void Edit(CrmMessageGroupInfo group)
        {
            if (string.IsNullOrWhiteSpace(group.Name))
            {
                // 组名不能为空！
                throw new BusinessException(UILang.CrmIm.MessageGroup_NameIsEmpty);
            }

            // Passing true with the group's ID leaves the group's own current name out, so saving
            // an unchanged name is allowed.
            if (this.NameIsExisted(this.CurrentUserInfo, group.Name, true, group.ID))
            {
                // 该组名已经存在！
                throw new BusinessException(UILang.CrmIm.MessageGroup_NameIsExisted);
            }

            new ZalvoLio.PubBusiness.Message.MessageGroupManagerDAL().Update(group);
        }

        /// <summary>
        /// 获取组列表
        /// </summary>
        /// <returns></returns>
        public List<CrmMessageGroupInfo> GetList()
        {
            List<CrmMessageGroupInfo> list = new List<CrmMessageGroupInfo>();

            // Table 0 holds groups and table 1 holds member rows, linked by GroupID.
            DataSet ds = new ZalvoLio.PubBusiness.Message.MessageGroupManagerDAL().SelectList();

            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow item in ds.Tables[0].Rows)
                {
                    // For a group row with ID 5 the filter is "GroupID=5", which selects only that
                    // group's members.
                    list.Add(new CrmMessageGroupInfo(item, ds.Tables[1].Select("GroupID=" + item["ID"].ToString())));
                }
            }
            return list;
        }

        /// <summary>
        /// 获取组列表
        /// </summary>
        /// <returns></returns>
        public List<CrmMessageGroupInfo> GetGroupList(string userTypeID)
        {
            List<CrmMessageGroupInfo> list = new List<CrmMessageGroupInfo>();

            DataTable dtGroup = new ZalvoLio.PubBusiness.Message.MessageGroupManagerDAL().SelectGroupList(userTypeID);

            if (dtGroup.Rows.Count > 0)
            {
                foreach (DataRow RowGroupMsg in dtGroup.Rows)
                {
                    // Members are passed as null because this list only needs the group rows.
                    list.Add(new CrmMessageGroupInfo(RowGroupMsg, null));
                }
            }
            return list;
        }

        /// <summary>
        /// 取得当前群组详情
        /// </summary>
        /// <returns></returns>
        public CrmMessageGroupInfo GetGroupInfo(int groupID)
        {
            DataSet dsResult = new ZalvoLio.PubBusiness.Message.MessageGroupManagerDAL().SelectItemByGroupID(groupID);
            // A missing group is reported as not found instead of returning null.
            if (dsResult.Tables[0].Rows.Count <= 0)
            {
                throw new BusinessException(UILang.CrmIm.MessageGroup_NotFound);
            }
            return new CrmMessageGroupInfo(dsResult.Tables[0].Rows[0], dsResult.Tables[1].Select());
        }
        #endregion

        #region 私有函数
        /// <summary>
        /// 组名是否已经存在
        /// </summary>
        /// <param name="CurrentUserInfo">当前登录用户</param>
        /// <param name="groupName">组名</param>
        /// <returns>存在返回True,否则返回False</returns>
        private bool NameIsExisted(LoginUserInfo CurrentUserInfo, string groupName)
        {
            // The name exists when the DAL finds at least one row for this user's TypeID; false
            // means no old name is excluded.
            return new ZalvoLio.PubBusiness.Message.MessageGroupManagerDAL().SelectItemByName(CurrentUserInfo.TypeID, groupName, false).Rows.Count > 0;
        }

        /// <summary>
        /// 组名是否已经存在
        /// </summary>
        /// <param name="CurrentUserInfo">当前登录用户</param>
        /// <param name="groupName">组名</param>
        /// <param name="exOldName">是否排除旧组名</param>
        /// <param name="groupID">组id</param>
        /// <returns>存在返回True,否则返回False</returns>
        private bool NameIsExisted(LoginUserInfo CurrentUserInfo, string groupName, bool exOldName, int? groupID)
        {
            // The exclusion flag and group id go to the DAL unchanged, and any returned row means
            // the name is taken.
            return new ZalvoLio.PubBusiness.Message.MessageGroupManagerDAL().SelectItemByName(CurrentUserInfo.TypeID, groupName, exOldName, groupID).Rows.Count > 0;
        }
        #endregion
    }
}
