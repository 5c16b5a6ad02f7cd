/*
 * Builds DataTables for exporting service records, either as a filtered, paged batch or as a
 * single record, and also manages service report login accounts and service templates. Both
 * exports use the default service template. They merge its query fields with its extension fields,
 * turn each requested column code into its display header, and, when "ProductAll" is requested,
 * spread a service's products over extra rows below its main row. Most public methods wrap their
 * work the same way: a CrmCustomException is rethrown unchanged, and any other exception is logged
 * and rethrown as ProgramException carrying only its message. The account and template methods
 * mostly validate their input or forward it to the DAL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Reflection;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Business.SystemManage;
using System.IO;
using Newtonsoft.Json;
using ZalvoLio.Business.Flow;


namespace ZalvoLio.Business.ServiceManage
{
    /// <summary>
    /// 服务业务规则类
    /// </summary>
    public partial class ServiceManager : CrmBllBase, IComment
    {
        #region 批量导出
        /// <summary>
        /// 获取所选择的导出数据
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        public DataTable GetAllExportData(List<string> ColumnName, string JSONFilter, int pageIndex, int pageSize, int returnAll, string advancedConditionList)
        {
            // Returns one table whose column names are the display headers of the requested codes,
            // not the codes themselves. Each service row from the paged query becomes one table
            // row, or several rows when "ProductAll" brings in products. All lookups use the
            // default service template, so every exported service uses that template's fields and
            // custom values.
            try
            {
                //获取模板业务类
                TemplateFieldManager templateFieldBll = new TemplateFieldManager(CurrentUserInfo);
                //最终返回的DataTable
                DataTable exportTable = new DataTable();
                // With an empty or whitespace filter nothing is queried: the table comes back with
                // no columns and no rows, yet the export log entry below is still written.
                if (string.IsNullOrWhiteSpace(JSONFilter) == false)
                {
                    JsonSerializer jserializer = new JsonSerializer();
                    StringReader serviceFilterReader = new StringReader(JSONFilter);
                    // The filter JSON is read into a ServiceFilter with default Json.NET settings,
                    // so JSON properties that match no ServiceFilter member are ignored.
                    ServiceFilter filter = jserializer.Deserialize<ServiceFilter>(new JsonTextReader(serviceFilterReader));
                    
                    // Advanced conditions come as a separate JSON array; when given, they replace
                    // whatever AdvancedConditionList the filter JSON set.
                    if (string.IsNullOrWhiteSpace(advancedConditionList) == false)
                    {
                        JsonSerializer conditionSerializer = new JsonSerializer();
                        StringReader conditionStringReader = new StringReader(advancedConditionList);
                        JsonTextReader conditionJsonReader = new JsonTextReader(conditionStringReader);
                        filter.AdvancedConditionList = conditionSerializer.Deserialize<List<AdvancedQueryConditionInfo>>(conditionJsonReader);
                    }
                    //获取模板
                    int templateId = new CRMSystemTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Service, null).TempletID;
                    //获取所有的列名表头列表
                    List<ConstDefineCustomSettingInfo> customFieldInfo = templateFieldBll.GetFieldList(new FieldTemplateListQueryFilter()
                    { CobjectType = CrmBizObjectType.Service, FieldType = FieldTemplateFieldType.Info, TemplateId = templateId, TemplateUsedType = FieldTemplateUsedType.Query }, null, null);  //所有字段
                    //获取扩展字段
                    List<ConstDefineCustomSettingInfo> extFieldList = GetExtFiledsList(templateId, true);
                    // Text area and attachment extension fields are removed before merging, so
                    // they are never offered as export headers; extension fields are appended
                    // after the template fields.
                    if (extFieldList != null)
                    {
                        extFieldList.RemoveAll(item => item.ShowType == FormFieldShowType.TextArea || item.ShowType == FormFieldShowType.Attachment);
                        if (extFieldList.Count > 0)
                        {
                            customFieldInfo.AddRange(extFieldList);
                        }
                    }
                    // pageIndex, pageSize and returnAll go straight to the query. The TypeID of
                    // each returned row is later the key for custom form values and for product
                    // rows.
                    DataTable serviceExportListTable = DAL.SelectServiceExportList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, returnAll);
                    List<ConstDefineCustomSettingInfo> details = null;
                    //检查所选的列名，添加表头值到DataTable的列名中
                    DataTable allProductList = new DataTable();
                    FormValueManager fvm = new FormValueManager(CurrentUserInfo);
                    // First pass: build the columns. Because the header text is the column name,
                    // two codes with the same header share one column, thanks to the Contains
                    // check. "ProductAll" adds no column of its own; it adds one column for each
                    // product detail field instead.
                    foreach (var field in ColumnName)
                    {
                        string key;
                        // In this method LastExecTime is not looked up in the field list, so its
                        // header is the fixed literal. GetExportData gets the same header by
                        // adding a synthetic field entry instead.
                        if (field == "LastExecTime")
                        {
                            key = "最后处理时间";        //特殊字段，不在扩展字段里面，需要单独判断
                        }
                        else
                        {
                            key = customFieldInfo.Find(item => item.CoTableField == field).TagObjectValue;
                        }
                        if (! exportTable.Columns.Contains(key) && ! field.Equals("ProductAll"))
                        {
                            exportTable.Columns.Add(key, typeof(string));
                        }
                       
                        if (field.Equals("ProductAll") == true)
                        {
                            // Detail fields of the product related table are renamed by
                            // SetProductFiledNames, then sorted with SortCoTempleate, and that
                            // sorted order becomes the order of the product columns.
                            details = templateFieldBll.GetDetailFiled(CrmBizObjectType.Service, templateId, (int)ConstDefineTagRelateTableIndex.Product);
                            details = SetProductFiledNames(details);
                            details.Sort(SortCoTempleate);
                            if (details != null && details.Count > 0)
                            {
                                foreach (ConstDefineCustomSettingInfo customInfo in details)
                                {
                                    if (!exportTable.Columns.Contains(customInfo.TagObjectValue))
                                    {
                                        exportTable.Columns.Add(customInfo.TagObjectValue, typeof(string));
                                    }
                                }
                            }
                            // The TypeIDs of every service on this page are joined with commas,
                            // for example "a" and "b" become "a,b". Products for the whole page
                            // are then fetched in one call and assigned to each service below by
                            // CoSalesTypeID.
                            List<string> typeIds = new List<string>();
                            for (int i = 0; i < serviceExportListTable.Rows.Count; i++)
                            {
                                typeIds.Add(serviceExportListTable.Rows[i]["TypeID"].ToString());
                            }
                            allProductList = new ProductManager(CurrentUserInfo).GetProductMoreList(string.Join(",", typeIds), CrmBizObjectType.Service);
                        }
                    }

                    //将资源保存到DataTable中
                    foreach (DataRow dr in serviceExportListTable.Rows)
                    {
                        // The row is only created here; it is added to the table later, once the
                        // product handling has decided how many rows this service takes.
                        DataRow item = exportTable.NewRow();
                        //获取此资源的自定义控件的值
                        Dictionary<string, object> customFieldValue = fvm.GetValue(FormFieldType.Service, templateId, dr["TypeID"].ToString(), FormDataType.Query);

                        //遍历列名列表，往item中添加值
                        foreach (var field in ColumnName)
                        {
                            // Second pass: the same code-to-header mapping as above, so each value
                            // lands in the column that the first pass created for that code.
                            string key = "";
                            if(field == "LastExecTime")
                            {
                                key = "最后处理时间";        //特殊字段，不在扩展字段里面，需要单独判断
                            }
                            else
                            {
                                key = customFieldInfo.Find(item1 => item1.CoTableField == field).TagObjectValue;
                            }
                            // A code that names a column of the query result is read from that
                            // column. The three lookup codes take the display-name columns QName,
                            // UName and TName instead of their stored values, so the export shows
                            // readable names.
                            if (serviceExportListTable.Columns.Contains(field) && exportTable.Columns.Contains(key))
                            {
                                //这里需要判断列名中包含的字段
                                if (field.Equals("QuestionClassification"))
                                {
                                    item[key] = dr["QName"];
                                }
                                else if (field.Equals("Urgent"))
                                {
                                    item[key] = dr["UName"];
                                }
                                else if (field.Equals("TypeService"))
                                {
                                    item[key] = dr["TName"];
                                }
                                else
                                {
                                    item[key] = dr[field];
                                }

                            }
                            else if (!serviceExportListTable.Columns.Contains(field) && exportTable.Columns.Contains(key) && customFieldValue.Count > 0 && customFieldValue.ContainsKey(field))
                            {
                                // A code that is not a query column is read from the service's
                                // custom form values under that same code. A code found in neither
                                // place leaves the cell as DBNull.
                                object obj;
                                customFieldValue.TryGetValue(field, out obj);
                                item[key] = obj;
                            }
                        }

                        //这里主要用来处理明细表格，如果存在明细列表，那么就加入到行数据中去
                        if (ColumnName.IndexOf("ProductAll") >= 0)
                        {
                            //获取此项目的明细表格列表
                            List<DataRow> detailTables = new List<DataRow>();
                            // This service's products are picked by comparing CoSalesTypeID with
                            // TypeID as strings. The query is deferred, so each Any and Count call
                            // enumerates allProductList again.
                            EnumerableRowCollection<DataRow> query = from temp in allProductList.AsEnumerable()
                                                                     where temp["CoSalesTypeID"].ToString().Equals(dr["TypeID"].ToString())
                                                                     select temp;
                            //判断产品是否非空，
                            if (query.Any<DataRow>())
                            {
                                // The first product (index 0) is written onto the service's own
                                // row, so the main fields and the first product share one row.
                                detailTables = query.ToList<DataRow>(); //DataTable对象的行类型只有一种，需要转化成List<T>里面指定T类型。否则，会出现数组无法赋值
                                if (details != null && details.Count > 0)
                                {
                                    foreach (ConstDefineCustomSettingInfo info in details)
                                    {
                                        item[info.TagObjectValue] = GetDetailTableValue(info.CoTableField, 0, detailTables);
                                    }
                                }
                                exportTable.Rows.Add(item);
                                if (query.Any<DataRow>())
                                {
                                    // Each product from index 1 onward gets a new row holding only
                                    // product columns, with the main columns left empty. For
                                    // example, a service with 3 products yields its main row plus
                                    // 2 product-only rows. These rows are only added when detail
                                    // fields exist.
                                    for (int i = 1; i < query.Count(); i++)
                                    {
                                        if (details != null && details.Count > 0)
                                        {
                                            DataRow tempItem = exportTable.NewRow();
                                            foreach (ConstDefineCustomSettingInfo info in details)
                                            {
                                                tempItem[info.TagObjectValue] = GetDetailTableValue(info.CoTableField, i, detailTables);
                                            }
                                            exportTable.Rows.Add(tempItem);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A service without products still gets its single main row, with
                                // the product columns left empty.
                                exportTable.Rows.Add(item);
                            }
                        }
                        else
                        {
                            // Without "ProductAll" every service produces exactly one row.
                            exportTable.Rows.Add(item);
                        }
                    }
                }
                //记录日志：“批量导出数据”
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Export, CrmBizObjectType.Service, "批量导出数据");
                return exportTable;
            }
            catch (CrmCustomException)
            {
                // Business exceptions derived from CrmCustomException reach the caller untouched,
                // keeping their type and message.
                throw;
            }
            catch (Exception ex)
            {
                // Only the log keeps the full exception with its stack trace; the caller gets a
                // ProgramException built from the message alone.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取单条导出数据
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            // Exports a single service. Columns are built as in the batch export, but main values
            // are read by reflection from the ServiceInfo loaded by GetServiceDetails, not from a
            // query DataTable. The result is one main row plus one extra row for each product
            // after the first.
            try
            {
                //获取模板业务类
                TemplateFieldManager templateFieldBll = new TemplateFieldManager(CurrentUserInfo);
                //获取模板
                int templateId = new CRMSystemTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Service, null).TempletID;
                //获取所有的列名表头列表
                List<ConstDefineCustomSettingInfo> customFieldInfo = templateFieldBll.GetFieldList(new FieldTemplateListQueryFilter()
                { CobjectType = CrmBizObjectType.Service, FieldType = FieldTemplateFieldType.Info, TemplateId = templateId, TemplateUsedType = FieldTemplateUsedType.Query }, null, null);  //所有字段
                // Appending a synthetic LastExecTime entry lets the Find calls below resolve its
                // header like any other template field, with no special branch.
                customFieldInfo.Add(new ConstDefineCustomSettingInfo() { TagObjectName = "TagLastExecTime", CoTableField = "LastExecTime", TagObjectValue = "最后处理时间" });

                //获取扩展字段
                List<ConstDefineCustomSettingInfo> extFieldList = GetExtFiledsList(templateId, true);
                if (extFieldList != null)
                {
                    extFieldList.RemoveAll(item1 => item1.ShowType == FormFieldShowType.TextArea || item1.ShowType == FormFieldShowType.Attachment);
                    if (extFieldList.Count > 0)
                    {
                        customFieldInfo.AddRange(extFieldList);
                    }
                }
                // The service is loaded once. Its TypeID is the key for both the product and the
                // custom-value lookups, and its Subject appears in the export log entry.
                ServiceInfo info = this.GetServiceDetails(typeId);
                //最终返回的DataTable
                DataTable exportTable = new DataTable();

                //检查所选的列名，添加表头值到DataTable的列名中
                List<ConstDefineCustomSettingInfo> details = null;
                DataTable allProductList = new DataTable();
                foreach (var field in ColumnName)
                {
                    // The same column building as the batch export: a shared header gives one
                    // column, and "ProductAll" expands into the sorted product detail columns.
                    string key = customFieldInfo.Find(item1 => item1.CoTableField == field).TagObjectValue;
                    if (!exportTable.Columns.Contains(key) && ! field.Equals("ProductAll"))
                    {
                        exportTable.Columns.Add(key, typeof(string));
                    }
                    if (field.Equals("ProductAll") == true)
                    {
                        details = templateFieldBll.GetDetailFiled(CrmBizObjectType.Service, templateId, (int)ConstDefineTagRelateTableIndex.Product);
                        details = SetProductFiledNames(details);
                        details.Sort(SortCoTempleate);
                        if (details != null && details.Count > 0)
                        {
                            foreach (ConstDefineCustomSettingInfo customInfo in details)
                            {
                                if (!exportTable.Columns.Contains(customInfo.TagObjectValue))
                                {
                                    exportTable.Columns.Add(customInfo.TagObjectValue, typeof(string));
                                }
                            }
                        }
                        // Products are fetched only for this service's TypeID, not for a list of
                        // ids.
                        allProductList = new ProductManager(CurrentUserInfo).GetProductMoreList(info.TypeID, CrmBizObjectType.Service);
                    }
                }
                //添加行的值
                //获取项目对象的类型
                Type t = info.GetType();
                // A single main row is reused for every requested code.
                DataRow item = exportTable.NewRow();

                //获取扩展字段的值
                bool flag = false;
                // Custom form values for this service under the default template, keyed by field
                // code.
                Dictionary<string, object> customValues = new FormValueManager(CurrentUserInfo).GetValue(FormFieldType.Service, templateId, info.TypeID, FormDataType.Query);
                //遍历匿名类型
                foreach (var field in ColumnName)
                {
                    string key = customFieldInfo.Find(item1 => item1.CoTableField == field).TagObjectValue;
                    // Some codes differ from the ServiceInfo property that holds their value.
                    // StatusName maps to ServiceState, and the three lookup codes map to their
                    // display-name properties QName, UName and TName.
                    string tField = field;
                    if (tField.Equals("StatusName")) 
                    {
                        tField = "ServiceState";
                    }
                    else if (tField.Equals("QuestionClassification"))
                    {
                        tField = "QName";
                    }
                    else if (tField.Equals("Urgent"))
                    {
                        tField = "UName";
                    }
                    else if (tField.Equals("TypeService"))
                    {
                        tField = "TName";
                    }
                    // The value comes from a public property with exactly that name when one
                    // exists. Such a code never falls through to the custom values below, even if
                    // a custom value with the same code exists.
                    if (t.GetProperty(tField) != null && exportTable.Columns.Contains(key) )
                    {
                        item[key] = t.GetProperty(tField).GetValue(info, null);   //基本表单没有用到实体类的Propertise某些字段名与TableField的字段名不相同
                    }
                    else if (field.Equals("ProductAll"))
                    {
                        // flag records that the main row was already added inside this branch, so
                        // it is not added a second time after the loop.
                        flag = true;
                        //这里主要处理明细表格,判断，如果存在明细列表，那么就加入到行数据中去
                        if (ColumnName.IndexOf("ProductAll") >= 0)
                        {
                            //获取此项目的明细表格列表
                            List<DataRow> detailTables = new List<DataRow>();
                            // Products belonging to this service are matched on CoSalesTypeID
                            // equal to the service's TypeID.
                            EnumerableRowCollection<DataRow> detailsRows = from temp in allProductList.AsEnumerable()
                                                                           where temp["CoSalesTypeID"].ToString().Equals(info.TypeID)
                                                                           select temp;
                            //判断产品是否非空，
                            if (detailsRows.Any<DataRow>())
                            {
                                detailTables = detailsRows.ToList<DataRow>(); //DataTable对象的行类型只有一种，需要转化成List<T>里面指定T类型。否则，会出现数组无法赋值
                                if (details != null && details.Count > 0)
                                {
                                    foreach (ConstDefineCustomSettingInfo customDetail in details)
                                    {
                                        item[customDetail.TagObjectValue] = GetDetailTableValue(customDetail.CoTableField, 0, detailTables);
                                    }
                                }
                                // The row is attached to the table at this point in the loop.
                                // Codes that come after "ProductAll" in ColumnName still write
                                // into item, and those values show up in the table because item is
                                // the same row object. The product-only rows never receive them.
                                exportTable.Rows.Add(item);
                                if (detailsRows.Any<DataRow>())
                                {
                                    // As in the batch export, products from index 1 on each get a
                                    // product-only row. For example, 2 products give the main row
                                    // plus 1 extra row.
                                    for (int i = 1; i < detailsRows.Count(); i++)
                                    {
                                        if (details != null && details.Count > 0)
                                        {
                                            DataRow tempItem = exportTable.NewRow();
                                            foreach (ConstDefineCustomSettingInfo customDetail in details)
                                            {
                                                tempItem[customDetail.TagObjectValue] = GetDetailTableValue(customDetail.CoTableField, i, detailTables);
                                            }
                                            exportTable.Rows.Add(tempItem);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                exportTable.Rows.Add(item);
                            }
                        }
                        else
                        {
                            exportTable.Rows.Add(item);
                        }
                    }
                    //自定义控件的值
                    else if (exportTable.Columns.Contains(key) && customValues.Count > 0 && customValues.ContainsKey(field))
                    {
                        // Codes that match neither a property nor "ProductAll" are read from the
                        // custom form values when present; otherwise the cell stays DBNull.
                        object obj;
                        customValues.TryGetValue(field, out obj);
                        item[key] = obj;
                    }
                }
                //没有明细表格时，在此添加行
                if (!flag)
                {
                    // Without "ProductAll" the table ends up with exactly one row.
                    exportTable.Rows.Add(item);
                }
                //记录日志：“导出一条数据”
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Export, CrmBizObjectType.Service, "导出一条数据:" + info.Subject);
                return exportTable;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Here the log uses the unknown-error text, whereas most other methods in this
                // file log the data-access error text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 服务上报账户配置

        /// <summary>
        /// 保存服务上报配置
        /// </summary>
        /// <param name="info">服务上报账户配置信息</param>
        public void SaveLinkerLoginConfig(LinkLoginConfigInfo info)
        {
            // A config without an Id is new. It must pass three checks before insert: the linker
            // has no config yet, the login name is not taken, and the account count is below the
            // limit. Each failed check throws a BusinessException, which the catch below passes
            // through unchanged. A config with an Id is updated with none of these checks.
            try
            {
                if (!info.Id.HasValue)
                {
                    //判断联系人是否存在
                    DataTable linkerDataTable = this.DAL.SelectLinkmanByTypeId(info.LinkerTypeID, "");
                    // The first lookup passes only the linker id with an empty login name. The
                    // second one below passes only the login name with an empty linker id.
                    if (linkerDataTable != null && linkerDataTable.Rows.Count > 0)
                    {
                        throw new BusinessException("帐号配置中已经存在该联系人。");
                    }
                    //判断登录名是否重复
                    DataTable linkerDataTable2 = this.DAL.SelectLinkmanByTypeId("", info.LoginName);
                    if (linkerDataTable2 != null && linkerDataTable2.Rows.Count > 0)
                    {
                        throw new BusinessException("帐号配置中已经存在该登录名。");
                    }
                    //检查帐号最大数量
                    if (this.DAL.SelectMaxCount() >= 50)
                    {
                        // The check is "count >= 50". With 49 accounts an insert is allowed and
                        // makes 50; with 50 it is refused.
                        throw new BusinessException("服务账号最多能创建50个。");
                    }
                    // CreateDate is set from the server's local clock and only on insert; an
                    // update keeps whatever CreateDate info carries.
                    info.CreateDate = DateTime.Now;
                    this.DAL.InsertLinkerLoginConfig(info);
                }
                else
                {
                    this.DAL.UpdateLinkerLoginConfig(info);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取帐号配置分页列表
        /// </summary>
        /// <param name="serviceManager">服务经理姓名</param>
        /// <param name="interunitTypeID">单位ID</param>
        /// <param name="linkerTypeID">联系人ID</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页记录数</param>
        /// <returns></returns>
        public ListAndTotalCount<LinkLoginConfigInfo> GetLinkerLoginList(string serviceManager, string interunitTypeID, string linkerTypeID, int pageIndex, int pageSize)
        {
            // totalCount comes back from the DAL through an out parameter and is returned next to
            // the list, which holds only the rows of the requested page. A null or empty table
            // yields an empty list while still reporting that total.
            try
            {
                List<LinkLoginConfigInfo> lst = new List<LinkLoginConfigInfo>();
                int totalCount;
                DataTable table = this.DAL.SelectLinkLoginConfig(serviceManager, interunitTypeID, linkerTypeID, pageIndex, pageSize, out totalCount);
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow dr in table.Rows)
                    {
                        lst.Add(new LinkLoginConfigInfo(dr));
                    }
                }
                return new ListAndTotalCount<LinkLoginConfigInfo>()
                {
                    TotalCount = totalCount,
                    List = lst
                };

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取帐号配置实体
        /// </summary>
        /// <param name="id">帐号配置ID</param>
        /// <returns></returns>
        public LinkLoginConfigInfo GetLinkerLoginConfig(int id)
        {
            // Every returned row is turned into an object, but only the first is returned. When
            // there is no row the result is null, not an empty object.
            try
            {
                List<LinkLoginConfigInfo> lst = new List<LinkLoginConfigInfo>();
                DataTable table = this.DAL.SelectLinkLoginConfig(id);
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow dr in table.Rows)
                    {
                        lst.Add(new LinkLoginConfigInfo(dr));
                    }
                    return lst[0];
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除服务上报账户
        /// </summary>
        public void RemoveLinkerLoginConfig(int ID)
        {
            try
            {
                // Removes the account config with the given ID through the DAL; business
                // exceptions pass through and other failures are logged and wrapped.
                this.DAL.DeleteLinkerLoginConfig(ID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 服务模板管理
        /// <summary>
        /// Returns the template row with the given id. When none exists it returns a new, empty
        /// ServiceTemplateInfo instead of null, so callers always get an object.
        /// </summary>
        public ServiceTemplateInfo GetServiceTemplateByID(int id)
        {
            try
            {
                DataTable tempDataTable = this.DAL.SelectServiceTemplateByID(id);
                return tempDataTable.Rows.Count > 0 ? new ServiceTemplateInfo(tempDataTable.Rows[0]) : new ServiceTemplateInfo();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置服务模板
        /// </summary>
        /// <param name="mainID">主模板ID,如果是新建，此参数传null或Int(0)</param>
        /// <param name="mainName">主模板名称</param>
        /// <param name="strID">主模板设置序列化字符串</param>
        /// <param name="strIsShowInAdd">主模板是否显示在新建服务页面序列化字符串</param>
        /// <param name="strIsShow">主模板是否显示在页面字符序列化串</param>
        /// <param name="order">从模板列表字段序列化字符串</param>
        /// <param name="subStrID">从模板设置序列化字符串</param>
        /// <param name="subStrIsShowInAdd">从模板是否显示在新建服务页面序列化字符串</param>
        /// <param name="subStrIsShow">从模板是否显示在页面字符序列化串</param>
        /// <param name="EnabledFlow">是否启用了流程审批</param>
        /// <param name="FlowID">选择的流程</param>
        /// <param name="Flag">流程启动级别 1：本级立即启动 2：本级发起流程 0：下级发起流程</param>
        public void SetServiceTemplateSetting(int? mainID, string mainName, string strID, string strIsShowInAdd, string strIsShow, string order,
            string strDetailId,string strDetailIsShowInAdd,
            bool UseForm,
            string subStrID, string subStrIsShowInAdd, string subStrIsShow,
            bool EnabledFlow, int FlowID, int Flag, bool isDefault)
        {
            // The three main setting strings are required for both create and edit; if any is null
            // or whitespace, a BusinessException is thrown before anything is saved.
            try
            {
                //参数合法性检查,如果新建，但没有状态序列列表和在添加页面显示列表，认为是非法操作
                if (string.IsNullOrWhiteSpace(strID) || string.IsNullOrWhiteSpace(strIsShowInAdd) || string.IsNullOrWhiteSpace(strIsShow))
                {
                    throw new BusinessException("服务主分类明细数据不正确。");
                }
                var crmTemplate = new CRMSystemTemplateManager(CurrentUserInfo);
                CRMSystemTemplateInfo newItem = new CRMSystemTemplateInfo();
                // A null or zero mainID means create; any other value edits that template. Only
                // the edit path takes EnabledFlow, FlowID and Flag from the arguments.
                if (mainID != null && mainID != 0)
                {
                    newItem.TempletID = mainID.Value;
                    newItem.isDefault = isDefault;
                    newItem.Name = mainName;
                    newItem.SubType = string.Empty;
                    newItem.EnabledForm = UseForm;

                    newItem.FlowID = FlowID;
                    newItem.Flag = Flag;
                    newItem.EnabledFlow = EnabledFlow;

                    newItem.CoObjectType = CrmBizObjectType.Service;
                    crmTemplate.EditTemplate(newItem);
                }
                else
                {
                    newItem.isDefault = isDefault;
                    newItem.Name = mainName;
                    newItem.SubType = string.Empty;
                    newItem.EnabledForm = UseForm;
                    newItem.CoObjectType = CrmBizObjectType.Service;

                    // A new template always starts with flow disabled, FlowID 0 and Flag 0,
                    // whatever flow arguments were passed.
                    newItem.FlowID = 0;
                    newItem.Flag = 0;
                    newItem.EnabledFlow = false;

                    // mainID is replaced by the id returned from creation, so the DAL call below
                    // saves the settings against the new template.
                    mainID = crmTemplate.CreateTemplate(newItem);
                }
                // Both values are read after the create or edit, so the default-template id and
                // this template's isDefault passed to the DAL come from the stored templates, not
                // from the isDefault argument. The detail setting strings go last in the DAL's
                // parameter order.
                int defaultId = crmTemplate.GetDefaultTemplate(CrmBizObjectType.Service, null).TempletID;
                bool currentIsDefault = crmTemplate.GetTemplate(mainID.Value).isDefault;
                DAL.SetServiceTemplateSetting(mainID, mainName, strID, strIsShowInAdd, strIsShow, order,
                    subStrID, subStrIsShowInAdd, subStrIsShow, defaultId, currentIsDefault, strDetailId, strDetailIsShowInAdd);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the template with the given id through the DAL, using the same error wrapping.
        /// </summary>
        public void DelTemplate(int id)
        {
            try
            {
                this.DAL.DelTemplate(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Passes the id list and the style type id to the DAL's sort update unchanged; list order
        /// is passed as given.
        /// </summary>
        public void SetServiceSort(List<int> lst, string styleTypeId)
        {
            try
            {
                this.DAL.UpdateServiceSort(lst, styleTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the service style table from the DAL as is.
        /// </summary>
        public DataTable GetServiceStyles()
        {
            try
            {
                return this.DAL.SelectServiceStyles();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the service styles for the given template id straight from the DAL.
        /// </summary>
        public DataTable GetServiceStylesToUseTemplate(int templateID)
        {
            try
            {
                return this.DAL.SelectServiceStylesToUseTemplate(templateID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the template id for a style. It falls back to the default service template's id
        /// when there is no row or TempletID is empty; a DBNull TempletID gives "" from ToString
        /// and so also falls back.
        /// </summary>
        public int GetServiceTemplateID(string styleid)
        {
            try
            {
                DataTable tempDataTable = this.DAL.SelectServiceTemplateID(styleid);
                return tempDataTable.Rows.Count > 0 && !"".Equals(tempDataTable.Rows[0]["TempletID"].ToString())
                                ? Convert.ToInt32(tempDataTable.Rows[0]["TempletID"].ToString()) : new CRMSystemTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Service, null).TempletID;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Reports whether the default service template has its form enabled.
        /// </summary>
        public bool GetServiceDefaultUseForm()
        {
            try
            {
                return new CRMSystemTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Service, null).EnabledForm;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Loads the template row for a style. When no row exists it falls back to
        /// GetServiceTemplateByID(1), not to the default template that GetServiceTemplateID uses.
        /// </summary>
        public ServiceTemplateInfo GetServiceTemplateByStyle(string styleid)
        {
            try
            {
                DataTable tempDataTable = this.DAL.SelectServiceTemplateID(styleid);
                if (tempDataTable.Rows.Count == 0)
                {
                    return GetServiceTemplateByID(1);
                }
                else
                {
                    return new ServiceTemplateInfo(tempDataTable.Rows[0]);
                }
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

        /// <summary>
        /// Returns true only when a row exists and EnabledForm's string form is exactly "True",
        /// which is how a boolean true prints. A DBNull or false value, or a missing row, gives
        /// false, with no fallback to the default template.
        /// </summary>
        public bool GetServiceUseForm(string styleid)
        {
            try
            {
                DataTable tempDataTable = this.DAL.SelectServiceTemplateID(styleid);
                int isuse;
                if (tempDataTable.Rows.Count <= 0 || !"True".Equals(tempDataTable.Rows[0]["EnabledForm"].ToString()))
                {
                    isuse = 0;
                }
                else
                {
                    isuse = 1;
                }
                return isuse != 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存状态设置
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <param name="check">选中的状态</param>
        /// <param name="uncheck">未选中的状态</param>
        public void SetSaveStyleSetting(int templateID, string check, string uncheck)
        {
            // The checked and unchecked strings go to the DAL exactly as received, with no parsing
            // or validation here.
            try
            {
                this.DAL.SaveStyleSetting(templateID, check, uncheck);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the service template table from the DAL without changes.
        /// </summary>
        public DataTable GetServiceTemplate()
        {
            try
            {
                return this.DAL.SelectServiceTemplate();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
