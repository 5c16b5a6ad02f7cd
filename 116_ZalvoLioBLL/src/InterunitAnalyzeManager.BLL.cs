/*
 * Turns DAL query results about interunits and their call logs into model objects for analysis
 * screens. Each query method calls one DAL select and wraps every returned DataRow in a model
 * constructor; the paged ones also copy a total row count into a ListAndTotalCount beside the
 * page's rows. GetAllExportData differs by building a flat DataTable for export, and
 * GetInterunitChangeDetail maps rows to configuration items instead of wrapping them. The call-log
 * update and delete methods forward straight to the DAL without the try/catch the queries use, so
 * their exceptions reach the caller unlogged and unwrapped.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 往来单位统计分析
    /// </summary>
    public class InterunitAnalyzeManager : CrmBllBase
    {
        /// <summary>
        /// 往来单位统计分析数据库接口
        /// </summary>
        private InterunitAnalyzeManageDAL DAL;

        /// <summary>
        /// 往来单位统计分析构造函数
        /// </summary>
        public InterunitAnalyzeManager()
        {
            // Each manager builds its own DAL object, which every method below uses.
            this.DAL = new InterunitAnalyzeManageDAL();
        }

        /// <summary>
        /// 往来单位构成数据分析
        /// </summary>
        /// <param name="filter">往来单位构成分析数据过滤条件</param>
        /// <param name="AnalyzeFieldName">分析字段名称：行业、地区、网络来源</param>
        /// <returns></returns>
        public List<InterunitConstituentInfo> GetConstituentData(InterunitSearchFilter filter, string AnalyzeFieldName)
        {
            try
            {
                List<InterunitConstituentInfo> list = new List<InterunitConstituentInfo>();
                // AnalyzeFieldName is handed to the DAL unchanged; no check is made here.
                DataTable dt = this.DAL.SelectConstituentData(filter, AnalyzeFieldName);
                // Rows are added in the order the DAL returns them; a table with no rows gives an
                // empty list, not null.
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new InterunitConstituentInfo(dr));

                }
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询没有被往来单位记录的通话记录
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitCallerInfo> GetCallerList(InterunitCallerFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                ListAndTotalCount<InterunitCallerInfo> list = new ListAndTotalCount<InterunitCallerInfo>();
                int totalCount;
                // The DAL reports the total through the out parameter, apart from the rows of the
                // requested page, and that number is stored as is.
                DataTable dt = this.DAL.SelectCallerList(filter, pageIndex, pageSize, out totalCount);

                list.TotalCount = totalCount;
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitCallerInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询没有被同业库往来单位记录的通话记录 - 公海池
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitCallerInfo> GetNoCoCallerList(InterunitCallerFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                ListAndTotalCount<InterunitCallerInfo> list = new ListAndTotalCount<InterunitCallerInfo>();
                int totalCount;
                // Same shape as GetCallerList, but backed by SelectNoCoCallerList, a different DAL
                // query.
                DataTable dt = this.DAL.SelectNoCoCallerList(filter, pageIndex, pageSize, out totalCount);

                list.TotalCount = totalCount;
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitCallerInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }

        public void RemoveCallLogList(List<string> logIds)
        {
            // No try/catch here: an exception from the DAL reaches the caller as thrown, without
            // logging.
            DAL.DeleteCallLogList(logIds);
        }
        public void RemoveCallLogCoInterunit(int logid)
        {
            // Passes an empty string as the type id for a one-element id array, through the same
            // DAL update SetCallLogCoInterunit uses; the two differ only in the id written.
            DAL.UpdateCallogCoInterunit(string.Empty, new int[] { logid });
        }
        public void SetCallLogCoInterunit(int[] logids, string interunittypeid)
        {
            // One DAL call applies the single type id to every log id in the array.
            DAL.UpdateCallogCoInterunit(interunittypeid, logids);
        }
        public ListAndTotalCount<InterunitInfo> GetHasChangeLogInterunitList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                int totalCount;
                // sortStr is forwarded to the DAL untouched; this layer does not check it.
                DataTable dt = this.DAL.SelectHasChangeLogInterunitList(filter, pageIndex, pageSize, sortStr, out totalCount);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                list.TotalCount = totalCount;
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }


        #region ---  销售跟踪分析中的 往来单位统计 公海池
        public ListAndTotalCount<InterunitInfo> GetCoSaleTaskAnalyzeData(InterCoSaleTaskAnalyzeFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                int recordCount=0;
                // The final argument is 0 here and 1 in GetAllExportData; unlike the other paged
                // queries, no out parameter returns the total.
                DataTable dt = this.DAL.SelectCoSaleTaskAnalyzeData(filter, pageIndex, pageSize, sortStr,0);
                // The total is read from the RecordCount column of the first row, so the result
                // must include that column; with no rows it stays 0. A page of 20 rows whose first
                // row holds RecordCount 135 gives TotalCount 135.
                if (dt.Rows.Count > 0)
                    recordCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                list.TotalCount = recordCount;
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }
        public DataTable GetAllExportData(InterCoSaleTaskAnalyzeFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                DataTable dtResult = new DataTable();
                dtResult.Columns.Add("客户名称", typeof(string));
                dtResult.Columns.Add("单位编号", typeof(string));
                dtResult.Columns.Add("电话", typeof(string));
                dtResult.Columns.Add("传真", typeof(string));
                dtResult.Columns.Add("Email", typeof(string));
                dtResult.Columns.Add("创建日期", typeof(string));
                dtResult.Columns.Add("创建人", typeof(string));
                dtResult.Columns.Add("所属部门", typeof(string));
                // The header names are also added as the first data row, so the returned table
                // always has one more row than the DAL result.
                dtResult.Rows.Add(new object[] { "客户名称", "单位编号", "电话", "传真", "Email", "创建日期", "创建人", "所属部门" });
                // Passes 1 as the final argument where GetCoSaleTaskAnalyzeData passes 0;
                // pageIndex, pageSize and sortStr are forwarded unchanged, and RecordCount is not
                // read.
                DataTable dt = this.DAL.SelectCoSaleTaskAnalyzeData(filter, pageIndex, pageSize, sortStr,1);
                foreach (DataRow dr in dt.Rows)
                {
                    // Fields are copied by position into the columns declared above, in header
                    // order; if any of the eight source columns is missing, the indexer throws and
                    // the catch below turns that into a ProgramException.
                    DataRow newdr = dtResult.NewRow();
                    newdr[0] = dr["Name"];
                    newdr[1] = dr["SerialNumber"];
                    newdr[2] = dr["Telephone"];
                    newdr[3] = dr["Fax"];
                    newdr[4] = dr["Email"];
                    newdr[5] = dr["CreateDate"];
                    newdr[6] = dr["CreatorName"];
                    newdr[7] = dr["DepartmentName"];
                    dtResult.Rows.Add(newdr);
                }
                return dtResult;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 往来单位变更历史统计

        public List<CoObjectConfigItemInfo> GetInterunitChangeDetail(string interunitTypeId, DateTime? startChangeDate, DateTime? endChangeDate)
        {
            try
            {
                List<CoObjectConfigItemInfo> list = new List<CoObjectConfigItemInfo>();
                // Either date bound may be null; both are passed to the DAL as given.
                DataTable dt = this.DAL.SelectInterunitChangeDetail(interunitTypeId, startChangeDate, endChangeDate);
                // One CustomerConfigInfo serves every row of this call.
                CustomerConfigInfo config = new CustomerConfigInfo();
                foreach (DataRow dr in dt.Rows)
                {
                    // The object column is converted to int and looked up; rows with no matching
                    // item are dropped, so the list can be shorter than the table, and a repeated
                    // value adds an entry each time.
                    CoObjectConfigItemInfo configItem = config.GetCoObjectConfigItem(Convert.ToInt32(dr["object"]));
                    if (configItem != null) list.Add(configItem);
                }
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region ---  往来单位报表
        /// <summary>
        /// The report methods from here on share one pattern: the DAL fills totalRec through an out
        /// parameter, each row becomes an InterunitInfo, and the total is set after the rows. They
        /// differ only in filter type and DAL query.
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetCoActivityAnalyze(InterCoActivityAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // The initial 0 is always overwritten, since C# requires the DAL to assign an out
                // parameter before it returns normally.
                int totalRec = 0;
                DataTable dt = this.DAL.SelectCoActivityAnalyzeData(filter, pageIndex, pageSize, out totalRec);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                list.TotalCount = totalRec;
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }
        public ListAndTotalCount<InterunitInfo> GetCoContractAnalyze(CoContractAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalRec = 0;
                // Contract report: same flow as the activity report above.
                DataTable dt = this.DAL.SelectCoContractAnalyzeData(filter, pageIndex, pageSize, out totalRec);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                list.TotalCount = totalRec;
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }
        public ListAndTotalCount<InterunitInfo> GetCoFeeAnalyze(CoFeeAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalRec = 0;
                // Fee report: same flow, with the total assigned after the rows.
                DataTable dt = this.DAL.SelectCoFeeAnalyzeData(filter, pageIndex, pageSize, out totalRec);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                list.TotalCount = totalRec;
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }
        public ListAndTotalCount<InterunitInfo> GetCoPriceAnalyze(CoPriceAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalRec = 0;
                // Price report: same flow as the reports above.
                DataTable dt = this.DAL.SelectCoPriceAnalyzeData(filter, pageIndex, pageSize, out totalRec);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                list.TotalCount = totalRec;
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }

        public ListAndTotalCount<InterunitInfo> GetCoScheduleAnalyze(CoScheduleAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalRec = 0;
                // Schedule report: same flow as the reports above.
                DataTable dt = this.DAL.SelectCoScheduleAnalyzeData(filter, pageIndex, pageSize, out totalRec);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                list.TotalCount = totalRec;
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }

        public ListAndTotalCount<InterunitInfo> GetCoServiceAnalyze(CoServiceAnalyzeFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalRec = 0;
                // Service report: same flow; a DAL exception here is logged and wrapped like the
                // others.
                DataTable dt = this.DAL.SelectCoServiceAnalyzeData(filter, pageIndex, pageSize, out totalRec);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                list.TotalCount = totalRec;
                return list;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }
        
        #endregion

    }
}
