/*
 * Stores per-employee-type display settings for work items in the CRM_MyTaskWorkDetailSettings
 * table, scoped by the current user's TypeID. IsInit checks whether a complete set of rows exists
 * and deletes an incomplete set. InitSetting then seeds one visible row per item in
 * UILang.ActionManage.WorkCollectSetting_Items, and SaveSetting replaces the rows for the work
 * types named in caller XML. SelectItems and SelectCanViewItems read the rows back in SortOrder,
 * the second keeping only visible ones. Every method logs database and unexpected errors and
 * rewraps them as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;


using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;


namespace ZalvoLio.DAL
{
	/// <summary>
	/// Relies on the base class for DbInstance, CurrentUserInfo and Logger, which every method uses
	/// to run SQL, scope rows and record errors.
	/// </summary>
	public class WorkCollectSettingManageDAL:CrmDalBase
	{


        /// <summary>
        /// 初始化设置
        /// </summary>
        public void InitSetting()
        {
            try
            {
                // Builds the attribute-centric XML that OPENXML reads below, one Item element per
                // configured work type.
                StringBuilder xml =new StringBuilder(512);
                xml.Append("<Root>");
                // SortOrder follows enumeration order starting at 1, so three configured items get
                // SortOrder 1, 2 and 3.
                int i = 1;
                foreach (KeyValuePair<string, string> item in UILang.ActionManage.WorkCollectSetting_Items)
                {
                    xml.AppendFormat("<Item WorkType=\"{0}\" SortOrder=\"{1}\"/>", item.Key, i);
                    i++;
                }
                xml.Append("</Root>");

                // Inserts every Item as a visible row (IsShow = 1) without deleting first, so rows
                // already present for this employee type are left in place; IsInit clears an
                // incomplete set before it reports false.
                string sqlStr = @"DECLARE @XMLHandler INT;
                                EXEC sp_XML_PREPAREDOCUMENT @XMLHandler OUTPUT,@itemXML;

                                INSERT INTO dbo.CRM_MyTaskWorkDetailSettings
                                        ( EmployeeTypeID ,
                                          DataType ,
                                          IsShow ,
                                          SortOrder
                                        )
                                SELECT @EmployeeTypeID,WorkType,1,SortOrder 
                                FROM OPENXML(@XMLHandler,'/Root/Item',1) WITH(WorkType VARCHAR(50),SortOrder INT);
                                EXEC sp_XML_REMOVEDOCUMENT @XMLHandler;";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@itemXML", DbType.String, xml.ToString());
                    // The employee type is passed as a string and is the only key that separates
                    // one type's settings from another's.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through unchanged; other failures below are logged with a
                // localized prefix and rethrown as ProgramException carrying only the message and
                // code -1.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors get the data-access prefix, so the log can tell them from other
                // failures.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="settingXML"></param>
        public void SaveSetting(string settingXML)
        {
            try
            {
                // Deletes and reinserts only the work types listed in the XML, so types not
                // mentioned keep their existing rows; flag 1 makes OPENXML read WorkType, IsShow
                // and SortOrder as attributes of /Root/Setting elements.
                string sqlStr = @"DECLARE @XMLHandler INT ;
                                EXEC sp_XML_PREPAREDOCUMENT @XMLHandler OUTPUT, @settingXML ;
                                DELETE  dbo.CRM_MyTaskWorkDetailSettings
                                WHERE   EmployeeTypeID = @EmployeeTypeID And DataType in(select WorkType from OPENXML(@XMLHandler,'/Root/Setting',1) WITH(WorkType VARCHAR(50)))
                                INSERT  INTO dbo.CRM_MyTaskWorkDetailSettings
                                        ( EmployeeTypeID ,
                                          DataType ,
                                          IsShow ,
                                          SortOrder
                                        )
                                        SELECT  @EmployeeTypeID ,
                                                WorkType ,
                                                IsShow ,
                                                SortOrder
                                        FROM    OPENXML(@XMLHandler,'/Root/Setting',1) 
                                WITH(WorkType VARCHAR(50),IsShow INT,SortOrder INT)
                                EXEC sp_XML_REMOVEDOCUMENT @XMLHandler ;";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // The caller's XML is sent as given; its shape must match the /Root/Setting
                    // path or no rows are deleted or inserted.
                    DbInstance.AddInParameter(dbCommand, "@settingXML", DbType.String, settingXML);
                    // Uses the same employee-type scope as the other methods, so a save only
                    // touches the current user's type.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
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
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 是否初始化设置
        /// </summary>
        /// <returns></returns>
        public bool IsInit()
        {
            try
            {
                // The expected row count is the number of configured items, which InitSetting
                // inserts one row each for.
                int allCount = UILang.ActionManage.WorkCollectSetting_Items.Count();


                // Returns 0 when the type has at least allCount rows and -1 otherwise; with
                // allCount 5, three rows are deleted and -1 returned, zero rows return -1 with no
                // delete, and seven rows return 0.
                string sqlStr = @"
                            declare @count int
                            declare @errorCode int
                            set @errorCode=0
                            SELECT @count=count(1) FROM CRM_MyTaskWorkDetailSettings WHERE EmployeeTypeID=@EmployeeTypeID
                            if @count=0
                                set @errorCode=-1
                            else if @count<@allCount
                            begin
                                delete from CRM_MyTaskWorkDetailSettings WHERE EmployeeTypeID=@EmployeeTypeID
                                set @errorCode=-1
                            end
                        
                            select @errorCode
                            ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // Passing allCount from code keeps the completeness check tied to the current
                    // item list rather than a fixed number.
                    DbInstance.AddInParameter(dbCommand, "@allCount", DbType.Int32, allCount);

                    // Only a scalar of 0 counts as initialized, so a false result means the type
                    // now has no rows and can be seeded again.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand)) == 0;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 查找可以显示的项目
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCanViewItems()
        {
            try
            {
                // Filters to rows with IsShow = 1 and sorts by SortOrder, giving the visible items
                // in display order.
                string sqlStr = @"SELECT EmployeeTypeID,DataType,IsShow,SortOrder FROM CRM_MyTaskWorkDetailSettings WHERE EmployeeTypeID=@EmployeeTypeID AND IsShow=1
                                ORDER BY SortOrder ASC";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The query returns one result set, so the first table holds all rows.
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
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 查找全部项目和设置
        /// </summary>
        /// <returns></returns>
        public DataTable SelectItems()
        {
            try
            {
                // Same query without the IsShow filter, so hidden items are included for editing
                // in SortOrder.
                string sqlStr = @"SELECT EmployeeTypeID,DataType,IsShow,SortOrder FROM CRM_MyTaskWorkDetailSettings WHERE EmployeeTypeID=@EmployeeTypeID
                                ORDER BY SortOrder ASC";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The result is empty rather than null when the employee type has no rows yet.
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
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
