/*
 * Data access for user favorites kept in the CRM_Favorite table. It lists them page by page with a
 * keyword filter, checks whether an object is already saved, adds one, and removes them by ID, by
 * creator or by object. Each row ties an object kind, stored as the enum member's name, and that
 * object's ID to a creator ID. The listing builds a SQL condition string in code and hands it to
 * spCRM_FavoriteList, while most other methods use parameterized text commands. The deletes by ID
 * write the IDs into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data.Common;
using ZalvoLio.Common.Exception;


namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 收藏夹管理
    /// </summary>
    public class FavoriteManageDAL : CrmDalBase
    {
        /// <summary>
        /// Doubles each single quote so that a keyword stays inside the N'...' literal it is placed
        /// in; O'Neil becomes O''Neil. Callers pass only non-empty pieces produced by the split.
        /// </summary>
        private static string QuoteLiteralText(string value)
        {
            return value.Replace("'", "''");
        }
       
        #region 取得收藏夹列表
        /// <summary>
        /// Returns one page of favorites for the given kind and employee and reports the overall
        /// count through totalCount. Each space-separated keyword adds a pair of LIKE conditions
        /// joined by OR, so a row matches if any keyword appears in either column.
        /// </summary>
        public DataTable SelectFavoriteList(FavoriteType favoriteType, string employeeTypeID, int pageIndex, out int totalCount, string keyWords)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                if (!string.IsNullOrWhiteSpace(keyWords))
                {
                    // Splitting on spaces with RemoveEmptyEntries keeps repeated spaces from
                    // producing empty keywords: "abc  de" yields "abc" and "de".
                    foreach (string rawKeyWord in keyWords.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string keyWord = QuoteLiteralText(rawKeyWord);
                        // " or " goes before every piece after the first, so for Account and "abc
                        // de" the condition is b.[Name] like N'%abc%' or b.[SerialNumber] like
                        // N'%abc%' or b.[Name] like N'%de%' or b.[SerialNumber] like N'%de%'.
                        if (!string.IsNullOrWhiteSpace(sb.ToString()))
                        {
                            sb.Append(" or ");
                        }
                        // The fragments refer to columns through the aliases b and c, so they only
                        // fit a query that defines those aliases. Activity searches subject and
                        // description, Contact searches b.[Name] and c.[Name], and the other
                        // listed kinds search name and serial number.
                        switch (favoriteType)
                        {
                            case FavoriteType.Account: sb.AppendFormat(" b.[Name] like N'%{0}%' or b.[SerialNumber] like N'%{0}%' ", keyWord); break;
                            case FavoriteType.Lead: sb.AppendFormat(" b.[Name] like N'%{0}%' or b.[SerialNumber] like N'%{0}%' ", keyWord); break;
                            case FavoriteType.Opportunity: sb.AppendFormat(" b.[Name] like N'%{0}%' or b.[SerialNumber] like N'%{0}%' ", keyWord); break;
                            case FavoriteType.Activity: sb.AppendFormat(" b.[Subject] like N'%{0}%' or b.[Description] like N'%{0}%' ", keyWord); break;
                            case FavoriteType.Contact: sb.AppendFormat(" b.[Name] like N'%{0}%' or c.[Name] like N'%{0}%'", keyWord); break;
                            // For a kind not listed, each keyword adds " 1=1 ", which makes the
                            // OR-joined condition always true and leaves the list unfiltered.
                            default: sb.Append(" 1=1 "); break;
                        }
                    }
                }

                // With no usable keywords the condition becomes " 1=1 ", so the procedure never
                // receives an empty condition.
                if (string.IsNullOrWhiteSpace(sb.ToString()))
                {
                    sb.Append(" 1=1 ");
                }

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FavoriteList"))
                {
                    DbInstance.AddInParameter(dbCommand, "keyWordsSearch", DbType.String, sb.ToString());
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, pageIndex);
                    // The kind is sent as the enum member's name, the same text that
                    // InsertFavorite stores in the Object column.
                    DbInstance.AddInParameter(dbCommand, "objectType", DbType.String, favoriteType.ToString());
                    DbInstance.AddInParameter(dbCommand, "employeeTypeID", DbType.String, employeeTypeID);

                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);

                    DataTable dtFavorite = ds.Tables[0];
                    // The total is read from the TotalCount column of the first row; an empty page
                    // gives 0 without reading that column.
                    totalCount = (dtFavorite.Rows.Count == 0 ? 0 : int.Parse(dtFavorite.Rows[0]["TotalCount"].ToString()));

                    return dtFavorite;
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 检查是否已收藏
        /// <summary>
        /// 检查是否已收藏
        /// </summary>
        public string SelectFavoriteIsExists(string usertypeid,FavoriteType favoriteType, string coObjectTypeID)
        {
            // A match needs the kind name, the object ID and the creator ID together, so each
            // creator's favorites are looked up separately.
            try
            {
                string sql = "SELECT ID FROM CRM_Favorite WHERE Object = @CoObject AND ObjectTypeID=@ObjectTypeID AND CreatorTypeID = @CreatorTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoObject", DbType.String, favoriteType.ToString());
                    DbInstance.AddInParameter(dbCommand, "@ObjectTypeID", DbType.String, coObjectTypeID);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, usertypeid);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // Returns the ID of the first matching row as text, or an empty string when no
                    // row matches.
                    return dt != null && dt.Rows.Count>0 ? dt.Rows[0]["ID"].ToString(): "";
                }

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 添加到收藏夹
        /// <summary>
        /// 添加到收藏夹
        /// </summary>
        public int InsertFavorite(string usertypeid,FavoriteType favoriteType, string coObjectTypeID)
        {
            
            try
            {
                
                // The insert and the SELECT run as one batch on one command, so @@IDENTITY is read
                // right after the new row is written. ClickCount starts at 0.
                string sql = @"INSERT INTO CRM_Favorite (Object,ObjectTypeID,CreatorTypeID,ClickCount) VALUES (@coObject,@coObjectTypeID,@creatorTypeId,0)
                                SELECT @ID = @@IDENTITY ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@coObject", DbType.String, favoriteType.ToString());
                    DbInstance.AddInParameter(dbCommand, "@coObjectTypeID", DbType.String, coObjectTypeID);
                    DbInstance.AddInParameter(dbCommand, "@creatorTypeId", DbType.String, usertypeid);
                    // The new identity comes back through the output parameter @ID and is
                    // converted to int after the command runs, not read from a result set.
                    DbInstance.AddOutParameter(dbCommand, "@ID", DbType.Int32, 14);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ID"));

                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除单条收藏记录
        /// <summary>
        /// 删除收藏夹 （通过逗号分隔的ID。id1,id2,id3...）
        /// </summary>
        public void DeleteFavorite(string id)
        {
            
            try
            {
                // Parses comma-separated IDs, trimming each piece and skipping any that is not an
                // integer; " 3, 7,x,,12" gives 3, 7 and 12. A null id is treated as empty.
                List<int> idList = new List<int>();
                foreach (string part in (id ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int value;
                    if (int.TryParse(part.Trim(), out value))
                    {
                        idList.Add(value);
                    }
                }

                // When no valid ID is left, the method returns without a database call, so the
                // statement never contains an empty "in()".
                if (idList.Count == 0)
                {
                    return;
                }

                // Only the parsed integers are joined into the text, so the IDs 3, 7 and 12
                // produce delete from CRM_Favorite where id in(3,7,12).
                string sql = @"delete from CRM_Favorite where id in(" + string.Join(",", idList) + ")";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(dbCommand);

                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除单条收藏记录
        /// <summary>
        /// 删除单个收藏夹
        /// </summary>
        public  void DeleteSingleFavoriteById(int id)
        {
            try
            {
                // The int is written straight into the SQL: for id 42 the statement is DELETE FROM
                // CRM_Favorite WHERE [ID] = 42, and an unknown ID deletes nothing.
                string sql = @"DELETE FROM CRM_Favorite WHERE [ID] = " + id;


                DbInstance.ExecuteNonQuery(CommandType.Text, sql);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion


        #region 移除创建者删除时收藏夹中的数据
        /// <summary>
        /// 删除批量收藏
        /// </summary>
        public  void DeleteBatchFavoriteByCreator(string creatorTypeId)
        {
            try
            {

                // Removes every favorite made by the given creator, whatever kind of object it
                // points to.
                string sql = @"DELETE FROM CRM_Favorite WHERE [CreatorTypeID]=@creatorTypeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "creatorTypeId", DbType.String, creatorTypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);

                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 创建者操作删除时移除收藏夹中的数据
        /// <summary>
        /// 删除批量收藏
        /// </summary>
        public void DeleteBatchFavoriteByObject(CrmBizObjectType coObject, string coObjectTypeID)
        {
            try
            {

                // Removes all users' favorites that point to one object, matching on kind name and
                // object ID.
                string sql = @"DELETE FROM CRM_Favorite WHERE [Object]=@coObject AND [ObjectTypeID]=@coObjectTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The kind here comes from CrmBizObjectType rather than FavoriteType. Rows
                    // match only when this enum member's name equals the text stored in Object.
                    DbInstance.AddInParameter(dbCommand, "coObject", DbType.String, coObject.ToString());
                    DbInstance.AddInParameter(dbCommand, "coObjectTypeID", DbType.String, coObjectTypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);

                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
