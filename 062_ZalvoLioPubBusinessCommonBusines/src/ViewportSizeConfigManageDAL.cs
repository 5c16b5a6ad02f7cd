/*
 * Stores per-employee layout settings for page regions in dbo.CRM_ViewportSizeConfig. Each row is
 * keyed by EmployeeId, PageName and Region and holds Width, Height and an IsExpand flag. SetSize,
 * Expand and Collapse each run an update-or-insert batch: the first call for a region creates its
 * row, and later calls change only their own columns. DeleteConfig clears every region of a page
 * for one employee, and SelectConfigInfo reads them back through a data reader. Custom CRM
 * exceptions pass through, and others are logged and rethrown as ProgramException.
 */
using System;
using System.Data.Common;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
namespace ZalvoLio.PubBusiness.CommonBusiness
{
     /// <summary>
     /// Holds no state of its own; each method builds its own command from DbInstance.
     /// </summary>
     public class ViewportSizeConfigManageDAL:CrmDalBase
    {
         /// <summary>
         /// Saves the width and height of one region of a page for one employee.
         /// </summary>
         public void SetSize(string employeeid,string pageName,string region,int width,int height)
         {
             try
             {
                 // An existing row gets only Width and Height replaced, keeping its IsExpand
                 // value, while a new row starts expanded. For example, a first call with 300 by
                 // 200 inserts 300, 200, 1; a later call with 400 by 200 updates the row to 400,
                 // 200 and leaves the flag alone.
                 string sql = @"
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
                 using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                 {
                     DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeid);
                     DbInstance.AddInParameter(dbCommand, "@PageName", DbType.String, pageName);
                     DbInstance.AddInParameter(dbCommand, "@Region", DbType.String, region);
                     DbInstance.AddInParameter(dbCommand, "@Width", DbType.Int32, width);
                     DbInstance.AddInParameter(dbCommand, "@Height", DbType.Int32, height);
                     // The existence check and the write are sent to the server as one batch;
                     // nothing is returned to the caller.
                     DbInstance.ExecuteNonQuery(dbCommand);
                 }
             }
             catch (CrmCustomException)
             {
                 throw;
             }
             catch(DbException dbEx)
             {
                 // The full exception goes only to the log; the ProgramException thrown next keeps
                 // just its message.
                 Logger.Write(string.Format("{0}\r\n{1}",UILang.Base.DATA_ACCESS_ERROR,dbEx));
                 throw new ProgramException(dbEx.Message);
             }
             catch(Exception ex)
             {
                 Logger.Write(string.Format("{0}\r\n{1}",UILang.Base.UNKNOWN_ERROR,ex));
                 throw new ProgramException(ex.Message);
             }
         }

         /// <summary>
         /// Marks one region of a page as expanded for one employee.
         /// </summary>
         public void Expand(string employeeid, string pageName, string region)
         {
             try
             {
                 // On an existing row only IsExpand is set to 1, so a saved size survives; with no
                 // row, a new one is inserted with Width and Height 0 and the flag set.
                 string sql = @"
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
                 using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                 {
                     // Only the three key parameters are bound, because the size values in this
                     // batch are literals.
                     DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeid);
                     DbInstance.AddInParameter(dbCommand, "@PageName", DbType.String, pageName);
                     DbInstance.AddInParameter(dbCommand, "@Region", DbType.String, region);
                     DbInstance.ExecuteNonQuery(dbCommand);
                 }
             }
             catch (CrmCustomException)
             {
                 throw;
             }
             catch (DbException dbEx)
             {
                 Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                 throw new ProgramException(dbEx.Message);
             }
             catch (Exception ex)
             {
                 Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                 throw new ProgramException(ex.Message);
             }
         }
         /// <summary>
         /// Marks one region as collapsed, the counterpart of Expand.
         /// </summary>
         public void Collapse(string employeeid, string pageName, string region)
         {
             try
             {
                 // Same shape as Expand, but with IsExpand 0. A region collapsed before any size
                 // was saved gets a row of Width 0, Height 0 and IsExpand 0, and a later SetSize
                 // keeps that 0.
                 string sql = @"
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
                 using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                 {
                     DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeid);
                     DbInstance.AddInParameter(dbCommand, "@PageName", DbType.String, pageName);
                     DbInstance.AddInParameter(dbCommand, "@Region", DbType.String, region);
                     DbInstance.ExecuteNonQuery(dbCommand);
                 }
             }
             catch (CrmCustomException)
             {
                 throw;
             }
             catch (DbException dbEx)
             {
                 Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                 throw new ProgramException(dbEx.Message);
             }
             catch (Exception ex)
             {
                 Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                 throw new ProgramException(ex.Message);
             }
         }

         /// <summary>
         /// Removes the saved settings of one page for one employee; if no rows match, nothing
         /// changes and no error is raised.
         /// </summary>
         public void DeleteConfig(string employeeid, string pageName)
         {
             try
             {
                 // Region is not in the filter, so every region of the page goes at once, while
                 // other pages and other employees stay.
                 string sql = @"DELETE dbo.CRM_ViewportSizeConfig WHERE EmployeeId=@EmployeeId AND PageName=@PageName";
                 using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                 {
                     DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeid);
                     DbInstance.AddInParameter(dbCommand, "@PageName", DbType.String, pageName);
                     DbInstance.ExecuteNonQuery(dbCommand);
                 }
             }
             catch (CrmCustomException)
             {
                 throw;
             }
             catch (DbException dbEx)
             {
                 Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                 throw new ProgramException(dbEx.Message);
             }
             catch (Exception ex)
             {
                 Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                 throw new ProgramException(ex.Message);
             }
         }

         /// <summary>
         /// Returns the saved layout of one page for one employee, one record per region.
         /// </summary>
         public IDataReader SelectConfigInfo(string employeeid, string pageName)
         {
             try
             {
                 // Columns come in the order Region, Width, Height, IsExpand, which matters to any
                 // caller that reads by ordinal.
                 string sql = @"SELECT Region ,
                                      Width ,
                                      Height ,
                                      IsExpand 
                            FROM dbo.CRM_ViewportSizeConfig WHERE EmployeeId=@EmployeeId AND PageName=@PageName";
                 using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                 {
                     DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeid);
                     DbInstance.AddInParameter(dbCommand, "@PageName", DbType.String, pageName);
                     // The command is disposed when the using block ends, but the reader goes to
                     // the caller, who owns it and has to close it. A page with no saved settings
                     // gives a reader with no rows. Errors raised while the caller reads rows
                     // occur outside this try and are not wrapped.
                     return DbInstance.ExecuteReader(dbCommand);
                 }
             }
             catch (CrmCustomException)
             {
                 throw;
             }
             catch (DbException dbEx)
             {
                 Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                 throw new ProgramException(dbEx.Message);
             }
             catch (Exception ex)
             {
                 Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                 throw new ProgramException(ex.Message);
             }
         }
    }
}
