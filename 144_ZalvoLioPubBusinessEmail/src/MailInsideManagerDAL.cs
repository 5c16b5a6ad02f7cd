/*
 * Stores and reads internal mail in CRM_Email and its recipient links in CRM_EmailReceiver through
 * the DbInstance inherited from CrmDalBase. Each method builds one SQL batch or stored-procedure
 * command, runs it, and returns a DataSet, DataTable, id or count. Sending writes one outbox row
 * and, unless it is a draft, one inbox row per recipient, plus one CRM_EmailReceiver link per
 * recipient that points at the outbox row. The delete methods remove links before mail rows, and
 * UpdateInSideMail is DeleteInSideMail followed by InsertInsideMail, so an edited mail comes back
 * with new ids. Every method except UpdateInSideMail rethrows CrmCustomException unchanged, and
 * logs any other exception before rethrowing it as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using ZalvoLio.Common;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.Email
{
    /// <summary>
    /// 站内邮件数据库映射
    /// </summary>
    public class MailInsideManagerDAL : CrmDalBase
    {
        #region 站内邮件查询
        /// <summary>
        /// Builds a WHERE fragment as text and passes it with paging values to
        /// spCRM_MailInsideList_ForCRMNet, then copies the total row count back into
        /// filter.TotalCount so the caller can page.
        /// </summary>
        public DataSet SelectInsideMail(MailFilter filter)
        {
            StringBuilder b = new StringBuilder(1024);
            // A null type id becomes empty, and single quotes are doubled so the value stays
            // inside its quoted literal; O'Neil becomes O''Neil.
            string employeeTypeID = (filter.EmployeeTypeID ?? string.Empty).Replace("'", "''");
            //收邮件
            if (filter.MailType == MailType.Reveive)
            {
                // The receive mailbox is matched on the receiver's type id; the enum is cast to
                // int so its number goes into the text.
                b.Append(string.Format(" MailType={0} And ReceiverTypeID='" + employeeTypeID + "'", (int)filter.MailType));
                // When IsRead is set, only rows still marked unread ([IsRead]=0) are kept.
                if (filter.IsRead)
                {
                    b.Append(" and [IsRead]=0");
                }
            }
            else
            {
                // Every other mail type, such as sent or draft, is matched on the sender's type id
                // instead.
                b.Append(string.Format(" MailType={0} And SenderTypeID='" + employeeTypeID + "'", (int)filter.MailType));
            }
            if (!string.IsNullOrWhiteSpace(filter.Keywords))
            {
                // Quotes are doubled and LIKE wildcards are bracketed so they match literally. The
                // order matters: "[" is replaced first, because otherwise the brackets added for
                // "%" and "_" would be escaped again. For example, 50%_a becomes 50[%]_a and then
                // 50[%][_]a.
                string keys = filter.Keywords
                    .Replace("'", "''")
                    .Replace("[", "[[]")
                    .Replace("%", "[%]")
                    .Replace("_", "[_]");
                // The keyword may appear anywhere in either the title or the sender name.
                b.Append(" and ([title] like '%" + keys + "%' or [SenderName] like '%" + keys + "%') ");
            }
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_MailInsideList_ForCRMNet"))
                {
                    DbInstance.AddInParameter(dbCommand, "filter", DbType.String, b.ToString());
                    DbInstance.AddInParameter(dbCommand, "sortOrder", DbType.String, ",ID");
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, filter.PageSize);
                    DataSet dsRow = DbInstance.ExecuteDataSet(dbCommand);
                    // Only the first result table is used. If the procedure returns no table, this
                    // indexing throws, and the general handler wraps that exception.
                    DataTable dt = dsRow.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The total is read from the RecordCount column of the first row. On an
                        // empty page, TotalCount keeps whatever value it had before.
                        filter.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"].ToString());
                    }
                    return dsRow;
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the custom exception and its stack trace. This clause must
                // stay ahead of the broader catch clauses, or those clauses would wrap the custom
                // exception.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Callers get only the message text; the logged entry is the only place that holds
                // the full exception with its stack.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 根据外部邮件ID删除对应的站内邮件
        /// <summary>
        /// Removes every internal mail created for one external mail id, together with the
        /// recipient links on those mails.
        /// </summary>
        public void DeleteMailByOutMailID(int exPanMailID)
        {
            try
            {
                // The links are deleted first, through a join on CRM_Email. If the mail rows went
                // first, the join would find nothing and the links would remain. The int id fills
                // both placeholders.
                DbInstance.ExecuteNonQuery(CommandType.Text, string.Format(@"Delete CRM_EmailReceiver from CRM_EmailReceiver a inner join  CRM_Email b on a.MailID=b.ID where b.ExPanMailID={0};  DELETE CRM_Email WHERE ExPanMailID={1}", exPanMailID, exPanMailID));

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 选择联系人的员工ID插入邮件
        /// <summary>
        /// 插入站内邮件
        /// </summary>
        /// <param name="item">邮件实体</param>
        /// <returns>返回发件箱ID,收件箱ID,返回发件箱ID集合，未收件箱ID集合</returns>
        public List<string> InsertInsideMail(InsideMailInfo item, out List<string> Receiver, out List<string> ReceiveMailID)
        {
            // lstId collects the outbox id first and then any inbox ids. Receiver collects the
            // recipient type ids for which inbox rows are written.
            List<string> lstId = new List<string>();
            Receiver = new List<string>();
            StringBuilder sql = new StringBuilder();
            // The recipients come as one comma-separated string; "E1,E2" gives two entries, bound
            // as @ReceiverTypeID0 and @ReceiverTypeID1. An empty string still gives one empty
            // entry. A null value throws here, before the try block, so nothing is logged or
            // wrapped.
            String[] ReceiverList = item.ReciverTypeID.Split(',');
            int length = ReceiverList.Length;
            // The batch starts with the outbox row, which has an empty receiver, IsRead 1 and
            // ObjectType "Send". Its identity is kept in @sid, because the link rows inserted
            // later need it.
            sql.Append(@"    
                insert into CRM_Email(CreateDate,SenderTypeID,SenderName,ReceiverTypeID,ReceiverName,ReceiverEmail,ObjectType,Title,Content,IsRead,ContentLen,Drafts,ExPanMailID,MailType)
                Values(@CreateDate,@SenderTypeID,@SenderName,'','',@ReceiverEmail,@Send,@Title,@Content,1,@ContentLen,@Drafts,@ExPanMailID,@SendMailType);
                set @sid=@@identity;
                ");
            for (int i = 0; i < length; i++)
            {
                // Drafts get no inbox rows, but each recipient still gets a link row below.
                if (item.MailType != MailType.Draft)
                {
                    Receiver.Add(ReceiverList[i]);
                    // Inserts an inbox copy for each employee whose TypeID matches entry i, taking
                    // the receiver name from the employee row, with IsRead 0 and ExPanMailID 0.
                    // The new identity goes into @rid plus the index, for example @rid1 for the
                    // second recipient.
                    sql.AppendLine(@"insert into CRM_Email(
                             CreateDate,SenderTypeID,SenderName,ReceiverTypeID,ReceiverName,ReceiverEmail,ObjectType,Title,Content,IsRead,ContentLen,Drafts,ExPanMailID,MailType)
                        SELECT  @CreateDate,@SenderTypeID,@SenderName,TypeID,[Name],@ReceiverEmail,@Receive,@Title,@Content,0,@ContentLen,@Drafts,0,@ReciveMailType FROM crm_employee Where TypeID=@ReceiverTypeID" + i.ToString() + ";set @rid" + i.ToString() + "=@@identity;");
                }

                // Every link row points at the outbox id @sid, not at the inbox copy, and stores
                // CobjectType "Conversion" with the recipient's type id.
                sql.AppendLine(@"
                    INSERT INTO dbo.CRM_EmailReceiver(MailId ,CobjectType ,CobjectTypeId)
                    VALUES  (@sid,@CobjectType,@ReceiverTypeID" + i.ToString() + ")");
            }
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "CreateDate", DbType.DateTime, item.CreateTime);
                    DbInstance.AddInParameter(dbCommand, "SenderTypeID", DbType.String, item.SenderTypeID);
                    DbInstance.AddInParameter(dbCommand, "SenderName", DbType.String, item.SenderName);
                    DbInstance.AddInParameter(dbCommand, "ReceiverEmail", DbType.String, item.ReciverMailAddress);
                    DbInstance.AddInParameter(dbCommand, "send", DbType.String, "Send");
                    DbInstance.AddInParameter(dbCommand, "Receive", DbType.String, "Receive");
                    DbInstance.AddInParameter(dbCommand, "Title", DbType.String, item.Subject);
                    DbInstance.AddInParameter(dbCommand, "Content", DbType.String, item.Content);
                    DbInstance.AddInParameter(dbCommand, "ExPanMailID", DbType.Int32, item.ExPanMailID);
                    DbInstance.AddInParameter(dbCommand, "CobjectType", DbType.String, "Conversion");//CrmBizObjectType 中没有 Conversion 成员，按 ToDBString 的默认规则存其名称
                    DbInstance.AddInParameter(dbCommand, "ContentLen", DbType.Int64, item.ContentLen);
                    // For a draft, the outbox row gets the Draft mail type and Drafts=1.
                    // ReciveMailType is not bound, because the draft batch contains no inbox
                    // insert that uses it.
                    if (item.MailType == MailType.Draft)
                    {
                        DbInstance.AddInParameter(dbCommand, "SendMailType", DbType.Int32, MailType.Draft);
                        DbInstance.AddInParameter(dbCommand, "Drafts", DbType.Int32, 1);
                    }
                    else
                    {
                        DbInstance.AddInParameter(dbCommand, "SendMailType", DbType.Int32, MailType.Send);
                        DbInstance.AddInParameter(dbCommand, "Drafts", DbType.Int32, 0);
                        DbInstance.AddInParameter(dbCommand, "ReciveMailType", DbType.Int32, MailType.Reveive);
                    }
                    // @sid is declared as an output parameter so the identity set inside the batch
                    // can be read back after execution.
                    DbInstance.AddOutParameter(dbCommand, "@sid", DbType.Int32, 0);
                    for (int i = 0; i < length; i++)
                    {
                        // The recipient parameters are bound whether or not the mail is a draft,
                        // because the link inserts use them in both cases.
                        DbInstance.AddInParameter(dbCommand, "ReceiverTypeID" + i.ToString(), DbType.String, ReceiverList[i]);
                        if (item.MailType != MailType.Draft)//保证草稿邮件发送成功
                        {
                            DbInstance.AddOutParameter(dbCommand, "@rid" + i.ToString(), DbType.Int32, 0);
                        }
                    }
                    // The whole batch, with the outbox row, the inbox rows and the links, runs as
                    // one command.
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The first entry of the result is always the outbox id.
                    lstId.Add(DbInstance.GetParameterValue(dbCommand, "@sid").ToString());//发件箱ID
                    // ReceiveMailID is assigned here and stays empty for drafts.
                    ReceiveMailID = new List<string>();
                    if (item.MailType != MailType.Draft)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            ReceiveMailID.Add(DbInstance.GetParameterValue(dbCommand, "@rid" + i).ToString());//未发件箱ID集合
                        }
                    }
                    // A non-draft mail with two recipients returns [sid, rid0, rid1]; a draft
                    // returns only [sid].
                    lstId.AddRange(ReceiveMailID);//发件箱ID和未发件箱ID集合全部存储
                    return lstId;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除邮件(收件箱和发件箱)
        /// <summary>
        /// 删除一个或批量站内邮件
        /// </summary>
        /// <param name="lstId">要删除的邮件ID集合</param>
        public void DeleteInSideMail(List<int> lstId)
        {
            try
            {
                // The ids are joined into an IN list, so [5, 9] gives in(5,9). Links go before
                // mails for the same reason as in DeleteMailByOutMailID. An empty list produces
                // in(), which SQL Server rejects as a syntax error; that error surfaces as
                // ProgramException.
                string str = " Delete CRM_EmailReceiver where MailID in(" + string.Join(",", lstId.ToArray()) + ");Delete CRM_Email where Id in(" + string.Join(",", lstId.ToArray()) + ")";//收件箱OR发件箱
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(str))
                {
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 更新收件箱邮件和发件箱邮件
        /// <summary>
        /// 更改已插入的发件箱和收件箱邮件
        /// </summary>
        /// <param name="item">需要更新的对象</param>
        /// <returns>返回发件箱ID,收件箱ID,返回发件箱ID集合，未收件箱ID集合</returns>
        public List<string> UpdateInSideMail(InsideMailInfo item)
        {
            List<string> Receiver, ReceiveMailID, lstId;
            // An edit deletes the existing row and its links, then inserts the mail again. The
            // returned ids are therefore new ones. Without an ID, this is a plain insert.
            if (item.ID.HasValue)
            {
                List<int> IdList = new List<int>();
                IdList.Add(item.ID.Value);
                DeleteInSideMail(IdList);
            }
            // The out lists are discarded, because their values are already included in lstId.
            lstId = InsertInsideMail(item, out Receiver, out ReceiveMailID);
            return lstId;
        }
        #endregion

        #region 收件人信息
        /// <summary>
        /// 根据外部邮件得到收件人信息
        /// </summary>
        /// <param name="mailid">站内邮件id</param>
        /// <returns>收件人信息</returns>
        public DataTable SelectExPanMailEmployees(int mailid)
        {
            try
            {
                // mailid is matched against ExPanMailID. Only links stored as "Conversion", the
                // kind InsertInsideMail writes, are joined to employees, and the query returns
                // their TypeID and Name.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"SELECT c.TypeID,c.Name FROM dbo.CRM_EmailReceiver a INNER JOIN dbo.CRM_Email b ON a.MailID=b.ID INNER JOIN dbo.CRM_Employee c ON a.CoObjectTypeID=c.TypeID WHERE B.ExPanMailID=@ExPanMailID and a.CobjectType=@CobjectType"))
                {
                    DbInstance.AddInParameter(cmd, "ExPanMailID", DbType.Int32, mailid);
                    DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, "Conversion");//CrmBizObjectType 中没有 Conversion 成员，按 ToDBString 的默认规则存其名称
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 清空所有站内邮件
        /// <summary>
        /// Clears one mail type for one sender, links first. The filter is always SenderTypeID,
        /// even for received rows, which carry the id of the employee who sent them.
        /// </summary>
        public void DeleteALL(string SenderTypeID, MailType mailType)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("Delete CRM_EmailReceiver from CRM_EmailReceiver a inner join  CRM_Email b on a.MailID=b.ID where b.MailType=@MailType And b.SenderTypeID=@SenderTypeID;Delete From CRM_Email Where MailType=@MailType And SenderTypeID=@SenderTypeID"))
                {
                    DbInstance.AddInParameter(dbCommand, "MailType", DbType.Int32, mailType);
                    DbInstance.AddInParameter(dbCommand, "SenderTypeID", DbType.String, SenderTypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 将所有未发邮件发送
        public void UpdateDrafts(List<int> idLst)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_InsideEmailDraftSend"))
                {
                    // One parameter is created without a value and reused. The loop sets its value
                    // before each execution.
                    DbInstance.AddInParameter(dbCommand, "MailID", System.Data.DbType.Int32);
                    // The procedure runs once per id. If one call fails, the ids before it stay
                    // processed and the rest are skipped. An empty list runs nothing.
                    foreach (var id in idLst)
                    {
                        DbInstance.SetParameterValue(dbCommand, "MailID", id);
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 根据外部的邮件ID得到站内邮件ID
        /// <summary>
        /// 根据外部的邮件ID得到站内邮件ID
        /// </summary>
        /// <param name="id">外部的邮件ID</param>
        /// <returns>邮件ID</returns>
        public int SelectInsideMailIDByOutMailID(int id)
        {
            StringBuilder sql = new StringBuilder();
            // The int id is written straight into the text. Inbox copies store ExPanMailID 0, so
            // for a nonzero id a match is an outbox row.
            sql.Append(@"SELECT 
                            a.id
                        FROM [CRM_Email] AS a 
                        WHERE a.[ExPanMailID]=" + id + " ;");
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    // ExecuteScalar returns the first column of the first row, without any
                    // ordering. When nothing matches, it returns null, and Convert.ToInt32(null)
                    // gives 0.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 查看邮件详情
        /// <summary>
        /// 查看站内详情
        /// </summary>
        /// <param name="id">邮件ID</param>
        /// <returns>邮件详情</returns>
        public DataTable SelectInsideMailInfo(string currenttypeid, int id, out int mailPreID, out int mailNextID)
        {
            // Returns one mail's details and, through the out values, the ids of its neighbours in
            // the same mailbox of the owner (currenttypeid), so a viewer can step to the previous
            // or next mail.
            StringBuilder sql = new StringBuilder();
            // The first SELECT yields the only result set; the later SELECTs just assign
            // variables. When MailType is 1, the owner is matched as receiver, and otherwise as
            // sender. Previous means the largest smaller id and next means the smallest larger id,
            // both within the same MailType. For an unknown id, @MailType stays NULL, no neighbour
            // matches, and both outputs stay unset.
            sql.Append(@"
                        DECLARE @MailType INT;
                        SELECT 
                            a.ID,
                            a.CreateDate ,
                            a.SenderTypeID ,
                            a.SenderName ,
                            a.ReceiverTypeID ,
                            a.ReceiverName ,
                            a.ReceiverEmail ,
                            a.ObjectType ,
                            a.Title ,
                            a.Content ,
                            a.Type ,
                            a.UploadFileTypeID ,
                            a.IsRead ,
                            a.ContentLen ,
                            a.Drafts ,
                            a.ExPanMailID ,
                            a.MailType
                            ,IsNull(b.[Name],'') AS [EmployeeName] 
                        FROM [CRM_Email] AS a 
                        LEFT JOIN [CRM_Employee] AS b ON a.[ReceiverTypeid] = b.[TypeID] 
                        WHERE a.[ID]=@ID;
            
                        SELECT @MailType=MailType FROM CRM_Email WHERE ID=@ID;
                        IF @MailType<>1
                        BEGIN
                            SELECT TOP 1 @mailPreID=ID FROM CRM_Email WHERE ID<@ID AND SenderTypeID=@Owner AND MailType=@MailType ORDER BY ID DESC;
                            SELECT TOP 1 @mailNextID=ID FROM CRM_Email WHERE ID>@ID AND SenderTypeID=@Owner AND MailType=@MailType ORDER BY ID ASC;
                        END
                        ELSE
                        BEGIN
                            SELECT TOP 1 @mailPreID=ID FROM CRM_Email WHERE ID<@ID AND ReceiverTypeID=@Owner AND MailType=@MailType ORDER BY ID DESC;
                            SELECT TOP 1 @mailNextID=ID FROM CRM_Email WHERE ID>@ID AND ReceiverTypeID=@Owner AND MailType=@MailType ORDER BY ID ASC;
                        END
                    ");
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "@Owner", DbType.String, currenttypeid);
                    DbInstance.AddOutParameter(dbCommand, "@mailPreID", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@mailNextID", DbType.Int32, 0);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    object result = DbInstance.GetParameterValue(dbCommand, "@mailPreID");
                    // An output that was never assigned comes back as DBNull, which maps to 0,
                    // meaning there is no previous (or next) mail.
                    mailPreID = result == System.DBNull.Value ? 0 : Convert.ToInt32(result);
                    result = DbInstance.GetParameterValue(dbCommand, "@mailNextID");
                    mailNextID = result == System.DBNull.Value ? 0 : Convert.ToInt32(result);
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获得未读邮件
        /// <summary>
        /// 获得未读邮件
        /// </summary>
        /// <param name="employeeTypeID">类型ID</param>
        /// <returns>登录人员未读邮箱的个数</returns>
        public int SelectNotRead(string employeeTypeID)
        {
            // count(0) always returns one row, so the scalar conversion always has a value. Only
            // received mails still marked unread are counted.
            string sql = "Select count(0) From CRM_Email where MailType=@MailType and IsRead=0 and ReceiverTypeID=@ReceiverTypeID";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "MailType", DbType.Int32, MailType.Reveive);
                    DbInstance.AddInParameter(dbCommand, "ReceiverTypeID", DbType.String, employeeTypeID);
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        #endregion

        #region 更改已读未读
        /// <summary>
        /// 更改已读未读
        /// </summary>
        /// <param name="id">邮件ID</param>
        public void UpdateIsRead(int id)
        {
            // Only marks a mail read; nothing here sets it back to unread. A missing id updates
            // nothing and raises no error.
            string sql = "update CRM_Email set isRead=1 where ID=@id";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获得收邮件人
        /// <summary>
        /// 获得收邮件人的信息
        /// </summary>
        /// <param name="id">邮件ID</param>
        /// <returns>返回邮箱人的信息</returns>
        public DataTable GetReceiveEmployees(int id)
        {
            // Only links stored with CobjectType 'Employee' and employees with IsActive=1 are
            // returned. The links InsertInsideMail writes carry "Conversion" and are read by
            // SelectExPanMailEmployees instead.
            string sql = @"SELECT b.TypeID,b.Name FROM dbo.CRM_EmailReceiver AS a
                                INNER JOIN dbo.CRM_Employee AS b ON a.CobjectTypeId=b.TypeID AND a.CobjectType='Employee' 
                                WHERE a.MailId=@MailId AND b.IsActive=1";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@MailId", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 获得收邮件人
        /// <summary>
        /// 获得收邮件人的信息
        /// </summary>
        /// <param name="id">外部的邮件ID</param>
        /// <returns>返回邮箱人的信息</returns>
        public DataTable GetReceiveEmployeesByOutMailID(int id)
        {
            // Same filters as GetReceiveEmployees, but the mail is found through its external id,
            // and links from every CRM_Email row with that ExPanMailID are included.
            string sql = @"SELECT b.TypeID,b.Name FROM dbo.CRM_EmailReceiver AS a
                                INNER JOIN dbo.CRM_Employee AS b ON a.CobjectTypeId=b.TypeID AND a.CobjectType='Employee' 
                                inner join dbo.CRM_Email c on a.MailId=c.ID
                                WHERE c.ExPanMailID=@ExPanMailID AND b.IsActive=1";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ExPanMailID", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Runs the same statement as UpdateIsRead, marking one mail read by its id.
        /// </summary>
        public void UpdateInsideMailIsRead(int id)
        {
            try
            {
                string sql = "UPDATE CRM_Email SET IsRead=1 WHERE ID=@ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
