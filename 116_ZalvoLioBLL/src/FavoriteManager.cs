/*
 * Handles the favorites of the current data layer: it lists them, adds and removes them, and
 * checks whether an object is already a favorite. Each call creates a fresh BasicObjectManagerDAL.
 * String inputs pass through ReplaceSqlInjectChar before they reach the DAL. Every method shares
 * one error pattern: a CrmCustomException passes through unchanged, and any other exception is
 * logged with the UNKNOWN_ERROR text and rethrown as a ProgramException that carries only the
 * original message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    public class FavoriteManager : CrmBllBase
    {
        /// <summary>
        /// 获取收藏列表
        /// </summary>
        /// <param name="favoriteType">所需要获取的收藏夹类型</param>
        /// <param name="employeeTypeID">查询条件：职能ID</param>
        /// <param name="pageIndex">第几页</param>
        /// <param name="keyWords">查询关键字</param>
        /// <returns>收藏列表</returns>
        public ListAndTotalCount<FavoriteInfo> GetFavoriteList(
            FavoriteType favoriteType, string employeeTypeID, int pageIndex, string keyWords)
        {
            try
            {
                // Both text filters are rewritten before use, while the favorite type and page
                // index go to the DAL as they are.
                keyWords = keyWords.ReplaceSqlInjectChar();
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                int count = 0;

                // SelectFavoriteList fills count through its out parameter, so count holds
                // whatever the DAL reports rather than the number of rows in dt.
                DataTable dt = new BasicObjectManagerDAL()
                    .SelectFavoriteList(favoriteType, employeeTypeID, pageIndex, out count, keyWords);

                ListAndTotalCount<FavoriteInfo> collection =
                    new ListAndTotalCount<FavoriteInfo>()
                    {
                        TotalCount = count,
                        List = new List<FavoriteInfo>()
                    };

                // List holds only the rows that dt returned, and TotalCount keeps the DAL's count.
                // An empty table gives an empty list with whatever count was reported.
                foreach (DataRow row in dt.Rows)
                {
                    collection.List.Add(new FavoriteInfo(row));
                }
                return collection;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the custom exception's original stack trace.
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                // Only E.Message survives in the new exception; the full exception text is kept in
                // the log line written just above.
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 添加收藏夹
        /// </summary>
        /// <param name="favoriteType">添加的收藏夹类型</param>
        /// <param name="objectTypeID">添加的收藏夹ID</param>
        /// <returns>影响行数</returns>
        public int AddFavorite(FavoriteType favoriteType, string objectTypeID)
        {
            try
            {
                objectTypeID = objectTypeID.ReplaceSqlInjectChar();
                // The DAL's return value is passed back unchanged; the summary describes it as the
                // number of affected rows.
                return new BasicObjectManagerDAL().InsertFavorite(favoriteType, objectTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }
        /// <summary>
        /// 删除收藏夹
        /// </summary>
        /// <param name="id">删除的收藏夹ID</param>
        public void RemoveFavorite(string id)
        {
            try
            {
                id = id.ReplaceSqlInjectChar();
                // No result is checked here, so an id that matches nothing finishes without error
                // unless the DAL itself throws.
                new BasicObjectManagerDAL().DeleteFavorite(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 根据对象类型及对象ID查询该对象是否在Favorite表内
        /// </summary>
        /// <param name="FavoriteType">查询的对象类型</param>
        /// <param name="ObjectTypeID">查询的对象ID</param>
        /// <returns>返回收藏夹ID</returns>
        public string CheckFavoriteExists(FavoriteType favoriteType, string objectTypeID)
        {
            try
            {
                objectTypeID = objectTypeID.ReplaceSqlInjectChar();
                // The DAL's string comes back unchanged; what it holds when the object is not a
                // favorite is decided there.
                return new BasicObjectManagerDAL().SelectFavoriteIsExists(favoriteType, objectTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }
    }
}
