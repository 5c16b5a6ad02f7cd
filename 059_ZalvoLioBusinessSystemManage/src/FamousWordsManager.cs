/*
 * Business rules for the motto table: each public method creates a fresh FamousWordsManagerDAL,
 * applies its checks, and passes the SQL work to it. Listing maps the DAL's two-table result into
 * FamousWordsInfo objects plus a total count. A single lookup turns an empty result into a
 * BusinessException. Add and Edit run the same content checks before writing, and Remove skips the
 * database when no ids are given.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.SqlClient;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// 名言警句管理模块业务逻辑类。
    /// </summary>
    public class FamousWordsManager : CrmBllBase
    {
        /// <param name="user">操作用户的信息</param>
        public FamousWordsManager(LoginUserInfo user)
            : base(user)
        {
        }

        /// <summary>
        /// 获取名言列表
        /// </summary>
        /// <param name="keywords">关键字</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        public ListAndTotalCount<FamousWordsInfo> GetFamousWordsList(string keywords, int pageIndex, int pageSize)
        {
            // The DAL call sits outside the try, so its ProgramException passes straight through;
            // only the row mapping below is wrapped.
            List<FamousWordsInfo> list = new List<FamousWordsInfo>();
            // Tables[0] holds the requested page of rows and Tables[1] holds a single-cell count,
            // in that order, as built by SelectFamousWordsList.
            var ds = new FamousWordsManagerDAL().SelectFamousWordsList(keywords, pageIndex, pageSize);
            try
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    list.Add(new FamousWordsInfo(row));
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure while mapping rows is logged with the unknown-error text and
                // rethrown as a ProgramException that carries only the original message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }

            // The total counts every motto matching the keywords, not just this page.
            return new ListAndTotalCount<FamousWordsInfo> { TotalCount = Convert.ToInt32(ds.Tables[1].Rows[0][0]), List = list };
        }

        /// <summary>
        /// 根据名言编号查找名言信息
        /// </summary>
        /// <param name="id">名言编号</param>
        public FamousWordsInfo GetFamousWordsInfo(int id)
        {
            DataTable dt = new FamousWordsManagerDAL().SelectFamousWordsInfo(id);
            // The DAL returns an empty table rather than an error for an unknown id, so the miss
            // is reported here as a business error.
            if (dt.Rows.Count == 0)
            {
                throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_NOTFOUND);
            }
            return new FamousWordsInfo(dt.Rows[0]);
        }

        /// <summary>
        /// 添加名言信息
        /// </summary>
        /// <param name="famous">名言信息</param>
        public void Add(FamousWordsInfo famous)
        {
            // Null and empty content are both rejected; content made only of whitespace passes
            // this check.
            if (string.IsNullOrEmpty(famous.Content))
            {
                throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_CONTENT_ISEMPTY);
            }

            // The limit is inclusive: 500 characters are accepted and 501 are rejected.
            if (famous.Content.Length > 500)
            {
                throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_CONTENT_TOOLEN);
            }

            new FamousWordsManagerDAL().InsertFamousWords(famous);
        }

        /// <summary>
        /// 编辑名言信息
        /// </summary>
        /// <param name="famous">名言信息</param>
        public void Edit(FamousWordsInfo famous)
        {
            // Edit runs the same two content checks as Add; the ID is not checked here and is read
            // later by the DAL.
            if (string.IsNullOrEmpty(famous.Content))
            {
                throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_CONTENT_ISEMPTY);
            }

            if (famous.Content.Length > 500)
            {
                throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_CONTENT_TOOLEN);
            }

            new FamousWordsManagerDAL().UpdateFamousWords(famous);
        }

        /// <summary>
        /// 删除名言
        /// </summary>
        public void Remove(List<int> ids)
        {
            // An empty list returns without a database call, which also keeps the DAL from
            // building an empty IN list; ids must not be null, because Count is read directly.
            if (ids.Count > 0)
            {
                new FamousWordsManagerDAL().DeleteFamousWords(ids);
            }
        }
    }
}
