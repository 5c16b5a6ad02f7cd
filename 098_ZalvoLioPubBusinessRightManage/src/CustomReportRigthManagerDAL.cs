/*
 * Data access for custom report grants stored in CRM_FormReportRight, where each row links a
 * ReportID to an ObjectID under an isTemplate flag. The read queries join ObjectID to
 * CRM_LimitTemplet ids. Writes either replace every grant of one object with an inline SQL batch,
 * or pass comma-separated add and remove lists for one report to a stored procedure. Reads return
 * raw DataTables: granted and not-yet-granted groups (flag 1) and users (flag 0), plus report ids
 * per group or per employee type. The read queries treat a row with ReportID -1 as a grant to
 * every report. Database errors are logged with the data-access caption, others with the
 * unknown-error caption, and both are rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.RightManage
{
    ///<summary>
    ///自定义报表权限操作类。
    ///</summary>
    public class CustomReportRigthManagerDAL : CrmDalBase
    {
        #region 操作主体

        ///<summary>
        ///添加自定义报表权限。
        ///<param name="item">用于更新自定义报表权限对象</param>
        ///<param name="ReportID">报表ID</param>
        ///</summary>
        public void Insert(CustomReportRightInfo item,List<int> ReportID)
        {
           
            try
            {
                // The batch first clears every grant this object holds under the given flag, so
                // the inserts that follow become its complete set of grants rather than additions.
                string insertSQLString = @"Delete From CRM_FormReportRight where ObjectID=@ObjectID And isTemplate=@isTemplate ;";
                // One INSERT is added per non-zero id, each with a parameter named after its list
                // position. Zero entries are skipped but keep their index, so [5, 0, 7] yields
                // @ReportID0 and @ReportID2 only.
                for (int i = 0; i < ReportID.Count; i++)
                {
                    // If every id is zero, the batch runs only the DELETE and the object ends up
                    // with no grants.
                    if(ReportID[i]!=0)
                    insertSQLString += "insert CRM_FormReportRight(ReportID,ObjectID,isTemplate) values(@ReportID"+i.ToString()+",@ObjectID,@isTemplate) ";
                }

                
                // All statements go to the server as one command text and share the @ObjectID and
                // @isTemplate values.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(insertSQLString))
                {
                    
                    // This loop applies the same zero test as the one that built the text, so
                    // every placeholder gets exactly one parameter and no unmatched parameter is
                    // added.
                    for (int i = 0; i < ReportID.Count; i++)
                    {
                        if (ReportID[i] != 0)
                        DbInstance.AddInParameter(dbCommand, "ReportID" + i.ToString(), DbType.Int32, ReportID[i]);
                    }
                    // item.IsTemplate and item.objectId feed both the DELETE filter and every
                    // inserted row.
                    DbInstance.AddInParameter(dbCommand, "isTemplate", DbType.Int32, item.IsTemplate);
                    DbInstance.AddInParameter(dbCommand, "ObjectID", DbType.Int32, item.objectId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///更改自定义报表权限
        ///<param name="isTemplate">类型</param>
        ///<param name="ReportID">报表ID</param>
        ///<param name="delLst">删除的</param>
        ///<param name="addLst">增加的</param>
        ///</summary>
        public void Insert(int isTemplate, int ReportID, List<int> delLst, List<int> addLst)
        {
            try
            {
                // The stored procedure receives the removals and additions for a single report in
                // one call; the server decides how they are applied.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ReprotRightSet"))
                {                    
                    // Ids are sent as one comma-separated string, e.g. [3, 8] becomes "3,8". A
                    // null list makes string.Join throw, which is caught below and wrapped.
                    DbInstance.AddInParameter(dbCommand, "delLst", DbType.String, string.Join(",", delLst));
                    DbInstance.AddInParameter(dbCommand, "addlst", DbType.String, string.Join(",", addLst));
                    DbInstance.AddInParameter(dbCommand, "isTemplate", DbType.Int32, isTemplate);
                    DbInstance.AddInParameter(dbCommand, "ReportID", DbType.Int32, ReportID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }

        }

        ///<summary>
        ///获得授权用户
        ///<param name="ReportId">报表ID</param>
        ///</summary>
        public DataTable SelectRightUser(int ReportId)
        {
            try
            {
                // The first half returns user templates granted this report directly. The UNION
                // adds templates holding a ReportID -1 grant, which count for every report, and
                // drops rows found by both halves. Joining crm_Employee on EmployeeTypeID supplies
                // the employee name for each template id.
                string selectSQLString = @"SELECT a.id,b.name FROM [CRM_LimitTemplet] a inner join crm_Employee b on a.EmployeeTypeID=b.typeid inner join CRM_FormReportRight c on a.id=c.ObjectID where c.ReportID=@ReportId and c.isTemplate=0 
                               union
                                select a.id,b.name FROM [CRM_LimitTemplet] a 
                                 inner join crm_Employee b on a.EmployeeTypeID=b.typeid 
                                    where a.id in(select objectid from CRM_FormReportRight where Reportid=-1 and isTemplate=0)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(selectSQLString))
                {
                    DbInstance.AddInParameter(dbCommand, "ReportId", DbType.Int32, ReportId);
                    // Only the first table of the returned DataSet is used.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获得未授权用户
        ///<param name="ReportId">报表ID</param>
        ///<param name="Keywords">关键字</param>
        ///<param name="Department">部门</param>
        ///</summary>
        public DataTable SelectNotRightUser(int ReportId, string Keywords,string Department)
        {
            try
            {
                // Keywords becomes a prefix pattern after ReplaceSqlInjectChar processing, e.g.
                // "Li" becomes "Li%". A null or empty value becomes "%", which matches any
                // non-null value.
                if (string.IsNullOrEmpty(Keywords)) Keywords = "%"; else Keywords =StringExt.ReplaceSqlInjectChar(Keywords) + "%";
                // Department gets the same prefix treatment, without the character replacement.
                if (string.IsNullOrEmpty(Department)) Department = "%"; else Department = Department + "%";
                // A user template is offered only when all of these hold: it is a per-user record
                // (IsTemplet=0), its employee type is not listed in CRM_UserLimitTempletMap, it
                // holds no grant for this report or for -1, and the name or serial number and the
                // department match the patterns.
                string selectSQLString = @"select a.id,b.name,a.IsTemplet,a.EmployeeTypeID FROM CRM_LimitTemplet a inner join crm_Employee b on a.EmployeeTypeID=b.typeid where  a.EmployeeTypeID not in (select distinct UserTypeID  from CRM_UserLimitTempletMap) and a.ID not in(select distinct ObjectID from CRM_FormReportRight where IsTemplet=0 and (ReportId=@ReportId or ReportID=-1) ) and a.IsTemplet=0 and (b.name like @keywords or b.SerialNumber like @keywords) and b.department like @Department ORDER BY a.[ID] Desc";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(selectSQLString))
                {
                    DbInstance.AddInParameter(dbCommand, "ReportId", DbType.Int32, ReportId);
                    DbInstance.AddInParameter(dbCommand, "keywords", DbType.String, Keywords);
                    DbInstance.AddInParameter(dbCommand, "Department", DbType.String, Department);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获得授权组
        ///<param name="ReportId">报表ID</param>
        ///</summary>
        public DataTable SelectRightGroup(int ReportId)
        {
            try
            {
                // Groups are templates with flag 1. As with users, a ReportID -1 grant makes a
                // group appear for every report, and UNION removes duplicates.
                string selectSQLString = @"SELECT a.id,a.name FROM [CRM_LimitTemplet] a inner join CRM_FormReportRight b on a.id=b.ObjectID where b.ReportID=@ReportId and b.isTemplate=1 union select id,name FROM [CRM_LimitTemplet] where id in(select objectid from CRM_FormReportRight where Reportid=-1 and isTemplate=1)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(selectSQLString))
                {
                    DbInstance.AddInParameter(dbCommand, "ReportId", DbType.String, ReportId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获得未授权组
        ///<param name="ReportId">报表ID</param>
        ///<param name="GroupName">组名称</param>
        ///</summary>
        public DataTable SelectNotRightGroup(int ReportId, string GroupName)
        {
            try
            {
                // The name filter is a prefix match; a null or empty GroupName matches every
                // group.
                if (string.IsNullOrEmpty(GroupName)) GroupName = "%"; else GroupName = GroupName + "%";
                // Lists flag-1 templates that are not already granted this report or report -1,
                // highest ID first.
                string selectSQLString = @"SELECT id,name,IsTemplet,EmployeeTypeID FROM [CRM_LimitTemplet] where name like @GroupName and IsTemplet=1 and ID not in(select distinct ObjectID from CRM_FormReportRight where IsTemplet=1 and (ReportId=@ReportId or ReportID=-1)) ORDER BY [ID] Desc";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(selectSQLString))
                {
                    DbInstance.AddInParameter(dbCommand, "ReportId", DbType.Int32, ReportId);
                    DbInstance.AddInParameter(dbCommand, "GroupName", DbType.String, GroupName);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获得组权限
        ///<param name="GroupID">组ID</param>
        ///</summary>
        public DataTable SelectRightGroupByID(int GroupID)
        {
            try
            {
                // Returns every report id the group holds, including -1 when it has the
                // all-reports row; the caller reads the first column.
                string selectSQLString = @"select reportId  from CRM_FormReportRight where objectID=@GroupID and Istemplate=1";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(selectSQLString))
                {
                    DbInstance.AddInParameter(dbCommand, "GroupID", DbType.String, GroupID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获得用户权限
        ///<param name="employeeTypeId">类型ID</param>
        ///</summary>
        public DataTable SelectUserRightByTypeId(string employeeTypeId)
        {
            try
            {
                // The table-valued function dbo.FunCRM_GetUserCustormReport resolves an employee
                // type id to its report ids; that logic lives in the database.
                string selectSQLString = @"select ReportId from dbo.FunCRM_GetUserCustormReport(@chvEmployeeTypeId)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(selectSQLString))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeId", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        

        #endregion
    }
}
