/*
 * Data access for SMS records kept in the CRM_MobileMsgRecord table: paged and filtered listing,
 * batch insert, deletion by id, lookup of one record, a per-customer message list and daily
 * sending quota figures. Every method builds a command through DbInstance, runs it and hands back
 * a DataTable, an int or nothing. All methods share one error pattern: CrmCustomException passes
 * through unchanged, while DbException and any other exception are logged with a localized message
 * and rethrown as ProgramException carrying only the original message. SelectResidueSmsCountToday
 * depends on SelectTotalResidueSmsCount for its quota figure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Frame.Db;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data.Common;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Stateless apart from the DbInstance and Logger members it uses from CrmDalBase, so each call
    /// opens and disposes its own command.
    /// </summary>
    public class SmsManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 根据指定的查询条件分页查询短信记录列表。
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectSmsInfoList(SmsFilter filter)
        {
            // Each condition is appended with a leading AND, so the stored procedure can place
            // this text after an existing WHERE clause.
            StringBuilder filterSql = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(filter.Keywords))
            {
                // Doubling each single quote keeps the keyword text inside the quoted SQL literal;
                // the match is a substring search anywhere in SendContent.
                filterSql.Append(" and CRM_MobileMsgRecord.SendContent like '%" + filter.Keywords.Replace("'", "''") + "%'");
            }
            // The date range applies only when both ends are given; a single bound is ignored.
            if (filter.StartSendDate != null && filter.EndSendDate != null)
            {
                // Reversed bounds are swapped in place, so the caller's filter object also shows
                // the corrected order afterwards.
                if (filter.StartSendDate.Value > filter.EndSendDate.Value)
                {
                    DateTime date = (DateTime)filter.EndSendDate;
                    filter.EndSendDate = filter.StartSendDate;
                    filter.StartSendDate = date;
                }
                // DATEDIFF with d counts day boundaries, so both tests being >= 0 keeps records
                // from the start day through the end day inclusive, ignoring time of day; start
                // 3rd and end 5th take a record sent late on the 5th.
                filterSql.Append(" AND (DATEDIFF(d,'" + filter.StartSendDate.Value + "',CRM_MobileMsgRecord.[SendDateTime])>=0 AND DATEDIFF(d,CRM_MobileMsgRecord.[SendDateTime],'" + filter.EndSendDate.Value + "')>=0) ");
            }
            if (!string.IsNullOrWhiteSpace(filter.SenderTypeId))
            {
                filterSql.Append(" and CRM_MobileMsgRecord.SenderTypeID='" + filter.SenderTypeId.Replace("'", "''") + "'");
            }

            var result = new DataTable();
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SMSListFORCRMNET"))
                {
                    DbInstance.AddInParameter(dbCommand, "filter", DbType.String, filterSql.ToString());
                    // PageIndex and PageSize are passed through unchanged; paging is done entirely
                    // by the stored procedure.
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, filter.PageSize);
                    var ds=DbInstance.ExecuteDataSet(dbCommand);
                    var dt = ds.Tables[0];
                    // TotalCount is read from the RecordCount column of the first row; an empty
                    // page leaves the caller's TotalCount as it was.
                    if (dt != null && dt.Rows.Count > 0)
                        filter.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"].ToString());
                    result = ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return result;
        }


        /// <summary>
        /// 送信人发送给接收人一个指定内容的短信。
        /// </summary>
        /// <param name="itemList">要保存的短信集合，送信人与短信内容取第一条。</param>
        public void InsertSms(List<SmsInfo> itemList)
        {
            StringBuilder sql = new StringBuilder();
            for (int i = 0; i < itemList.Count; i++)
            {
                // One statement per item goes into a single batch; sender and content parameters
                // are shared, while receiver parameters carry the item index, e.g. two items use
                // @type0, @RevTypeID0, @RevMobile0 and @type1, @RevTypeID1, @RevMobile1.
                sql.Append("INSERT INTO CRM_MobileMsgRecord (SenderTypeID,SendContent,ReceiveType,ReceiverTypeID,ReceiverMobile) Values (@EmployeeTypeID,@SMContent,@type" + i + ",@RevTypeID" + i + ",@RevMobile" + i + ") ;");
            }
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    // Sender and content come only from the first item, so differing values in
                    // later items are not stored; an empty list fails here and surfaces as
                    // ProgramException.
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, itemList[0].SenderTypeId);
                    DbInstance.AddInParameter(dbCommand, "SMContent", DbType.String, itemList[0].Content);
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, "type" + i, DbType.Int32, (int)itemList[i].RecevierType);
                        // A null ReceiverID is stored as an empty string.
                        DbInstance.AddInParameter(dbCommand, "RevTypeID" + i, DbType.String, itemList[i].ReceiverID == null ? "" : itemList[i].ReceiverID);
                        DbInstance.AddInParameter(dbCommand, "RevMobile" + i, DbType.String, itemList[i].ReceiverMobile);
                    }
                    // The whole batch runs as one command, so every row is inserted through a
                    // single database call.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除短信
        /// </summary>
        /// <param name="listid">要删除的短信Id集合</param>
        public void DeleteSms(List<int> listid)
        {
            try
            {
                // The ids are joined as integers directly into the IN list, e.g. [4, 9] gives
                // "in(4,9)".
                string sql = "Delete From CRM_MobileMsgRecord where ID in(" + string.Join(",", listid) + ")";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据Id查询短信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectSmsInfo(int id)
        {
            try
            {
                // Yields one row or none, since the record is selected by its id.
                string sql = "select * from CRM_MobileMsgRecord where Id =@id";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    // An unknown id gives a table with no rows rather than an exception.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询员工可发短信总数
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <returns></returns>
        public int SelectTotalResidueSmsCount(string EmployeeTypeID)
        {
            try
            {
                // isnull turns a null result from the quota function into 0, so the conversion
                // below always receives a number.
                string sql = "Select msgcount=isnull(dbo.fn_getUserMsgCount(@EmployeeTypeID),0)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, EmployeeTypeID);
                    // Reads the single column of the single row that this scalar SELECT returns.
                    return Convert.ToInt32(DbInstance.ExecuteDataSet(dbCommand).Tables[0].Rows[0][0]);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询员工今天剩余可发送短信数量
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public int SelectResidueSmsCountToday(string employeeTypeId)
        {
            try
            {
                // DATEDIFF(d, GetDate(), SendDateTime) = 0 selects records sent on the server's
                // current calendar day.
                string sql = "select count(id) as Totalsum From CRM_MobileMsgRecord Where SenderTypeID=@employeeTypeId and DATEDIFF(d,GetDate(),[SendDateTime]) = 0";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "employeeTypeId", DbType.String, employeeTypeId);
                    // Remaining today is the total allowance minus today's sends, e.g. allowance
                    // 50 and 12 sent today returns 38; the allowance comes from a separate query
                    // and command.
                    return SelectTotalResidueSmsCount(employeeTypeId) - Convert.ToInt32(DbInstance.ExecuteDataSet(dbCommand).Tables[0].Rows[0][0]);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据客户查询客户联系短信列表
        /// </summary>
        /// <param name="coTypeID"></param>
        /// <returns></returns>
        public DataTable SelectCoSmsList(string coTypeID)
        {
            try
            {
                // The table-valued function supplies the customer's messages; sorting by
                // SendDatetime descending puts the newest first.
                string sql = @"SELECT * 
                                    FROM 
                                dbo.fn_getSmsTable(@coTypeID) 
                                    ORDER BY SendDatetime DESC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The id is passed through StringExt.ReplaceSqlInjectChar before being bound
                    // as a parameter.
                    DbInstance.AddInParameter(dbCommand, "@coTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(coTypeID));
                    var ds = DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the records named by a comma-separated id string, using the same error handling
        /// as the other methods.
        /// </summary>
        public void DeleteCoSms(string ids)
        {
            try
            {
                List<int> idList = new List<int>();
                // A null string is treated as empty, so Split yields one empty part, which
                // TryParse rejects.
                foreach (string part in (ids ?? string.Empty).Split(','))
                {
                    int id;
                    // Parts that are not integers are dropped silently, e.g. "3,x,5" deletes ids 3
                    // and 5.
                    if (int.TryParse(part, out id))
                        idList.Add(id);
                }
                string sql = "DELETE FROM CRM_MobileMsgRecord WHERE ID IN (" + string.Join(",", idList) + ")";
                // Runs the text directly through DbInstance without creating a separate command
                // object.
                DbInstance.ExecuteNonQuery(System.Data.CommandType.Text, sql);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
