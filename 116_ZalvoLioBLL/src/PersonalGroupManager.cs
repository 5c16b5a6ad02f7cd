/*
 * Reads and maintains personal groups and resolves their members either to employee records or to
 * a comma-joined name string. Every public method builds its own PersonalGroupManagerDAL, and
 * GetGroupMembers also calls EmployeeManager. GetPersonalGroupList collects the non-blank
 * ReceiverTypeID values and fetches employee names for all of them in one DAL call. It then walks
 * the groups again, pairing each group that has an ID with the next result table in sequence.
 * Write methods pass the model or the IDs straight to the DAL, and Add turns a -1 result into a
 * duplicate-group error. All public methods except GetDefalutGroup log unexpected exceptions and
 * rethrow them as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;


namespace ZalvoLio.BLL
{
    /// <summary>
    /// 个人组业务处理类
    /// </summary>
    public class PersonalGroupManager : CrmBllBase
    {

        /// <summary>
        /// 得到组的成员信息
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetGroupMembers(int groupid)
        {
            try
            {
                List<EmployeeInfo> infos = new List<EmployeeInfo>();
                PersonalGroupManagerDAL dal = new PersonalGroupManagerDAL();
                // The DAL returns member IDs as one comma-separated string; if it is null, empty
                // or whitespace, the employee lookup is skipped and an empty list is returned.
                string ids = dal.GetGroupMemberTypeIDs(groupid);

                if (!string.IsNullOrWhiteSpace(ids))
                {
                    // RemoveEmptyEntries drops the blanks left by stray commas, so "3,,7," becomes
                    // the two IDs "3" and "7".
                    infos = new EmployeeManager().GetEmployees(ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    // Inactive employees are dropped after loading, so the result can hold fewer
                    // entries than the IDs stored for the group.
                    infos.RemoveAll(item => item.IsActive == false);
                }
                return infos;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }


        /// <summary>
        /// 获取个人组列表
        /// </summary>
        /// <param name="GroupType">组类型 0代表客户；1 代表客户；2代表合同；3联系人</param>
        /// <param name="OwnerTypeID"></param>
        /// <returns></returns>
        public ListAndTotalCount<PersonalGroupInfo> GetPersonalGroupList(CommonPersonalGroupType GroupType, string OwnerTypeID)
        {
            try
            {
                PersonalGroupManagerDAL dal = new PersonalGroupManagerDAL();

                DataTable dataTable = dal.PersonalGroup(GroupType, OwnerTypeID);//得到个人组列表数据
                // Only non-blank IDs are collected, in row order; the loop below relies on that
                // order because it consumes one result table per collected ID.
                List<string> ids = new List<string>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    string id = dr["ReceiverTypeID"].ToString();

                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        ids.Add(dr["ReceiverTypeID"].ToString());
                    }
                }
                DataSet employees = null;
                // With no IDs at all the name lookup is skipped and employees stays null.
                if (ids.Count > 0)
                {
                    employees = dal.SelectEmployeeName(ids);
                }

                // The GroupMember column is added to the DAL's table before the rows are wrapped
                // in PersonalGroupInfo; the value callers see is set on each model below.
                dataTable.Columns.Add("GroupMember", typeof(string));

                List<PersonalGroupInfo> list = new List<PersonalGroupInfo>();
                int k = 0;

                for (int i = 0, j = dataTable.Rows.Count; i < j; i++)
                {
                    PersonalGroupInfo model = new PersonalGroupInfo(dataTable.Rows[i]);
                    // employees holds one result table per non-blank ID, in the order of ids, so a
                    // separate index advances only for groups with IDs. Groups with a blank ID, and
                    // every group when employees is null, get an empty member string.
                    model.GroupMember = employees == null || string.IsNullOrWhiteSpace(dataTable.Rows[i]["ReceiverTypeID"].ToString()) ? "" : GetEmployeeNameStringByDataTable(employees.Tables[k++]);
                    list.Add(model);
                }
                // There is no paging here, so TotalCount is simply the number of groups returned.
                ListAndTotalCount<PersonalGroupInfo> pgiInfo = new ListAndTotalCount<PersonalGroupInfo>()
                {
                    TotalCount = list.Count,
                    List = list
                };
                return pgiInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }


        /// <summary>
        /// 获得默认组
        /// </summary>
        /// <returns></returns>
        public int? GetDefalutGroup(CommonPersonalGroupType GroupType)
        {
            // No try/catch, so DAL exceptions reach the caller as they are; a missing default
            // group yields null rather than an error.
            DataRow dr = new PersonalGroupManagerDAL().SelectDefalutGroup(GroupType);
            if (dr == null)
            {
                return null;
            }
            return Convert.ToInt32(dr["ID"]);
        }

        /// <summary>
        /// 将datatable中第一列数据为字符串，以','分割
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <returns>字符串</returns>
        private string GetEmployeeNameStringByDataTable(DataTable dt)
        {
            // Each row's first column is trimmed and followed by a comma. For rows " A " and "B"
            // the builder holds "A,B,", and removing the last character gives "A,B". A table with
            // no rows gives an empty string.
            StringBuilder strEmployeeName = new StringBuilder();
            foreach (DataRow mDataRow in dt.Rows)
            {
                strEmployeeName.Append(mDataRow[0].ToString().Trim());
                strEmployeeName.Append(",");
            }

            return strEmployeeName.Length <= 0 ? "" : strEmployeeName.Remove(strEmployeeName.Length - 1, 1).ToString();
        }

        /// <summary>
        /// 移除个人组
        /// </summary>
        /// <param name="ids"></param>
        public void Remove(List<int> ids)
        {
            try
            {
                // The whole ID list goes to the DAL in one call; this layer does not check for an
                // empty list.
                new PersonalGroupManagerDAL().Delete(ids);
            }
            
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 增加个人组
        /// </summary>
        /// <param name="pgi"></param>
        public void Add(PersonalGroupInfo pgi)
        {
            try
            {
                int insertResult = new PersonalGroupManagerDAL().Insert(pgi);
                // An Insert result of -1 is reported as GROUP_ISEXIST, and any other result is
                // treated as success.
                if (insertResult == -1)
                {
                    throw new BusinessException(UILang.PersonalGroup.GROUP_ISEXIST);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 修改个人组
        /// </summary>
        /// <param name="pgi"></param>
        public void Edit(PersonalGroupInfo pgi)
        {
            try
            {
                new PersonalGroupManagerDAL().Update(pgi);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 设置为默认组
        /// </summary>
        /// <param name="groupType">组类型 0代表客户；1 代表客户；2代表合同；3联系人</param>
        public void SetDefault(CommonPersonalGroupType groupType,int groupID)
        {
            try
            {
                // Only the type and ID are handed over; this layer does not clear any other
                // default group itself.
                new PersonalGroupManagerDAL().UpdateGroupDefault(groupType,groupID);
            }
            
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 将指定组设置为非默认组
        /// </summary>
        /// <param name="groupType">组类型 0代表客户；1 代表客户；2代表合同；3联系人</param>
        /// <param name="groupID">个人组id</param>
        public void SetNoDefault(CommonPersonalGroupType groupType,int groupID)
        {
            try
            {
                new PersonalGroupManagerDAL().UpdateGroupNoDefault(groupType, groupID);
            }
            
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}",UILang.Base.UNKNOWN_ERROR,excep));
                throw new ProgramException(excep.Message);
            }
        }
    }
}
