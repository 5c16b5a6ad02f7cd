/*
 * Manages SMS templates in CRM_MobileMsgTemp, each row holding an employee type id, a name and a
 * content text and identified by ID. Insert and Update copy the three text fields from a
 * SmsTemplateInfo. The two selects return data tables filtered by employee type or by ID, and
 * Delete removes a batch of IDs in one statement. Every method shares one failure handler:
 * CrmCustomException passes through, and any other error is logged and rethrown as
 * ProgramException with the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    public class SmsTemplateManagerDAL : CrmDalBase
    {
        public void Insert(SmsTemplateInfo item)
        {
            // item.ID is not used here; the statement sets only the three listed columns.
            const string INSERT_SQL =
                @"insert into CRM_MobileMsgTemp([EmployeeTypeID],[TempName],[TempContent]) values (@EmployeeTypeID,@TempName,@TempContent)";
            try
            {
                using (DbCommand oCmd = DbInstance.GetSqlStringCommand(INSERT_SQL))
                {
                    DbInstance.AddInParameter(oCmd, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                    DbInstance.AddInParameter(oCmd, "TempName", DbType.String, item.Name);
                    DbInstance.AddInParameter(oCmd, "TempContent", DbType.String, item.Content);
                    DbInstance.ExecuteNonQuery(oCmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        public void Update(SmsTemplateInfo item)
        {
            // Overwrites all three fields of the row whose ID matches; when no row matches,
            // nothing changes and no error is raised. Changing EmployeeTypeID moves the template
            // into another type's list in SelectTempInfoList.
            const string UPDATE_SQL =
                @"Update CRM_MobileMsgTemp set [EmployeeTypeID]=@EmployeeTypeID,[TempName]=@TempName,[TempContent]=@TempContent where ID=@ID";
            try
            {
                using (DbCommand oCmd = DbInstance.GetSqlStringCommand(UPDATE_SQL))
                {
                    DbInstance.AddInParameter(oCmd, "ID", DbType.String, item.ID);
                    DbInstance.AddInParameter(oCmd, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                    DbInstance.AddInParameter(oCmd, "TempName", DbType.String, item.Name);
                    DbInstance.AddInParameter(oCmd, "TempContent", DbType.String, item.Content);
                    DbInstance.ExecuteNonQuery(oCmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        #region  查询函数

        /// <summary>
        /// 获取短信模版
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectTempInfoList(string EmployeeTypeID)
        {
            //查询
            const string QUERY_SQL =
                @"select * from CRM_MobileMsgTemp where EmployeeTypeID =@EmployeeTypeID";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    // The string argument is bound as an Int32 parameter, so it must hold numeric
                    // text. If the conversion fails, the general handler logs it and rethrows it
                    // as ProgramException.
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.Int32, EmployeeTypeID);
                    // Returns every column of all templates for the type; an unknown type gives an
                    // empty table.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 获取短信模版信息
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns></returns>
        public DataTable SelectTempInfo(int id)
        {
            //查询
            const string QUERY_SQL =
                @"select * from CRM_MobileMsgTemp where ID =@id";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    // Returns a table of the rows with that ID, which is empty when the ID does
                    // not exist.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region
        public void Delete(List<int> lstId)
        {
            try
            {
                const string DELETE_SQL =
                @"Delete from CRM_MobileMsgTemp where id in(";

                // The ids are joined into the IN list of the statement text rather than bound as
                // parameters; for example [3, 7, 9] gives "Delete from CRM_MobileMsgTemp where id
                // in(3,7,9)". An empty list gives "in()", which the server rejects. A null list
                // makes String.Join throw. Both cases surface as ProgramException.
                using (DbCommand oCmd = DbInstance.GetSqlStringCommand(DELETE_SQL + String.Join(",", lstId) + ")"))
                {
                    DbInstance.ExecuteNonQuery(oCmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion
    }
}
