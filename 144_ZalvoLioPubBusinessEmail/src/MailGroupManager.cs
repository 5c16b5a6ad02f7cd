/*
 * Manages mail groups for the logged-in user: it creates, edits and deletes groups, reads them
 * back, and changes their member lists. Each method hands the storage work to one data-access
 * object made in the constructor, and group queries and name checks are scoped by the user's
 * TypeID. All but one method share the same error handling: a CrmCustomException is rethrown
 * unchanged, and any other exception is logged with the unknown-error text and then rethrown as a
 * ProgramException. Before an insert or update, the group name must not already exist for the same
 * TypeID and group type.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZalvoLio.PubBusiness.Email
{
    public class MailGroupManager : CrmBllBase
    {
        /// <summary>
        /// Created once per manager and shared by every method, so all calls on one instance go
        /// through the same data-access object.
        /// </summary>
        private MailGroupManageDAL DAL;
        
        public MailGroupManager(LoginUserInfo user) : base(user)
        {
            DAL = new MailGroupManageDAL();
        }
        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="newgroup"></param>
        /// <param name="members"></param>
        public void CreateGroup(MailGroupInfo newgroup, params string[] members)
        {
            try
            {
                // Passing null as the last argument means no existing group is excluded from the
                // duplicate-name check, because a new group has no ID yet.
                if (DAL.IsExist(CurrentUserInfo.TypeID, newgroup.GroupType, newgroup.Name, null))
                {
                    throw new BusinessException(UILang.Mail.MAILGROUP_NAME_ISEXIST, null, -1);
                }
                // InsertGroup returns the new group's ID, and that ID is used to attach the
                // members.
                int gid = DAL.InsertGroup(CurrentUserInfo.TypeID, newgroup);
                // With params, a call that names no members gives an empty array and skips the
                // member insert. An explicit null array would throw here, and the general catch
                // would turn that into a ProgramException.
                if (members.Length > 0)
                {
                    // The override flag is always true here.
                    DAL.InsertGroupMembers(gid, true, members);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Only the message survives in the rethrown ProgramException; the full exception
                // text, including the stack trace, goes only to the log.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 编辑群组
        /// </summary>
        /// <param name="newgroup"></param>
        /// <param name="members"></param>
        public void EditGroup(MailGroupInfo newgroup, params string[] members)
        {
            try
            {
                // The group's own ID is passed so that keeping its current name does not count as
                // a clash with itself.
                if (DAL.IsExist(CurrentUserInfo.TypeID, newgroup.GroupType, newgroup.Name, newgroup.ID))
                {
                    throw new BusinessException(UILang.Mail.MAILGROUP_NAME_ISEXIST, null, -1);
                }
                DAL.UpdateGroup(newgroup.ID, newgroup.Name,newgroup.GroupType);
                // Unlike CreateGroup, there is no length check here, so an empty member array
                // still reaches the data layer with the override flag set to true.
                DAL.InsertGroupMembers(newgroup.ID,true,members);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除多个群组
        /// </summary>
        /// <param name="groupids"></param>
        public void RemoveGroups(params int[] groupids)
        {
            try
            {
                // The IDs go to the data layer exactly as given, so an empty array is forwarded as
                // well.
                DAL.DeleteGroups(groupids);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 取得群组详情
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public MailGroupInfo GetGroup(int groupid)
        {
            try
            {
                DataRow dr = DAL.SelectGroup(groupid);
                // A missing row becomes a BusinessException instead of a null return, so callers
                // never get a null group.
                if (dr == null)
                {
                    throw new BusinessException(UILang.Mail.MAILGROUP_NOTFIND, null, -1);
                }
                var group = new MailGroupInfo(dr);
                // Loading members makes a second data-layer query. That call has its own
                // try/catch, so its non-custom failures arrive here already wrapped.
                group.Members = GetGroupMembers(group.ID);
                return group;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取员工群组列表
        /// </summary>
        /// <param name="groupType"></param>
        /// <returns></returns>
        public ListAndTotalCount<MailGroupInfo> GetGroups(CrmBizObjectType groupType)
        {
            try
            {
                var lstandCnt = new ListAndTotalCount<MailGroupInfo>();
                foreach (DataRow dr in DAL.SelectGroups(CurrentUserInfo.TypeID, groupType).Rows)
                {
                    lstandCnt.List.Add(new MailGroupInfo(dr));
                }
                // TotalCount is just the number of rows returned. For example, 3 rows give a
                // List.Count of 3 and a TotalCount of 3, because no paging is applied.
                lstandCnt.TotalCount = lstandCnt.List.Count;
                return lstandCnt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取员工群组列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<MailGroupInfo> GetGroups()
        {
            try
            {
                var lstandCnt = new ListAndTotalCount<MailGroupInfo>();
                // This overload omits the group-type argument and filters only by the user's
                // TypeID.
                foreach (DataRow dr in DAL.SelectGroups(CurrentUserInfo.TypeID).Rows)
                {
                    lstandCnt.List.Add(new MailGroupInfo(dr));
                }
                lstandCnt.TotalCount = lstandCnt.List.Count;
                return lstandCnt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 取得群组的群组成员
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public List<MailGroupItemInfo> GetGroupMembers(int groupid)
        {
            try
            {
                var lst = new List<MailGroupItemInfo>();
                foreach (DataRow dr in DAL.SelectGroupMembers(groupid).Rows)
                {
                    lst.Add(new MailGroupItemInfo(dr));
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 取得组内成员，但排除指定成员ID
        /// </summary>
        /// <param name="groupids"></param>
        /// <param name="exceluedmbrs"></param>
        /// <returns></returns>
        public List<MailGroupItemInfo> GetGroupMembers(int[] groupids, string[] exceluedmbrs)
        {
            // This overload has no try/catch, so exceptions from the data layer reach the caller
            // without being logged or wrapped.
            var lst = new List<MailGroupItemInfo>();
            // An empty groupids array returns an empty list without a query. The excluded-member
            // array is forwarded as given.
            if(groupids.Length>0)
            {
                foreach (DataRow dr in DAL.SelectGroupMembers(groupids,exceluedmbrs).Rows)
                {
                    lst.Add(new MailGroupItemInfo(dr));
                }
            }
            return lst;
        }
        /// <summary>
        /// 增加群组成员
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="isOverride"></param>
        /// <param name="membertypeids"></param>
        public void AppendGroupMembers(int groupid, bool isOverride, params string[] membertypeids)
        {
            try
            {
                // Here the override flag comes from the caller, whereas CreateGroup and EditGroup
                // always pass true.
                DAL.InsertGroupMembers(groupid,isOverride,membertypeids);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
