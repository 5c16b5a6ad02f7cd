/*
 * Manages SMS recipient groups: creating with a duplicate-name check, editing, merging new members
 * into a group's stored member list, bulk deletion, listing, and loading one group with its member
 * records. Members are kept as a comma-separated ID string on the group; GetGroupInfo resolves
 * that string into link men or employees depending on the group type. GetList hides the two online
 * group types when the IM module check fails for the current user's TypeID. Each call creates its
 * own SmsGroupManagerDAL.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 手机短信系统管理BLL
    /// </summary>
    public class SmsGroupManager : CrmBllBase
    {
        /// <summary>
        /// 新增分组
        /// </summary>
        /// <param name="item"></param>
        public void Add(SmsGroupInfo item)
        {
            try
            {
                // SelectName is given the item's ID as well as the name, and a true result means
                // the name is taken, which raises a BusinessException before anything is inserted.
                SmsGroupManagerDAL dal = new SmsGroupManagerDAL();
                //验证分组名称
                if (dal.SelectName(item.Name, item.ID))
                {
                    throw new BusinessException(UILang.SMS.SMSGROUPNAMESAME);
                }
                dal.Insert(item);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改分组
        /// </summary>
        /// <param name="item"></param>
        public void Edit(SmsGroupInfo item)
        {
            try
            {
                // Unlike Add, no name check runs before the update.
                new SmsGroupManagerDAL().Update(item);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 给组员分组
        /// </summary>
        /// <param name="item"></param>
        public void AddMemberToGroup(SmsGroupInfo item)
        {
            try
            {
                SmsGroupManagerDAL dal = new SmsGroupManagerDAL();
                string typeidHis = "";
                //获取组员历史记录
                DataTable dt = dal.SelectGroupInfo(item.ID.Value);
                if (dt != null && dt.Rows.Count > 0)
                {
                    typeidHis = dt.Rows[0]["SMSmsgGroupPart"].ToString();
                }
                //合并客户现有组员和历史组员
                if (!string.IsNullOrWhiteSpace(item.TypeID))
                {
                    // Each comma-separated new ID is appended unless already present, and the
                    // string is rechecked after each append, so a repeated ID in the same input is
                    // added once: history "12" with input "5,5" becomes "12,5".
                    string[] ts = item.TypeID.Split(',');
                    foreach (string t in ts)
                    {
                        // This is a whole-token match: with a history of
                        // "12,30", a new ID "3" is not present and is added.
                        if (("," + typeidHis + ",").IndexOf("," + t + ",") < 0)
                        {
                            // No extra comma is added when the history already ends with one;
                            // starting from an empty history the first ID still gets a leading
                            // comma, so input "5,7" gives ",5,7".
                            if (typeidHis.EndsWith(","))
                            {
                                typeidHis += t;
                            }
                            else
                            {
                                typeidHis += "," + t;
                            }
                        }
                    }
                }
                // The merged string overwrites the caller's TypeID before the update, so the item
                // leaves holding the full member list.
                item.TypeID = typeidHis;
                dal.Update(item);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="lstId"></param>
        public void Remove(List<int> lstId)
        {
            // No try block: DAL exceptions reach the caller unlogged.
            new SmsGroupManagerDAL().Delete(lstId);
        }

        public List<SmsGroupInfo> GetList(string EmployeeTypeID)
        {
            List<SmsGroupInfo> list = new List<SmsGroupInfo>();
            // The query and the IM module check run before the try, so their failures are not
            // logged or wrapped.
            DataTable dt = new SmsGroupManagerDAL().SelectGroupList(EmployeeTypeID);
            //判断是否启用CRM-IM模块   
            bool isCRMIMEnabled = ProductModules.ModuleValidateManager.Instance.IsValid(Frame.Const.SoftWareMoudle.IM, this.CurrentUserInfo.TypeID);

            try
            {
                //组装LIST
                SmsGroupInfo item;

                foreach (DataRow dr in dt.Rows)
                {
                    item = new SmsGroupInfo(dr);
                    //判断IM模块是否启用，如果未启用需过滤在线员工组和在线客户组两种类型的分组
                    if (isCRMIMEnabled || (item.Type != MsgGroupType.OnlineEmployees && item.Type != MsgGroupType.OnlineLinkMan))
                    {
                        list.Add(item);
                    }
                }

            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return list;
        }

        /// <summary>
        /// 获取组信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SmsGroupInfo GetGroupInfo(int id)
        {
            SmsGroupManagerDAL dal = new SmsGroupManagerDAL();
            // Only the first row is used, and it is read before the try; an id with no group row
            // fails there without logging.
            SmsGroupInfo item = new SmsGroupInfo(dal.SelectGroupInfo(id).Rows[0]);
            List<SmsGroupMemberInfo> list = new List<SmsGroupMemberInfo>();
            SmsGroupMemberInfo memberItem;
            try
            {
                // Online link-man groups resolve their member IDs as link men; every other group
                // type resolves them as employees.
                if (item.Type == MsgGroupType.OnlineLinkMan)
                {
                    //客户方式
                    DataTable dt = dal.SelectLinkMan(item.TypeID);
                    foreach (DataRow dr in dt.Rows)
                    {
                        memberItem = new SmsGroupMemberInfo(dr);
                        // Each member takes the group's type.
                        memberItem.Type = item.Type;
                        list.Add(memberItem);
                    }
                }
                else
                {
                    //员工方式
                    DataTable dt = dal.SelectEmployee(item.TypeID);
                    foreach (DataRow dr in dt.Rows)
                    {
                        memberItem = new SmsGroupMemberInfo(dr);
                        memberItem.Type = item.Type;
                        list.Add(memberItem);
                    }
                }
                // Member is replaced with the newly built list, empty when no IDs resolve.
                item.Member = list;

            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return item;
        }


        /// <summary>
        /// 查询名称是否存在
        /// </summary>
        private bool NameIsExist(string name, int? oldID)
        {
            // Returns the DAL's answer for the same name check Add performs, passing oldID
            // through.
            SmsGroupManagerDAL dal = new SmsGroupManagerDAL();

            return dal.SelectName(name, oldID);
        }
    }
}
