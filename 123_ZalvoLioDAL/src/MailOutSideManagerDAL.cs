/*
 * Reads and writes external mailbox rows in CRM_ExPanMailBox and their per-customer copies in
 * CRM_CoEmail, using the database instance, logger and current user supplied by CrmDalBase.
 * Mailbox rows carry a background task ID: the insert and update methods receive that ID and, when
 * they fail, delete that task through BehindTaskDAL. CO rows point back to mailbox rows through
 * MailID. The delete methods therefore remove CO rows, CRM_EmailReceiver rows and CRM_Email rows
 * before the mailbox rows they hang from. Each public method handles errors the same way, logging
 * database and unexpected errors before rethrowing them as ProgramException.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.DAL
{
	/// <summary>
	/// Stateless apart from what CrmDalBase holds, so each method opens its own command and can be
	/// called in any order.
	/// </summary>
	public class MailOutSideManagerDAL : CrmDalBase
	{
		/// <summary>
		/// Doubles each single quote so the text can be placed inside a '...' SQL literal; for
		/// example O'Neil becomes O''Neil. A null input returns null, which string concatenation
		/// renders as nothing, so a null ID becomes ''.
		/// </summary>
		private static string EscapeSqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// 获取邮件列表
		/// </summary>
		/// <param name="filter"></param>
		/// <returns></returns>
		public DataSet SelectOutSideMailList(MailFilter filter)
		{
			// Builds the WHERE text that the stored procedure receives as its filter parameter,
			// rather than a parameterised query.
			StringBuilder strWhere = new StringBuilder(1024);
			// Starting with 1=1 lets every later clause begin with " and", whichever clauses are
			// present.
			strWhere.Append("1=1");
			if (!string.IsNullOrWhiteSpace(filter.Keywords))
			{
				// The keyword text goes through the shared ReplaceSqlInjectChar extension before
				// being placed between % wildcards, so Subject is matched anywhere in the text.
				string keywords = filter.Keywords.ReplaceSqlInjectChar();
				strWhere.Append(" and [Subject] like '%" + keywords + "%'");
			}
			// Inbox mails are owned through ReciveTypeID, while drafts and sent mails are owned
			// through SendMan. With ID 3, EmployeeTypeID E01 and Send, the clause is " and
			// [MailType] =<Send as int> and mailsettingID=3 and SendMan='E01'".
			if (filter.MailType == MailType.Reveive)
				strWhere.Append(" and [MailType] =" + (int)MailType.Reveive
					+ " and mailsettingID=" + filter.ID + " and ReciveTypeID='" + EscapeSqlText(filter.EmployeeTypeID) + "'");
			// Draft and Send share the same shape and differ only in the MailType value, so at
			// most one of these three branches applies.
			if (filter.MailType == MailType.Draft)
				strWhere.Append(" and [MailType] =" + (int)MailType.Draft
					+ " and mailsettingID=" + filter.ID + " and SendMan='" + EscapeSqlText(filter.EmployeeTypeID) + "'");
			if (filter.MailType == MailType.Send)
				strWhere.Append(" and [MailType] =" + (int)MailType.Send
					+ " and mailsettingID=" + filter.ID + " and SendMan='" + EscapeSqlText(filter.EmployeeTypeID) + "'");
			if (filter.IsRead)
				strWhere.Append("and [IsRead]=0");

			//设置参数
			strWhere.Append(" and MailSettingID=" + filter.ID);
			// After the branches, an MailSettingID clause is appended for every mail type, so a
			// filter whose type matches none of the three branches is still limited to one mail
			// setting.
			try
			{
				// spCRM_MailOutSideList_ForCRMNet does the paging; this method supplies only the
				// filter, the sort text and the page window.
				using (DbCommand storedProcCommand = base.DbInstance
					.GetStoredProcCommand("spCRM_MailOutSideList_ForCRMNet"))
				{
					base.DbInstance.AddInParameter(storedProcCommand, "filter", DbType.String, strWhere.ToString());
					
					// The sort text starts with a comma, so it is evidently appended after an
					// existing sort column inside the procedure.
					base.DbInstance.AddInParameter(storedProcCommand, "sortOrder", DbType.String, ",ID");
					base.DbInstance.AddInParameter(storedProcCommand, "pageIndex", DbType.Int32, filter.PageIndex);
					base.DbInstance.AddInParameter(storedProcCommand, "pageSize", DbType.Int32, filter.PageSize);

					// The whole DataSet goes back to the caller, so any later result sets from the
					// procedure reach the caller unchanged.
					DataSet outsidedataset = base.DbInstance.ExecuteDataSet(storedProcCommand);
					DataTable dt = outsidedataset.Tables[0];
					// The first cell of the first table is read as the total row count, so the
					// procedure's first result set must begin with that number. When the table is
					// empty, TotalCount keeps whatever value the caller set.
					if (dt != null && dt.Rows.Count > 0)
						filter.TotalCount = Convert.ToInt32(dt.Rows[0][0].ToString());
					return outsidedataset;
				}
			}
			catch (CrmCustomException)
			{
				// Custom exceptions pass through untouched, so only database and unexpected
				// failures are logged and wrapped.
				throw;
			}
			catch (DbException e1)
			{
				// The full exception goes to the log, but the ProgramException carries only its
				// message, so the stack trace is visible only in the log.
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				// The catch-all comes last, so it sees only what the two earlier catches did not
				// take.
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 插入外部邮件
		/// </summary>
		/// <param name="item"></param>
		/// <param name="taskid"></param>
		/// <returns></returns>
		public int InsertOutSideMail(OutsideMailInfo item, int taskid)
		{
			// SCOPE is one batch: the insert, then @@identity copied into the @id output
			// parameter, which the method returns as the new mail ID.
			string insertSql = @" Insert Into CRM_ExPanMailBox(Subject,Content,SendDate,SendMan,MailType,MailSize,ContentLen,MailSettingID,
                             IsRead,ReciveManL,CcListAddressL,BcListAddressL,ReciveMan,CcListAddress,BcListAddress,
                             TaskID,ReciveTypeID,MailID,AppDir,VirDir,IsPay,AttachFilePath,OrignalAttachFilePath,CoObjectMailAddress)
                             values
                             (@Subject,@Content,@SendDate,@SendMan,@MailType,@MailSize,@ContentLen,@MailSettingID,
                              @IsRead,@ReciveManL,@CcListAddressL,@BcListAddressL,@ReciveMan,@CcListAddress,@BcListAddress,
                              @taskId,@ReciveTypeID,@MailID,@AppDir,@VirDir,@IsPay,@AttachFilePath,@OrignalAttachFilePath,@CoObjectMailAddress)
                              set @id=@@identity";
			// Created before the try so that every catch can remove the background task whose ID
			// is stored in the new row.
			BehindTaskDAL taskDal = new BehindTaskDAL();
			try
			{
				// Collects contact and customer addresses into one list. For example, contacts a@x
				// and b@y plus customer c@z are stored as "a@x;b@y;c@z". Null or empty lists add
				// nothing, giving an empty string.
				List<string> lstCoMailAdr = new List<string>();
				if (item.lstLinkMan != null && item.lstLinkMan.Count > 0)
					lstCoMailAdr.AddRange(item.lstLinkMan.Select(v => v.Email));
				if (item.lstInterunit != null && item.lstInterunit.Count > 0)
					lstCoMailAdr.AddRange(item.lstInterunit.Select(v => v.Email));
				using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(insertSql))
				{
					base.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, item.SenderTypeID);
					base.DbInstance.AddInParameter(cmd, "ExecuteAction", DbType.Int32, 2);
					base.DbInstance.AddInParameter(cmd, "Subject", DbType.String, item.Subject);
					base.DbInstance.AddInParameter(cmd, "Content", DbType.String, item.Content);
					base.DbInstance.AddInParameter(cmd, "SendDate", DbType.DateTime, item.CreateTime);
					base.DbInstance.AddInParameter(cmd, "SendMan", DbType.String, item.SenderTypeID);
					base.DbInstance.AddInParameter(cmd, "MailType", DbType.Int32, (int)item.MailType);
					base.DbInstance.AddInParameter(cmd, "MailSize", DbType.Int64, item.MailSize);
					base.DbInstance.AddInParameter(cmd, "ContentLen", DbType.Int64, item.ContentLen);
					base.DbInstance.AddInParameter(cmd, "MailSettingID", DbType.Int32, item.MailSettingID);
					base.DbInstance.AddInParameter(cmd, "IsRead", DbType.Int32, item.IsRead);
					// The address-count and flag columns are always written as 0 here, and MailID,
					// ReciveTypeID and AttachFilePath get fixed defaults, regardless of the item.
					base.DbInstance.AddInParameter(cmd, "ReciveManL", DbType.Int32, 0);
					base.DbInstance.AddInParameter(cmd, "CcListAddressL", DbType.Int64, 0);
					base.DbInstance.AddInParameter(cmd, "BcListAddressL", DbType.Int32, 0);
					// The To, Cc and Bcc lists are stored as the caller supplied them; no
					// splitting or checking happens here.
					base.DbInstance.AddInParameter(cmd, "ReciveMan", DbType.String, item.ReciverMailAddress);
					base.DbInstance.AddInParameter(cmd, "CcListAddress", DbType.String, item.CarbonCopyList);
					base.DbInstance.AddInParameter(cmd, "BcListAddress", DbType.String, item.SecretCopyList);
					base.DbInstance.AddInParameter(cmd, "TaskID", DbType.Int32, taskid);
					base.DbInstance.AddInParameter(cmd, "MailID", DbType.Int32, 0);
					base.DbInstance.AddInParameter(cmd, "AppDir", DbType.String, item.AppDir);
					base.DbInstance.AddInParameter(cmd, "ReciveTypeID", DbType.String, "");
					base.DbInstance.AddInParameter(cmd, "VirDir", DbType.String, item.VirDir);
					base.DbInstance.AddInParameter(cmd, "IsPay", DbType.Int32, 0);
					base.DbInstance.AddInParameter(cmd, "AttachFilePath", DbType.String, "");
					//存储转发之前的附件地址
					base.DbInstance.AddInParameter(cmd, "OrignalAttachFilePath", DbType.String, "");
					//设置CC MAIL
					base.DbInstance.AddInParameter(cmd, "CoObjectMailAddress", DbType.String, string.Join(";", lstCoMailAdr));

					// Registered after all input parameters; its value is readable only after
					// ExecuteNonQuery has run the whole batch.
					base.DbInstance.AddOutParameter(cmd, "@id", DbType.Int32, 0);
					// Convert.ToInt32 below requires the batch to have set @id; a DBNull here
					// would make the conversion throw, and that is handled by the catch-all.
					base.DbInstance.ExecuteNonQuery(cmd);
					//返回邮件ID
					return Convert.ToInt32(base.DbInstance.GetParameterValue(cmd, "@id"));
				}
			}
			catch (CrmCustomException)
			{
				// Deleting the task on every failure path means a failed insert leaves no
				// background task pointing at a mail row that was never written.
				taskDal.DeleteTask(taskid);
				throw;
			}
			catch (DbException e1)
			{
				// Same cleanup as above, followed by logging and wrapping in the same way as
				// elsewhere.
				taskDal.DeleteTask(taskid);
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				// The task is deleted even for unexpected errors, so cleanup does not depend on
				// where the failure came from.
				taskDal.DeleteTask(taskid);
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 删除外部邮件列表
		/// </summary>
		/// <param name="lstId"></param>
		public void DeleteOutSideMail(List<Int32> lstId)
		{
			try
			{
				// Four statements run as one batch in a fixed order. The receiver rows are found
				// by joining through CRM_Email, so they must go before the CRM_Email rows, and all
				// dependents go before the mailbox rows.
				StringBuilder strSql = new StringBuilder();
				// The ID list is joined as text, for example [4,9] gives "in(4,9)". Ints print
				// only as numbers, but lstId must not be empty, since that renders "in()" with
				// nothing inside.
				strSql.Append("DELETE dbo.CRM_CoEmail From dbo.CRM_CoEmail a inner join  crm_ExPanmailBox b on a.MailID=b.ID where " +
					"b.mailType=@mailType and b.id in(" + string.Join(",", lstId) + ");");
				strSql.Append("Delete CRM_EmailReceiver from CRM_EmailReceiver a inner join  (select a.Id from CRM_Email a inner " +
					"join crm_ExPanmailBox b on a.ExPanMailID=b.ID where b.mailType=@mailType and b.id in(" + string.Join(",", lstId) + ")) b on a.MailID=b.ID;");
				// Dependent CO, receiver and CRM_Email rows are removed only for mailbox rows
				// whose type equals @mailType, which is bound to Send below.
				strSql.Append("DELETE dbo.CRM_Email From dbo.CRM_Email a inner join  crm_ExPanmailBox b on a.ExPanMailID=b.ID where " +
					"b.mailType=@mailType and b.id in(" + string.Join(",", lstId) + ");");
				// This last statement has no type condition, so every listed mailbox row is
				// deleted whatever its type.
				strSql.Append("Delete from CRM_ExPanMailBox where id in(" + string.Join(",", lstId) + ");");
				// The batch is sent without an explicit transaction, so statements that already
				// finished stay done if a later one fails.
				using (DbCommand deleteCommand = base.DbInstance.GetSqlStringCommand(strSql.ToString()))
				{
					base.DbInstance.AddInParameter(deleteCommand, "mailType", DbType.Int32, (int)MailType.Send);
					base.DbInstance.ExecuteNonQuery(deleteCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 修改邮件
		/// </summary>
		/// <param name="item"></param>
		/// <param name="taskId"></param>
		public void UpdateOutSideMail(OutsideMailInfo item, int taskId)
		{
			// Rewrites content, recipients, type, CO addresses and the task link of one mail by
			// ID; sender, dates and sizes stay as they were.
			string updateSql = @"Update CRM_ExPanMailBox set Subject=@Subject,Content=@Content,MailType=@MailType,CcListAddress=@CcListAddress,BcListAddress=@BcListAddress,ReciveMan=@ReciveMan,CoObjectMailAddress=@CoObjectMailAddress,TaskID=@TaskID where ID=@ID";
			// As in the insert, the task passed in is deleted if the update fails, so callers must
			// not reuse that task ID after an exception.
			BehindTaskDAL taskDal = new BehindTaskDAL();
			try
			{
				// The CO address text is rebuilt from the item's current contact and customer
				// lists, replacing what was stored before rather than merging with it.
				List<string> lstCoMailAdr = new List<string>();
				if (item.lstLinkMan != null && item.lstLinkMan.Count > 0)
					lstCoMailAdr.AddRange(item.lstLinkMan.Select(v => v.Email));
				if (item.lstInterunit != null && item.lstInterunit.Count > 0)
					lstCoMailAdr.AddRange(item.lstInterunit.Select(v => v.Email));
				using (DbCommand updateCommand = base.DbInstance.GetSqlStringCommand(updateSql))
				{
					base.DbInstance.AddInParameter(updateCommand, "@ID", DbType.Int32, item.ID);
					base.DbInstance.AddInParameter(updateCommand, "Subject", DbType.String, item.Subject);
					base.DbInstance.AddInParameter(updateCommand, "Content", DbType.String, item.Content);
					base.DbInstance.AddInParameter(updateCommand, "MailType", DbType.Int32, (int)item.MailType);
					base.DbInstance.AddInParameter(updateCommand, "ReciveMan", DbType.String, item.ReciverMailAddress);
					base.DbInstance.AddInParameter(updateCommand, "CcListAddress", DbType.String, item.CarbonCopyList);
					base.DbInstance.AddInParameter(updateCommand, "BcListAddress", DbType.String, item.SecretCopyList);
					base.DbInstance.AddInParameter(updateCommand, "CoObjectMailAddress", DbType.String, string.Join(";", lstCoMailAdr));
					base.DbInstance.AddInParameter(updateCommand, "TaskID", DbType.Int32, taskId);
					// An ID that matches no row updates nothing and raises no error, but the task
					// then stays referenced only by the caller.
					base.DbInstance.ExecuteNonQuery(updateCommand);
				}
			}
			catch (CrmCustomException)
			{
				taskDal.DeleteTask(taskId);
				throw;
			}
			catch (DbException e1)
			{
				taskDal.DeleteTask(taskId);
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				taskDal.DeleteTask(taskId);
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 获取邮件详细信息
		/// </summary>
		/// <param name="mailid"></param>
		/// <param name="mailPreID"></param>
		/// <param name="mailNextID"></param>
		/// <returns></returns>
		public DataTable SelectOutSideMailInfo(int mailid, out int mailPreID, out int mailNextID)
		{
			// One batch that returns the mail row as the only result set and fills the two
			// neighbour IDs through output parameters.
			StringBuilder strsql = new StringBuilder();
			// Sender name falls back to the raw SendMan value when no employee matches. The
			// neighbour search then reuses the mail's own setting and type: type 1 is matched on
			// ReciveTypeID and all other types on SendMan, both against the current user. The
			// previous mail is the largest smaller ID and the next mail is the smallest larger ID;
			// for IDs 5, 8 and 12, mail 8 gives 5 and 12.
			strsql.Append(@"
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
				using (DbCommand infoCommand = base.DbInstance.GetSqlStringCommand(strsql.ToString()))
				{
					base.DbInstance.AddInParameter(infoCommand, "@ID", DbType.Int32, mailid);
					// Neighbours are limited to the current user's own mails, so browsing never
					// steps into another employee's rows.
					base.DbInstance.AddInParameter(infoCommand, "@EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
					base.DbInstance.AddOutParameter(infoCommand, "@MailPreID", DbType.Int32, 14);
					base.DbInstance.AddOutParameter(infoCommand, "@MailNextID", DbType.Int32, 14);
					// Output parameters are read only after the DataSet has been filled, since the
					// batch assigns them after the select.
					DataTable dt = base.DbInstance.ExecuteDataSet(infoCommand).Tables[0];
					object objMailPreID = base.DbInstance.GetParameterValue(infoCommand, "@MailPreID");
					// A neighbour that does not exist leaves its variable unassigned, which comes
					// back as DBNull and is mapped to 0. The first mail in a folder therefore
					// reports a previous ID of 0.
					mailPreID = objMailPreID != System.DBNull.Value ? Convert.ToInt32(objMailPreID) : 0;
					objMailPreID = base.DbInstance.GetParameterValue(infoCommand, "@MailNextID");
					mailNextID = objMailPreID != System.DBNull.Value ? Convert.ToInt32(objMailPreID) : 0;
					// If the ID does not exist, the table is empty rather than null, and both
					// neighbour IDs are 0 because @MailType is NULL and matches no rows.
					return dt;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 显示CO邮件
		/// </summary>
		/// <param name="mailid"></param>
		/// <param name="mailPreID"></param>
		/// <param name="mailNextID"></param>
		/// <returns></returns>
		public DataRow SelectOutCoMailInfo(int mailid, out int mailPreID, out int mailNextID)
		{
			// Loads one CO mail with its customer and contact names, and finds its neighbours
			// among the same customer's CO mails.
			StringBuilder sbCommand = new StringBuilder();

			// @InterunitTypeID is looked up first so the neighbour queries below can narrow to the
			// same customer; the LEFT JOINs keep the row even when the customer or contact is
			// gone.
			sbCommand.AppendLine(@"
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

			// Only CO rows of type 0 or 1 count as neighbours. A scalar subquery with no row
			// yields NULL, which becomes 0 below.
			sbCommand.AppendLine("SET @MailPreID = (SELECT TOP 1 ID FROM CRM_CoEmail WHERE ([MailType] = 0 OR [MailType] = 1) AND InterunitTypeID=@InterunitTypeID AND ID < @ID ORDER BY ID DESC) ");
			sbCommand.AppendLine("SET @MailNextID= (SELECT TOP 1 ID FROM CRM_CoEmail WHERE ([MailType] = 0 OR [MailType] = 1) AND InterunitTypeID=@InterunitTypeID AND ID > @ID ORDER BY ID ASC) ");
			try
			{
				using (DbCommand infoCommand = base.DbInstance.GetSqlStringCommand(sbCommand.ToString()))
				{
					// The output parameters are created with 0, but the batch always reassigns
					// them through SET, so 0 is never what comes back unchanged.
					base.DbInstance.AddInParameter(infoCommand, "@ID", DbType.Int32, mailid);
					base.DbInstance.AddOutParameter(infoCommand, "@MailPreID", DbType.Int32, 0);
					base.DbInstance.AddOutParameter(infoCommand, "@MailNextID", DbType.Int32, 0);
					DataTable dt = base.DbInstance.ExecuteDataSet(infoCommand).Tables[0];
					mailNextID = base.DbInstance.GetParameterValue(infoCommand, "@MailPreID") != DBNull.Value ? Convert.ToInt32(base.DbInstance.GetParameterValue(infoCommand, "@MailPreID")) : 0;
					mailPreID = base.DbInstance.GetParameterValue(infoCommand, "@MailNextID") != DBNull.Value ? Convert.ToInt32(base.DbInstance.GetParameterValue(infoCommand, "@MailNextID")) : 0;
					// Returns only the first row, or null when the ID matches nothing, so callers
					// must check for null.
					return dt.Rows.Count > 0 ? dt.Rows[0] : null;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 删除邮件，收件箱，已发邮件，草稿箱用
		/// </summary>
		/// <param name="mailType">MailType.Reveive,MailType.Draft,MailType.Send,其他的不支持删除</param>
		public void DeleteOutMail(MailType mailType, string EmployeeTypeID, int mailSettingID)
		{
			// Empties one whole folder for one employee and mail setting instead of deleting by
			// ID.
			StringBuilder strsql = new StringBuilder();
			// Only the sent folder has CO, receiver and CRM_Email dependents removed first, in the
			// same order as DeleteOutSideMail.
			if (mailType == MailType.Send)
			{
				strsql.Append("DELETE dbo.CRM_CoEmail From dbo.CRM_CoEmail a inner join  crm_ExPanmailBox b on a.MailID=b.ID where " +
					"b.mailType=@mailType and b.SendMan=@SendTypeID And b.MailSettingID=@MailSettingID;");
				strsql.Append("Delete CRM_EmailReceiver from CRM_EmailReceiver a inner join  (select a.Id from CRM_Email a inner " +
					"join crm_ExPanmailBox b on a.ExPanMailID=b.ID where b.mailType=@mailType and b.SendMan=@SendTypeID And b.MailSettingID=@MailSettingID) b on a.MailID=b.ID;");
				strsql.Append("DELETE dbo.CRM_Email From dbo.CRM_Email a inner join  crm_ExPanmailBox b on a.ExPanMailID=b.ID where " +
					"b.mailType=@mailType and b.SendMan=@SendTypeID And b.MailSettingID=@MailSettingID;");
			}
			// The owner column follows the folder: ReciveTypeID for the inbox and SendMan for any
			// other type. In both cases it is bound to the parameter named SendTypeID.
			strsql.Append("Delete From crm_ExPanmailBox where mailType=@mailType And " + (mailType == MailType.Reveive ? "ReciveTypeID" : "SendMan") + "=@SendTypeID And MailSettingID=@MailSettingID;");
			try
			{
				using (DbCommand deleteCommand = base.DbInstance.GetSqlStringCommand(strsql.ToString()))
				{
					base.DbInstance.AddInParameter(deleteCommand, "mailType", DbType.Int32, (int)mailType);
					// The same employee value serves as sender for the dependent deletes and as
					// owner for the final delete.
					base.DbInstance.AddInParameter(deleteCommand, "SendTypeID", DbType.String, EmployeeTypeID);
					base.DbInstance.AddInParameter(deleteCommand, "MailSettingID", DbType.Int32, mailSettingID);
					base.DbInstance.ExecuteNonQuery(deleteCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 查询是否有未读邮件
		/// </summary>
		/// <param name="employeeTypeID">用户typeid</param>
		/// <param name="mailSettingID">邮件设置ID</param>
		/// <returns>未读邮件数量</returns>
		public Int32 SelectNotRead(string employeeTypeID, int mailSettingID)
		{
			// Counts unread inbox rows for one receiver and mail setting; the result is the unread
			// count, not just a yes or no.
			string selectNotRead = "Select count(ID) From CRM_ExPanmailBox where IsRead=0 And ReciveTypeID=@reciveTypeID And MailSettingID=@mailSettingID";
			try
			{
				using (DbCommand selectNotReadCommand = base.DbInstance.GetSqlStringCommand(selectNotRead))
				{
					base.DbInstance.AddInParameter(selectNotReadCommand, "reciveTypeID", DbType.String, employeeTypeID);
					base.DbInstance.AddInParameter(selectNotReadCommand, "mailSettingID", DbType.Int32, mailSettingID);
					// COUNT always returns one row, so the result is 0 rather than null when
					// nothing is unread.
					return Convert.ToInt32(base.DbInstance.ExecuteScalar(selectNotReadCommand));
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 执行存储过程、收邮件用
		/// </summary>
		/// <param name="item"></param>
		/// <param name="attachPath"></param>
		/// <param name="attchVirPath"></param>
		public void InsertReciveTask(BehindTaskInfo item, string attachPath, string attchVirPath, int mailCountID)
		{
			try
			{
				// The actual receiving work lives in the stored procedure; this method only passes
				// the task type, the employee, the attachment paths and the count ID.
				using (DbCommand storedProcCommand = base.DbInstance.GetStoredProcCommand("spCRM_SaveGetMailTask"))
				{
					// The task's type is sent as the procedure's ExecuteAction value.
					base.DbInstance.AddInParameter(storedProcCommand, "@ExecuteAction", DbType.Int32, (int)item.TaskType);
					base.DbInstance.AddInParameter(storedProcCommand, "@EmployeeTypeID", DbType.String, item.CreatorTypeID);
					base.DbInstance.AddInParameter(storedProcCommand, "@AttachPath", DbType.String, attachPath);
					base.DbInstance.AddInParameter(storedProcCommand, "@AttachVirPath", DbType.String, attchVirPath);
					base.DbInstance.AddInParameter(storedProcCommand, "@MailCountID", DbType.Int32, mailCountID);
					base.DbInstance.ExecuteNonQuery(storedProcCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 更新已读
		/// </summary>
		/// <param name="id">邮件ID</param>
		public void UpdateIsRead(int id)
		{
			// Marking an already read or missing ID changes nothing and raises no error.
			string updateRead = "update crm_ExPanmailBox set isRead=1 where ID=@id";
			try
			{
				using (DbCommand updateReadCmd = base.DbInstance.GetSqlStringCommand(updateRead))
				{
					base.DbInstance.AddInParameter(updateReadCmd, "id", DbType.Int32, id);
					base.DbInstance.ExecuteNonQuery(updateReadCmd);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 批量发送草稿箱邮件
		/// </summary>
		/// <param name="ids">邮件ID集合</param>
		/// <param name="task">任务对象</param>
		public void UpdateDraftsSendMail(List<int> ids, BehindTaskInfo task)
		{
			// A new background task is inserted for each draft, and its returned ID is written
			// into that draft's update statement, so every mail gets its own task.
			BehindTaskDAL behindtaskDal = new BehindTaskDAL();
			string UpdateMailBoxMsg = string.Empty;
			// The task inserts happen before the try block, so an exception from InsertTask is not
			// logged or wrapped here, and tasks created before it stay in place.
			foreach (int id in ids)
			{
				// Builds one UPDATE per ID into a single batch. With ids [3,7] and new tasks 20
				// and 21, the text is "update ... TaskID=20 where ID=3;update ... TaskID=21 where
				// ID=7;". An empty list leaves the command text empty.
				UpdateMailBoxMsg += "update  CRM_ExPanMailBox set MailType=@MailType , TaskID=" + behindtaskDal.InsertTask(task) + " where ID=" + id + ";";
			}
			try
			{
				using (DbCommand updateMailBoxCommand = base.DbInstance.GetSqlStringCommand(UpdateMailBoxMsg))
				{
					// All drafts in the batch move to ReadyToSend together, since they share the
					// one @MailType parameter.
					base.DbInstance.AddInParameter(updateMailBoxCommand, "MailType", DbType.Int32, MailType.ReadyToSend);
					base.DbInstance.ExecuteNonQuery(updateMailBoxCommand);

				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 返回客户Co邮件
		/// </summary>
		/// <param name="interunittypeid"></param>
		/// <returns></returns>
		public DataTable SelectCoMail(string interunittypeid)
		{
			try
			{
				// Lists a customer's CO mails of type 0 or 1, newest first. The contact name
				// becomes '' when no contact matches, and EmployeeTypeID comes from the employee
				// who sent the linked mailbox row, so it is NULL when that row or employee is
				// missing.
				string sql = @"SELECT  a.* ,
                                                    ISNULL(b.name, '') AS linkman,d.TypeId As EmployeeTypeID 
                                            FROM    CRM_CoEmail a
                                                    LEFT JOIN CRM_LinkMan b ON a.LinkManTypeID = b.TypeId
                                                    Left Join CRM_ExPanMailBox c on c.Id = a.mailId 
                                                    Left Join CRM_Employee d on d.TypeId = c.sendman
                                            WHERE a.InterunitTypeID=@InterunitTypeID AND (a.MailType=0 OR a.MailType=1)
                                            ORDER BY a.SendDate DESC ";
				using (DbCommand selectCoMailCmd = base.DbInstance.GetSqlStringCommand(sql))
				{
					base.DbInstance.AddInParameter(selectCoMailCmd, "InterunitTypeID", DbType.String, interunittypeid);
					// Returns the table itself; an unknown customer gives an empty table, not
					// null.
					return base.DbInstance.ExecuteDataSet(selectCoMailCmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 删除Co邮件
		/// </summary>
		/// <param name="coid"></param>
		public void DeleteCoMail(int coid)
		{
			try
			{
				// ExecuteDataSet runs a plain DELETE here; the int ID is formatted as digits only,
				// and no rows are returned.
				base.DbInstance.ExecuteDataSet(CommandType.Text,
						string.Format("delete from CRM_CoEmail where ID={0}", coid));
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 删除Co邮件
		/// </summary>
		/// <param name="MailID"></param>
		public void DeleteCoMailByMailID(int MailID)
		{
			try
			{
				// Removes every CO copy made from one mailbox row, whatever customer or contact it
				// went to.
				base.DbInstance.ExecuteDataSet(CommandType.Text,
						string.Format("delete from CRM_CoEmail where MailID={0}", MailID));
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 检验是否已发送
		/// </summary>
		/// <param name="mailid"></param>
		/// <returns></returns>
		public int SelectCoOutMailIDList(int mailid)
		{
			try
			{
				// Finds any CO copy of the given mailbox row, to tell whether it has been sent on
				// to customers.
				using (DbCommand selectCommand = base.DbInstance.GetSqlStringCommand(
					@"SELECT ID FROM dbo.CRM_CoEmail WHERE MailID=@MailID"))
				{
					base.DbInstance.AddInParameter(selectCommand, "MailID", DbType.Int32, mailid);
					// ExecuteScalar returns null when no copy exists, and Convert.ToInt32 turns
					// that into 0. With several copies, the first row's ID is returned.
					return Convert.ToInt32(base.DbInstance.ExecuteScalar(selectCommand));
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 查询客户邮件
		/// </summary>
		/// <param name="lst"></param>
		/// <returns></returns>
		public DataTable SelectInterunitMail(List<InterunitInfo> lst)
		{
			try
			{
				// Builds a quoted IN list, for example TypeIDs A1 and O'B become 'A1','O''B'; the
				// trailing comma is trimmed before formatting.
				string str = "";
				// An empty list returns null rather than an empty table, so callers must check for
				// null before reading rows.
				if (lst.Count > 0)
				{
					foreach (InterunitInfo info in lst)
					{
						str += "'" + EscapeSqlText(info.TypeID) + "',";
					}
					// Returns every customer column for the listed IDs; IDs that do not exist are
					// simply absent from the table.
					return base.DbInstance.ExecuteDataSet(CommandType.Text,
						string.Format("select * from crm_interunit where TypeID in({0})", str.TrimEnd(','))).Tables[0];
				}
				else
				{
					return null;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 查询相关客户邮件
		/// </summary>
		/// <param name="lst"></param>
		/// <returns></returns>
		public DataTable SelectLinkManMail(List<LinkManInfo> lst)
		{
			try
			{
				string str = "";
				if (lst.Count > 0)
				{
					foreach (LinkManInfo info in lst)
					{
						// The same quoting as SelectInterunitMail, applied to contact TypeIDs.
						str += "'" + EscapeSqlText(info.TypeID) + "',";
					}
					// Only the customer link, name, ID and both email columns are selected, which
					// is all a caller needs to address a contact.
					return base.DbInstance.ExecuteDataSet(CommandType.Text,
						string.Format(@"Select InterunitTypeID,Name,TypeID,OfficeEMail,PersonEMail from CRM_LinkMan where TypeID in({0})"
						, str.TrimEnd(','))).Tables[0];
				}
				else
				{
					// As with customers, an empty input returns null, not an empty table.
					return null;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 根据mailid查询co邮件的相关客户
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public IDataReader SelectCoLinkManList(int Id)
		{
			try
			{
				// Returns an open reader rather than a table; the caller owns it and must close it
				// to release the underlying connection. The INNER JOIN drops CO rows whose contact
				// no longer exists.
				return base.DbInstance.ExecuteReader(CommandType.Text, string.Format(@"SELECT LinkManTypeID,ReciveMan,b.Name FROM dbo.CRM_CoEmail AS a 
                INNER JOIN dbo.CRM_LinkMan AS b ON a.LinkManTypeID=b.TypeID 
                WHERE a.MailID={0}", Id));
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 根据mailid查询co邮件的相关客户
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public IDataReader SelectCoInterunitList(int Id)
		{
			try
			{
				// Keeps only CO rows with no contact, where LinkManTypeID is NULL or '', so these
				// are copies sent to the customer itself. As above, the caller must close the
				// returned reader.
				return base.DbInstance.ExecuteReader(CommandType.Text, string.Format(@"SELECT InterunitTypeID,ReciveMan,b.Name FROM dbo.CRM_CoEmail AS a 
                                                    INNER JOIN dbo.CRM_Interunit AS b ON a.InterunitTypeID=b.TypeID 
                                                    WHERE a.MailID={0} AND ISNULL(a.LinkManTypeID,'')=''", Id));
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		/// <summary>
		/// 添加co客户邮件
		/// </summary>
		/// <param name="item"></param>
		/// <param name="mailID"></param>
		/// <param name="receiverId"></param>
		/// <param name="mailaddress"></param>
		/// <param name="receivertype"></param>
		/// <returns></returns>
		public int InsertCoMail(OutsideMailInfo item, int mailID, string receiverId, string mailaddress, CrmBizObjectType receivertype)
		{
			try
			{
				// The {0} slot takes either a VALUES clause or a SELECT, so one INSERT text serves
				// both kinds of receiver; @@IDENTITY is copied into the output parameter in the
				// same batch.
				string insertSql = @"insert into CRM_CoEmail(InterunitTypeID,LinkManTypeID,Subject,Content,SendDate,SendMan,ReciveMan,AttachFilePath,MailType,MailSize,ContentLen,MailSettingID,mailID) {0} SET @OutPutMailID=@@IDENTITY;";
				// A customer receiver is stored with a NULL contact. A contact receiver is
				// inserted by selecting from CRM_LinkMan, so InterunitTypeID is filled with the
				// contact's own customer.
				if (receivertype == CrmBizObjectType.Interunit)
				{
					insertSql = string.Format(insertSql, "Values(@receiverId,NULL,@chvSubject,@chvContent,getdate(),@chvSender,@email,@chvAttachFilePath,@mailType,@chvMailSize,@ContentLen,@chvMailSettingID,@mailID);");
				}
				else
				{
					// If no CRM_LinkMan row has this TypeID, the SELECT yields nothing and no CO
					// row is inserted.
					insertSql = string.Format(insertSql, @"SELECT InterunitTypeID,@receiverId,@chvSubject,@chvContent,getdate(),@chvSender,@email,@chvAttachFilePath,@mailType,@chvMailSize,@ContentLen,@chvMailSettingID,@mailID FROM dbo.CRM_LinkMan  WHERE TypeID=@receiverId;");
				}
				using (DbCommand InsertCoEmailCmd = base.DbInstance.GetSqlStringCommand(insertSql))
				{
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@receiverId", DbType.String, receiverId);
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@chvSubject", DbType.String, item.Subject);
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@chvContent", DbType.String, item.Content);
					// The sender is stored by display name, not by type ID, and the send date
					// comes from the database clock through getdate().
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@chvSender", DbType.String, item.SenderName);
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@email", DbType.String, mailaddress);
					// The mail's virtual directory is stored in AttachFilePath for the CO copy.
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@chvAttachFilePath", DbType.String, item.VirDir);
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@chvMailSize", DbType.Int32, item.MailSize);
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@ContentLen", DbType.Int32, item.ContentLen);
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@chvMailSettingID", DbType.Int32, item.MailSettingID);
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@mailID", DbType.Int32, mailID);
					base.DbInstance.AddInParameter(InsertCoEmailCmd, "@mailType", DbType.Int32, item.MailType);
					base.DbInstance.AddOutParameter(InsertCoEmailCmd, "@OutPutMailID", DbType.Int32, 0);
					base.DbInstance.ExecuteNonQuery(InsertCoEmailCmd);

					// Returns the identity of the inserted CO row, which is the ID that
					// selectCoFile and DeleteCoMail take.
					return Convert.ToInt32(base.DbInstance.GetParameterValue(InsertCoEmailCmd, "@OutPutMailID"));
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}

		public DataTable selectCoFile(int id)
		{
			try
			{
				// Matches uploaded files whose owner type is the CO mail, as given by
				// CrmBizObjectTypeDBMap, and whose owner ID is the CO row ID.
				string sql = @"select * from CRM_uploadfile  where coobjectTypeId=@id and coObject ='" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.MailCo) + "'";
				using (DbCommand selectCoFileCmd = base.DbInstance.GetSqlStringCommand(sql))
				{
					// The ID is bound as text, because coobjectTypeId is compared as a string
					// here; for example CO row 42 matches '42'.
					base.DbInstance.AddInParameter(selectCoFileCmd, "@id", DbType.String, id.ToString());
					// A CO mail without attachments gives an empty table, not null.
					return base.DbInstance.ExecuteDataSet(selectCoFileCmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e1)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e1));
				throw new ProgramException(e1.Message, null);
			}
			catch (Exception e2)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e2));
				throw new ProgramException(e2.Message, null);
			}
		}
	}
}
