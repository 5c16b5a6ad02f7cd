/*
 * Runs bulk imports of customer, product and employee records from an Excel workbook, and supplies
 * the lists an import screen needs: sheet names, column names and the field mapping data for each
 * record kind. Each import checks its settings first. It then reads the sheet through
 * DataImportManagerDAL.SelectListExcelData and passes those rows, with the column mappings, to the
 * matching DAL insert, returning the DAL's int result and its out message. Every public method
 * builds its own DataImportManagerDAL, so calls share no state. A CrmCustomException passes on
 * unchanged, while any other exception is logged and its message wrapped in a ProgramException.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ListItem = ZalvoLio.Common.Model.ListItem;
using DataExport;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 数据导入管理
    /// </summary>
    public class DataImportManager : CrmBllBase
    {
        #region 导入客户
        /// <summary>
        /// 导入客户资料
        /// </summary>
        /// <param name="model"></param>
        /// <param name="mapInfo"></param>
        /// <param name="successButHaveErrMsg"></param>
        /// <returns></returns>
        public int ImportCustomer(ImportCustomerSettingInfo model, List<CustomerMapInfo> mapInfo, out string successButHaveErrMsg)
        {
            // The outer handlers split failures in two: a CrmCustomException leaves unchanged, and
            // any other exception is written to the log with the UNKNOWN_ERROR text and the full
            // exception text, then replaced by a ProgramException carrying only its message.
            try
            {
                try
                {
                    #region 检查不能在底层行情况

                    // The two Allow flags on this configuration decide whether the chosen style
                    // and department nodes may have children; the true argument to Create is
                    // passed as given.
                    CustomerConfigInfo configureValue = ConfigBuilder.Create<CustomerConfigInfo>(true);

                    if (configureValue.AllowCreateInLeafStyle == false)
                    {
                        // With AllowCreateInLeafStyle false, an import whose model.Style node in
                        // the Style tree has children is refused before the mappings are checked
                        // or any sheet is read.
                        if (new TreeCommonManager(TreeType.Style).HasChildren(model.Style, 1) == true)
                        {
                            throw new BusinessException(UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFSTYLE);
                        }
                    }

                    if (configureValue.AllowCreateInLeafDepartment == false)
                    {
                        // Same rule for the Department tree and model.BelongToDepartment; because
                        // the style check runs first, a setting that fails both reports only the
                        // style message.
                        if (new TreeCommonManager(TreeType.Department).HasChildren(model.BelongToDepartment, 1) == true)
                        {
                            throw new BusinessException(UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFDEPT);
                        }
                    }
                    #endregion
                }
                catch
                {
                    throw;
                }
                // The mapping list is checked only after the tree rules pass, and an empty list
                // ends the import before SelectListExcelData is called, so no rows are inserted.
                CheckCustomerSetting(model, mapInfo);
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // SelectListExcelData runs before InsertCustomerDt is entered, reading rows from
                // model.XlsFilePath with model.BasicClass; the insert then applies mapInfo to
                // those rows and fills successButHaveErrMsg for the caller along with the returned
                // int.
                var result = DAL.InsertCustomerDt(model, DAL.SelectListExcelData(model.XlsFilePath, model.BasicClass), mapInfo, out successButHaveErrMsg);
                try
                {
                    // Logging has its own try with an empty catch, so a failed log write after the
                    // rows are already inserted does not turn a finished import into an error for
                    // the caller.
                    LogInfoManager.Singleton.AddLog(LogAction.DataImport, CrmBizObjectType.Customer, "批量导入客户与联系人数据");//记录日志
                }
                catch
                { }
                // The DAL's int result is returned unchanged; the log call above has no effect on
                // it.
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                // The stack trace and exception type survive only in this log entry, since the
                // ProgramException thrown next carries only ex.Message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 导入产品
        /// <summary>
        /// 导入产品资料
        /// </summary>
        /// <param name="model"></param>
        /// <param name="mapInfo"></param>
        /// <param name="successButHaveErrMsg"></param>
        /// <returns></returns>
        public int ImportProduct(ImportCommoditySettingInfo model, List<CommodityMapInfo> mapInfo, out string successButHaveErrMsg)
        {
            try
            {
                // Products skip the tree checks that customers get: only the mapping count is
                // checked, then the same read-then-insert order follows.
                CheckCommoditySetting(model, mapInfo);
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // The sheet is read from model.XlsFilePath with model.BasicClass before
                // InsertCommodityDt applies the product mappings and sets successButHaveErrMsg.
                var result = DAL.InsertCommodityDt(model, DAL.SelectListExcelData(model.XlsFilePath, model.BasicClass), mapInfo, out successButHaveErrMsg);
                try
                {
                    // A failed log write is swallowed here as well, so the product import's result
                    // still reaches the caller.
                    LogInfoManager.Singleton.AddLog(LogAction.DataImport, CrmBizObjectType.Commodity, "批量导入产品数据");//记录日志
                }
                catch
                { }
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 导入职员
        /// <summary>
        /// 导入职员
        /// </summary>
        /// <param name="model"></param>
        /// <param name="mapInfo"></param>
        /// <param name="successButHaveErrMsg"></param>
        /// <returns></returns>
        public int ImportEmployee(ImportEmployeeSettingInfo model, List<EmployeeMapInfo> mapInfo, out string successButHaveErrMsg)
        {
            try
            {
                // Employees follow the product path: mapping count check, sheet read, then
                // InsertEmployeeDt with the employee mappings.
                CheckEmployeeSetting(model, mapInfo);
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                var result = DAL.InsertEmployeeDt(model, DAL.SelectListExcelData(model.XlsFilePath, model.BasicClass), mapInfo, out successButHaveErrMsg);
                try
                {
                    // The log write is isolated as in the other imports, so a failure here never
                    // hides the insert result.
                    LogInfoManager.Singleton.AddLog(LogAction.DataImport, CrmBizObjectType.Employee, "批量导入职员数据");//记录日志
                }
                catch
                { }
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 检查客户导入设置
        /// </summary>
        private void CheckCustomerSetting(ImportCustomerSettingInfo model, List<CustomerMapInfo> mapInfo)
        {
            try
            {
                // Only the count of mapInfo is checked and model is not examined. A null mapInfo
                // throws on Count, and the general handler below logs that exception and raises a
                // ProgramException instead of the business message.
                if (mapInfo.Count == 0)
                {
                    throw new BusinessException("需要设置列名映射。");
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查产品导入设置
        /// </summary>
        private void CheckCommoditySetting(ImportCommoditySettingInfo model, List<CommodityMapInfo> mapInfo)
        {
            try
            {
                // Same rule as the customer check: an empty product mapping list stops the import
                // with the same message, and model is not read.
                if (mapInfo.Count == 0)
                {
                    throw new BusinessException("需要设置列名映射。");
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查职员导入设置
        /// </summary>
        private void CheckEmployeeSetting(ImportEmployeeSettingInfo model, List<EmployeeMapInfo> mapInfo)
        {
            try
            {
                // Same rule again for employee mappings; the three checks differ only in their
                // parameter types.
                if (mapInfo.Count == 0)
                {
                    throw new BusinessException("需要设置列名映射。");
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询Sheet列表
        /// </summary>
        /// <param name="xlsFilePath"></param>
        /// <returns></returns>
        public List<ListItem> SelectSheetList(string xlsFilePath)
        {
            try
            {
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // The DAL's sheet table for the given workbook path is read row by row; an empty
                // table gives an empty list.
                DataTable dt = DAL.SelectSheetList(xlsFilePath);
                List<ListItem> items = new List<ListItem>();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row's TABLE_NAME is passed as both ListItem arguments, so the sheet
                    // name serves as both display text and value.
                    items.Add(new ListItem(row["TABLE_NAME"].ToString(), row["TABLE_NAME"].ToString()));
                }
                return items;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询Schema
        /// </summary>
        /// <param name="xlsFilePath"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public List<ListItem> SelectSheetSchema(string xlsFilePath, string tablename)
        {
            try
            {
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // The schema table for one sheet is turned into one ListItem per row, in the order
                // the DAL returns them.
                DataTable dt = DAL.SelectSheetSchema(xlsFilePath, tablename);
                List<ListItem> items = new List<ListItem>();
                foreach (DataRow row in dt.Rows)
                {
                    // Column_Name is passed as both ListItem arguments, so a selected column is
                    // identified by its own name.
                    items.Add(new ListItem(row["Column_Name"].ToString(), row["Column_Name"].ToString()));
                }
                return items;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询产品基本映射数据
        /// </summary>
        /// <returns></returns>
        public List<DataMapInfo> SelectCommodityMapData()
        {
            try
            {
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // The product mapping rows take no argument, so every call gets the same set from
                // the DAL.
                DataTable dt = DAL.SelectCommodityMapData();
                List<DataMapInfo> li = new List<DataMapInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row is converted by the DataMapInfo DataRow constructor, giving one
                    // entry per mapping row.
                    li.Add(new DataMapInfo(row));
                }
                return li;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询职员基本映射数据
        /// </summary>
        /// <returns></returns>
        public List<DataMapInfo> SelectEmployeeMapData()
        {
            try
            {
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // Employee mapping data, like product data, has no style or other argument.
                DataTable dt = DAL.SelectEmployeeMapData();
                List<DataMapInfo> li = new List<DataMapInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    li.Add(new DataMapInfo(row));
                }
                return li;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询Style默认映射数据
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public int SelectDefaultMapData(string style)
        {
            try
            {
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // The style string goes to the DAL unchanged, and the int that comes back is what
                // SelectCustomerMapData passes on as its query argument.
                return DAL.SelectDefaultMapData(style);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询客户基本映射数据
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public List<DataMapInfo> SelectCustomerMapData(string style)
        {
            try
            {
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // Customer mappings depend on the style: SelectDefaultMapData(style) runs first,
                // and its int result, not the style string, selects the mapping rows. An error in
                // that inner call has already passed through its own catch blocks before reaching
                // these.
                DataTable dt = DAL.SelectCustomerMapData(this.SelectDefaultMapData(style));
                List<DataMapInfo> li = new List<DataMapInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    li.Add(new DataMapInfo(row));
                }
                return li;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询联系人基本映射数据
        /// </summary>
        /// <returns></returns>
        public List<DataMapInfo> SelectLinkmanMapData()
        {
            try
            {
                var DAL = new ZalvoLio.DAL.DataImportManagerDAL();
                // Linkman mapping rows take no style argument, unlike the customer mapping rows
                // above.
                DataTable dt = DAL.SelectLinkmanMapData();
                List<DataMapInfo> li = new List<DataMapInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    li.Add(new DataMapInfo(row));
                }
                return li;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
