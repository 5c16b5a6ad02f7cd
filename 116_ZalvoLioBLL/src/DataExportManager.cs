/*
 * Lists the columns that can be exported for employees and customers by turning each row from
 * DataExportManagerDAL into an ExportColumnInfo; contacts always get an empty list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class DataExportManager : CrmBllBase
    {
        private DataExportManagerDAL dal;

        public DataExportManager()
        {
            dal = new DataExportManagerDAL();
        }

        /// <summary>
        /// 查找员工对象可以导出的对象属性列，只有负责人能执行该操作
        /// </summary>
        /// <returns></returns>
        public List<ExportColumnInfo> GetEmployeeColumns()
        {
            // CRM custom exceptions are rethrown as they are; anything else is logged with the
            // unknown-error text and rethrown as ProgramException carrying only the message.
            try
            {
                DataTable dt = dal.SelectEmployeeExportCols();
                return StructureColumns(dt);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查找客户对象可以导出的对象属性列，只有负责人能执行该操作
        /// </summary>
        /// <returns></returns>
        public List<ExportColumnInfo> GetCustomerColumns(int template)
        {
            try
            {
                // The template number is passed unchanged to the DAL, so the column set depends on
                // the chosen customer template.
                DataTable dt = dal.SelectInterunitExportCols(template);
                return StructureColumns(dt);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<ExportColumnInfo> GetContactColumns()
        {
            // Always a new empty list, with no database call.
            return new List<ExportColumnInfo>();
        }

        /// <summary>
        /// Shared by both column queries; keeps row order and returns an empty list for a table
        /// with no rows.
        /// </summary>
        private List<ExportColumnInfo> StructureColumns(DataTable dt)
        {
            List<ExportColumnInfo> cols = new List<ExportColumnInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                cols.Add(new ExportColumnInfo(dr));
            }
            return cols;
        }
    }
}
