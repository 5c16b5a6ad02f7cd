/*
 * Reads and writes a four-level region tree stored in CRM_Region1 to CRM_Region4, where each row
 * below level 1 points to its parent through ParentID. The list methods return one level's
 * children in SortOrder order, so a caller walks down the tree by passing the ID of a chosen row
 * to the next level's method. Changes go either through stored procedures that hand back a status
 * integer, or through SQL batches that set IsDefault flags or rewrite SortOrder. Every method
 * shares one error policy: a CrmCustomException passes through unchanged, and any other exception
 * is logged and rethrown as ProgramException carrying only its message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// DbInstance and Logger come from CrmDalBase. The class holds no fields, so each call builds,
    /// runs and disposes its own command, and calls do not depend on each other's order.
    /// </summary>
    public class RegionManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 查询第一级列表
        /// </summary>
        /// <param name="moreCountry">是否允许多国家</param>
        /// <returns>第一级列表</returns>
        public DataTable SelectRegion1List(bool moreCountry)
        {
            try
            {
                string sqlstr = "";
                // With moreCountry false, the query keeps only the single level-1 row with ID
                // 100000. The result is still a table in the same shape, so callers handle both
                // cases the same way.
                if (moreCountry)
                {
                    sqlstr = @"SELECT ID, CountryName, SortOrder, HasProvince, HasCity, HasRegion 
                                FROM dbo.CRM_Region1 a ORDER BY a.SortOrder";
                }
                else
                {
                    sqlstr = @"SELECT ID, CountryName, SortOrder, HasProvince, HasCity, HasRegion 
                                FROM dbo.CRM_Region1 a WHERE ID = 100000 ORDER BY a.SortOrder";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    // ExecuteDataSet fills a whole DataSet, but only its first table is returned.
                    // The command is disposed when the using block exits, after the data has
                    // already been copied into the DataSet.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // This clause has to stay ahead of catch (Exception). Otherwise custom exceptions
                // would also be logged and rewrapped as ProgramException, and callers would lose
                // their original type.
                throw;
            }
            catch (DbException ex)
            {
                // The rethrown ProgramException carries only ex.Message. The full exception text,
                // including its stack trace, survives only in this log entry.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询第二级列表
        /// </summary>
        /// <param name="parentId">父级ID</param>
        /// <returns>第二级列表</returns>
        public DataTable SelectRegion2List(int parentId)
        {
            try
            {
                // Returns the level-2 children of one level-1 row, sorted by SortOrder. A parentId
                // with no children gives an empty table rather than an error.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"SELECT ID, ProvinceName, ParentID, SortOrder, HasCity, HasRegion,IsDefault 
                                                                            FROM dbo.CRM_Region2 a WHERE a.ParentID = @parentId ORDER BY a.SortOrder ASC"))
                {
                    // The parameter is added as parentId and matches @parentId in the query text.
                    DbInstance.AddInParameter(dbCommand, "parentId", DbType.Int32, parentId);
                    return (DbInstance.ExecuteDataSet(dbCommand)).Tables[0];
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

        /// <summary>
        /// 查询第三级列表
        /// </summary>
        /// <param name="parentId">父级ID</param>
        /// <returns>第三级列表</returns>
        public DataTable SelectRegion3List(int parentId)
        {
            try
            {
                // Same pattern as SelectRegion2List, one level down: the rows whose ParentID is
                // the given level-2 ID.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"SELECT ID, CityName, ParentID, SortOrder, HasRegion,IsDefault 
                                                                        FROM dbo.CRM_Region3 a WHERE a.ParentID = @parentId ORDER BY a.SortOrder ASC"))
                {
                    DbInstance.AddInParameter(dbCommand, "parentId", DbType.Int32, parentId);
                    return (DbInstance.ExecuteDataSet(dbCommand)).Tables[0];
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

        /// <summary>
        /// 查询第四级列表
        /// </summary>
        /// <param name="parentId">父级ID</param>
        /// <returns>第四级列表</returns>
        public DataTable SelectRegion4List(int parentId)
        {
            try
            {
                // Only this level's query selects none of the Has* columns.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"SELECT ID, RegionName, ParentID, SortOrder,IsDefault 
                                                                            FROM dbo.CRM_Region4 a WHERE a.ParentID = @parentId ORDER BY  a.SortOrder ASC"))
                {
                    DbInstance.AddInParameter(dbCommand, "parentId", DbType.Int32, parentId);
                    return (DbInstance.ExecuteDataSet(dbCommand)).Tables[0];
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

        /// <summary>
        /// 根据ID查询信息
        /// </summary>
        public DataTable GetRegionById(int level, int id)
        {
            string sql = "";
            // level picks the table. Each column list matches the list query for that level, so a
            // row fetched by ID has the same columns as the list it came from. Level 1 has no
            // ParentID or IsDefault column.
            switch (level)
            {
                case 1:
                    sql = @"SELECT ID, CountryName, SortOrder, HasProvince, HasCity, HasRegion 
                            FROM dbo.CRM_Region1 a WHERE a.ID = @id";
                    break;
                case 2:
                    sql = @"SELECT ID, ProvinceName, ParentID, SortOrder, HasCity, HasRegion,IsDefault 
                            FROM dbo.CRM_Region2 a WHERE a.ID = @id";
                    break;
                case 3:
                    sql = @"SELECT ID, CityName, ParentID, SortOrder, HasRegion,IsDefault 
                            FROM dbo.CRM_Region3 a WHERE a.ID = @id";
                    break;
                case 4:
                    sql = @"SELECT ID, RegionName, ParentID, SortOrder,IsDefault 
                            FROM dbo.CRM_Region4 a WHERE a.ID = @id";
                    break;
            }
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The same id is looked up in whichever table the switch chose, so the caller
                    // has to pass the level that id belongs to.
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    return (DbInstance.ExecuteDataSet(dbCommand)).Tables[0];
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
        /// <summary>
        /// 设置默认地区
        /// </summary>
        /// <param name="level">级别</param>
        /// <param name="thisID">地区ID</param>
        /// <param name="parentID">父级ID</param>
        public void SetDefault(int level, int thisID,int parentID)
        {
            try
            {
                string sql = "";
                // Only levels 2 to 4 are handled; the level-1 queries in this class select no
                // IsDefault column.
                switch (level)
                {                   
                    case 2:
                        // Two statements run in one batch: first IsDefault is cleared on every
                        // sibling under parentID, then it is set on thisID. The order matters:
                        // reversed, the clear would wipe the new default whenever thisID lies
                        // under parentID. Example: level 3, parentID 5, thisID 12 gives "UPDATE
                        // dbo.CRM_Region3 SET IsDefault = 0 WHERE ParentID = 5; UPDATE
                        // dbo.CRM_Region3 SET IsDefault = 1 WHERE ID = 12".
                        sql = "UPDATE dbo.CRM_Region2 SET IsDefault = 0 WHERE ParentID = " + parentID + ";"
                        +" UPDATE dbo.CRM_Region2 SET IsDefault = 1 WHERE ID = " + thisID;
                        break;
                    case 3:
                        sql = "UPDATE dbo.CRM_Region3 SET IsDefault = 0 WHERE ParentID = " + parentID + ";"
                        + " UPDATE dbo.CRM_Region3 SET IsDefault = 1 WHERE ID = " + thisID;
                        break;
                    case 4:
                        sql = "UPDATE dbo.CRM_Region4 SET IsDefault = 0 WHERE ParentID = " + parentID + ";"
                        + " UPDATE dbo.CRM_Region4 SET IsDefault = 1 WHERE ID = " + thisID;
                        break;
                }            

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {                   
                    // One ExecuteNonQuery call sends both statements. The affected-row count is
                    // discarded.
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

        /// <summary>
        /// One stored procedure covers adding, editing and deleting a level-1 row, selected by
        /// type. What each type value does and what the returned integer means is decided inside
        /// spCRM_Region1AddOrEditOrDel.
        /// </summary>
        public int InsertOrUpdateOrDeleteRegion1(Region1 region1, int type)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_Region1AddOrEditOrDel"))
                {
                    DbInstance.AddInParameter(dbCommand, "Type", DbType.Int32, type);
                    // On the Region1 model, value maps to the ID parameter and text maps to
                    // CountryName.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, region1.value);
                    DbInstance.AddInParameter(dbCommand, "CountryName", DbType.String, region1.text);

                    // The size 4 is the byte width of an Int32. The output parameter has to be
                    // declared before execution so the procedure's result can be read back
                    // afterwards.
                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Read only after ExecuteNonQuery, because output parameters are filled in
                    // when the command runs.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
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

        public int InsertOrUpdateOrDeleteRegion2(Region2 region2, int type)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_Region2AddOrEditOrDel"))
                {
                    DbInstance.AddInParameter(dbCommand, "Type", DbType.Int32, type);
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, region2.value);
                    DbInstance.AddInParameter(dbCommand, "ProvinceName", DbType.String, region2.text);
                    // Level 2 also sends ParentID, which links the new or edited row to its
                    // level-1 parent.
                    DbInstance.AddInParameter(dbCommand, "ParentID", DbType.Int32, region2.ParentID);

                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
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
        /// <summary>
        /// Same as the level-2 call, plus levelParent, which is sent as LevelParentID next to the
        /// direct ParentID.
        /// </summary>
        public int InsertOrUpdateOrDeleteRegion3(Region3 region3, int type,int levelParent)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_Region3AddOrEditOrDel"))
                {
                    DbInstance.AddInParameter(dbCommand, "Type", DbType.Int32, type);
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, region3.value);
                    DbInstance.AddInParameter(dbCommand, "CityName", DbType.String, region3.text);
                    DbInstance.AddInParameter(dbCommand, "ParentID", DbType.Int32, region3.ParentID);
                    DbInstance.AddInParameter(dbCommand, "LevelParentID", DbType.Int32, levelParent);

                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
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
        /// <summary>
        /// Same parameter set as level 3, using RegionName and spCRM_Region4AddOrEditOrDel.
        /// </summary>
        public int InsertOrUpdateOrDeleteRegion4(Region4 region4, int type,int levelParent)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_Region4AddOrEditOrDel"))
                {
                    DbInstance.AddInParameter(dbCommand, "Type", DbType.Int32, type);
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, region4.value);
                    DbInstance.AddInParameter(dbCommand, "RegionName", DbType.String, region4.text);
                    DbInstance.AddInParameter(dbCommand, "ParentID", DbType.Int32, region4.ParentID);
                    DbInstance.AddInParameter(dbCommand, "LevelParentID", DbType.Int32, levelParent);

                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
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

        /// <summary>
        /// Renumbers SortOrder for a list of rows in one batch: each ID gets its 1-based position
        /// in lst. Rows that are not in lst keep their old SortOrder.
        /// </summary>
        public void UpdateRegionSort(List<int> lst, string tableName)
        {
            try
            {
                // tableName is pasted into the SQL text, so it may contain only word characters,
                // dots and square brackets, as in dbo.CRM_Region2 or [dbo].[CRM_Region2]. A null
                // value is tested as an empty string. The pattern also rules out braces, which
                // matters because tableName becomes part of the AppendFormat format string.
                if (!Regex.IsMatch(tableName ?? string.Empty, @"^[\w\.\[\]]*$"))
                {
                    // ArgumentException is not a CrmCustomException. It therefore reaches the
                    // general handler below, is logged, and leaves as ProgramException.
                    throw new ArgumentException("tableName");
                }

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < lst.Count; i++)
                {
                    // {0} is the position and {1} the ID, in quotes. Example: lst [7, 3] with
                    // table dbo.CRM_Region2 gives "Update dbo.CRM_Region2 Set SortOrder =1 where
                    // ID='7';Update dbo.CRM_Region2 Set SortOrder =2 where ID='3';".
                    sb.AppendFormat("Update " + tableName + " Set SortOrder ={0} where ID='{1}';", i + 1, lst[i]);
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sb.ToString ()))
                {
                    // All the accumulated updates go to the database as a single command.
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

        public void SetDefaultClear()
        {
            try
            {
                // Sets IsDefault to 0 on every row of levels 2 to 4 in one batch, leaving no
                // default at any of those levels. CRM_Region1 is not touched.
                string sql = "UPDATE dbo.CRM_Region2 SET IsDefault =  0 ;"
                    + "UPDATE dbo.CRM_Region3 SET IsDefault =  0 ;"
                    + "UPDATE dbo.CRM_Region4 SET IsDefault =  0 ;";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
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
    }
}
