/*
 * Lists the quotes tied to a business object for the current user. It trims and defaults the
 * filter's text fields, asks PriceManagerDAL for one page plus the total match count, and wraps
 * each row as a PriceInfo. The Dal is created per manager instance and shared with the methods in
 * the other part of this partial class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// Business layer for quotes on top of PriceManagerDAL, acting as the user given to the
    /// constructor.
    /// </summary>
    public partial class PriceManager : CrmBllBase
    {
        /// <summary>
        /// Set in the constructor, so every method of either part can use it without a null check.
        /// </summary>
        private PriceManagerDAL Dal;

        public PriceManager(LoginUserInfo user)
            : base(user)
        {
            this.Dal = new PriceManagerDAL();
        }

        /// <summary>
        /// 获取业务对象相关的报价列表
        /// </summary>
        /// <param name="filter">查询条件（相关对象、关键词）</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页容量</param>
        public ListAndTotalCount<PriceInfo> GetCoPriceList(PriceMineFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Blank text conditions go to the procedure as empty strings.
                filter.ChvKeywords = String.IsNullOrWhiteSpace(filter.ChvKeywords) ? String.Empty : filter.ChvKeywords.Trim();
                // Null ids become empty strings so the DAL always receives a value. The caller's
                // filter object is changed in place, so the caller sees the trimmed keywords
                // afterwards.
                filter.CoObjectTypeId = filter.CoObjectTypeId ?? String.Empty;
                filter.ObjectBTypeID = filter.ObjectBTypeID ?? String.Empty;

                int totalCount;
                // The current user's TypeID scopes the query. totalCount is returned separately
                // from the page rows so that callers can page through the results.
                DataTable dt = Dal.SelectCoPriceList(this.CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out totalCount);
                List<PriceInfo> list = new List<PriceInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new PriceInfo(dr));
                }
                // An empty table yields an empty list together with whatever total the DAL
                // reported.
                return new ListAndTotalCount<PriceInfo> { TotalCount = totalCount, List = list };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
