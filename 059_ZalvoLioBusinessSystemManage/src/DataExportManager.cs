/*
 * Builds the lists of columns a user can pick for an export. Each public method asks
 * DataExportManagerDAL for a DataTable. For the employee and customer lists, StructureColumns
 * turns every row into an ExportColumnInfo and keeps the order the data layer returned. The
 * dynamic customer columns are returned as the raw DataTable. A CrmCustomException passes through
 * untouched. Any other failure is logged with the unknown-error text and rethrown as a
 * ProgramException that carries only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;


namespace ZalvoLio.Business.SystemManage
{
    public class DataExportManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and reused by every method that reads data.
        /// </summary>
        private DataExportManagerDAL dal;

        public DataExportManager(LoginUserInfo user)
            : base(user)
        {
            this.dal = new DataExportManagerDAL();
        }

        public List<ExportColumnInfo> GetEmployeeColumns()
        {
            try
            {
                DataTable dt = dal.SelectEmployeeExportCols();

                return StructureColumns(dt);
            }
            catch (Common.Exception.CrmCustomException)
            {
                // Custom exceptions come back out through a plain throw, which keeps their stack
                // trace; they are neither logged nor wrapped here.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        public List<ExportColumnInfo> GetCustomerColumns(int template)
        {
            try
            {
                DataTable dt = dal.SelectInterunitExportCols(template);

                return StructureColumns(dt);
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取客户动态列
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public DataTable GetCustomerDynamicColumns(int template)
        {
            try
            {
                // Unlike the two column lists, this result is not mapped to ExportColumnInfo;
                // callers read its Name, DisplayName and ShowType columns directly.
                return dal.SelectInterunitDynamicExportCols(template);                
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public List<ExportColumnInfo> GetContactColumns()
        {
            return new List<ExportColumnInfo>();
        }


        private List<ExportColumnInfo> StructureColumns(DataTable dt)
        {
            List<ExportColumnInfo> cols = new List<ExportColumnInfo>();

            // An empty table gives an empty list, not null.
            foreach (DataRow row in dt.Rows)
            {
                cols.Add(new ExportColumnInfo(row));
            }

            return cols;
        }
    }
}
