/*
 * Reads and writes external mailbox records in CRM_ExPanMailBox and the linked co-mail rows in
 * CRM_CoEmail, which tie a mail to a customer unit or contact, for a CRM email module. Inserts and
 * updates of a mailbox row are paired with a background task id, and the task is deleted again if
 * the write fails, so a caller creates the task first and then passes its id in. Lookups return
 * raw DataSet, DataTable, DataRow or open IDataReader objects. Every public method uses the same
 * error path: CrmCustomException passes through unchanged, and any other failure is logged and
 * rethrown as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Frame.BehindTask;
namespace ZalvoLio.PubBusiness.Email
{
    /// <summary>
    /// Data access class built on CrmDalBase, whose DbInstance and Logger members every method here
    /// uses. Each method opens its own command, so calls share no state apart from the database.
    /// </summary>
    public class MailOutSideManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each apostrophe, so
        /// "it's" becomes "it''s"; null turns into an empty string, so the caller never
        /// concatenates null. Only the list filter below uses it.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
        /// <summary>
        /// Builds a SQL WHERE fragment from the filter and hands it to a paging stored procedure,
        /// which returns one page of mailbox rows. The procedure's first result table also carries
        /// the total row count, which is written back into filter.TotalCount as a side effect.
        /// </summary>
        public DataSet SelectOutSideMailList(MailFilter filter)
        {
            StringBuilder builder = new StringBuilder(1024);
            builder.Append("1=1");//采用通用分页处理分割字符
            //对过滤条件进行判断

            if (!string.IsNullOrWhiteSpace(filter.Keywords))
            {
                // The keyword is placed inside a LIKE pattern between % signs, so it matches
                // anywhere in the subject; apostrophes are doubled first so they stay inside the
                // literal.
                string keyWords = EscapeSqlLiteral(filter.Keywords);
                // Any % or _ typed by the user keeps its LIKE wildcard meaning, because only
                // apostrophes are escaped.
                builder.Append(" and [Subject] like '%" + keyWords + "%'");
            }
            //获取该用户对应发件箱的所有邮件信息
            if (filter.MailType == MailType.Reveive)
                builder.Append(@" and [MailType] =" + (int)MailType.Reveive + " and mailsettingID="
                    + filter.ID + " and ReciveTypeID='" + EscapeSqlLiteral(filter.EmployeeTypeID) + "'");
            // The sent view covers both Send and SendFailed rows, so failed mails stay listed in
            // the outbox. These rows are matched on SendMan, while the received view above matches
            // on ReciveTypeID.
            if (filter.MailType == MailType.Send)
                builder.Append(" and ([MailType]=" + (int)MailType.Send + " or [MailType]=" + (int)MailType.SendFailed + ")" + " and mailsettingID=" + filter.ID + " and SendMan='" + EscapeSqlLiteral(filter.EmployeeTypeID) + "'");

            // Secret-send mails form their own view and match on the sender only, and only when
            // that exact mail type is requested. A filter whose MailType matches none of the three
            // branches gets no type or owner condition at all.
            if (filter.MailType == MailType.SecrecySendMail)
            {
                builder.Append(@" and [MailType] =" + (int)MailType.SecrecySendMail + " and mailsettingID="
                   + filter.ID + " and SendMan='" + EscapeSqlLiteral(filter.EmployeeTypeID) + "'");
            }
            if (filter.IsRead)
                builder.Append("and [IsRead]=0");
            builder.Append(" and MailSettingID=" + filter.ID);

            try
            {
                // The stored procedure receives the finished filter text plus the sort string
                // ",ID" and does the paging itself with pageIndex and pageSize.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_MailOutSideList_ForCRMNet"))
                {
                    DbInstance.AddInParameter(dbCommand, "filter", DbType.String, builder.ToString());
                    DbInstance.AddInParameter(dbCommand, "sortOrder", DbType.String, ",ID");
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, filter.PageSize);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    // If the procedure returns no result tables, Tables[0] throws. That error
                    // reaches the generic catch and comes back as a ProgramException.
                    DataTable dt = ds.Tables[0];
                    // With an empty first table the count is not touched, so filter.TotalCount
                    // keeps whatever value the caller set before the call.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The total is read from the first cell of the first row, through a string
                        // conversion. If that cell is not numeric, the FormatException is wrapped
                        // by the generic catch.
                        filter.TotalCount = Convert.ToInt32(dt.Rows[0][0].ToString());
                    }
                    return ds;
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are, without logging, so callers can
                // still catch the exact type.
                throw;
            }
            catch (DbException e)
            {
                // Database errors are logged with the full exception. Only e.Message is passed on
                // in ProgramException, so the original stack trace survives only in the log.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Inserts one mailbox row for an outgoing or draft mail and returns its new identity. The
        /// row stores taskid, and if the insert fails for any reason the task with that id is
        /// deleted, so the caller must create that task before calling.
        /// </summary>
        public int InsertOutSideMail(OutsideMailInfo item, int taskid)
        {
            // The batch ends with set @id=@@identity, which copies the identity of the inserted
            // row into the output parameter that the method reads after execution.
            const string cmdInsertMail = @" Insert Into CRM_ExPanMailBox(Subject,Content,SendDate,SendMan,MailType,MailSize,ContentLen,MailSettingID,
                             IsRead,ReciveManL,CcListAddressL,BcListAddressL,ReciveMan,CcListAddress,BcListAddress,
                             TaskID,ReciveTypeID,MailID,AppDir,VirDir,IsPay,AttachFilePath,OrignalAttachFilePath,CoObjectMailAddress)
                             values
                             (@Subject,@Content,@SendDate,@SendMan,@MailType,@MailSize,@ContentLen,@MailSettingID,
                              @IsRead,@ReciveManL,@CcListAddressL,@BcListAddressL,@ReciveMan,@CcListAddress,@BcListAddress,
                              @taskId,@ReciveTypeID,@MailID,@AppDir,@VirDir,@IsPay,@AttachFilePath,@OrignalAttachFilePath,@CoObjectMailAddress)
                              set @id=@@identity";
            // The task DAL is created before the try block so that every catch branch can remove
            // the task tied to this mail.
            BehindTaskDAL taskDal = new BehindTaskDAL();
            //扩展的邮件地址列表，适用于客户、供应商、竞争对手等扩展收件人
            try
            {
                //获得邮件地址的列表
                List<string> lsLink = new List<string>();
                // Addresses of linked contacts and units are gathered into one list. Either list
                // may be null or empty, and then it adds nothing. For example, two contact emails
                // A and B and one unit email C give "A;B;C" in CoObjectMailAddress.
                if (item.lstLinkMan != null && item.lstLinkMan.Count > 0)
                {
                    lsLink.AddRange(item.lstLinkMan.Select(v => { return v.Email; }));
                }
                if (item.lstInterunit != null && item.lstInterunit.Count > 0)
                {
                    lsLink.AddRange(item.lstInterunit.Select(v => { return v.Email; }));
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmdInsertMail))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, item.SenderTypeID);
                    DbInstance.AddInParameter(dbCommand, "ExecuteAction", DbType.Int32, 2);
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, item.Subject);
                    DbInstance.AddInParameter(dbCommand, "Content", DbType.String, item.Content);
                    DbInstance.AddInParameter(dbCommand, "SendDate", DbType.DateTime, item.CreateTime);
                    DbInstance.AddInParameter(dbCommand, "SendMan", DbType.String, item.SenderTypeID);
                    DbInstance.AddInParameter(dbCommand, "MailType", DbType.Int32, (int)item.MailType);
                    DbInstance.AddInParameter(dbCommand, "MailSize", DbType.Int64, item.MailSize);
                    DbInstance.AddInParameter(dbCommand, "ContentLen", DbType.Int64, item.ContentLen);
                    DbInstance.AddInParameter(dbCommand, "MailSettingID", DbType.Int32, item.MailSettingID);
                    DbInstance.AddInParameter(dbCommand, "IsRead", DbType.Int32, item.IsRead);
                    DbInstance.AddInParameter(dbCommand, "ReciveManL", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "CcListAddressL", DbType.Int64, 0);
                    DbInstance.AddInParameter(dbCommand, "BcListAddressL", DbType.Int32, 0);
                    // Recipient, CC and BCC address strings are stored as given. The matching
                    // count columns above are always written as 0 here.
                    DbInstance.AddInParameter(dbCommand, "ReciveMan", DbType.String, item.ReciverMailAddress);
                    DbInstance.AddInParameter(dbCommand, "CcListAddress", DbType.String, item.CarbonCopyList);
                    DbInstance.AddInParameter(dbCommand, "BcListAddress", DbType.String, item.SecretCopyList);
                    DbInstance.AddInParameter(dbCommand, "TaskID", DbType.Int32, taskid);
                    DbInstance.AddInParameter(dbCommand, "MailID", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "AppDir", DbType.String, item.AppDir);
                    // ReciveTypeID, MailID, IsPay and both attachment path columns are always
                    // written as empty or zero by this method; nothing in it reads them from item.
                    DbInstance.AddInParameter(dbCommand, "ReciveTypeID", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "VirDir", DbType.String, item.VirDir);
                    DbInstance.AddInParameter(dbCommand, "IsPay", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "AttachFilePath", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "OrignalAttachFilePath", DbType.String, "");
                    // string.Join on an empty list gives an empty string, so a mail with no linked
                    // contacts or units stores "" rather than NULL.
                    DbInstance.AddInParameter(dbCommand, "CoObjectMailAddress", DbType.String, string.Join(";", lsLink));
                    // The output parameter is named with a leading @ to match the @id variable
                    // that the SQL text assigns.
                    DbInstance.AddOutParameter(dbCommand, "@id", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // Convert.ToInt32 on the output value yields the new row id. If @@identity
                    // were NULL, Convert.ToInt32 would receive DBNull and throw, and the catch
                    // below would delete the task.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@id"));
                }
            }
            catch (CrmCustomException)
            {
                // The task is deleted even on a custom exception, so a failed insert never leaves
                // a task that points at a mail row that does not exist.
                taskDal.DeleteTask(taskid);
                throw;
            }
            catch (DbException e)
            {
                taskDal.DeleteTask(taskid);
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                taskDal.DeleteTask(taskid);
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 删除邮件
        /// </summary>
        /// <param name="lstId">邮件ID</param>
        public void DeleteOutSideMail(List<int> lstId)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Dependent rows are removed first: co-mail rows linked by MailID, then receivers
                // reached through CRM_Email, then CRM_Email itself, and the mailbox rows last.
                // Receivers must be deleted before CRM_Email because their delete finds them
                // through a join on CRM_Email. For lstId {3,7} each IN list reads in(3,7).
                sb.Append("DELETE dbo.CRM_CoEmail From dbo.CRM_CoEmail a inner join  crm_ExPanmailBox b on a.MailID=b.ID where b.mailType=@mailType and b.id in(" + string.Join(",", lstId) + ");");
                sb.Append("Delete CRM_EmailReceiver from CRM_EmailReceiver a inner join  (select a.Id from CRM_Email a inner join crm_ExPanmailBox b on a.ExPanMailID=b.ID where b.mailType=@mailType and b.id in(" + string.Join(",", lstId) + ")) b on a.MailID=b.ID;");
                sb.Append("DELETE dbo.CRM_Email From dbo.CRM_Email a inner join  crm_ExPanmailBox b on a.ExPanMailID=b.ID where b.mailType=@mailType and b.id in(" + string.Join(",", lstId) + ");");
                // Unlike the three dependent deletes, which only touch mailbox rows of the
                // secret-send type, this last statement removes every listed mailbox id whatever
                // its type.
                sb.Append("Delete from CRM_ExPanMailBox where id in(" + string.Join(",", lstId) + ");");
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // A single @mailType parameter, set to SecrecySendMail, serves all the
                    // statements in the batch that reference it.
                    DbInstance.AddInParameter(dbCommand, "mailType", DbType.Int32, MailType.SecrecySendMail);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Overwrites the editable fields of an existing mailbox row (subject, body, type, the
        /// three address lists, the linked-object addresses and the task id) and leaves send date,
        /// size and mail setting as they were. As in the insert, any failure deletes the task
        /// passed in.
        /// </summary>
        public void UpdateOutSideMail(OutsideMailInfo item, int taskId)
        {
            string sql = "Update CRM_ExPanMailBox set Subject=@Subject,Content=@Content,MailType=@MailType,CcListAddress=@CcListAddress,BcListAddress=@BcListAddress,ReciveMan=@ReciveMan,CoObjectMailAddress=@CoObjectMailAddress,TaskID=@TaskID where ID=@ID";
            BehindTaskDAL taskDal = new BehindTaskDAL();
            try
            {
                // Linked addresses are rebuilt from item's current contact and unit lists, so the
                // stored CoObjectMailAddress is replaced, not merged. Lists that are empty or null
                // store "".
                List<string> lsLink = new List<string>();
                if (item.lstLinkMan != null && item.lstLinkMan.Count > 0)
                {
                    lsLink.AddRange(item.lstLinkMan.Select(v => { return v.Email; }));
                }
                if (item.lstInterunit != null && item.lstInterunit.Count > 0)
                {
                    lsLink.AddRange(item.lstInterunit.Select(v => { return v.Email; }));
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Parameters are matched by name in the SQL text, so the order in which they
                    // are added does not matter.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, item.ID);
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, item.Subject);
                    DbInstance.AddInParameter(dbCommand, "Content", DbType.String, item.Content);
                    DbInstance.AddInParameter(dbCommand, "MailType", DbType.Int32, (int)item.MailType);
                    DbInstance.AddInParameter(dbCommand, "ReciveMan", DbType.String, item.ReciverMailAddress);
                    DbInstance.AddInParameter(dbCommand, "CcListAddress", DbType.String, item.CarbonCopyList);
                    DbInstance.AddInParameter(dbCommand, "BcListAddress", DbType.String, item.SecretCopyList);
                    DbInstance.AddInParameter(dbCommand, "CoObjectMailAddress", DbType.String, string.Join(";", lsLink));
                    DbInstance.AddInParameter(dbCommand, "TaskID", DbType.Int32, taskId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // The new task is removed on any failure. The row's old TaskID is left as it was,
                // because the UPDATE did not complete.
                taskDal.DeleteTask(taskId);
                throw;
            }
            catch (DbException e)
            {
                taskDal.DeleteTask(taskId);
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                taskDal.DeleteTask(taskId);
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns one mailbox row's details and, through the out parameters, the ids of its
        /// previous and next neighbours in the same list view. A missing neighbour is reported as
        /// 0.
        /// </summary>
        public DataTable SelectOutSideMailInfo(string currenttypeid, int mailid, out int mailPreID, out int mailNextID)
        {
            StringBuilder builder = new StringBuilder();
            // The SQL runs in three steps: it returns the detail row, with SendMan replaced by the
            // employee name when one exists; it reads the row's mail setting and type into
            // variables; then it finds neighbours among rows of the same type and setting. Mail
            // type 1 is matched on ReciveTypeID and all other types on SendMan, the same owner
            // columns the list filter uses.
            builder.Append(@"
                    DECLARE @MailSettingID INT,@MailType INT;
            
                    SELECT  
                        a.ID,
                        a.Subject ,
                        a.Content ,
                        a.SendDate ,
                        a.SendMan AS SenderTypeID,
                        a.AttachFilePath ,
                        a.MailType ,
                        a.MailSize ,
                        a.ContentLen ,
                        a.MailSettingID ,
                        a.OrignalAttachFilePath ,
                        a.IsRead ,
                        a.ReciveManL ,
                        a.CcListAddressL ,
                        a.BcListAddressL ,
                        a.ReciveMan ,
                        a.CcListAddress ,
                        a.BcListAddress ,
                        a.ReciveTypeID ,
                        a.TaskID ,
                        a.MailID ,
                        a.AppDir ,
                        a.VirDir ,
                        a.IsPay ,
                        a.UniqueId ,
                        a.CoObjectMailAddress,
                        ISNULL(b.Name,a.SendMan) As SendMan
                    FROM CRM_ExPanmailBox a LEFT JOIN CRM_Employee b ON  a.sendMan=b.TypeID WHERE a.ID=@ID;
                    --取得当前邮件的发件箱ID和邮件类型
                    SELECT @MailSettingID=MailSettingID,@MailType=MailType FROM CRM_ExPanmailBox WHERE ID=@ID;
                    


                    IF @MailType<>1
                    BEGIN
                        SELECT TOP 1 @MailPreID=ID FROM CRM_ExPanMailBox WHERE [MailType] = @MailType AND MailSettingID=@MailSettingID AND SendMan=@EmployeeTypeID AND ID < @ID ORDER BY ID DESC;
                        SELECT TOP 1 @MailNextID=ID FROM CRM_ExPanMailBox WHERE [MailType] = @MailType AND MailSettingID=@MailSettingID AND SendMan=@EmployeeTypeID AND ID > @ID ORDER BY ID ASC;
                    END
                    ELSE
                    BEGIN
                        SELECT TOP 1 @MailPreID=ID FROM CRM_ExPanMailBox WHERE [MailType] = @MailType AND MailSettingID=@MailSettingID AND ReciveTypeID=@EmployeeTypeID AND ID < @ID ORDER BY ID DESC;
                        SELECT TOP 1 @MailNextID=ID FROM CRM_ExPanMailBox WHERE [MailType] = @MailType AND MailSettingID=@MailSettingID AND ReciveTypeID=@EmployeeTypeID AND ID > @ID ORDER BY ID ASC;
                    END
                    ");
            try
            {
                // If @ID matches no row, @MailType stays NULL, the comparison with 1 is not true,
                // the ELSE branch runs and finds nothing, so both out values come back as 0.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(builder.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, mailid);
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, currenttypeid);
                    DbInstance.AddOutParameter(dbCommand, "@MailPreID", DbType.Int32, 14);
                    DbInstance.AddOutParameter(dbCommand, "@MailNextID", DbType.Int32, 14);
                    // ExecuteDataSet completes the batch before the output parameters are read, so
                    // they already hold the values assigned by the last SELECT statements.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    object neighbourId = DbInstance.GetParameterValue(dbCommand, "@MailPreID");
                    // Previous means the largest lower id and next the smallest higher id. With
                    // same-view ids 4, 9 and 15 and the current mail at 9, this gives 4 and 15; at
                    // 15 the next id is 0.
                    mailPreID = neighbourId != DBNull.Value ? Convert.ToInt32(neighbourId) : 0;
                    neighbourId = DbInstance.GetParameterValue(dbCommand, "@MailNextID");
                    mailNextID = neighbourId != DBNull.Value ? Convert.ToInt32(neighbourId) : 0;
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns one co-mail record with its unit and contact names, or null when the id does not
        /// exist, and gives back neighbour ids among co-mails of types 0 or 1 that belong to the
        /// same unit.
        /// </summary>
        public DataRow SelectOutCoMailInfo(int mailid, out int mailPreID, out int mailNextID)
        {
            StringBuilder builder = new StringBuilder();
            // The unit id is looked up first because the neighbour queries appended below filter
            // on @InterunitTypeID.
            builder.AppendLine(@"
                    DECLARE @InterunitTypeID VARCHAR(50);
                    SELECT @InterunitTypeID=InterunitTypeID FROM CRM_CoEmail WHERE ID=@ID;

                    SELECT 
                        a.ID,
                        a.InterunitTypeID ,
                        a.Subject ,
                        a.Content ,
                        a.SendDate AS CreateTime,
                        a.SendMan,
                        a.ReciveMan ,
                        a.AttachFilePath ,
                        a.MailType ,
                        a.MailSize ,
                        a.ContentLen ,
                        a.MailSettingID ,
                        a.LinkManTypeID ,
                        a.MailID ,
                        a.Flag,
                        b.Name AS InterunitName,
                        c.Name AS LinkManName
                    FROM CRM_CoEmail a 
                    LEFT JOIN dbo.CRM_Interunit AS b ON a.InterunitTypeID=b.TypeID
                    LEFT JOIN dbo.CRM_LinkMan AS c ON a.LinkManTypeID=c.TypeID
                    WHERE a.ID=@ID;
                    ");
            // SET from a subquery that returns no row assigns NULL, which the C# code below turns
            // into 0.
            builder.AppendLine("SET @MailPreID = (SELECT TOP 1 ID FROM CRM_CoEmail WHERE ([MailType] = 0 OR [MailType] = 1) AND InterunitTypeID=@InterunitTypeID AND ID < @ID ORDER BY ID DESC) ");  //previous
            builder.AppendLine("SET @MailNextID= (SELECT TOP 1 ID FROM CRM_CoEmail WHERE ([MailType] = 0 OR [MailType] = 1) AND InterunitTypeID=@InterunitTypeID AND ID > @ID ORDER BY ID ASC) ");  //next

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(builder.ToString()))
                {
                    // Only @ID is an input; the two neighbour ids come back as output parameters.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, mailid);
                    DbInstance.AddOutParameter(dbCommand, "@MailPreID", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@MailNextID", DbType.Int32, 0);
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    mailNextID = DbInstance.GetParameterValue(dbCommand, "@MailPreID") != DBNull.Value ?
                    Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@MailPreID")) : 0;
                    mailPreID = DbInstance.GetParameterValue(dbCommand, "@MailNextID") != DBNull.Value ?
                    Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@MailNextID")) : 0;
                    // Callers get a single DataRow rather than a table; they must check for null
                    // when the id is unknown.
                    return result.Rows.Count > 0 ? result.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除某邮箱设置对应的邮件信息
        /// </summary>
        /// <param name="mailType">邮件类型</param>
        /// <param name="EmployeeTypeID">该邮箱设置对应的发件人ID</param>
        /// <param name="mailSettingID">邮箱设置</param>
        public void DeleteOutMail(MailType mailType, string EmployeeTypeID, int mailSettingID)
        {
            StringBuilder sb = new StringBuilder();
            if (mailType == MailType.SecrecySendMail)
            {
                sb.Append("DELETE dbo.CRM_CoEmail From dbo.CRM_CoEmail a inner join  crm_ExPanmailBox b on a.MailID=b.ID where b.mailType=@mailType and b.SendMan=@SendTypeID And b.MailSettingID=@MailSettingID;");
                sb.Append("Delete CRM_EmailReceiver from CRM_EmailReceiver a inner join  (select a.Id from CRM_Email a inner join crm_ExPanmailBox b on a.ExPanMailID=b.ID where b.mailType=@mailType and b.SendMan=@SendTypeID And b.MailSettingID=@MailSettingID) b on a.MailID=b.ID;");
                sb.Append("DELETE dbo.CRM_Email From dbo.CRM_Email a inner join  crm_ExPanmailBox b on a.ExPanMailID=b.ID where b.mailType=@mailType and b.SendMan=@SendTypeID And b.MailSettingID=@MailSettingID;");
            }
            // The owner column depends on the type: received mail is owned through ReciveTypeID
            // and every other type through SendMan. The same EmployeeTypeID value is bound to
            // @SendTypeID in both cases.
            sb.Append("Delete From crm_ExPanmailBox where mailType=@mailType And " + (mailType == MailType.Reveive ? "ReciveTypeID" : "SendMan") + "=@SendTypeID And MailSettingID=@MailSettingID;");
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // The enum value is passed as the Int32 parameter, so the numeric mail type is
                    // compared in SQL.
                    DbInstance.AddInParameter(dbCommand, "mailType", DbType.Int32, mailType);
                    DbInstance.AddInParameter(dbCommand, "SendTypeID", DbType.String, EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "MailSettingID", DbType.Int32, mailSettingID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Counts unread received mail for one employee and one mail setting. A row counts as
        /// unread while IsRead is 0, and UpdateIsRead sets it to 1.
        /// </summary>
        public int SelectNotRead(string employeeTypeID, int mailSettingID)
        {
            string select = "Select count(ID) From CRM_ExPanmailBox where IsRead=0 And ReciveTypeID=@reciveTypeID And MailSettingID=@mailSettingID";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(select))
                {
                    DbInstance.AddInParameter(dbCommand, "reciveTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "mailSettingID", DbType.Int32, mailSettingID);
                    // COUNT always returns one row, so the scalar is never null here and the
                    // result is 0 when nothing matches.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public void InsertReciveTask(BehindTaskInfo item, string attachPath, string attchVirPath, int mailCountID)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SaveGetMailTask"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ExecuteAction", DbType.Int32, (int)item.TaskType);
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, item.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@AttachPath", DbType.String, attachPath);
                    DbInstance.AddInParameter(dbCommand, "@AttachVirPath", DbType.String, attchVirPath);
                    DbInstance.AddInParameter(dbCommand, "@MailCountID", DbType.Int32, mailCountID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Marks one mailbox row as read. An unknown id updates nothing and raises no error.
        /// </summary>
        public void UpdateIsRead(int id)
        {
            string update = "update crm_ExPanmailBox set isRead=1 where ID=@id";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(update))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Moves the drafts with the given ids into the ReadyToSend state, each with its own newly
        /// created background task. All the updates then run as one SQL batch.
        /// </summary>
        public void UpdateDraftsSendMail(List<int> ids, BehindTaskInfo task)
        {
            BehindTaskDAL dal = new BehindTaskDAL();
            string sql = "";
            // InsertTask is called once per id while the SQL is being built, so ids {5,6} create
            // two tasks and produce two UPDATE statements, each carrying its own task id. These
            // calls sit outside the try block, so their exceptions are not logged or wrapped here.
            foreach (int id in ids)
            {
                sql += "update  CRM_ExPanMailBox set MailType=@MailType , TaskID=" + dal.InsertTask(task) + " where ID=" + id + ";";
            }
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // One @MailType parameter set to ReadyToSend is shared by every statement in
                    // the batch.
                    DbInstance.AddInParameter(dbCommand, "MailType", DbType.Int32, MailType.ReadyToSend);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Lists the co-mail history of a unit, or of a single contact when isLinkman is true,
        /// newest first. Only types 0 and 1 are included, and each row carries the contact name,
        /// with "" when there is none, and the sender's employee type id.
        /// </summary>
        public DataTable SelectCoMail(string interunittypeid, bool isLinkman = false)
        {
            try
            {
                string str = "";
                //返回视图,在CRM_Coemail表增加邮件类型字段，区分发送或者接收
                if (!isLinkman)
                {
                    // The two queries differ only in the WHERE column: InterunitTypeID in this
                    // one, LinkmanTypeID in the other. The employee id is reached through the
                    // mailbox row's sendman, so co-mails without a mailbox row get NULL there.
                    str = @"SELECT  a.* ,
                                                    ISNULL(b.name, '') AS linkman,d.TypeId As EmployeeTypeID 
                                            FROM    CRM_CoEmail a
                                                    LEFT JOIN CRM_LinkMan b ON a.LinkManTypeID = b.TypeId
                                                    Left Join CRM_ExPanMailBox c on c.Id = a.mailId 
                                                    Left Join CRM_Employee d on d.TypeId = c.sendman
                                            WHERE a.InterunitTypeID=@interunittypeid AND (a.MailType=0 OR a.MailType=1)
                                            ORDER BY a.SendDate DESC ";

                }
                else
                {
                    str = @"SELECT  a.* ,
                                                    ISNULL(b.name, '') AS linkman,d.TypeId As EmployeeTypeID 
                                            FROM    CRM_CoEmail a
                                                    LEFT JOIN CRM_LinkMan b ON a.LinkManTypeID = b.TypeId
                                                    Left Join CRM_ExPanMailBox c on c.Id = a.mailId 
                                                    Left Join CRM_Employee d on d.TypeId = c.sendman
                                            WHERE a.LinkmanTypeID=@interunittypeid AND (a.MailType=0 OR a.MailType=1)
                                            ORDER BY a.SendDate DESC ";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(str))
                {
                    // The same parameter name is used in both branches, so it holds either a unit
                    // id or a contact id depending on isLinkman.
                    DbInstance.AddInParameter(dbCommand, "@interunittypeid", DbType.String, interunittypeid);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public void DeleteCoMail(int coid)
        {
            try
            {
                // ExecuteDataSet runs the delete even though no rows come back. The integer id is
                // formatted straight into the SQL text.
                DbInstance.ExecuteDataSet(System.Data.CommandType.Text, string.Format("delete from CRM_CoEmail where ID={0}", coid));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public void DeleteCoMailByMailID(int MailID)
        {
            try
            {
                // Removes every co-mail row linked to one mailbox mail, however many there are.
                DbInstance.ExecuteDataSet(System.Data.CommandType.Text, string.Format("delete from CRM_CoEmail where MailID={0}", MailID));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, so when several co-mails share
        /// a mail id only one of them is returned. With no match the scalar is null, and
        /// Convert.ToInt32 turns that into 0.
        /// </summary>
        public int SelectCoOutMailIDList(int mailid)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("SELECT ID FROM dbo.CRM_CoEmail WHERE MailID=@MailID"))
                {
                    DbInstance.AddInParameter(dbCommand, "MailID", DbType.Int32, mailid);
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Loads full unit rows for the given units through one parameterized IN list. An empty
        /// list returns null, not an empty table, so callers must handle both.
        /// </summary>
        public DataTable SelectInterunitMail(List<InterunitInfo> lst)
        {
            try
            {
                //先构造参数名
                if (lst.Count > 0)
                {
                    List<string> lstPara = new List<string>();
                    //构造in参数
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // One placeholder is made per entry. Three units give
                        // "@typeID0,@typeID1,@typeID2", and the loop below binds each one to the
                        // TypeID at the same index.
                        lstPara.Add(string.Format("@typeID{0}", i));
                    }
                    string sql = "select * from crm_interunit where TypeID in(" + string.Join(",", lstPara) + ")";
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("@typeID{0}", i), DbType.String, lst[i].TypeID);
                        }
                        return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    }

                }
                else
                    return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Works the same way as the unit lookup but returns only the unit id, name, type id and
        /// the office and personal email columns of each contact. It returns null for an empty
        /// list.
        /// </summary>
        public DataTable SelectLinkManMail(List<LinkManInfo> lst)
        {
            try
            {
                if (lst.Count > 0)
                {
                    List<string> lstPara = new List<string>();
                    //构造in参数
                    for (int i = 0; i < lst.Count; i++)
                    {
                        lstPara.Add(string.Format("@typeID{0}", i));
                    }
                    string sql = "Select InterunitTypeID,Name,TypeID,OfficeEMail,PersonEMail from CRM_LinkMan where TypeID in(" + string.Join(",", lstPara) + ")";
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("@typeID{0}", i), DbType.String, lst[i].TypeID);
                        }
                        return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    }

                }
                else
                    return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns the contacts linked to one mailbox mail through its co-mail rows, with each
        /// contact's recipient address and name. The inner join drops co-mail rows whose contact no
        /// longer exists.
        /// </summary>
        public IDataReader SelectCoLinkManList(int Id)
        {
            try
            {
                // The reader is returned still open, so the caller owns it and must dispose it to
                // release the underlying connection.
                return DbInstance.ExecuteReader(CommandType.Text,
                    string.Format(@"SELECT LinkManTypeID,ReciveMan,b.Name FROM dbo.CRM_CoEmail AS a 
                INNER JOIN dbo.CRM_LinkMan AS b ON a.LinkManTypeID=b.TypeID 
                WHERE a.MailID={0}", Id));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns the units linked to one mailbox mail, but only co-mail rows whose LinkManTypeID
        /// is NULL or empty. Rows that point to a contact are left to the contact list above.
        /// </summary>
        public IDataReader SelectCoInterunitList(int Id)
        {
            try
            {
                // As with the contact list, the returned reader stays open, and the caller has to
                // dispose it.
                return DbInstance.ExecuteReader(CommandType.Text,
                    string.Format(@"SELECT InterunitTypeID,ReciveMan,b.Name FROM dbo.CRM_CoEmail AS a 
                                                    INNER JOIN dbo.CRM_Interunit AS b ON a.InterunitTypeID=b.TypeID 
                                                    WHERE a.MailID={0} AND ISNULL(a.LinkManTypeID,'')=''", Id));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public int InsertCoMail(OutsideMailInfo item, int mailID, string receiverId, string mailaddress, CrmBizObjectType receivertype)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SaveCoMail"))
                {
                    // The receiver type is converted to its database string by
                    // CrmBizObjectTypeDBMap, so the procedure can tell what kind of object
                    // @ObjectTypeId refers to.
                    DbInstance.AddInParameter(dbCommand, "@ObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(receivertype));
                    DbInstance.AddInParameter(dbCommand, "@ObjectTypeId", DbType.String, receiverId);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, item.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvContent", DbType.String, item.Content);
                    DbInstance.AddInParameter(dbCommand, "@chvSender", DbType.String, item.SenderName);
                    DbInstance.AddInParameter(dbCommand, "@Emailaddress", DbType.String, mailaddress);
                    // The mail's virtual folder, item.VirDir, is what is passed as the attachment
                    // path.
                    DbInstance.AddInParameter(dbCommand, "@chvAttachFilePath", DbType.String, item.VirDir);
                    DbInstance.AddInParameter(dbCommand, "@MailSize", DbType.Int32, item.MailSize);
                    DbInstance.AddInParameter(dbCommand, "@ContentLen", DbType.Int32, item.ContentLen);
                    DbInstance.AddInParameter(dbCommand, "@MailSettingID", DbType.Int32, item.MailSettingID);
                    DbInstance.AddInParameter(dbCommand, "@mailID", DbType.Int32, mailID);
                    DbInstance.AddInParameter(dbCommand, "@mailType", DbType.Int32, item.MailType);
                    DbInstance.AddOutParameter(dbCommand, "@CoMailID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@CoMailID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns the uploaded files attached to one co-mail, matching the id against
        /// coobjectTypeId and restricting coObject to the co-mail object type.
        /// </summary>
        public DataTable selectCoFile(int id)
        {
            try
            {
                string sql = @"select * from CRM_uploadfile  where coobjectTypeId=@id and coObject ='" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CoMail) + "'";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The integer id is bound as a string parameter, which matches the string
                    // literal used for the coObject comparison in the same query.
                    DbInstance.AddInParameter(dbCommand, "@id", DbType.String, id.ToString());
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Passes an XML document describing mails to spCRM_EmailIsSecrecy and returns its first
        /// result table. The XML is sent as a plain string, and this method does not check it.
        /// </summary>
        public DataTable EmailIsSecrecy(string xml)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_EmailIsSecrecy"))
                {
                    DbInstance.AddInParameter(dbCommand, "@mailXML", DbType.String, xml);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
