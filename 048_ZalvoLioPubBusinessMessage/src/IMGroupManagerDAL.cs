/*
 * Each method builds a stored-procedure command on the inherited DbInstance, binds its inputs,
 * runs it, and reads either an output parameter or a result set. Quit and dismiss share one
 * procedure and differ only in the QuitWay value, 1 or 2. Every method has the same two catch
 * blocks: it logs the full exception with a data-access or unknown-error prefix, then throws a
 * ProgramException carrying only the message. IMGroupManager catches that exception and turns it
 * into false or a BusinessException.
 */
using System;
using System.Collections.Generic;

using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;


namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// 即时通通群聊管理DAL类
    /// </summary>
    public class IMGroupManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 创建群
        /// </summary>
        /// <param name="crmGroupInfo"></param>
        public string CreateIMGroup(CrmImGroupInfo crmGroupInfo)
        {
            try
            {
                // Output parameters are read inside this using block, after execution and before
                // the command is disposed.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGroupCreate"))
                {
                    DbInstance.AddInParameter(dbCommand, "Chatid", DbType.String, crmGroupInfo.Chatid);
                    DbInstance.AddInParameter(dbCommand, "Name", DbType.String, crmGroupInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "OwnerTypeID", DbType.String, crmGroupInfo.OwnerTypeID);
                    // The member list comes from AddMemberTypeIds and is bound under the parameter
                    // name MemberTypeIds.
                    DbInstance.AddInParameter(dbCommand, "MemberTypeIds", DbType.String, crmGroupInfo.AddMemberTypeIds);
                    DbInstance.AddInParameter(dbCommand, "CreateTime", DbType.DateTime, crmGroupInfo.CreateTime);
                    // A 4-byte integer output receives the new group id once the procedure has
                    // run.
                    DbInstance.AddOutParameter(dbCommand, "@New_Groupid", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // ToString turns the id into text, so 17 becomes "17". A null database value
                    // becomes an empty string, which the manager reads as failure.
                    return DbInstance.GetParameterValue(dbCommand, "@New_Groupid").ToString();
                }
            }
            catch (DbException e)
            {
                // The log keeps the full exception text, while the rethrown ProgramException keeps
                // only its message.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Any other error is wrapped the same way, including a NullReferenceException from
                // a null crmGroupInfo at the first parameter.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 修改群
        /// </summary>
        /// <param name="crmGroupInfo"></param>
        public string UpdateIMGroup(CrmImGroupInfo crmGroupInfo)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGroupUpdate"))
                {
                    DbInstance.AddInParameter(dbCommand, "Chatid", DbType.String, crmGroupInfo.Chatid);
                    DbInstance.AddInParameter(dbCommand, "Name", DbType.String, crmGroupInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "OwnerTypeID", DbType.String, crmGroupInfo.OwnerTypeID);
                    // Added and removed member lists are bound together, so a single update call
                    // can carry both kinds of change.
                    DbInstance.AddInParameter(dbCommand, "AddMemberTypeIds", DbType.String, crmGroupInfo.AddMemberTypeIds);
                    DbInstance.AddInParameter(dbCommand, "DelMemberTypeIds", DbType.String, crmGroupInfo.DelMemberTypeIds);
                    DbInstance.AddInParameter(dbCommand, "ModifyTime", DbType.DateTime, crmGroupInfo.ModifyTime);

                    // The output id decides success in the same way as in CreateIMGroup.
                    DbInstance.AddOutParameter(dbCommand, "@Update_Groupid", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    return DbInstance.GetParameterValue(dbCommand, "@Update_Groupid").ToString();
                }
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 退群
        /// </summary>
        /// <param name="chatId"></param>
        /// <param name="typeId"></param>
        public string QuitIMGroup(string chatId, string typeId)
        {
            try
            {
                //QuitWay：1.退群
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGroupQuitOrDismiss"))
                {
                    DbInstance.AddInParameter(dbCommand, "Chatid", DbType.String, chatId);
                    DbInstance.AddInParameter(dbCommand, "typeId", DbType.String, typeId);
                    // QuitWay 1 selects leaving the group for the member given by typeId.
                    DbInstance.AddInParameter(dbCommand, "QuitWay", DbType.Int32, 1);
                    DbInstance.AddOutParameter(dbCommand, "@QuitOrDismiss_Groupid", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    return DbInstance.GetParameterValue(dbCommand, "@QuitOrDismiss_Groupid").ToString();
                }
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 解散群
        /// </summary>
        /// <param name="chatId"></param>
        public string DismissIMGroup(string chatId)
        {
            try
            {
                //QuitWay：2.解散群
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGroupQuitOrDismiss"))
                {
                    DbInstance.AddInParameter(dbCommand, "Chatid", DbType.String, chatId);
                    DbInstance.AddInParameter(dbCommand, "typeId", DbType.String, "");
                    // QuitWay 2 selects dismissal, with typeId bound as an empty string; this
                    // value is the only input that tells this call apart from QuitIMGroup.
                    DbInstance.AddInParameter(dbCommand, "QuitWay", DbType.Int32, 2);
                    DbInstance.AddOutParameter(dbCommand, "@QuitOrDismiss_Groupid", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    return DbInstance.GetParameterValue(dbCommand, "@QuitOrDismiss_Groupid").ToString();
                }
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 检查当前用户是否管理员
        /// </summary>
        /// <param name="chatId"></param>
        /// <param name="typeId"></param>
        public bool IsGroupAdmin(string chatId, string typeId)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGroupIsAdmin"))
                {
                    DbInstance.AddInParameter(dbCommand, "Chatid", DbType.String, chatId);
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, typeId);
                    
                    DbInstance.AddOutParameter(dbCommand, "@IsAdmin", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The output goes through ToString and int.Parse, so 1 gives true and 0 gives
                    // false. A null output becomes an empty string, int.Parse then throws
                    // FormatException, the general catch wraps it, and the manager reports false.
                    int IsAdmin = int.Parse(DbInstance.GetParameterValue(dbCommand, "@IsAdmin").ToString());
                    return IsAdmin != 0;
                }
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查找群Admin
        /// </summary>
        /// <returns></returns>
        public string GetGroupAdmin(string chatId)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGetGroupAdmin"))
                {
                    DbInstance.AddInParameter(dbCommand, "Chatid", DbType.String, chatId);
                    // The admin id comes back as a string output of size 40.
                    DbInstance.AddOutParameter(dbCommand, "@AdminTypeId", DbType.String, 40);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    // A null output is returned as an empty string, not as null.
                    return DbInstance.GetParameterValue(dbCommand, "@AdminTypeId").ToString();
                }
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取群成员
        /// </summary>
        /// <param name="chatId">群ID</param>
        /// <returns></returns>
        public List<string> GetGroupMemberTypeIdList(string chatId)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGroupMemberTypeIdList"))
                {
                    DbInstance.AddInParameter(dbCommand, "Chatid", DbType.String, chatId);

                    DataSet dsResult = DbInstance.ExecuteDataSet(dbCommand);
                    // Only the first result table is read. If the procedure returns no table at
                    // all, the method returns null instead of an empty list.
                    if (dsResult.Tables.Count > 0)
                    {
                        DataTable dtResult = dsResult.Tables[0];
                        List<string> TypeIdList = new List<string>();
                        foreach (DataRow row in dtResult.Rows)
                        {
                            // Each row contributes its TypeId column as text, in the order the
                            // procedure returns the rows.
                            TypeIdList.Add(row["TypeId"].ToString());
                        }
                        return TypeIdList;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据ChatId取群组详细
        /// </summary>
        /// <param name="chatId"></param>
        /// <returns></returns>
        public DataSet GetCurrentGroupInfoDR(string chatId)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGroupGetGroupInfo"))
                {
                    DbInstance.AddInParameter(dbCommand, "Chatid", DbType.String, chatId);
                    // ExecuteDataSet fills a disconnected DataSet, so it stays usable after the
                    // command is disposed.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 取得当前用户群聊组
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public DataTable GetGroupListInfoDAL(string TypeId)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ImGroupGetGroupList"))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, TypeId);
                    
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    // If the procedure returns no table, the result is null.
                    if (ds.Tables.Count > 0)
                    {
                        return ds.Tables[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
