/*
 * Serves the system-management screens for importing customers, commodities and employees from an
 * uploaded spreadsheet, plus a provider check and the operator-activity analysis pages. An import
 * takes two steps: a TableList action reads the sheet's columns and the target field definitions
 * into ViewBag for a mapping view, and an Import action is posted with the settings and the chosen
 * mappings as JSON. Every spreadsheet path passes through GetServerPath and then Server.MapPath to
 * become a physical file path. Failures come back through CrmJson(ex) rather than as an error
 * page.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.Model;
using System.Web.Security;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using DataExport;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;
using System.Data;
using System.Web.UI;
using Newtonsoft.Json;
using ZalvoLio.BLL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;



namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {

        [CrmHandleError]
        public ActionResult CheckACEOLEDB12()
        {
            // The outer try only guards the CrmJson call; registry problems are handled by the
            // inner try.
            try
            {
                // Stays false unless the registry holds the expected class id, so any failure
                // below reports the provider as missing.
                bool OK = false;
                try
                {
                    // OpenSubKey returns null when the key is absent, so the next line then throws
                    // a NullReferenceException. The empty catch swallows it and OK stays false.
                    var sKey = Registry.ClassesRoot.OpenSubKey(@"Microsoft.ACE.OLEDB.12.0\CLSID");
                    // An empty name reads the key's default value, which holds the class id.
                    var sValue = sKey.GetValue("");
                    if (sValue != null)
                    {
                        var svalueStr = sValue.ToString();
                        if (!string.IsNullOrWhiteSpace(svalueStr))
                        {
                            // The comparison ignores case and surrounding whitespace against one
                            // fixed class id string.
                            OK = svalueStr.Trim().ToUpper() == @"{3BE786A0-0366-4F5C-9434-25CF162E475E}";
                        }
                    }
                }
                catch { }
                return CrmJson(OK);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

		
		
		#region 客户在线导入

        [CrmHandleError]
        [HttpPost]
        public ActionResult OnlineImportCustomerImport(ImportCustomerSettingInfo model, string jsonStr)
        {
            // The Import actions below share this shape and differ only in the mapping type and
            // the DataImportManager method they call.
            try
            {
                // When jsonStr is empty nothing is imported, and the response carries count 0 with
                // an empty error string.
                int count = 0;
                string Error = string.Empty;                
                List<CustomerMapInfo> maplist = new List<CustomerMapInfo>();
                if (!string.IsNullOrWhiteSpace(jsonStr))
                {
                    // The posted JSON is the list of column-to-field mappings built in the mapping
                    // view.
                    maplist = JsonConvert.DeserializeObject<List<CustomerMapInfo>>(jsonStr);
                    // The client sends a virtual URL. It is rewritten to an application-relative
                    // "~" path and then mapped to a physical path before the import reads the
                    // file.
                    model.XlsFilePath = System.Web.HttpContext.Current.Server.MapPath(GetServerPath(model.XlsFilePath));
                    // The import reports how many rows it handled in its return value and any
                    // problem text through Error. Both are sent back together.
                    count = new DataImportManager().ImportCustomer(model, maplist, out Error);
                }
                return CrmJson(new lv<int, string>(count, Error));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }
        #endregion

        #region 商品在线导入

        [CrmHandleError]
        [HttpPost]
        public ActionResult OnlineImportCommodityImport(ImportCommoditySettingInfo model, string jsonStr)
        {
            try
            {
                int count = 0;
                string Error = string.Empty;
                
                List<CommodityMapInfo> maplist = new List<CommodityMapInfo>();
                // Same guard as the customer import: without mappings no file is opened.
                if (!string.IsNullOrWhiteSpace(jsonStr))
                {
                    maplist = JsonConvert.DeserializeObject<List<CommodityMapInfo>>(jsonStr);
                    model.XlsFilePath = System.Web.HttpContext.Current.Server.MapPath(GetServerPath(model.XlsFilePath));
                    count = new DataImportManager().ImportProduct(model, maplist, out Error);
                }
                return CrmJson(new lv<int, string>(count, Error));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
            
        }
        #endregion

        #region 员工在线导入

        [CrmHandleError]
        [HttpPost]
        public ActionResult OnlineImportEmployeeImport(ImportEmployeeSettingInfo model, string jsonStr)
        {
            try
            {
                int count = 0;
                string Error = string.Empty;                
                List<EmployeeMapInfo> maplist = new List<EmployeeMapInfo>();
                if (!string.IsNullOrWhiteSpace(jsonStr))
                {
                    maplist = JsonConvert.DeserializeObject<List<EmployeeMapInfo>>(jsonStr);
                    // Same path conversion as the other two imports, so the file must sit inside
                    // the web application.
                    model.XlsFilePath = System.Web.HttpContext.Current.Server.MapPath(GetServerPath(model.XlsFilePath));
                    count = new DataImportManager().ImportEmployee(model, maplist, out Error);
                }
                return CrmJson(new lv<int, string>(count, Error));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Builds a "~" path that Server.MapPath can resolve. Example: with ApplicationPath "/crm",
        /// "/crm/upload/a.xls" becomes "~/upload/a.xls"; with ApplicationPath "/", "/upload/a.xls"
        /// becomes "~/upload/a.xls".
        /// </summary>
        private static string GetServerPath(string xlsFilePath)
        {
            var Application = System.Web.HttpContext.Current.Request.ApplicationPath;
            // At the site root the application path is just "/", so it must not be stripped, or
            // every slash in the path would be removed.
            if (Application != "/")
            {
                xlsFilePath = "~" + xlsFilePath.Replace(System.Web.HttpContext.Current.Request.ApplicationPath, "");
            }
            else
            {
                xlsFilePath = "~" + xlsFilePath;
            }

            return xlsFilePath;
        }
        /// <summary>
        /// 获取首行数据
        /// </summary>

        public ActionResult OnlineImportProductTableList(string xlsFilePath, string tablename, string spChar)
        {
            try
            {
                var DataImpManager = new DataImportManager();
                // MapList holds the columns read from the named sheet. xlsList holds the target
                // fields they can be mapped to.
                ViewBag.MapList = DataImpManager.SelectSheetSchema(System.Web.HttpContext.Current.Server.MapPath(GetServerPath(xlsFilePath)), tablename);
                var maplist = new DataImportManager().SelectCommodityMapData();
                ViewBag.xlsList = maplist;                
                ViewBag.RowCount = maplist.Count;
                // Builds one comma-separated string of each field's isAllowNull value, in the same
                // order as xlsList, so the view can index it. Values A and B become "A,B," and
                // then "A,B".
                string isAllowNullList = "";
                foreach (DataMapInfo map in maplist)
                {
                    isAllowNullList += map.isAllowNull + ",";
                }
                // With no fields the string stays empty, and Substring is skipped because length -
                // 1 would be -1.
                if (!string.IsNullOrWhiteSpace(isAllowNullList))
                {
                    isAllowNullList = isAllowNullList.Substring(0, isAllowNullList.Length - 1);
                }
                ViewBag.isAllowNullList = isAllowNullList;
                // The separator character is only handed on to the view and is not used here.
                ViewBag.spChar = spChar;
                return View();
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }


        /// <summary>
        /// 获取首行数据
        /// </summary>

        public ActionResult OnlineImportEmployeeTableList(string xlsFilePath, string tablename)
        {
            try
            {
                var DataImpManager = new DataImportManager();
                ViewBag.MapList = DataImpManager.SelectSheetSchema(System.Web.HttpContext.Current.Server.MapPath(GetServerPath(xlsFilePath)), tablename);                
                // Unlike the product and customer actions, this reuses the same DataImportManager
                // instance for both lookups.
                var maplist = DataImpManager.SelectEmployeeMapData();
                ViewBag.xlsList = maplist;
                ViewBag.RowCount = maplist.Count;
                string isAllowNullList = "";
                foreach (DataMapInfo map in maplist)
                {
                    isAllowNullList += map.isAllowNull + ",";
                }
                if (!string.IsNullOrWhiteSpace(isAllowNullList))
                {
                    isAllowNullList = isAllowNullList.Substring(0, isAllowNullList.Length - 1);
                }
                ViewBag.isAllowNullList = isAllowNullList;
                
                return View();
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        /// <summary>
        /// 获取首行数据
        /// </summary>

        public ActionResult OnlineImportCustomerTableList(string xlsFilePath, string tablename, string Style)
        {
            try
            {
                var DataImpManager = new DataImportManager();
                ViewBag.MapList = DataImpManager.SelectSheetSchema(System.Web.HttpContext.Current.Server.MapPath(GetServerPath(xlsFilePath)), tablename);
                // Style selects which set of customer fields is offered for mapping.
                var maplist = new DataImportManager().SelectCustomerMapData(Style);
                ViewBag.xlsList = maplist;
                ViewBag.RowCount = maplist.Count;
                string isAllowNullList = "";
                foreach (DataMapInfo map in maplist)
                {
                    isAllowNullList += map.isAllowNull + ",";
                }
                if (!string.IsNullOrWhiteSpace(isAllowNullList))
                {
                    isAllowNullList = isAllowNullList.Substring(0, isAllowNullList.Length - 1);
                }
                ViewBag.isAllowNullList = isAllowNullList;


                //联系人列导入
                maplist = DataImpManager.SelectLinkmanMapData();
                // Contact fields are mapped from the same sheet, so the contact mapping reuses the
                // sheet columns already read into MapList.
                ViewBag.LinkmanMapList = ViewBag.MapList;
                ViewBag.LinkmanXlsList = maplist;
                ViewBag.LinkmanRowCount = maplist.Count;
                // Reset before building the contact list, otherwise it would be appended to the
                // customer fields' string.
                isAllowNullList = "";
                foreach (DataMapInfo map in maplist)
                {
                    isAllowNullList += map.isAllowNull + ",";
                }
                if (!string.IsNullOrWhiteSpace(isAllowNullList))
                {
                    isAllowNullList = isAllowNullList.Substring(0, isAllowNullList.Length - 1);
                }
                ViewBag.LinkmanIsAllowNullList = isAllowNullList;

                return View();
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }

        #endregion


        #region 操作状况分析

        /// <summary>
        /// 操作状况分析，起始页面
        /// </summary> 
        /// <returns></returns>
        [HttpGet]
        public ActionResult OperatorStateAnalyzerGeneralIndex()
        {
            return View();
        }

        /// <summary>
        /// 操作状况分析  列表
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param> 
        /// <returns></returns>
        [CrmHandleError]
        [HttpGet]
        public ActionResult OperatorStateAnalyzer_DataList(OperatorStateAnalyzerSearchFilter search, int? pageIndex, int? pageSize)
        {
            try
            {
                // Null filter texts become empty strings before the search is handed to the query.
                if (string.IsNullOrEmpty(search.ChvKeywords))
                { search.ChvKeywords = ""; }
                if (string.IsNullOrEmpty(search.ChvDepartment))
                { search.ChvDepartment = ""; }
                // The employee type always comes from the logged-in user and overwrites any value
                // posted by the client.
                search.SzEmployeeTypeID = CurrentUserInfo.TypeID;

                // pageIndex.Value and pageSize.Value are read next, so this call must leave both
                // parameters non-null.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                var list = LogInfoManager.Singleton.GetOperatorStateList( search,pageIndex.Value, pageSize.Value);
               
                return CrmJson(list);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult LogAnalyzer()
        {
            // Passes the current user's type id to the view. The list action above applies the
            // same value to its search.
            ViewBag.CurrentUserTypeId = CurrentUserInfo.TypeID;
            return View();
        }
        #endregion
        
    }
}
