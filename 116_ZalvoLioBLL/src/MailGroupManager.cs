/*
 * Manages mail groups and their member lists by checking input, passing storage to a
 * MailGroupManageDAL created per manager instance, and mapping returned rows to MailGroupInfo and
 * MailGroupItemInfo. Create and edit first reject a name that IsExist reports for the same group
 * type, then write the group and, only when members are given, its member list. GetGroup loads the
 * group row and then fills its Members through GetGroupMembers. Every public method except the
 * multi-group GetGroupMembers logs unexpected exceptions as UNKNOWN_ERROR and rethrows them as
 * ProgramException, while CrmCustomException passes through unchanged.
 */
using System;
using System.Data;
using System.Collections.Generic;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;

using ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    /// <summary>
    /// 邮件群组管理
    /// </summary>
    public class MailGroupManager : CrmBllBase
    {
        /// <summary>
        /// Each MailGroupManager builds its own DAL object in the constructor, so nothing is shared
        /// between instances.
        /// </summary>
        ZalvoLio.DAL.MailGroupManageDAL DAL;
        public MailGroupManager()
        {
            DAL = new ZalvoLio.DAL.MailGroupManageDAL();
        }
        /// <summary>
        /// 新增分组
        /// </summary>
        /// <param name="newgroup"></param>
        public void CreateGroup(MailGroupInfo newgroup,params string[] members)
        {
            try
            {
                //验证：分组名称不可重复!
                if (DAL.IsExist(newgroup.GroupType, newgroup.Name, null))
                    throw new BusinessException(UILang.Mail.MAILGROUP_NAME_ISEXIST);
                // Members are stored under the id that InsertGroup returns for the new group.
                int groupid = DAL.InsertGroup(newgroup);
                //处理明细
                if(members.Length > 0)
                    DAL.InsertGroupMembers(groupid, true, members);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public void EditGroup(MailGroupInfo newgroup,params string[] members)
        {
            try
            {
                //验证：分组名称不可重复!
                if (DAL.IsExist(newgroup.GroupType, newgroup.Name,newgroup.ID))
                    throw new BusinessException(UILang.Mail.MAILGROUP_NAME_ISEXIST);
                //更新分组名称
                DAL.UpdateGroup(newgroup.ID, newgroup.Name,newgroup.GroupType);
                //处理明细
                if (members.Length > 0)
                    DAL.InsertGroupMembers(newgroup.ID, true, members);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 删除分组(自动带删除其明细)
        /// </summary>
        /// <param name="groupids"></param>
        public void RemoveGroups(params int[] groupids)
        {
            try
            {
                // params lets callers pass one id, several ids or an array. An empty call still
                // reaches DeleteGroups.
                DAL.DeleteGroups(groupids);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 取分组详情
        /// </summary>
        /// <param name="groupid"></param>
        public MailGroupInfo GetGroup(int groupid)
        {
            try
            {
                DataRow dr = DAL.SelectGroup(groupid);
                // SelectGroup gives a single row or null, and null becomes the MAILGROUP_NOTFIND
                // business error instead of a null result.
                if (dr == null)
                    throw new BusinessException(UILang.Mail.MAILGROUP_NOTFIND);
                MailGroupInfo info = new MailGroupInfo(dr);
                // Members come from a second query keyed by the id read back from the row, so the
                // returned info always carries a list, which is empty when the group has no
                // members.
                info.Members = GetGroupMembers(info.ID);
                return info;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 取分组列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<MailGroupInfo> GetGroups(CrmBizObjectType groupType)
        {
            try
            {
                ListAndTotalCount<MailGroupInfo> ret = new ListAndTotalCount<MailGroupInfo>();
                DataTable result = DAL.SelectGroups(groupType);
                foreach (DataRow dr in result.Rows)
                {
                    ret.List.Add(new MailGroupInfo(dr));
                }
                // No paging is done here: TotalCount simply equals the number of rows loaded, e.g.
                // 7 rows give TotalCount 7.
                ret.TotalCount = ret.List.Count;
                return ret;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// Same mapping as the filtered overload, but SelectGroups is called without a group type.
        /// </summary>
        public ListAndTotalCount<MailGroupInfo> GetGroups()
        {
            try
            {
                ListAndTotalCount<MailGroupInfo> ret = new ListAndTotalCount<MailGroupInfo>();
                DataTable result = DAL.SelectGroups();
                foreach (DataRow dr in result.Rows)
                {
                    ret.List.Add(new MailGroupInfo(dr));
                }
                ret.TotalCount = ret.List.Count;
                return ret;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 取分组明细列表
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public List<MailGroupItemInfo> GetGroupMembers(int groupid)
        {
            try
            {
                List<MailGroupItemInfo> list = new List<MailGroupItemInfo>();
                DataTable result = DAL.SelectGroupMembers(groupid);
                foreach (DataRow dr in result.Rows)
                {
                    list.Add(new MailGroupItemInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 统计分组内的所有联系信息(自动去除重复)
        /// </summary>
        /// <param name="groupids"></param>
        /// <returns></returns>
        public List<MailGroupItemInfo> GetGroupMembers(int[] groupids,string[] exceluedmbrs)
        {
            List<MailGroupItemInfo> list = new List<MailGroupItemInfo>();
            if (groupids.Length > 0)
            {
                DataTable result = DAL.SelectGroupMembers(groupids,exceluedmbrs);//已把去重的事情放在SQL中处理
                foreach (DataRow dr in result.Rows)
                {
                    list.Add(new MailGroupItemInfo(dr));
                }
            }
            return list;
        }
        /// <summary>
        /// 追加分组明细
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="membertypeids">成员TypeID（联系人或客户）</param>
        public void AppendGroupMembers(int groupid,bool isOverride,params string[] membertypeids)
        {
            try
            {
                DAL.InsertGroupMembers(groupid,isOverride, membertypeids);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
