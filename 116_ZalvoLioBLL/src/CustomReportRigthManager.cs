/*
 * Grants and reads access rights on custom reports for user groups and users. Each public method
 * creates its own CustomReportRigthManagerDAL and keeps no state between calls. The write methods
 * reduce their input to a list of integer IDs before calling Insert. The read methods turn each
 * DataTable row into a UserGroupInfo, an EmployeeInfo or an int. Every method handles errors the
 * same way: a CrmCustomException, or any type derived from it, is rethrown unchanged. Any other
 * exception is logged with the UNKNOWN_ERROR text and then replaced by a ProgramException that
 * carries only its message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.DAL;
using ZalvoLio.ProductModules;

namespace ZalvoLio.BLL
{
    public class CustomReportRigthManager : CrmBllBase
    {

        /// <summary>
        /// Writes one rights item against a list of report IDs. An empty ReportID list skips the
        /// DAL entirely and returns without error. A null list throws a NullReferenceException,
        /// which is logged and surfaces as a ProgramException.
        /// </summary>
        public void Add(CustomReportRightInfo item, List<int> ReportID)
        {
            try
            {
                if (ReportID.Count > 0)
                {
                    new CustomReportRigthManagerDAL().Insert(item, ReportID);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (Exception ex)
            {
                // The new ProgramException keeps only ex.Message, so the full exception with its
                // stack trace survives only in this log entry.
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Only one of the two lists is read. When isTemplate is 1, group IDs come from lstGroup;
        /// any other value uses lstUser, and the unused list may be null. For example, isTemplate 1
        /// with groups 3 and 7 calls Insert(1, rid, [3, 7]). Unlike the other overload, an empty
        /// list still reaches Insert.
        /// </summary>
        public void Add(int isTemplate, List<UserGroupInfo> lstUser, List<UserGroupInfo> lstGroup, int? rid)
        {
            try
            {
                CustomReportRigthManagerDAL dalRight = new CustomReportRigthManagerDAL();
                List<int> lst = new List<int>();
                // The rid check runs before either list is read, so a missing rid fails before any
                // ID is collected.
                if (rid == null)
                {
                    throw new BusinessException("表单不能为空。");
                }
                if (isTemplate == 1)
                {
                    foreach (var userGroup in lstGroup)
                    {
                        // ID.Value throws if an entry has no ID, which ends up as a
                        // ProgramException after logging.
                        lst.Add(userGroup.ID.Value);
                    }
                }
                else
                {
                    foreach (var user in lstUser)
                    {
                        lst.Add(user.ID.Value);
                    }
                }


                dalRight.Insert(isTemplate, rid.Value, lst);


            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the groups that hold rights on the report. A null or empty table gives an empty
        /// list, never null.
        /// </summary>
        public List<UserGroupInfo> GetReportRightGroup(int reportid)
        {
            try
            {
                List<UserGroupInfo> lst = new List<UserGroupInfo>();
                DataTable dt = new CustomReportRigthManagerDAL().SelectRightGroup(reportid);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(new UserGroupInfo(dr));
                    }
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as GetReportRightGroup, but for individual employees: each row becomes an
        /// EmployeeInfo, and a null or empty table gives an empty list.
        /// </summary>
        public List<EmployeeInfo> GetReportRightUser(int reportid)
        {
            try
            {
                List<EmployeeInfo> lst = new List<EmployeeInfo>();
                DataTable dt = new CustomReportRigthManagerDAL().SelectRightUser(reportid);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(new EmployeeInfo(dr));
                    }
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            
        }

        /// <summary>
        /// Collects the first column of each row as an int by converting through its string form,
        /// so "12" becomes 12. A non-numeric or DBNull value raises a FormatException, which is
        /// wrapped as a ProgramException.
        /// </summary>
        public List<int> GetGoupRight(int GroupID)
        {
            try
            {
                List<int> lst = new List<int>();
                DataTable dt = new CustomReportRigthManagerDAL().SelectRightGroupByID(GroupID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(Convert.ToInt32(dr[0].ToString()));
                    }
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Reads the ints in the first column of the rows selected for the given employee type id,
        /// converting each one through its string form as GetGoupRight does.
        /// </summary>
        public List<int> GetUserRight(string employeeTypeId)
        {
            try
            {
                List<int> lst = new List<int>();
                DataTable dt = new CustomReportRigthManagerDAL().SelectUserRightByTypeId(employeeTypeId);
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(Convert.ToInt32(dr[0].ToString()));
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists groups that do not yet hold rights on ReportId. groupName is passed to the DAL as
        /// given to narrow the result.
        /// </summary>
        public List<UserGroupInfo> GetReportNotRightGroupList(int ReportId, string groupName)
        {
            try
            {
                DataTable dt = new CustomReportRigthManagerDAL().SelectNotRightGroup(ReportId,groupName);
                List<UserGroupInfo> lstReports = new List<UserGroupInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    lstReports.Add(new UserGroupInfo(dr));
                }
                return lstReports;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }


        }

        /// <summary>
        /// Lists users without rights on ReportId, narrowed by keyWords and Department. Rows become
        /// UserGroupInfo rather than EmployeeInfo, the same type that the user branch of Add reads
        /// IDs from.
        /// </summary>
        public List<UserGroupInfo> GetReportNotRightUserList(int ReportId, string keyWords,string Department)
        {
             try
            {
                DataTable dt = new CustomReportRigthManagerDAL().SelectNotRightUser(ReportId, keyWords,Department);
                List<UserGroupInfo> lstReports = new List<UserGroupInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    lstReports.Add(new UserGroupInfo(dr));
                }
                return lstReports;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }


        }



    }
 
    


}
