/*
 * Keeps the CRM_FormReportRight link table, where each row pairs a report ID with an object ID and
 * an isTemplate flag, and lists which users or groups have a report and which do not. The two
 * Insert overloads replace links as a whole: one command text holds a delete and then a batch of
 * inserts, keyed either on the object or on the report. The select methods treat a ReportID of -1
 * as a link that applies to every report, with isTemplate 1 for groups and 0 for single users.
 * Every method handles errors the same way: CrmCustomException passes through unchanged, and any
 * other exception is logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
namespace ZalvoLio.DAL
{
    /// <summary>
    /// DbInstance and Logger are inherited from CrmDalBase. Each method builds and disposes its own
    /// command, so no state is kept between calls.
    /// </summary>
    public class CustomReportRigthManagerDAL : CrmDalBase
    {
        public void Insert(CustomReportRightInfo item, List<int> ReportID)
        {
            try
            {
                // The delete comes first in the same text, so the inserts that follow it rebuild
                // the link set and do not add to the old one.
                string sql = "Delete From CRM_FormReportRight where ObjectID=@ObjectID And isTemplate=@isTemplate ;";
                for (int i = 0; i < ReportID.Count; i++)
                {
                    // Zero IDs are skipped. The parameter loop below must use the same test, or a
                    // placeholder would be left with no parameter.
                    if (ReportID[i] != 0)
                    {
                        // Putting the list index into the name keeps every placeholder unique.
                        // Gaps left by skipped zeros do no harm, because names are never assumed
                        // to be consecutive.
                        sql = sql + "insert CRM_FormReportRight(ReportID,ObjectID,isTemplate) values(@ReportID" + i + ",@ObjectID,@isTemplate) ";
                    }

                }
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < ReportID.Count; i++)
                    {
                        if (ReportID[i] != 0)
                        {
                            // This uses the same nonzero test as the text-building loop, so each
                            // @ReportIDi in the SQL gets exactly one parameter.
                            DbInstance.AddInParameter(dc, "ReportID" + i, DbType.Int32, ReportID[i]);
                        }

                    }
                    // @isTemplate and @ObjectID are added once and shared by the delete and every
                    // insert statement.
                    DbInstance.AddInParameter(dc, "isTemplate", DbType.Int32, item.IsTemplate);
                    DbInstance.AddInParameter(dc, "ObjectID", DbType.Int32, item.objectId);
                    DbInstance.ExecuteNonQuery(dc);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown with throw; so their original stack trace is
                // kept.
                throw;
            }
            catch (DbException ex)
            {
                // The log gets the localized data-access message plus the full exception text. The
                // ProgramException carries only the message, so the stack trace survives only in
                // the log.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // This catches anything else, for example the NullReferenceException raised when
                // the list passed in is null.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        public void Insert(int isTemplate, int ReportID, List<int> ObjectID)
        {
            try
            {
                string sql = "Delete From CRM_FormReportRight where ReportID=@ReportID And isTemplate=@isTemplate ;";
                for (int i = 0; i < ObjectID.Count; i++)
                {
                    if (ObjectID[i] != 0)
                    {
                        // Each insert here ends with a semicolon. The batch runs the same way
                        // either way.
                        sql = sql + "insert CRM_FormReportRight(ReportID,ObjectID,isTemplate) values(@ReportID,@ObjectID" + i + ",@isTemplate);";
                    }
                }
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < ObjectID.Count; i++)
                    {
                        if (ObjectID[i] != 0)
                        {
                            DbInstance.AddInParameter(dc, "ObjectID" + i, DbType.Int32, ObjectID[i]);
                        }
                    }
                    // These two shared parameters serve the delete and all the inserts.
                    DbInstance.AddInParameter(dc, "isTemplate", DbType.Int32, isTemplate);
                    DbInstance.AddInParameter(dc, "ReportID", DbType.Int32, ReportID);
                    DbInstance.ExecuteNonQuery(dc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the users holding a report. These are template rows linked with isTemplate 0 to
        /// ReportId, given their name by joining crm_Employee on EmployeeTypeID = typeid. The union
        /// adds templates linked with ReportID -1, which means every report. UNION drops duplicate
        /// (id, name) pairs. The second branch takes name from CRM_LimitTempletNew itself, not from
        /// crm_Employee.
        /// </summary>
        public DataTable SelectRightUser(int ReportId)
        {
            try
            {
                string strsql = "SELECT a.id,b.name FROM [CRM_LimitTempletNew] a inner join crm_Employee b on a.EmployeeTypeID=b.typeid inner join CRM_FormReportRight c on a.id=c.ObjectID where c.ReportID=@ReportId and c.isTemplate=0 union select id,name FROM [CRM_LimitTempletNew] where id in(select objectid from CRM_FormReportRight where Reportid=-1 and isTemplate=0)";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(strsql))
                {
                    DbInstance.AddInParameter(dc, "ReportId", System.Data.DbType.Int32, ReportId);
                    // Only the first table of the returned DataSet is used. It is empty, not null,
                    // when nothing matches.
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Lists the users who do not yet have the report. It leaves out employee types that appear
        /// in CRM_UserLimitTempletMap and templates already linked to this report or to -1, and it
        /// requires IsTemplet = 0. Results come newest ID first.
        /// </summary>
        public DataTable SelectNotRightUser(int ReportId, string Keywords, string Department)
        {
            // Keywords become a prefix pattern: "Li" turns into "Li%". An empty value becomes "%",
            // which matches any non-null column. Department is handled the same way. Any % or _
            // the caller types still acts as a LIKE wildcard.
            if (string.IsNullOrEmpty(Keywords)) { Keywords = "%"; }
            else { Keywords += "%"; }
            if (string.IsNullOrEmpty(Department)) { Department = "%"; }
            else { Department += "%"; }
            try
            {
                string strsql = "select a.id,b.name,a.IsTemplet,a.EmployeeTypeID FROM CRM_LimitTempletNew a inner join crm_Employee b on a.EmployeeTypeID=b.typeid where  a.EmployeeTypeID not in (select distinct UserTypeID  from CRM_UserLimitTempletMap) and a.ID not in(select distinct ObjectID from CRM_FormReportRight where IsTemplet=0 and (ReportId=@ReportId or ReportID=-1) ) and a.IsTemplet=0 and (b.name like @keywords or b.SerialNumber like @keywords) and b.department like @Department ORDER BY a.[ID] Desc";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(strsql))
                {
                    DbInstance.AddInParameter(dc, "ReportId", System.Data.DbType.Int32, ReportId);
                    // One @keywords value is tested against both name and SerialNumber, so a match
                    // on either column keeps the row.
                    DbInstance.AddInParameter(dc, "keywords", System.Data.DbType.String, Keywords);
                    DbInstance.AddInParameter(dc, "Department", System.Data.DbType.String, Department);
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 已选用户组
        /// </summary>
        public DataTable SelectRightGroup(int ReportId)
        {
            try
            {
                // Returns the groups holding the report: isTemplate 1 links for ReportId, plus
                // groups linked with ReportID -1. UNION merges the two and drops duplicate rows.
                string strsql = "SELECT a.id,a.name FROM [CRM_LimitTempletNew] a inner join CRM_FormReportRight b on a.id=b.ObjectID where b.ReportID=@ReportId and b.isTemplate=1 union select id,name FROM [CRM_LimitTempletNew] where id in(select objectid from CRM_FormReportRight where Reportid=-1 and isTemplate=1)";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(strsql))
                {
                    DbInstance.AddInParameter(dc, "ReportId", System.Data.DbType.String, ReportId);
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 未选用户组
        /// </summary>
        public DataTable SelectNotRightGroup(int ReportId, string GroupName)
        {
            // The group name is matched as a prefix. Null or empty becomes "%", which lists every
            // group.
            if (string.IsNullOrEmpty(GroupName)) { GroupName = "%"; }
            else { GroupName += "%"; }
            try
            {
                // Only templates with IsTemplet = 1 are offered. Any already linked to this
                // report, or to all reports through -1, are left out. Results come newest ID
                // first.
                string strsql = "SELECT id,name,IsTemplet,EmployeeTypeID FROM [CRM_LimitTempletNew] where name like @GroupName and IsTemplet=1 and ID not in(select distinct ObjectID from CRM_FormReportRight where IsTemplet=1 and (ReportId=@ReportId or ReportID=-1)) ORDER BY [ID] Desc";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(strsql))
                {
                    DbInstance.AddInParameter(dc, "ReportId", System.Data.DbType.Int32, ReportId);
                    DbInstance.AddInParameter(dc, "GroupName", System.Data.DbType.String, GroupName);
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据用户组ID获得报表权限
        /// </summary>
        public DataTable SelectRightGroupByID(int GroupID)
        {
            try
            {
                // Returns the raw reportId values linked to one group. A link to all reports comes
                // back as a -1 row and is not expanded.
                string strsql = "select reportId  from CRM_FormReportRight where objectID=@GroupID and Istemplate=1";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(strsql))
                {
                    DbInstance.AddInParameter(dc, "GroupID", System.Data.DbType.String, GroupID);
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }



        /// <summary>
        /// 获得用户的报表权限
        /// </summary>
        public DataTable SelectUserRightByTypeId(string employeeTypeId)
        {
            try
            {
                // Which reports a user may see is decided by the database function
                // dbo.FunCRM_GetUserCustormReport. This method passes employeeTypeId to it as a
                // string and returns the function's ReportId column as a single-column table.
                string sqlCmd = "select ReportId from dbo.FunCRM_GetUserCustormReport(@chvEmployeeTypeId)";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(dc, "@chvEmployeeTypeId", System.Data.DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }





    }
}
