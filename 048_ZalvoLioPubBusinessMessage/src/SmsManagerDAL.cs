/*
 * Reads and writes SMS records for a CRM through the DbInstance database object and Logger
 * inherited from CrmDalBase, using Enterprise Library commands. Queries return raw DataTables or
 * scalars, and the paged list query also writes the total row count back into the caller's
 * SmsFilter. Inserts batch one INSERT per message into a single command. Deletes build IN lists
 * either from named parameters or from joined integers. Every method shares one error shape:
 * CrmCustomException passes through, while DbException and any other exception are logged with a
 * localized prefix and rethrown as ProgramException with -1.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Collections.Generic;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// 短信模块数据库 正常
    /// </summary>
    public class SmsManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 查询企业短信列表
        /// </summary>
        public DataTable SelectCoSmsList(string coTypeID)
        {

            try
            {
                // Rows come from the table-valued function fn_getSmsTable for the given company
                // type, newest SendDatetime first.
                string commandText = @"SELECT * 
                                    FROM 
                                dbo.fn_getSmsTable(@coTypeID) 
                                    ORDER BY SendDatetime DESC";

                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText))
                {
                    // The value bound to @coTypeID is the output of
                    // StringExt.ReplaceSqlInjectChar, not the raw argument, so any characters that
                    // helper alters are altered in the lookup too.
                    DbInstance.AddInParameter(command, "@coTypeID", System.Data.DbType.String, StringExt.ReplaceSqlInjectChar(coTypeID));

                    // Tables[0] is the first result set; when nothing matches, it is an empty
                    // table rather than null.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // This catch sits before the DbException and Exception catches so that custom
                // exceptions reach the caller unchanged instead of being logged and wrapped by the
                // general handler below.
                throw;
            }
            catch (DbException err)
            {

                // Database failures are logged with the localized data-access prefix and the full
                // exception text, then replaced by a ProgramException built from err.Message, null
                // and -1, so the exception object itself is not passed on.
                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                // Anything else, such as a conversion or index error, gets the unknown-error
                // prefix but the same ProgramException shape.
                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);

            }
        }

        /// <summary>
        /// 取消企业短信
        /// </summary>
        /// <param name="ids">CheckBox传过来的ID值</param>
        public void DeleteCoSms(string ids)
        {
            try
            {
                // The ids arrive comma separated, e.g. "5,8,13" gives three elements. An empty
                // string still yields one empty element, and a trailing comma adds an empty last
                // element; each is bound as its own parameter.
                string[] idarrays = ids.Split(new char[] { ',' });

                List<string> lstParameter = new List<string>();

                for (int i = 0; i < idarrays.Length; i++)
                {
                    // Placeholder names follow array positions, so "5,8,13" produces
                    // @ID0,@ID1,@ID2 and the IN list becomes (@ID0,@ID1,@ID2).
                    lstParameter.Add(string.Format("@ID{0}", i));
                }

                string commandText = "DELETE FROM CRM_MobileMsgRecord WHERE ID IN (" + string.Join(",", lstParameter) + ")";

                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText))
                {
                    for (int i = 0; i < idarrays.Length; i++)
                    {
                        // This loop must use the same index scheme as the first so that each
                        // placeholder in the SQL text gets exactly one value; the ids are bound as
                        // strings.
                        DbInstance.AddInParameter(command, string.Format("@ID{0}", i), System.Data.DbType.String, idarrays[i]);
                    }

                    // IDs with no matching row are simply not deleted; the affected count is not
                    // checked.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);

            }
        }

        /// <summary>
        /// 查询列表
        /// 带分页查询
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <returns></returns>
        public DataTable SelectSmsInfoList(SmsFilter filter)
        {
            // Collects optional WHERE fragments, each beginning with "and", which are passed to
            // the stored procedure as one string.
            StringBuilder filterSql = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(filter.Keywords))
            {
                // The keyword is wrapped in % on both sides, so it matches anywhere in
                // SendContent.
                filterSql.Append(" and CRM_MobileMsgRecord.SendContent like '%" + StringExt.ReplaceSqlInjectChar(filter.Keywords) + "%'");
            }

            // The date range applies only when both ends are set. A start date without an end
            // date, or an end without a start, adds no date condition.
            if (filter.StartSendDate != null)
            {
                if (filter.EndSendDate != null)
                {
                    if (filter.StartSendDate.Value > filter.EndSendDate.Value)
                    {
                        // Reversed bounds are swapped on the caller's filter object itself, so
                        // after the call a filter given the 10th to the 3rd reads the 3rd to the
                        // 10th.
                        DateTime? tempSendDate = filter.EndSendDate;
                        filter.EndSendDate = filter.StartSendDate;
                        filter.StartSendDate = tempSendDate;
                    }

                    // DATEDIFF by day ignores time of day, so both boundary dates are included in
                    // full: with start on the 3rd and end on the 10th, a message sent late on the
                    // 10th still qualifies. The dates are embedded as text in DateTime's default
                    // string form.
                    filterSql.Append(" AND (DATEDIFF(d,'" + filter.StartSendDate.Value + "',CRM_MobileMsgRecord.[SendDateTime])>=0 " +
                    "AND DATEDIFF(d,CRM_MobileMsgRecord.[SendDateTime],'" + filter.EndSendDate.Value + "')>=0) ");
                }
            }
            
            if (!string.IsNullOrWhiteSpace(filter.SenderTypeId))
            {
                // Restricts results to one sender, compared as an exact string.
                filterSql.Append(" and CRM_MobileMsgRecord.SenderTypeID='" + StringExt.ReplaceSqlInjectChar(filter.SenderTypeId) + "'");
            }

            try
            {
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_SMSListFORCRMNET"))
                {
                    // The assembled fragment text goes in as a single string parameter, alongside
                    // the page index and page size.
                    DbInstance.AddInParameter(cmd, "filter", DbType.String, filterSql.ToString());
                    DbInstance.AddInParameter(cmd, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "pageSize", DbType.Int32, filter.PageSize);

                    var resultSet = DbInstance.ExecuteDataSet(cmd);

                    var resultTable = resultSet.Tables[0];

                    if (resultTable != null && resultTable.Rows.Count > 0)
                    {
                        // The total row count is read from the RecordCount column of the first row
                        // and stored on the filter for paging. With no rows, TotalCount keeps
                        // whatever value it already had.
                        filter.TotalCount = Convert.ToInt32(resultTable.Rows[0]["RecordCount"].ToString());
                    }

                    return resultSet.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);
            }
        }

        /// <summary>
        /// 新增短信
        /// </summary>
        /// <param name="itemList">储存新增短信的对象</param>
        public void InsertSms(List<SmsInfo> itemList)
        {
            // Builds one batch with an INSERT per item separated by semicolons, so all messages go
            // to the database in a single command. The item index suffixes every per-row
            // parameter, e.g. the third item uses @SMContent2 and @RevMobile2.
            StringBuilder commandText = new StringBuilder();
            for (int i = 0; i < itemList.Count; i++)
            {
                commandText.Append("INSERT INTO CRM_MobileMsgRecord (SenderTypeID,SendContent,ReceiveType,ReceiverTypeID,ReceiverMobile,ReceiverExtendName) "
                                             + "Values (@EmployeeTypeID,@SMContent" + i.ToString() + ",@type" + i.ToString() + ",@RevTypeID" + i.ToString() + ",@RevMobile" + i.ToString() + ",@ReceiverExtendName" + i.ToString() + ") ;");
            }
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText.ToString()))
                {
                    // Only one @EmployeeTypeID parameter exists, and it takes the first item's
                    // SenderTypeId, so every inserted row records that sender. An empty list fails
                    // here with an index error, which the general catch logs and rethrows as
                    // ProgramException.
                    DbInstance.AddInParameter(command, "EmployeeTypeID", System.Data.DbType.String, itemList[0].SenderTypeId);
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        DbInstance.AddInParameter(command, "SMContent" + i.ToString(), System.Data.DbType.String, itemList[i].Content);
                        // The receiver type enum is stored as its integer value.
                        DbInstance.AddInParameter(command, "type" + i.ToString(), System.Data.DbType.Int32, (int)itemList[i].RecevierType);
                        // A null ReceiverID is stored as an empty string, while ReceiverMobile and
                        // ReceiverName are passed exactly as given.
                        DbInstance.AddInParameter(command, "RevTypeID" + i.ToString(), System.Data.DbType.String, itemList[i].ReceiverID == null ? "" : itemList[i].ReceiverID);
                        DbInstance.AddInParameter(command, "RevMobile" + i.ToString(), System.Data.DbType.String, itemList[i].ReceiverMobile);
                        DbInstance.AddInParameter(command, "ReceiverExtendName" + i.ToString(), System.Data.DbType.String, itemList[i].ReceiverName);
                    }
                    // A single ExecuteNonQuery call runs the whole batch.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);
            }
        }


        /// <summary>
        /// 新增短信
        /// </summary>
        /// <param name="itemList">储存新增短信的对象</param>
        public void InsertSms1(List<SmsInfo> itemList)
        {
            StringBuilder commandText = new StringBuilder();
            for (int i = 0; i < itemList.Count; i++)
            {
                // Same batch layout and parameter naming as InsertSms, but the rows go into
                // CRM_MobileMsgRecord1.
                commandText.Append("INSERT INTO CRM_MobileMsgRecord1 (SenderTypeID,SendContent,ReceiveType,ReceiverTypeID,ReceiverMobile,ReceiverExtendName) "
                                             + "Values (@EmployeeTypeID,@SMContent" + i.ToString() + ",@type" + i.ToString() + ",@RevTypeID" + i.ToString() + ",@RevMobile" + i.ToString() + ",@ReceiverExtendName" + i.ToString() + ") ;");
            }
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText.ToString()))
                {
                    // As in InsertSms, the first item's SenderTypeId is the sender for every row,
                    // and an empty list ends in ProgramException.
                    DbInstance.AddInParameter(command, "EmployeeTypeID", System.Data.DbType.String, itemList[0].SenderTypeId);
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        DbInstance.AddInParameter(command, "SMContent" + i.ToString(), System.Data.DbType.String, itemList[i].Content);
                        DbInstance.AddInParameter(command, "type" + i.ToString(), System.Data.DbType.Int32, (int)itemList[i].RecevierType);
                        DbInstance.AddInParameter(command, "RevTypeID" + i.ToString(), System.Data.DbType.String, itemList[i].ReceiverID == null ? "" : itemList[i].ReceiverID);
                        DbInstance.AddInParameter(command, "RevMobile" + i.ToString(), System.Data.DbType.String, itemList[i].ReceiverMobile);
                        DbInstance.AddInParameter(command, "ReceiverExtendName" + i.ToString(), System.Data.DbType.String, itemList[i].ReceiverName);
                    }
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除短信
        /// </summary>
        /// <param name="listid">删除短信的集合</param>
        public void DeleteSms(List<int> listid)
        {
            try
            {
                // The integer ids are joined straight into the IN list, e.g. [4,9] gives
                // "in(4,9)". An empty list produces "in()", which SQL Server rejects as a syntax
                // error, and a null list makes string.Join throw; both surface as
                // ProgramException.
                string commandText = "Delete From CRM_MobileMsgRecord where ID in(" + string.Join(",", listid) + ")";

                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);
            }
        }


        /// <summary>
        /// 查询短信
        /// </summary>
        /// <param name="id">短信ID</param>
        public DataTable SelectSmsInfo(int id)
        {
            try
            {
                // An id with no matching row gives an empty table.
                string commandText = "select * from CRM_MobileMsgRecord where Id =@id";

                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(command, "@id", System.Data.DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询员工总剩余短信数
        /// </summary>
        /// <returns></returns>
        public int SelectTotalResidueSmsCount(string EmployeeTypeID)
        {
            try
            {
                // isnull turns a NULL result from fn_getUserMsgCount into 0, so the single value
                // read below always converts to a number.
                string commandText = "Select msgcount=isnull(dbo.fn_getUserMsgCount(@EmployeeTypeID),0)";
                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", System.Data.DbType.String, EmployeeTypeID);
                    // Reads the first column of the one row this SELECT returns.
                    return Convert.ToInt32(DbInstance.ExecuteDataSet(command).Tables[0].Rows[0][0]);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询员工今日剩余短信数
        /// </summary>
        public int SelectResidueSmsCountToday(string employeeTypeId)
        {
            try
            {
                // Counts the employee's records whose SendDateTime falls on the current server
                // date, since a day difference of 0 means the same calendar day.
                string commandText = @"select count(id) as Totalsum From CRM_MobileMsgRecord Where SenderTypeID=@employeeTypeId"
                                     + " and DATEDIFF(d,GetDate(),[SendDateTime]) = 0";
                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(command, "@employeeTypeId", System.Data.DbType.String, employeeTypeId);

                    // The remaining count is the total minus today's sends: e.g. 100 from
                    // SelectTotalResidueSmsCount and 30 sent today gives 70. The left operand runs
                    // first as its own command, and the result goes negative if today's sends
                    // exceed the total.
                    return SelectTotalResidueSmsCount(employeeTypeId)
                        - Convert.ToInt32(DbInstance.ExecuteDataSet(command).Tables[0].Rows[0][0]);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询员工手机号码
        /// </summary>
        /// <param name="typeid">员工ID</param>
        /// <returns>员工手机号码</returns>
        public string SelectEmployeeMobile(string typeid)
        {
            try
            {
                // Looks up the employee's mobile number by TypeID.
                string commandText = @"SELECT MobilePhone FROM dbo.CRM_Employee WHERE TypeID=@TypeID";

                using (DbCommand command = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(command, "TypeID", System.Data.DbType.String, typeid);

                    // ExecuteScalar returns the first column of the first row, or null when no
                    // employee matches.
                    var result = DbInstance.ExecuteScalar(command);

                    // A missing employee and a NULL MobilePhone both come back as an empty string,
                    // so callers never receive null.
                    return result == DBNull.Value || result == null ? string.Empty : result.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.DATA_ACCESS_ERROR, err));

                throw new ProgramException(err.Message, null, -1);
            }
            catch (Exception err)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}",
                                    UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message, null, -1);
            }
        }
    }
}
