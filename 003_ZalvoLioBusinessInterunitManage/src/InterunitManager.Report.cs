/*
 * Mobile operating-report queries for customers. Each public method passes its data-layer call to
 * Select, which adds the shared error handling: custom CRM exceptions are rethrown as they are,
 * and anything else is logged and wrapped in a ProgramException carrying the original message.
 * FirstRow builds on Select for the single-row reports.
 */
using System;
using System.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 往来客户的统计报表与图表（移动端运营报表）
    /// </summary>
    public partial class InterunitManager
    {
        /// <summary>
        /// 客户经理报表：第一行，无数据时为 null
        /// </summary>
        public DataRow GetInterunitManagerReport(OperateChartFilter filter)
        {
            return FirstRow(() => DAL.SelectInterunitManagerReport(filter));
        }

        /// <summary>
        /// 新增客户报表：第一行，无数据时为 null
        /// </summary>
        public DataRow GetInterunitAddReport(OperateChartFilter filter)
        {
            return FirstRow(() => DAL.SelectInterunitAddReport(filter));
        }

        /// <summary>
        /// 新增客户图表
        /// </summary>
        public DataTable GetInterunitAddChart(OperateChartFilter filter)
        {
            return Select(() => DAL.SelectInterunitAddChart(filter));
        }

        /// <summary>
        /// 客户经理新增客户图表
        /// </summary>
        public DataTable GetInterunitManagerChart(OperateChartFilter filter)
        {
            return Select(() => DAL.SelectInterunitManagerChart(filter));
        }

        /// <summary>
        /// Returns null both when the query gives no table and when the table has no rows, so
        /// callers need to check only for null.
        /// </summary>
        private DataRow FirstRow(Func<DataTable> select)
        {
            DataTable dt = Select(select);
            return dt != null && dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        private DataTable Select(Func<DataTable> select)
        {
            try
            {
                // The delegate runs here, inside the try, so exceptions from the data layer get
                // the logging and wrapping below.
                return select();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
