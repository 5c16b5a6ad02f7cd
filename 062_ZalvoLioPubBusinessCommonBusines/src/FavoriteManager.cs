/*
 * Business-level entry point for favorites. It passes incoming text through
 * StringExt.ReplaceSqlInjectChar, calls a new FavoriteManageDAL for each operation, and turns the
 * returned rows into FavoriteInfo objects. Adding and checking use the logged-in user's TypeID as
 * the creator. Listing takes the employee ID from the caller, and removing takes the favorite IDs
 * from the caller. Errors other than CrmCustomException are logged and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.CoObject;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 收藏夹管理
    /// </summary>
    public class FavoriteManager : CrmBllBase
    {
        #region 构造函数

        public FavoriteManager(LoginUserInfo user)
            : base(user)
        {
        }

        #endregion

        #region 取得收藏夹列表

        /// <summary>
        /// 取得收藏夹列表
        /// </summary>
        public ListAndTotalCount<FavoriteInfo> GetFavoriteList(FavoriteType favoriteType,string employeeTypeID, int pageIndex, string keyWords)
        {
            try
            {
                // The keywords and the employee ID both go through ReplaceSqlInjectChar before
                // reaching the data layer, which also doubles single quotes in each keyword.
                keyWords = StringExt.ReplaceSqlInjectChar(keyWords);
                employeeTypeID = StringExt.ReplaceSqlInjectChar(employeeTypeID);
                int totalCount;
                DataTable dtFavorite = new FavoriteManageDAL().SelectFavoriteList(favoriteType, employeeTypeID, pageIndex, out totalCount, keyWords);

                ListAndTotalCount<FavoriteInfo> favoriteList = new ListAndTotalCount<FavoriteInfo>();
                // TotalCount is the overall count reported by the data layer, not the number of
                // rows on this page.
                favoriteList.TotalCount = totalCount;
                favoriteList.List = new List<FavoriteInfo>();

                // Each row becomes one FavoriteInfo, in the order the stored procedure returned
                // them.
                foreach (DataRow dr in dtFavorite.Rows)
                {
                    favoriteList.List.Add(new FavoriteInfo(dr));
                }

                return favoriteList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 添加到收藏夹
        /// <summary>
        /// 添加到收藏夹
        /// </summary>
        public int AddFavorite(FavoriteType favoriteType, string objectTypeID)
        {
            try
            {
                objectTypeID = StringExt.ReplaceSqlInjectChar(objectTypeID);
                // The creator is the current user's TypeID. The returned value is the identity of
                // the newly inserted row.
                int id = new FavoriteManageDAL().InsertFavorite(this.CurrentUserInfo.TypeID, favoriteType, objectTypeID);

                return id;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 删除收藏夹

        /// <summary>
        /// 删除收藏夹
        /// </summary>
        public void RemoveFavorite(string id)
        {
            try
            {
                // id may hold several comma-separated IDs. The data layer skips pieces that are
                // not integers and does nothing when none are valid.
                id = StringExt.ReplaceSqlInjectChar(id);
                new FavoriteManageDAL().DeleteFavorite(id);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 检查收藏夹中是否存在

        /// <summary>
        /// 检查收藏夹中是否存在
        /// </summary>
        public string CheckFavoriteExists(FavoriteType favoriteType, string objectTypeID)
        {
            try
            {
                objectTypeID = StringExt.ReplaceSqlInjectChar(objectTypeID);
                // Returns the existing favorite's ID as text, or an empty string when the current
                // user has not saved this object.
                return new FavoriteManageDAL().SelectFavoriteIsExists(this.CurrentUserInfo.TypeID, favoriteType, objectTypeID);

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion
    }
}
