/*
 * Data access for voice-file transcoding tasks and uploaded file records, through the Enterprise
 * Library database object of CrmDalBase. Tasks are queued through a stored procedure that returns
 * the new id in an output parameter. Finished tasks are listed and deleted by id, and failed ones
 * are removed in bulk. InsertAnnexList builds one parameterized SQL batch that inserts several
 * file rows and returns their new identity values. Every method logs database and other errors
 * with a category prefix and rethrows them as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.AudioFormatTransfer;

namespace ZalvoLio.PubBusiness.Message
{
    public class VoiceFileTaskManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 语音文件格式转码申请入队
        /// </summary>
        /// <param name="fileMsgInfo">文件消息</param>
        /// <param name="crmImMessageInfo">im消息</param>
        /// <param name="ReceiverIds">接收方id</param>
        public string InsertVoiceFileBTInfo(CrmImFileMsgInfo fileMsgInfo, string crmImMessageInfo, List<string> ReceiverIds, CrmBizObjectType CoObject, string CoObjectTypeID)
        {
            try
            {
                // Joins the receiver ids with '|', so a, b, c gives a|b|c; a null or empty list
                // gives an empty string.
                string receiverIdsStr = "";
                if (ReceiverIds != null)
                {
                    for (int i = 0; i < ReceiverIds.Count; i++)
                    {
                        if (i != ReceiverIds.Count - 1)
                        {
                            receiverIdsStr += (ReceiverIds[i] + "|");
                        }
                        else
                        {
                            receiverIdsStr += ReceiverIds[i];
                        }
                    }
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ImVoiceFileTask_Insert"))
                {
                    DbInstance.AddInParameter(cmd, "MediaId", DbType.String, fileMsgInfo.MediaId);
                    DbInstance.AddInParameter(cmd, "SouceFilepath", DbType.String, fileMsgInfo.FileAddressUrl);
                    DbInstance.AddInParameter(cmd, "ReceiverIds", DbType.String, receiverIdsStr);
                    DbInstance.AddInParameter(cmd, "CrmImMessageXmlInfo", DbType.String, crmImMessageInfo);
                    // New tasks always start in the waiting state.
                    DbInstance.AddInParameter(cmd, "TranferState", DbType.Int32, AudioFormatTransferStatus.TransferWaiting);
                    // The enum name is stored, not its numeric value.
                    DbInstance.AddInParameter(cmd, "CoObject", DbType.String, CoObject.ToString());
                    DbInstance.AddInParameter(cmd, "CoObjectTypeID", DbType.String, CoObjectTypeID);
                    // Output parameter for the id the procedure gives the new task, read back
                    // after execution.
                    DbInstance.AddOutParameter(cmd, "@VoiceFileTaskId", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    // If the procedure leaves the output as DBNull, ToString yields an empty
                    // string, which the manager treats as failure.
                    return DbInstance.GetParameterValue(cmd, "@VoiceFileTaskId").ToString();
                }
            }
            catch (DbException e)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取转码完成文件列表
        /// </summary>
        public DataTable GetTransferOKVoiceFile()
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ImGetTransferOKVoiceFile"))
                {
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // Only the first result set is returned, or null when the procedure returns
                    // none.
                    if (ds.Tables.Count > 0)
                        return ds.Tables[0];
                    return null;
                }
            }
            catch (DbException e)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除转码错误的文件
        /// </summary>
        public void DelTransferErrorVoiceFile()
        {
            try
            {
                // Takes no parameters; the procedure alone decides which rows count as failed.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ImDelTransferErrorVoiceFile"))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (DbException e)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 转码完成删除转码任务
        /// </summary>
        public void DelTransferOKVoiceFile(int? Id)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ImDelTransferOKVoiceFile"))
                {
                    // The Id is passed as given, including null.
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, Id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (DbException e)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable InsertAnnexList(List<AnnexInfo> list)
        {
            try
            {
                //插入数据库
                if (list != null && list.Count > 0)
                {
                    // The batch begins with a table variable that collects each new identity, so
                    // all IDs come back in one result set.
                    StringBuilder sbSql = new StringBuilder(512);

                    //增加一个语法：declare @tmp table(ID int);，功能：定义表变量。
                    sbSql.Append("declare @tmp table(ID int);");
                    //拼接sql
                    for (int i = 0; i < list.Count; i++)
                    {
                        sbSql.Append(@"INSERT INTO CRM_UploadFile(CreateDate,CreatorTypeID,CoObject,FileName,ContentType,Size,FilePath,Flag,CoObjectTypeID,PreviewStatus)VALUES(");
                        // Parameter names carry the item index, so item 0 uses @CreateDate0 and
                        // item 1 uses @CreateDate1, keeping each row's values apart within one
                        // command.
                        sbSql.AppendFormat(@"@CreateDate{0},@CreatorTypeID{0},@CoObject{0},@FileName{0},@ContentType{0},@Size{0},@FilePath{0},@Flag{0},@CoObjectTypeID{0},@PreviewStatus{0});", i);
                        //把自动插入的id号放入@tmp表中。
                        sbSql.Append("insert into @tmp (ID) select @@IDENTITY;");
                    }
                    //查询@tmp中的id结果集。
                    sbSql.Append("select ID from @tmp;");

                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sbSql.ToString()))
                    {
                        //命令参数赋值
                        for (int i = 0; i < list.Count; i++)
                        {
                            // This loop must use the same indices as the SQL loop above; string
                            // values pass through ReplaceSqlInjectChar before they are bound.
                            DbInstance.AddInParameter(cmd, string.Format("CreateDate{0}", i), DbType.DateTime, list[i].UploadTime);
                            DbInstance.AddInParameter(cmd, string.Format("CreatorTypeID{0}", i), DbType.String, list[i].CreatorTypeID.ReplaceSqlInjectChar());
                            DbInstance.AddInParameter(cmd, string.Format("CoObject{0}", i), DbType.String, CrmBizObjectTypeDBMap.ToDBString(list[i].CoObject));
                            DbInstance.AddInParameter(cmd, string.Format("FileName{0}", i), DbType.String, list[i].FileName.ReplaceSqlInjectChar());
                            DbInstance.AddInParameter(cmd, string.Format("ContentType{0}", i), DbType.String, list[i].ExtName.ReplaceSqlInjectChar());
                            DbInstance.AddInParameter(cmd, string.Format("Size{0}", i), DbType.Int32, list[i].FileSize);
                            DbInstance.AddInParameter(cmd, string.Format("FilePath{0}", i), DbType.String, list[i].FilePath.ReplaceSqlInjectChar());
                            // Every inserted row gets Flag 1.
                            DbInstance.AddInParameter(cmd, string.Format("Flag{0}", i), DbType.Int32, 1);
                            DbInstance.AddInParameter(cmd, string.Format("CoObjectTypeID{0}", i), DbType.String, list[i].CoObjectTypeID.ReplaceSqlInjectChar());
                            DbInstance.AddInParameter(cmd, string.Format("PreviewStatus{0}", i), DbType.Int32, (int)list[i].PreviewStatus);
                        }
                        DataSet ds = DbInstance.ExecuteDataSet(cmd);
                        // Holds one row per inserted item, each with its new ID.
                        return ds.Tables[0];
                    }
                }
                else
                {
                    // Reached for a null or empty list, which returns null without touching the
                    // database.
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown unchanged; only database and unexpected errors
                // are logged and wrapped.
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
