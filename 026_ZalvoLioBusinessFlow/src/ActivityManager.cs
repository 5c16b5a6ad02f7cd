/*
 * Lists the work records tied to a business object, page by page, for the user given at
 * construction. Filter text is normalized in place, the data layer returns the page rows and a
 * total count, and each row becomes an ActivityInfo. Errors follow one rule: CrmCustomException
 * passes through, and anything else is logged and rethrown as ProgramException.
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
    /// Business layer for work records on top of ActivityManagerDAL, acting as the user given to
    /// the constructor.
    /// </summary>
    public partial class ActivityManager : CrmBllBase
    {
        /// <summary>
        /// Created once per manager and used by both partial parts of the class.
        /// </summary>
        private ActivityManagerDAL Dal;

        public ActivityManager(LoginUserInfo user)
            : base(user)
        {
            this.Dal = new ActivityManagerDAL();
        }

        /// <summary>
        /// 获取业务对象相关的工作记录列表
        /// </summary>
        /// <param name="filter">查询条件（相关对象、关键词）</param>
        /// <param name="pageIndex">索引页</param>
        /// <param name="pageSize">一页显示记录数</param>
        public ListAndTotalCount<ActivityInfo> GetCoActivityList(ActivityAllFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Blank text conditions go to the procedure as empty strings.
                filter.ChvStyle = String.IsNullOrWhiteSpace(filter.ChvStyle) ? String.Empty : filter.ChvStyle.Trim();
                // The filter object itself is changed, so the caller sees the trimmed values, e.g.
                // "  sales " becomes "sales".
                filter.ChvKeywords = String.IsNullOrWhiteSpace(filter.ChvKeywords) ? String.Empty : filter.ChvKeywords.Trim();
                filter.ChvDepartment = String.IsNullOrWhiteSpace(filter.ChvDepartment) ? String.Empty : filter.ChvDepartment.Trim();
                filter.CreatorTypeID = String.IsNullOrWhiteSpace(filter.CreatorTypeID) ? String.Empty : filter.CreatorTypeID.Trim();
                // CoObjectTypeId is only defaulted from null, not trimmed.
                filter.CoObjectTypeId = filter.CoObjectTypeId ?? String.Empty;

                int total;
                // The query runs as the current user's TypeID; total comes back through the out
                // parameter and becomes TotalCount.
                DataTable dt = Dal.SelectCoActivityList(this.CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out total);
                List<ActivityInfo> list = new List<ActivityInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ActivityInfo(dr));
                }
                return new ListAndTotalCount<ActivityInfo> { TotalCount = total, List = list };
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
