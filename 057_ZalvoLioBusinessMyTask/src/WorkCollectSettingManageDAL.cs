/*
 * Keeps per-role work summary settings in CRM_MyTaskWorkDetailSettings, one row per role and data
 * type, each holding a visibility flag and a sort order. IsInit reports whether a role has at
 * least as many rows as the resource item dictionary, and deletes a partial set so it can be
 * reseeded. InitSetting then seeds every dictionary item as visible in dictionary order.
 * SaveSetting replaces the rows for the item types named in a submitted XML document, and two
 * queries read a role's rows ordered by SortOrder. Both XML methods parse their input with SQL
 * Server's sp_xml_preparedocument and OPENXML, then release the handle.
 */
using System;
using System.Data;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data.Common;
using System.Configuration;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data; 
namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 工作汇总设置管理数据访问
    /// </summary>
    public class WorkCollectSettingManageDAL : CrmDalBase
    {
        /// <summary>
        /// 根据角色，初始化工作汇总设置项
        /// </summary>
        /// <param name="usertypeid"></param>
        public void InitSetting(string usertypeid)
        {
            // Builds a document such as <Root><Item WorkType="Schedule" SortOrder="1"/><Item
            // WorkType="mytask" SortOrder="2"/></Root>. Sort orders count from 1 in the
            // dictionary's enumeration order.
            try
            {
                StringBuilder strItemXMl = new StringBuilder(512);
                strItemXMl.Append("<Root>");
                int i = 1;
                foreach (KeyValuePair<string, string> item in UILang.ActionManage.WorkCollectSetting_Items)
                {
                    strItemXMl.AppendFormat("<Item WorkType=\"{0}\" SortOrder=\"{1}\"/>", item.Key, i);
                    i++;
                }
                strItemXMl.Append("</Root>");
                // OPENXML flag 1 maps attributes to the WITH columns, and each item is inserted
                // with IsShow = 1. No existing rows are removed here; the manager calls this only
                // after IsInit returns false, by which point the role has no rows left.
                // sp_xml_removedocument frees the parsed document once the insert is done.
                string sql = @"DECLARE @XMLHandler INT;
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
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcmd, "@itemXML", DbType.String, strItemXMl.ToString());
                    DbInstance.AddInParameter(dbcmd, "@EmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.ExecuteNonQuery(dbcmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="usertypeid">角色ID</param>
        /// <param name="settingXML">设置XML</param>
        public void SaveSetting(string usertypeid, string settingXML)
        {
            try
            {

                // Expects <Root><Setting WorkType=".." IsShow=".." SortOrder=".."/></Root>. Rows
                // of the listed work types are deleted and reinserted from the XML, while rows for
                // types not listed stay unchanged.
                string sql = @"DECLARE @XMLHandler INT ;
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
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcmd, "@settingXML", DbType.String, settingXML);
                    DbInstance.AddInParameter(dbcmd, "@EmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.ExecuteNonQuery(dbcmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 判断角色是否已经有设置
        /// </summary>
        /// <param name="usertypeid">角色ID</param>
        /// <returns>true/false</returns>
        public bool IsInit(string usertypeid)
        {
            try
            {
                // The expected count is the number of items in the resource dictionary, used as
                // the threshold for a complete set.
                int allCount = UILang.ActionManage.WorkCollectSetting_Items.Count();
                // Zero rows yields -1. Fewer rows than expected deletes all of the role's rows and
                // also yields -1, and any other count, including more than expected, yields 0. For
                // example, with 12 items and 10 stored rows, the 10 are deleted and false is
                // returned, so the caller reseeds all 12.
                string sql = @"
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
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcmd, "@EmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbcmd, "@allCount", DbType.Int32, allCount);
                    // True only when the batch selected 0, meaning the role's set is complete.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbcmd)) == 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询可以查看的项
        /// </summary>
        /// <param name="usertypeid">角色ID</param>
        /// <returns></returns>
        public DataTable SelectCanViewItems(string usertypeid)
        {
            try
            {
                // Only rows marked visible (IsShow = 1) are returned, in ascending SortOrder.
                string sql = @"SELECT EmployeeTypeID,DataType,IsShow,SortOrder FROM CRM_MyTaskWorkDetailSettings WHERE EmployeeTypeID=@EmployeeTypeID AND IsShow=1
                                ORDER BY SortOrder ASC";
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcmd, "@EmployeeTypeID", DbType.String, usertypeid);

                    return DbInstance.ExecuteDataSet(dbcmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询项设置
        /// </summary>
        /// <param name="usertypeid">角色ID</param>
        /// <returns></returns>
        public DataTable SelectItems(string usertypeid)
        {
            try
            {
                // Returns visible and hidden rows alike, in ascending SortOrder.
                string sql = @"SELECT EmployeeTypeID,DataType,IsShow,SortOrder FROM CRM_MyTaskWorkDetailSettings WHERE EmployeeTypeID=@EmployeeTypeID
                                ORDER BY SortOrder ASC";
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcmd, "@EmployeeTypeID", DbType.String, usertypeid);

                    return DbInstance.ExecuteDataSet(dbcmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
