/*
 * Stores and reads one SMS signature name per employee type in CRM_SMSSigName. Insert writes the
 * name in place when a row for the type exists and adds one otherwise. SelectSignName reads the
 * name back and gives an empty string when nothing is found.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    public class SmsSignManagerDAL : CrmDalBase
    {
        public void Insert(string employeeTypeID, string signName)
        {
            #region INSERT_SQL

            // One batch decides on the server between update and insert: a row for EmployeeTypeID
            // gets its name replaced, otherwise a new row is added. The insert names no columns,
            // so it depends on the table having exactly these two columns in this order.
            const string INSERT_SQL =
                @"if exists (select * from CRM_SMSSigName where EmployeeTypeID=@employeeTypeID) 
                                   Update CRM_SMSSigName Set SMSSingName=@signName where EmployeeTypeID=@employeeTypeID
                             else
                                   Insert into CRM_SMSSigName values(@employeeTypeID,@signName) ";

            #endregion
        
            try
            {
                using (DbCommand oCmd = DbInstance.GetSqlStringCommand(INSERT_SQL))
                {
                    DbInstance.AddInParameter(oCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(oCmd, "signName", DbType.String, signName);
                    DbInstance.ExecuteNonQuery(oCmd );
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


        public string SelectSignName(string employeeTypeID)
        {
            const string QUERY_SQL =
                @"select SMSSingName from CRM_SMSSigName where EmployeeTypeID=@employeeTypeID ";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    DbInstance.AddInParameter(cmd, "employeeTypeID", DbType.String, employeeTypeID);
                    // Only the first column of the first row is read. No rows gives an empty
                    // string, and a NULL name also becomes an empty string, because
                    // DBNull.ToString returns one.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return dt.Rows[0][0].ToString();
                    }
                    else
                        return "";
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

    }
}
