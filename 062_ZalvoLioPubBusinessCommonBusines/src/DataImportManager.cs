/*
 * Imports customers with their contacts, products, customer products and employees from an Excel
 * file, and lists the sheets, sheet columns and system target fields that such an import works
 * with. Each import follows the same sequence: validate the settings, read the chosen sheet into a
 * DataTable through a new DataImportManagerDAL, pass the table and the column map to the matching
 * DAL insert method, write an audit log entry, and return the DAL's record count. The listing
 * methods turn DAL DataTables into ListItem or DataMapInfo lists. The class declares no fields, so
 * calls share only the login user and logger from the base class. Every method apart from the
 * constructor logs any exception other than CrmCustomException and raises it again as
 * ProgramException.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web.Security;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.Configuration;
using DataExport;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 数据导入业务类。
    /// </summary>
    public class DataImportManager : CrmBllBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">登录用户信息</param>
        public DataImportManager(LoginUserInfo user) : base(user) { }

        #region 客户

        /// <summary>
        /// 客户数据导入
        /// </summary>
        /// <param name="model">设置信息</param>
        /// <returns>成功时返回记录数。</returns>
        public int ImportCustomer(ImportCustomerSettingInfo model, List<CustomerMapInfo> mapInfo, out string errorLogFileName)
        {
            // The whole import runs inside this try, so a failure in the configuration lookup, the
            // tree query or the DAL is handled by the two catch blocks at the end of the method.
            try
            {
                //先验证客户配置
                CustomerConfigInfo config = SystemConfigManager.Create<CustomerConfigInfo>(true);
                // Because of short-circuit evaluation, the style tree is queried only when
                // AllowCreateInLeafStyle is false. With that flag false and model.Style having
                // child nodes, the import stops here with a business error.
                if (!config.AllowCreateInLeafStyle && new TreeCommonManager(TreeType.InterunitStyle, CurrentUserInfo).HasChildren(model.Style, 1))
                {
                    // The message comes from the shared resource strings, so the caller sees
                    // localized text rather than a fixed string.
                    throw new Common.Exception.BusinessException(Common.Resources.UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFSTYLE);
                }
                // Same rule for the target department: the department tree is consulted only when
                // AllowCreateInLeafDepartment is false, and a department with children aborts the
                // import.
                if (!config.AllowCreateInLeafDepartment && new TreeCommonManager(TreeType.Department, CurrentUserInfo).HasChildren(model.BelongToDepartment, 1))
                {
                    throw new Common.Exception.BusinessException(Common.Resources.UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFDEPT);
                }
                // Runs after both configuration checks, so an empty column map is reported only
                // when neither tree rule has already rejected the settings.
                CheckCustomerSetting(model, mapInfo);
                DataImportManagerDAL dal;
                dal = new DataImportManagerDAL();
                // Reads the data at model.XlsFilePath, selected by model.BasicClass, into a
                // DataTable. The other three imports read their tables the same way.
                var dt = dal.SelectListExcelData(model.XlsFilePath, model.BasicClass);
                // The DAL inserts the rows according to the column map, sets errorLogFileName, and
                // returns the count that this method hands back unchanged.
                int i = dal.InsertCustomerDt(model, dt, mapInfo, out errorLogFileName);

                //记录日志
                try
                {
                    // The audit entry has its own empty catch, so a failure to record it does not
                    // turn an already completed insert into an error for the caller.
                    PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.DataImport, CrmBizObjectType.Customer, "批量导入客户与联系人数据");
                }
                catch { }
                return i;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                // A CrmCustomException is rethrown without logging or wrapping, so its own message
                // reaches the caller.
                throw ex;
            }
            catch (Exception ex)
            {
                // The log receives the unknown-error text followed by the full exception text,
                // including its stack trace.
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // The caller receives only ex.Message inside a ProgramException; the original
                // exception object is not attached.
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        #region 产品
        /// <summary>
        /// 产品数据导入
        /// </summary>
        /// <param name="model">设置信息</param>
        /// <returns>成功时返回记录数。</returns>
        public int ImportProduct(ImportCommoditySettingInfo model, List<CommodityMapInfo> mapInfo, out string successButHaveErrMsg)
        {
            try
            {
                // Product import has no configuration checks. Only the column map is validated
                // before the file is read.
                CheckCommoditySetting(model, mapInfo);
                DataImportManagerDAL dal;
                dal = new DataImportManagerDAL();
                var dt = dal.SelectListExcelData(model.XlsFilePath, model.BasicClass);
                // The DAL returns the inserted count and sets successButHaveErrMsg; both go
                // straight back to the caller.
                int i = dal.InsertCommodityDt(model, dt, mapInfo, out successButHaveErrMsg);

                //记录日志
                try
                {
                    // The audit entry is recorded under the Commodity object type. As with
                    // customers, a logging failure is ignored and the count is still returned.
                    PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.DataImport, CrmBizObjectType.Commodity, "批量导入产品数据");
                }
                catch { }
                return i;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion
        
        #region 客户产品
        /// <summary>
        /// 客户产品数据导入
        /// </summary>
        /// <param name="model">设置信息</param>
        /// <returns>成功时返回记录数。</returns>
        public int ImportInterunitProduct(ImportInterunitProductSettingInfo model, List<DataMapInfo> mapInfo, out string successButHaveErrMsg)
        {
            try
            {
                // Same flow as product import, but the map element type is the general DataMapInfo
                // rather than a dedicated map class.
                CheckInterunitProductSetting(model, mapInfo);
                DataImportManagerDAL dal = new DataImportManagerDAL();
                var dt = dal.SelectListExcelData(model.XlsFilePath, model.BasicClass);
                // The DAL's insert for customer products receives the same sheet table and map,
                // and fills successButHaveErrMsg for the caller.
                int i = dal.InsertInterunitProductDt(model, dt, mapInfo, out successButHaveErrMsg);

                //记录日志
                try
                {
                    PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.DataImport, CrmBizObjectType.InterunitProduct, "批量导入客户产品数据");
                }
                catch { }
                return i;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion
        #region 职员
        /// <summary>
        /// 职员数据导入
        /// </summary>
        /// <param name="model">设置信息</param>
        /// <returns>成功时返回记录数。</returns>
        public int ImportEmployee(ImportEmployeeSettingInfo model, List<EmployeeMapInfo> mapInfo, out string successButHaveErrMsg)
        {
            try
            {
                // Employee import also skips configuration checks and validates only that the
                // column map has entries.
                CheckEmployeeSetting(model, mapInfo);
                DataImportManagerDAL dal = new DataImportManagerDAL();
                var dt = dal.SelectListExcelData(model.XlsFilePath, model.BasicClass);
                // The count and successButHaveErrMsg returned here come directly from the DAL's
                // employee insert.
                int i = dal.InsertEmployeeDt(model, dt, mapInfo, out successButHaveErrMsg);

                //记录日志
                try
                {
                    PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.DataImport, CrmBizObjectType.Employee, "批量导入职员数据");
                }
                catch { }
                return i;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Rejects an empty customer column map with a business error. A null mapInfo fails at the
        /// Count access with NullReferenceException, which the general catch logs and converts into
        /// ProgramException.
        /// </summary>
        private void CheckCustomerSetting(ImportCustomerSettingInfo model, List<CustomerMapInfo> mapInfo)
        {
            try
            {
                if (mapInfo.Count == 0)
                {
                    throw new Common.Exception.BusinessException("需要设置列名映射。");
                }
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Applies the same rule to the product column map: zero entries raise a business error
        /// before any file access in ImportProduct.
        /// </summary>
        private void CheckCommoditySetting(ImportCommoditySettingInfo model, List<CommodityMapInfo> mapInfo)
        {
            try
            {
                if (mapInfo.Count == 0)
                {
                    throw new Common.Exception.BusinessException("需要设置列名映射。");
                }
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Applies the same zero-entry rule to the customer-product map, which is a list of
        /// DataMapInfo.
        /// </summary>
        private void CheckInterunitProductSetting(ImportInterunitProductSettingInfo model, List<DataMapInfo> mapInfo)
        {
            try
            {
                if (mapInfo.Count == 0)
                {
                    throw new Common.Exception.BusinessException("需要设置列名映射。");
                }
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Applies the same zero-entry rule to the employee map, called first in ImportEmployee so
        /// an empty map never reaches the DAL.
        /// </summary>
        private void CheckEmployeeSetting(ImportEmployeeSettingInfo model, List<EmployeeMapInfo> mapInfo)
        {
            try
            {
                if (mapInfo.Count == 0)
                {
                    throw new Common.Exception.BusinessException("需要设置列名映射。");
                }
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取工作薄列表。
        /// </summary>
        /// <param name="xlsFilePath">Excel文件路径</param>
        /// <returns>工作薄列表。</returns>
        public List<Common.Model.ListItem> SelectSheetList(string xlsFilePath)
        {
            try
            {
                DataImportManagerDAL dal = new DataImportManagerDAL();
                // Each row of the table returned by the DAL becomes one list item, in the same
                // order; an empty table gives an empty list.
                var dt = dal.SelectSheetList(xlsFilePath);
                List<Common.Model.ListItem> list = new List<Common.Model.ListItem>();
                foreach (DataRow dr in dt.Rows)
                {
                    // The same TABLE_NAME string is passed as both constructor arguments of the
                    // item.
                    list.Add(new Common.Model.ListItem(dr["TABLE_NAME"].ToString(), dr["TABLE_NAME"].ToString()));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取工作薄列名列表。
        /// </summary>
        /// <param name="xlsFilePath">Excel文件路径</param>
        /// <param name="tablename">工作薄</param>
        /// <returns></returns>
        public List<Common.Model.ListItem> SelectSheetSchema(string xlsFilePath,string tablename)
        {
            try
            {
                DataImportManagerDAL dal = new DataImportManagerDAL();
                // The sheet name is passed to the DAL unchanged alongside the file path.
                var dt = dal.SelectSheetSchema(xlsFilePath,tablename);
                List<Common.Model.ListItem> list = new List<Common.Model.ListItem>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Column_Name from each schema row is used for both item arguments, giving one
                    // entry per row of the schema table.
                    list.Add(new Common.Model.ListItem(dr["Column_Name"].ToString(), dr["Column_Name"].ToString()));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取系统的产品导入字段。
        /// </summary>
        /// <returns></returns>
        public List<DataMapInfo> SelectCommodityMapData()
        {
            try
            {
                DataImportManagerDAL dal = new DataImportManagerDAL();
                // Returns the product fields that a column map can target; the table's rows become
                // DataMapInfo objects below.
                var dt = dal.SelectCommodityMapData();
                List<DataMapInfo> list = new List<DataMapInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    // The DataMapInfo constructor reads each row. The list keeps the DAL's row
                    // order and is empty when the table has no rows.
                    list.Add(new DataMapInfo(dr));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取系统的客户+产品导入字段。
        /// </summary>
        /// <returns></returns>
        public List<DataMapInfo> SelectInterunitProductMapData()
        {
            try
            {
                DataImportManagerDAL dal = new DataImportManagerDAL();
                // Returns the customer-product target fields, converted row by row exactly as in
                // SelectCommodityMapData.
                var dt = dal.SelectInterunitProductMapData();
                List<DataMapInfo> list = new List<DataMapInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new DataMapInfo(dr));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取系统的职员导入字段。
        /// </summary>
        /// <returns></returns>
        public List<DataMapInfo> SelectEmployeeMapData()
        {
            try
            {
                DataImportManagerDAL dal = new DataImportManagerDAL();
                // Returns the employee target fields, converted row by row into DataMapInfo in
                // table order.
                var dt = dal.SelectEmployeeMapData();
                List<DataMapInfo> list = new List<DataMapInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new DataMapInfo(dr));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取系统的默认导入字段。
        /// 导入客户用的。
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public int SelectDefaultMapData(string style)
        {
            try
            {
                DataImportManagerDAL dal = new DataImportManagerDAL();

                // The int from the DAL is returned as is. SelectCustomerMapData passes it on to
                // the DAL's customer field query.
                return dal.SelectDefaultMapData(style);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取系统的客户导入字段。
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public List<DataMapInfo> SelectCustomerMapData(string style)
        {
            try
            {
                DataImportManagerDAL dal = new DataImportManagerDAL();
                // The style is first resolved to an int through SelectDefaultMapData, which makes
                // its own DAL call with its own exception handling. The DAL then receives that
                // int, not the style string.
                var dt = dal.SelectCustomerMapData(SelectDefaultMapData(style));
                List<DataMapInfo> list = new List<DataMapInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new DataMapInfo(dr));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取系统的联系人导入字段。
        /// </summary>
        /// <returns></returns>
        public List<DataMapInfo> SelectLinkmanMapData()
        {
            try
            {
                DataImportManagerDAL dal = new DataImportManagerDAL();
                // Contact target fields take no parameter, unlike customer fields, and are
                // converted row by row into DataMapInfo.
                var dt = dal.SelectLinkmanMapData();
                List<DataMapInfo> list = new List<DataMapInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new DataMapInfo(dr));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
    }
}
