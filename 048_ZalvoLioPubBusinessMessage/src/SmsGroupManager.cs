/*
 * Business layer for SMS groups. Each group is owned by a user type ID and holds a comma-separated
 * list of member IDs. Each public method creates a fresh SmsGroupManagerDAL, calls it and shapes
 * the result. The try blocks let CrmCustomException pass unchanged and log any other exception
 * before rethrowing it as ProgramException with the same message. Membership is kept as one
 * string: adding members reads the stored list, merges the new IDs and writes the whole row back,
 * while reading a group expands that string into member records.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.ProductModules;

#endregion

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// Inherits CurrentUserInfo from CrmBllBase, which supplies the owner type ID used here for the
    /// duplicate-name check and the module validation in GetList.
    /// </summary>
    public class SmsGroupManager : CrmBllBase
    {
        #region "构造函数"

        public SmsGroupManager(Model.LoginUserInfo m_LoginUserInfo) : base(m_LoginUserInfo)
        {
        }

        #endregion "构造函数"

        #region 统一逻辑

        public void Add(SmsGroupInfo item)
        {
            try
            {
                var dal = new SmsGroupManagerDAL();
                //检查记录是否已经存在
                if (dal.SelectName(CurrentUserInfo.TypeID, item.Name, item.ID))
                {
                    throw new BusinessException(UILang.SMS.SMSGROUPNAMESAME);
                }

                dal.Insert(item);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
        }

        public void Edit(SmsGroupInfo item)
        {
            try
            {
                var dal = new SmsGroupManagerDAL();
                // Overwrites name, member list, owner and type from item in one statement, without
                // the duplicate-name check that Add performs.
                dal.Update(item);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
        }

        public void AddMemberToGroup(SmsGroupInfo item)
        {
            try
            {
                var dal = new SmsGroupManagerDAL();
                var result = "";
                // Reads the stored member list first so the merge below keeps existing members;
                // when no row matches, result starts empty.
                var dt = dal.SelectGroupInfo((int) item.ID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    result = dt.Rows[0]["SMSmsgGroupPart"].ToString();
                }
                if (!string.IsNullOrWhiteSpace(item.TypeID))
                {
                    var ids = item.TypeID.Split(',');
                    foreach (var id in ids)
                    {
                        // Skips empty pieces and IDs already present. Example: stored "3,5" and
                        // item.TypeID "5,7," split into 5, 7 and an empty piece; 5 is found, the
                        // empty piece is skipped and 7 is appended, giving "3,5,7".
                        if (id.Length > 0 && Array.IndexOf(result.Split(','), id) < 0)
                        {
                            // Avoids a doubled comma when the stored list already ends in one.
                            if (result.EndsWith(","))
                            {
                                result = result + id;
                            }
                            else
                            {
                                result = result + "," + id;
                            }
                        }
                    }
                }
                // item.TypeID is replaced by the merged list. Update also writes item's name,
                // owner and type, so the caller must pass a fully populated group, not just the ID
                // and the new members.
                item.TypeID = result;
                dal.Update(item);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
        }

        public void Remove(List<int> lstId)
        {
            var dal = new SmsGroupManagerDAL();
            dal.Delete(lstId);
        }

        public List<SmsGroupInfo> GetList(string EmployeeTypeID)
        {
            var lists = new List<SmsGroupInfo>();
            var dal = new SmsGroupManagerDAL();
            var ds = dal.SelectGroupList(EmployeeTypeID);
            // Evaluated once per call. When the work-process module is not valid for the current
            // user's TypeID, UserManager and CustomerManager groups are dropped. For example, a
            // UserManager group and one other group returns only the other group.
            var isvalid = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.WorkProcess, CurrentUserInfo.TypeID);
            try
            {
                foreach (DataRow dr in ds.Rows)
                {
                    var item = new SmsGroupInfo(dr);
                    if (isvalid || (item.Type != MsgGroupType.UserManager && item.Type != MsgGroupType.CustomerManager))
                    {
                        lists.Add(item);
                    }
                }
            }
            catch (CrmCustomException coex)
            {
                throw coex;
            }
            catch (Exception exp)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            return lists;
        }

        public SmsGroupInfo GetGroupInfo(int id)
        {
            var dal = new SmsGroupManagerDAL();
            // Rows[0] is read before the try block, so an unknown id fails with an exception that
            // is neither logged nor wrapped here.
            var item = new SmsGroupInfo(dal.SelectGroupInfo(id).Rows[0]);
            var list = new List<SmsGroupMemberInfo>();
            try
            {
                // CustomerManager groups hold link-man IDs and are resolved through SelectLinkMan,
                // and every other type is treated as employee IDs. Each member record is stamped
                // with the group's type.
                if (item.Type == MsgGroupType.CustomerManager)
                {
                    foreach (DataRow dr in dal.SelectLinkMan(item.TypeID).Rows)
                    {
                        var member = new SmsGroupMemberInfo(dr);
                        member.Type = item.Type;
                        list.Add(member);
                    }
                }
                else
                {
                    foreach (DataRow dr in dal.SelectEmployee(item.TypeID).Rows)
                    {
                        var member = new SmsGroupMemberInfo(dr);
                        member.Type = item.Type;
                        list.Add(member);
                    }
                }
                item.Member = list;
                return item;
            }
            catch (CrmCustomException coex)
            {
                throw coex;
            }
            catch (Exception exp)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 检查名字是否存在
        /// </summary>
        /// <param name="name">检查的名称</param>
        /// <param name="oldID">排除的自身ID</param>
        /// <returns></returns>
        private bool NameIsExist(string name, int? oldID)
        {
            var dal = new SmsGroupManagerDAL();
            var currType = CurrentUserInfo.TypeID;
            var exists = dal.SelectName(currType, name, oldID);
            return exists;
        }

        #endregion 统一逻辑
    }
}
