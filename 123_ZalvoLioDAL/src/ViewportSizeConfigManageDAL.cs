/*
 * Stores per-employee layout settings for named regions of a page in CRM_ViewportSizeConfig. Each
 * row is identified by EmployeeId, PageName and Region and holds a width, a height and an IsExpand
 * flag. SetSize, Expand and Collapse each run a single batch that updates the row when it exists
 * and inserts it otherwise, so any of them can be the first call for a region. SetSize changes
 * only the size on an existing row, while Expand and Collapse change only the flag.
 * SelectConfigInfo reads back all regions of one page for one employee, and DeleteConfig clears
 * them together.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 视口大小配置 数据访问层
    /// </summary>
    public class ViewportSizeConfigManageDAL : CrmDalBase
    {
        #region	设置视口大小
        /// <summary>
        /// 设置视口大小
        /// </summary>
        /// <param name="employeeid">工号</param>
        /// <param name="pageName">页名称</param>
        /// <param name="region">区域名称</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public void SetSize(string employeeid, string pageName, string region, int width, int height)
        {
            try
            {
                // Worked sequence for one region with no row yet. SetSize with 300 and 200 inserts
                // a 300x200 row with IsExpand 1. Collapse then sets IsExpand to 0 and keeps
                // 300x200. A later SetSize with 400 and 250 updates the size and leaves IsExpand
                // at 0.
                string QUERY_SQL =
                    @"
                            IF EXISTS(SELECT 1 FROM dbo.CRM_ViewportSizeConfig WHERE PageName=@PageName AND Region=@Region AND EmployeeId=@EmployeeId)
                            BEGIN
                                UPDATE dbo.CRM_ViewportSizeConfig
                                SET Width=@Width,Height=@Height
                                WHERE PageName=@PageName AND Region=@Region AND EmployeeId=@EmployeeId;
                            END
                            ELSE
                            BEGIN
                                INSERT INTO dbo.CRM_ViewportSizeConfig
                                        ( EmployeeId ,
                                            PageName ,
                                            Region ,
                                            Width ,
                                            Height ,
                                            IsExpand
                                        )
                                VALUES  ( @EmployeeId , -- EmployeeId - varchar(30)
                                            @PageName , -- PageName - varchar(50)
                                            @Region , -- Region - varchar(20)
                                            @Width , -- Width - int
                                            @Height , -- Height - int
                                            1  -- IsExpand - bit
                                        );
                            END
    
                            ";

                // The existence check and the write run in one batch, so the caller needs no
                // separate lookup. The IF EXISTS test and the UPDATE use the same three-column
                // filter, so the update touches exactly the rows the test found.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    // Parameter names carry the @ prefix to match the placeholders. Each
                    // placeholder is used several times in the batch but bound only once.
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeid);
                    DbInstance.AddInParameter(cmd, "@PageName", DbType.String, pageName);
                    DbInstance.AddInParameter(cmd, "@Region", DbType.String, region);
                    // Width and height are stored as given; the method does not check them for
                    // zero or negative values.
                    DbInstance.AddInParameter(cmd, "@Width", DbType.Int32, width);
                    DbInstance.AddInParameter(cmd, "@Height", DbType.Int32, height);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                // CrmCustomException is caught first so it reaches the caller unchanged. Database
                // errors and all other errors are logged with their resource message and the full
                // exception, then rethrown as ProgramException carrying only the message.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region	设置视口展开
        /// <summary>
        /// 设置视口展开
        /// </summary>
        /// <param name="employeeid">工号</param>
        /// <param name="pageName">页名称</param>
        /// <param name="region">区域名称</param>
        public void Expand(string employeeid, string pageName, string region)
        {
            try
            {
                // A row created here gets width and height 0 with IsExpand 1, so a region expanded
                // before any SetSize reads back as 0x0 until a size is stored.
                string QUERY_SQL =
                    @"
                            IF EXISTS(SELECT 1 FROM dbo.CRM_ViewportSizeConfig WHERE PageName=@PageName AND Region=@Region AND EmployeeId=@EmployeeId)
                            BEGIN
                                UPDATE dbo.CRM_ViewportSizeConfig
                                SET IsExpand=1
                                WHERE PageName=@PageName AND Region=@Region AND EmployeeId=@EmployeeId;
                            END
                            ELSE
                            BEGIN
                                INSERT INTO dbo.CRM_ViewportSizeConfig
                                        ( EmployeeId ,
                                            PageName ,
                                            Region ,
                                            Width ,
                                            Height ,
                                            IsExpand
                                        )
                                VALUES  ( @EmployeeId , -- EmployeeId - varchar(30)
                                            @PageName , -- PageName - varchar(50)
                                            @Region , -- Region - varchar(20)
                                            0 , -- Width - int
                                            0 , -- Height - int
                                            1  -- IsExpand - bit
                                        );
                            END
    
                            ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeid);
                    DbInstance.AddInParameter(cmd, "@PageName", DbType.String, pageName);
                    DbInstance.AddInParameter(cmd, "@Region", DbType.String, region);
                    // Only the three key values are bound, because the flag and the default size
                    // are written as constants in the batch.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region	设置视口收缩
        /// <summary>
        /// 设置视口收缩
        /// </summary>
        /// <param name="employeeid">工号</param>
        /// <param name="pageName">页名称</param>
        /// <param name="region">区域名称</param>
        public void Collapse(string employeeid, string pageName, string region)
        {
            try
            {
                // Same shape as Expand but writes IsExpand as 0. A row created here also starts at
                // 0x0, and a later SetSize keeps it collapsed, because SetSize never writes
                // IsExpand on an existing row.
                string QUERY_SQL =
                    @"
                            IF EXISTS(SELECT 1 FROM dbo.CRM_ViewportSizeConfig WHERE PageName=@PageName AND Region=@Region AND EmployeeId=@EmployeeId)
                            BEGIN
                                UPDATE dbo.CRM_ViewportSizeConfig
                                SET IsExpand=0
                                WHERE PageName=@PageName AND Region=@Region AND EmployeeId=@EmployeeId;
                            END
                            ELSE
                            BEGIN
                                INSERT INTO dbo.CRM_ViewportSizeConfig
                                        ( EmployeeId ,
                                            PageName ,
                                            Region ,
                                            Width ,
                                            Height ,
                                            IsExpand
                                        )
                                VALUES  ( @EmployeeId , -- EmployeeId - varchar(30)
                                            @PageName , -- PageName - varchar(50)
                                            @Region , -- Region - varchar(20)
                                            0 , -- Width - int
                                            0 , -- Height - int
                                            0  -- IsExpand - bit
                                        );
                            END
    
                            ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeid);
                    DbInstance.AddInParameter(cmd, "@PageName", DbType.String, pageName);
                    DbInstance.AddInParameter(cmd, "@Region", DbType.String, region);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region	删除视口配置
        /// <summary>
        /// 删除视口配置
        /// </summary>
        /// <param name="employeeid">工号</param>
        /// <param name="pageName">页名称</param>
        public void DeleteConfig(string employeeid, string pageName)
        {
            try
            {
                // Removes every region row of the page for the employee in one statement. Region
                // is not part of the filter, and nothing happens when no rows exist.
                string QUERY_SQL =
                    @"DELETE dbo.CRM_ViewportSizeConfig WHERE EmployeeId=@EmployeeId AND PageName=@PageName";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeid);
                    DbInstance.AddInParameter(cmd, "@PageName", DbType.String, pageName);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region	查询视口配置
        /// <summary>
        /// 查询视口配置
        /// </summary>
        /// <param name="employeeid">工号</param>
        /// <param name="pageName">页名称</param>
        /// <returns></returns>
        public IDataReader SelectConfigInfo(string employeeid, string pageName)
        {
            try
            {
                // Returns one row per stored region of the page, with Region naming the area each
                // size and flag belongs to. An employee with no saved settings gives a reader with
                // no rows.
                string QUERY_SQL =
                    @"SELECT Region ,
                                      Width ,
                                      Height ,
                                      IsExpand 
                            FROM dbo.CRM_ViewportSizeConfig WHERE EmployeeId=@EmployeeId AND PageName=@PageName";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeid);
                    DbInstance.AddInParameter(cmd, "@PageName", DbType.String, pageName);

                    // The reader stays open after the command is disposed, so the caller owns it
                    // and must dispose it after reading.
                    return DbInstance.ExecuteReader(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion
    }
}
