/*
 * Stores one SMS signature per employee type ID in CRM_SMSSigName and reads it back. It uses the
 * same log-and-rewrap exception handling as the other data classes, with database errors logged
 * under the data-access message.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Message
{
    public class SmsSignManagerDAL : CrmDalBase
    {
        public void Insert(string employeeTypeID, String signName)
        {
            try
            {
                // A single statement either updates the existing row or inserts one, so repeated
                // saves for the same employeeTypeID replace the signature instead of adding rows.
                // The insert lists no columns, so it depends on the table having exactly these two
                // columns in this order.
                var cmdText = @"if exists (select * from CRM_SMSSigName where EmployeeTypeID=@employeeTypeID) 
                                   Update CRM_SMSSigName Set SMSSingName=@signName where EmployeeTypeID=@employeeTypeID
                             else
                                   Insert into CRM_SMSSigName values(@employeeTypeID,@signName) ";
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "employeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "signName", DbType.String, signName);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public String SelectSignName(string employeeTypeID)
        {
            var cmdText = @"select SMSSingName from CRM_SMSSigName where EmployeeTypeID=@employeeTypeID ";
            try
            {
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "employeeTypeID", DbType.String, employeeTypeID);
                   DataTable signTable=DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns the first column of the first row. With no row it returns an empty
                    // string, and a NULL value also becomes empty through DBNull.ToString.
                    if(signTable!=null&&signTable.Rows.Count>0)
                    {
                        return signTable.Rows[0][0].ToString();
                    }
                    return "";
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }
        
    }
}
