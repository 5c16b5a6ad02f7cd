/*
 * Turns data-layer DataTables about interunits, their call logs and related analyses into typed
 * result lists and an export table. Each query method asks the one InterunitAnalyzeManageDAL
 * instance created in the constructor for a table. It wraps every row in a model object and sets a
 * total count, taken from the row count, an out parameter, a RecordCount column or the filter
 * itself, depending on the method. Several calls also pass the logged-in user's TypeID from the
 * base class. Query methods share one error pattern, while the call-log update and delete methods
 * forward straight to the data layer without it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 往来单位统计分析，业务逻辑类
    /// </summary>
    public class InterunitAnalyzeManager : CrmBllBase
    {
        //往来单位统计分析，数据访问类对象
        InterunitAnalyzeManageDAL DAL;

        /// <summary>
        /// 构造的初始化的
        /// </summary>
        /// <param name="user"></param>
        public InterunitAnalyzeManager(ZalvoLio.Model.LoginUserInfo user)
            : base(user)
        { 
            // The data-access object is created once per manager and never replaced, so every call
            // made through one manager goes through this same instance.
            DAL = new InterunitAnalyzeManageDAL();
        }

        /// <summary>
        /// 获取往来单位信息列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitConstituentInfo> GetDataList(InterunitStructureSearchFilter filter)
        {
            // Reads the whole result set into InterunitConstituentInfo objects; no paging
            // arguments are passed, so the total is simply how many rows came back.
            try
            {
                ListAndTotalCount<InterunitConstituentInfo> result = new ListAndTotalCount<InterunitConstituentInfo>();

                DataTable dtResult = DAL.SelectDataList(filter);

                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitConstituentInfo(row));
                }

                // Here the total equals the list length, e.g. 12 rows gives TotalCount 12, unlike
                // the paged methods below that take a full-match count from elsewhere.
                result.TotalCount = dtResult.Rows.Count;

                return result;
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions are rethrown with a bare throw so their type and stack
                // trace reach the caller unchanged; every query method in this class repeats this
                // pair of catch blocks.
                throw;
            }
            catch (System.Exception e)
            {
                // Any other exception is logged with the localized unknown-error text followed by
                // the exception's full ToString output, then replaced by a ProgramException built
                // from the message, null and -1; the log entry is therefore where the original
                // stack trace survives.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位信息列表
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> ReversionDataList(InterunitStructureSearchFilter filter)
        {
            // Same row-to-model loop as GetDataList, but each row becomes an InterunitInfo built
            // with a null second argument.
            try
            {
                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();

                DataTable dtResult = DAL.ReversionDataList(filter);

                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                // The total is read from filter.TotalCount after the data call rather than counted
                // from rows; the filter object is handed to the data layer, so whatever value it
                // holds once that call returns is what callers see, including a value the caller
                // set beforehand.
                result.TotalCount = filter.TotalCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位呼叫日志列表(向往来单位发起的呼叫)
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<InterunitCallerInfo> GetCallerList(InterunitCallerFilter filter, int pageIndex, int pageSize)
        {
            // Pages through call logs; the data layer returns only the requested page of rows and
            // reports the full match count through the recordCount out parameter.
            try
            {
                ListAndTotalCount<InterunitCallerInfo> result = new ListAndTotalCount<InterunitCallerInfo>();

                int recordCount;

                // The logged-in user's TypeID from the base class goes first; pageIndex and
                // pageSize are forwarded unchanged without any range check here.
                DataTable dtResult = DAL.SelectCallerList(CurrentUserInfo.TypeID, filter,
                    pageIndex, pageSize, out recordCount);

                // The count covers all matches, not just this page, e.g. 45 matches with pageSize
                // 20 gives 20 rows on the first page and TotalCount 45; setting it before the loop
                // makes no difference.
                result.TotalCount = recordCount;

                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitCallerInfo(row));
                }

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取未指定往来单位的客户呼叫日志列表(向往来单位发起的呼叫)
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<InterunitCallerInfo> GetNoCoCallerList(InterunitCallerFilter filter, int pageIndex, int pageSize)
        {
            // Same shape as GetCallerList, differing only in the data-layer method it calls.
            try
            {
                ListAndTotalCount<InterunitCallerInfo> result = new ListAndTotalCount<InterunitCallerInfo>();

                int recordCount;

                DataTable dtResult = DAL.SelectNoCoCallerList(CurrentUserInfo.TypeID, filter,
                    pageIndex, pageSize, out recordCount);

                result.TotalCount = recordCount;

                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitCallerInfo(row));
                }

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除呼叫日志列表
        /// </summary>
        public void RemoveCallLogList(List<string> logIds)
        {
            // Neither this method nor the two below wraps its call in try/catch, so data-layer
            // exceptions reach the caller as thrown, without logging or conversion to
            // ProgramException.
            DAL.DeleteCallLogList(logIds);
        }

        /// <summary>
        /// 清空呼叫日志跟往来单位的关系
        /// </summary>
        /// <param name="logid"></param>
        public void RemoveCallLogCoInterunit(int logid)
        {
            // Reuses the same update as SetCallLogCoInterunit, passing an empty type id and a
            // one-element array built from the single log id.
            DAL.UpdateCallogCoInterunit(string.Empty, new int[] { logid });
        }

        /// <summary>
        /// 设置呼叫日志跟往来单位的关系
        /// </summary>
        /// <param name="logids"></param>
        /// <param name="interunittypeid"></param>
        public void SetCallLogCoInterunit(int[] logids, string interunittypeid)
        {
            // The arguments go to the data layer in the reverse order of this method's parameters:
            // type id first, then the log id array.
            DAL.UpdateCallogCoInterunit(interunittypeid, logids);
        }

        /// <summary>
        /// 获取有关往来单位数据变更（相关对象）的往来单位列表(兼容quickSearch表短暂性改变的问题)
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetHasChangeLogInterunitList(InterunitSearchFilter filter)
        {
            try
            {
                // Passes the current user's TypeID along with the filter; as in ReversionDataList,
                // the total below comes from filter.TotalCount after this call, not from the row
                // count.
                DataTable dtResult = DAL.SelectHasChangeLogInterunitList2(CurrentUserInfo.TypeID, filter);
                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                result.TotalCount = filter.TotalCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位查销售任务分析的数据列表
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="sortStr">排序字段的名称和样式</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCoSaleTaskAnalyzeData(InterCoSaleTaskAnalyzeFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            // Requests one page sorted by sortStr and passes 0 as the last argument, where
            // GetAllExportData passes 1 to the same data-layer method.
            try
            {
                int totalCount = 0;

                DataTable dtResult = DAL.SelectCoSaleTaskAnalyzeData(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortStr, 0);

                // The full count is read from the RecordCount column of the first row; checking
                // for rows first means an empty page leaves totalCount at 0 instead of indexing
                // Rows[0], which would throw.
                if (dtResult.Rows.Count > 0)
                {
                    // Convert.ToInt32 accepts the boxed value whether it arrives as int, long or
                    // decimal, but a DBNull there throws InvalidCastException, which the general
                    // catch logs and rethrows as ProgramException.
                    totalCount = Convert.ToInt32(dtResult.Rows[0]["RecordCount"]);
                }

                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                result.TotalCount = totalCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Builds an export table with fixed Chinese column headers and copies eight fields from
        /// each row of the sale-task analysis query, called with 1 as its last argument; paging and
        /// sort arguments are forwarded unchanged.
        /// </summary>
        public DataTable GetAllExportData(InterCoSaleTaskAnalyzeFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                DataTable dt = new DataTable();
                // Column order matters: the copy loop below writes by index 0 to 7, so adding or
                // reordering a column here needs the same change to the tempRow indices.
                dt.Columns.Add("客户名称", typeof(string));
                dt.Columns.Add("单位编号", typeof(string));
                dt.Columns.Add("电话", typeof(string));
                dt.Columns.Add("传真", typeof(string));
                dt.Columns.Add("Email", typeof(string));
                dt.Columns.Add("创建日期", typeof(string));
                dt.Columns.Add("创建人", typeof(string));
                dt.Columns.Add("所属部门", typeof(string));
                DataTable dtResult = DAL.SelectCoSaleTaskAnalyzeData(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortStr, 1);
                // A null or empty result still returns the header-only table, so callers get the
                // eight columns even when there is no data.
                if (dtResult != null && dtResult.Rows.Count > 0)
                {
                    foreach (DataRow row in dtResult.Rows)
                    {
                        DataRow tempRow = dt.NewRow();
                        // Source columns are read by name; a name missing from the result, such as
                        // CreatorName, makes the indexer throw ArgumentException, which is then
                        // logged and rethrown as ProgramException.
                        tempRow[0] = row["Name"];
                        tempRow[1] = row["SerialNumber"];
                        tempRow[2] = row["Telephone"];
                        tempRow[3] = row["Fax"];
                        tempRow[4] = row["Email"];
                        tempRow[5] = row["CreateDate"];
                        tempRow[6] = row["CreatorName"];
                        tempRow[7] = row["DepartmentName"];
                        dt.Rows.Add(tempRow);
                    }
                }
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位数据变更的详细信息
        /// </summary>
        /// <param name="interunitTypeId">往来单位类型信息</param>
        /// <param name="startChangeDate">起始日期</param>
        /// <param name="endChangeDate">截止日期</param>
        /// <returns></returns>
        public List<CoObjectConfigItemInfo> GetInterunitChangeDetail(string interunitTypeId, DateTime? startChangeDate, DateTime? endChangeDate)
        {
            // Maps each row's CoObject value to a configuration item through a fresh
            // CustomerConfigInfo; the nullable date bounds are forwarded as they are to the data
            // layer.
            try
            {
                List<CoObjectConfigItemInfo> result = new List<CoObjectConfigItemInfo>();

                DataTable dtResult = DAL.SelectInterunitChangeDetail(CurrentUserInfo.TypeID, interunitTypeId, startChangeDate, endChangeDate);

                CustomerConfigInfo customerConfigInfo = new CustomerConfigInfo();
                foreach (DataRow row in dtResult.Rows)
                {
                    // ToString on the cell turns a DBNull into an empty string rather than
                    // throwing, so such rows still reach the lookup.
                    CoObjectConfigItemInfo cItem = customerConfigInfo.GetCoObjectConfigItem(row["CoObject"].ToString());
                    // Rows whose lookup returns null are dropped, so the list can be shorter than
                    // the table; nothing removes repeats, so two rows naming the same CoObject
                    // each add an entry.
                    if (cItem != null)
                    {
                        result.Add(cItem);
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位关联的业务机会分析的数据列表
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页条数</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCoActivityAnalyze(InterCoActivityAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int recordCount;

                // This query, like the fee, schedule and service ones below, is called without the
                // user's TypeID, while the contract and price queries pass it; keep that
                // difference in mind when changing the data-layer signatures.
                DataTable dtResult = DAL.SelectCoActivityAnalyzeData(filter, pageIndex, pageSize, out recordCount);

                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                // Total comes from the out parameter, so it counts all matches while the list
                // holds at most one page.
                result.TotalCount = recordCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        } 

        /// <summary>
        /// 获取往来单位关联的合同分析的数据列表(按公司)
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页条数</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCoContractAnalyze(CoContractAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int recordCount;

                // Passes the current user's TypeID ahead of the filter and paging values; the out
                // count becomes the result total as in the other paged analyses.
                DataTable dtResult = DAL.SelectCoContractAnalyzeData(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out recordCount);

                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                result.TotalCount = recordCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位关联的收款分析的数据列表(按公司)
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页条数</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCoFeeAnalyze(CoFeeAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int recordCount;

                // Called without TypeID, using only the filter and paging values; recordCount
                // again supplies the full-match total.
                DataTable dtResult = DAL.SelectCoFeeAnalyzeData(filter, pageIndex, pageSize, out recordCount);

                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                result.TotalCount = recordCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        } 

        /// <summary>
        /// 获取往来单位关联的应用报价分析的数据列表
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页条数</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCoPriceAnalyze(CoPriceAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int recordCount;

                // Like the contract analysis, this query includes the current user's TypeID as its
                // first argument.
                DataTable dtResult = DAL.SelectCoPriceAnalyzeData(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out recordCount);

                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                result.TotalCount = recordCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位关联的日程任务分析的数据列表
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页条数</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCoScheduleAnalyze(CoScheduleAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int recordCount;

                // Same paged pattern without TypeID; each returned row becomes an InterunitInfo
                // with a null second argument.
                DataTable dtResult = DAL.SelectCoScheduleAnalyzeData(filter, pageIndex, pageSize, out recordCount);

                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                result.TotalCount = recordCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位关联的服务登记分析的数据列表
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页条数</param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCoServiceAnalyze(CoServiceAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int recordCount;

                // Last of the paged analyses; identical flow to the schedule version apart from
                // the filter type and data-layer method.
                DataTable dtResult = DAL.SelectCoServiceAnalyzeData(filter, pageIndex, pageSize, out recordCount);

                ListAndTotalCount<InterunitInfo> result = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitInfo(row, null));
                }

                result.TotalCount = recordCount;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位查看的呼叫日志列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<InterunitCallerInfo> GetCoCallerList(string interunitid, InterunitCallerFilter filter)
        {
            try
            {
                // Loads call logs for one interunit id with the current user's TypeID; no page
                // arguments are passed, and the total is taken from filter.TotalCount as in
                // ReversionDataList.
                DataTable dtResult = DAL.SelectCoCallerList(CurrentUserInfo.TypeID, interunitid, filter);

                ListAndTotalCount<InterunitCallerInfo> result = new ListAndTotalCount<InterunitCallerInfo>();
                result.TotalCount = filter.TotalCount;
                // The list is replaced with a new empty one before filling, so the rows added in
                // the loop below are its only entries.
                result.List = new List<InterunitCallerInfo>();
                foreach (DataRow row in dtResult.Rows)
                {
                    result.List.Add(new InterunitCallerInfo(row));
                }

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
