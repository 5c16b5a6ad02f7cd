/*
 * Builds the data table for the sales task batch export, plus helpers that fix product detail
 * column names and order and a helper that turns a quick query type into a date range.
 * GetAllExportData reads the JSON filter and loads the tasks. It makes one column per requested
 * field, named by the template display name, and adds product detail columns when "ProductAll" is
 * requested. It then writes one row per task and one extra row for each additional product line.
 * SetProductFiledNames and SortCoTempleate prepare those detail columns, GetDetailTableValue reads
 * each detail cell from a product DataRow, and ComputeDate sets the Startdate and Enddate of a
 * quick query filter.
 */
using System; 
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// 类名：SalesTaskManager
    /// 描述：销售任务操作类
    /// </summary> 
    public partial class SalesTaskManager : CrmBllBase, IComment
	{
        /// <summary>
        /// 根据快速查询的类型计算查询的起止日期
        /// </summary>
        /// <param name="filter"></param>
        private void ComputeDate(SalesTaskQuickQueryFilter filter)
        {
            // Formatting to "yyyy-MM-dd" and parsing back drops the time of day, so the end date
            // is today at midnight; the default branch below replaces it.
            filter.Enddate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            // Any dayName not listed, including null, falls to the default branch and gets the
            // wide 1900 to 2080 range.
            switch (filter.dayName)
            {
                case "DAY"://今日
                    filter.Startdate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                    break;
                case "WEEK"://本周
                    // The week starts on Monday. Enum names do not depend on culture, so these
                    // string cases always match; for example, on a Thursday the start goes back 3
                    // days to that week's Monday.
                    switch (DateTime.Now.DayOfWeek.ToString())
                    {
                        case "Monday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                            break;
                        case "Tuesday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
                            break;
                        case "Wednesday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
                            break;
                        case "Thursday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd"));
                            break;
                        case "Friday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-4).ToString("yyyy-MM-dd"));
                            break;
                        case "Saturday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd"));
                            break;
                        case "Sunday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd"));
                            break;
                    }
                    break;
                case "MOTH"://本月
                    // Appending "-1" to the year-month text gives the first day of the current
                    // month at midnight.
                    filter.Startdate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM") + "-1");
                    break;
                case "OTHERDAY":
                    // Today counts as one of filter.day days, so 1 is subtracted first. With day =
                    // 10 the start is 9 days back, giving a 10-day inclusive window, and day = 1
                    // gives today alone.
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-(filter.day - 1)).ToString("yyyy-MM-dd"));
                    break;
                case "7DAY":
                    // The fixed windows also include today, so N days means going back N-1: 7DAY
                    // goes back 6 days, and 90DAY goes back 89.
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd"));
                    break;
                case "15DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-14).ToString("yyyy-MM-dd"));
                    break;
                case "30DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-29).ToString("yyyy-MM-dd"));
                    break;
                case "60DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-59).ToString("yyyy-MM-dd"));
                    break;
                case "90DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-89).ToString("yyyy-MM-dd"));
                    break;
                default:
                    // Together with the end date on the next line, this range acts as no date
                    // limit at all.
                    filter.Startdate = DateTime.Parse("1900-1-1");
                    filter.Enddate = DateTime.Parse("2080-1-1");
                    break;
            }
        }

        /// <summary>
        /// 设置商品字段名称
        /// </summary>
        /// <param name="detailFileds"></param>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> SetProductFiledNames(List<ConstDefineCustomSettingInfo> detailFileds)
        {
            // A null or empty list is returned as it came, with nothing looked up.
            if (detailFileds != null && detailFileds.Count > 0)
            {
                //商品设置的字段总是获取系统模板的数据。
                var fieldName = (new TemplateFieldManager(CurrentUserInfo)).GetFieldNameDicts(new FieldTemplateFilterBase { CobjectType = CrmBizObjectType.COMMODITY, FieldTemplateKeyType = FieldTemplateKeyType.NAME, TemplateId = 1 }, new List<string>{ "TAG_COMMODITY_SERIALNUMBER",
															"TAG_COMMODITY_NAME",
                                                            "TAG_COMMODITY_PRICE",
                                                            "TAG_COMMODITY_FIELD1",
                                                            "TAG_COMMODITY_CLASSIFICATION1",
                                                            "TAG_COMMODITY_UNIT"});

                // Display names always come from commodity template 1, whatever template the sales
                // task uses. If the lookup returns nothing, the items keep their names and sort
                // orders as they are.
                if (fieldName != null && fieldName.Count > 0)
                {
                    // Items are changed in place, and the same list is returned. Only serial
                    // number, name, price, Field1, Classification1 and unit get commodity display
                    // names; the others get only a position. Sort orders 1 to 26 set the export
                    // column order, and unmatched items keep their current SortOrder.
                    foreach (var item in detailFileds)
                    {
                        if (item.TagObjectName == "TAG_SalesTask_Commodity_SerialNumber")
                        {
                            item.TagObjectValue = fieldName["TAG_COMMODITY_SERIALNUMBER"];
                            item.SortOrder = 1;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Name")
                        {
                            item.TagObjectValue = fieldName["TAG_COMMODITY_NAME"];
                            item.SortOrder = 2;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Qty")
                        {
                            item.SortOrder = 3;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Price")
                        {
                            item.TagObjectValue = fieldName["TAG_COMMODITY_PRICE"];
                            item.SortOrder = 4;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Sum")
                        {
                            item.SortOrder = 5;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Discount")
                        {
                            item.SortOrder = 6;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_DiscountPrice")
                        {
                            item.SortOrder = 7;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_DiscountSum")
                        {
                            item.SortOrder = 8;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_TaxRate")
                        {
                            item.SortOrder = 9;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_TaxPrice")
                        {
                            item.SortOrder = 10;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_TaxSum")
                        {
                            item.SortOrder = 11;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Tax")
                        {
                            item.SortOrder = 12;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Field1")
                        {
                            item.TagObjectValue = fieldName["TAG_COMMODITY_FIELD1"];
                            item.SortOrder = 13;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Classification1")
                        {
                            item.TagObjectValue = fieldName["TAG_COMMODITY_CLASSIFICATION1"];
                            item.SortOrder = 14;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Unit")
                        {
                            item.TagObjectValue = fieldName["TAG_COMMODITY_UNIT"];
                            item.SortOrder = 15;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Note")
                        {
                            item.SortOrder = 16;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Num1")
                        {
                            item.SortOrder = 17;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Num2")
                        {
                            item.SortOrder = 18;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Num3")
                        {
                            item.SortOrder = 19;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Date1")
                        {
                            item.SortOrder = 20;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Date2")
                        {
                            item.SortOrder = 21;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text1")
                        {
                            item.SortOrder = 22;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text2")
                        {
                            item.SortOrder = 23;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text3")
                        {
                            item.SortOrder = 24;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text4")
                        {
                            item.SortOrder = 25;
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text5")
                        {
                            item.SortOrder = 26;
                        }
                    }
                }
            }
            // This is the caller's list object, now carrying the new names and orders where the
            // lookup succeeded.
            return detailFileds;
        }

        /// <summary>
        /// 对商品设置的字段进行排序
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public int SortCoTempleate(ConstDefineCustomSettingInfo a, ConstDefineCustomSettingInfo b)
        {
            // A missing SortOrder is written back to the object as 0, so this comparer changes its
            // inputs. Fields with no rank sort ahead of every ranked field (1 to 26).
            if (!a.SortOrder.HasValue)
            {
                a.SortOrder = 0;
            }
            if (!b.SortOrder.HasValue)
            {
                b.SortOrder = 0;
            }
            // Ascending order, so SortOrder 1 (serial number) becomes the first detail column.
            return a.SortOrder.Value.CompareTo(b.SortOrder.Value);
        }

        /// <summary>
        /// Maps a detail field key to a column of the product row at the given position; unknown
        /// keys give an empty string. The index must be inside the list, and a DBNull cell turns
        /// into an empty string through ToString.
        /// </summary>
        private string GetDetailTableValue(string coTableField, int index,List<DataRow> list)
        {
            string result = "";
            switch (coTableField)
            {
                case "Commodity_SerialNumber":
                    // The DataRow indexer throws if the column is missing from the product table,
                    // so every column named in this switch must come back from GetProductMoreList.
                    result = list[index]["SerialNumber"].ToString();
                    break;
                case "Commodity_Name":
                    result = list[index]["Name"].ToString();
                    break;
                case "Commodity_Qty":
                    result = list[index]["Amount"].ToString();
                    break;
                case "Commodity_Price":
                    result = list[index]["Price"].ToString();
                    break;
                case "Commodity_Sum":
                    result = list[index]["TotalPrice"].ToString();
                    break;
                case "Commodity_Discount":
                    // These three lookups use lower-case column names, unlike the other cases.
                    result = list[index]["discount"].ToString();
                    break;
                case "Commodity_DiscountPrice":
                    result = list[index]["discountPrice"].ToString();
                    break;
                case "Commodity_DiscountSum":
                    result = list[index]["discountSum"].ToString();
                    break;
                case "Commodity_TaxRate":
                    result = list[index]["TaxRate"].ToString();
                    break;
                case "Commodity_TaxPrice":
                    result = list[index]["TaxPrice"].ToString();
                    break;
                case "Commodity_TaxSum":
                    result = list[index]["TaxSum"].ToString();
                    break;
                case "Commodity_Tax":
                    result = list[index]["Tax"].ToString();
                    break;
                case "Commodity_Num1":
                    result = list[index]["Num1"].ToString();
                    break;
                case "Commodity_Num2":
                    result = list[index]["Num2"].ToString();
                    break;
                case "Commodity_Num3":
                    result = list[index]["Num3"].ToString();
                    break;
                case "Commodity_Date1":
                    result = list[index]["Date1"].ToString();
                    break;
                case "Commodity_Date2":
                    result = list[index]["Date2"].ToString();
                    break;
                case "Commodity_Text1":
                    result = list[index]["Text1"].ToString();
                    break;
                case "Commodity_Text2":
                    result = list[index]["Text2"].ToString();
                    break;
                case "Commodity_Text3":
                    result = list[index]["Text3"].ToString();
                    break;
                case "Commodity_Text4":
                    result = list[index]["Text4"].ToString();
                    break;
                case "Commodity_Text5":
                    result = list[index]["Text5"].ToString();
                    break;
                case "Commodity_Field1":
                    result = list[index]["Field1"].ToString();
                    break;
                case "Commodity_Classification1":
                    // The export shows the classification's name column, not a raw classification
                    // value.
                    result = list[index]["Classification1Name"].ToString();
                    break;
                case "Commodity_Unit":
                    result = list[index]["Unit"].ToString();
                    break;
                case "Commodity_Note":
                    // The note field is read from the Summary column.
                    result = list[index]["Summary"].ToString();
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取批量导出的数据
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <param name="JSONFilter"></param>
        /// <param name="advancedConditionJson"></param>
        /// <param name="salestype"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <returns></returns>
        public DataTable GetAllExportData(List<string> ColumnName, string JSONFilter, string advancedConditionJson, SalesType salestype, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // If JSONFilter is blank, this table keeps no columns and no rows, but the export
                // is still logged and returned.
                DataTable dataTable = new DataTable();

                var templateManager = new TemplateFieldManager(CurrentUserInfo);
                if (!string.IsNullOrWhiteSpace(JSONFilter))
                {
                    var streamReader = new System.IO.StringReader(JSONFilter);
                    var jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                    var strRead = new Newtonsoft.Json.JsonTextReader(streamReader);
                    // The same serializer instance reads the advanced condition list below, which
                    // is stored on the filter before the query runs.
                    var filterParam = jsonSerializer.Deserialize<SalesTaskFilter>(strRead);
                    //高级查询条件信
                    if (!string.IsNullOrWhiteSpace(advancedConditionJson))
                    {
                        var advancedConditionList = jsonSerializer.Deserialize<List<AdvancedQueryConditionInfo>>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(advancedConditionJson)));
                        filterParam.AdvancedConditionList = advancedConditionList;
                    }

                    // Paging arguments pass through unchanged, so the export holds whatever page
                    // or full set GetSalesTaskList returns for them.
                    var dataList = GetSalesTaskList(filterParam, pageIndex, pageSize, returnAll);

                    // The default sales task template id is used from here on for list fields,
                    // extended fields, detail fields and custom form values.
                    var cTemplateId = (new CRMSystemTemplateManager(CurrentUserInfo)).GetDefaultTemplate(CrmBizObjectType.SalesTask).TempletID;

                    var fieldQueryFilter = new FieldTemplateListQueryFilter
                    {
                        CobjectType = CrmBizObjectType.SalesTask,
                        FieldType = FieldTemplateFieldType.Cobject,
                        TemplateId = cTemplateId,
                        TemplateUsedType = FieldTemplateUsedType.List
                    };
                    // Column metadata is the template's list-view fields plus the extended fields
                    // that survive the filter below; column names are looked up by CoTableField in
                    // this combined list.
                    var dictFields = templateManager.GetFieldList(fieldQueryFilter);
                    var listExt = GetExtFiledsList(cTemplateId);

                    if (listExt != null)
                    {
                        // Extended fields shown only on detail or edit forms are dropped. Each
                        // remaining field must have ShowType set, because .Value is read without a
                        // check.
                        listExt.RemoveAll((item) => { return item.ShowType.Value == FormFieldShowType.DetailForm || item.ShowType.Value == FormFieldShowType.EditForm; });
                        if (listExt.Count > 0)
                        {
                            dictFields.AddRange(listExt);
                        }
                    }

                    var detailDict = new DataTable();
                    //子表的根据数据规则得到的需要导出的字段列表，以及子表的名称
                    List<ConstDefineCustomSettingInfo> detailFiledsCoTemp = null;

                    var formValueManager = new FormValueManager(CurrentUserInfo);

                    // First pass: build the columns. Every requested name, "ProductAll" included,
                    // must match a CoTableField in dictFields; otherwise Find returns null,
                    // reading TagObjectValue throws, and the error ends up as a ProgramException.
                    foreach (var field in ColumnName)
                    {
                        var tableName = dictFields.Find(item => item.CoTableField == field).TagObjectValue;
                        // Two fields with the same display name share one column, and "ProductAll"
                        // never gets a column of its own.
                        if (!dataTable.Columns.Contains(tableName) && !field.Equals("ProductAll"))
                        {
                            dataTable.Columns.Add(tableName, typeof(string));
                        }
                        if (field.Equals("ProductAll"))
                        {
                            // Detail fields come from the AddForm layout of the same template.
                            // Sort runs before the null check, so GetDetailFiled has to return a
                            // list for this branch to work.
                            detailFiledsCoTemp = templateManager.GetDetailFiled(CrmBizObjectType.SalesTask, cTemplateId, (int)FormType.AddForm);
                            detailFiledsCoTemp = SetProductFiledNames(detailFiledsCoTemp);
                            detailFiledsCoTemp.Sort(SortCoTempleate);

                            if (detailFiledsCoTemp != null && detailFiledsCoTemp.Count > 0)
                            {
                                foreach (var item in detailFiledsCoTemp)
                                {
                                    // A detail display name that matches an existing column reuses
                                    // that column instead of adding a new one.
                                    if (!dataTable.Columns.Contains(item.TagObjectValue))
                                    {
                                        dataTable.Columns.Add(item.TagObjectValue, typeof(string));
                                    }
                                }
                            }

                            var productAllManger = new ZalvoLio.Business.SystemManage.ProductManager(CurrentUserInfo);

                            // Every task id on the page is joined with commas so that product rows
                            // for all tasks come back in one call and are split per task later.
                            List<string> stkTypeID = new List<string>();
                            foreach (var item in dataList.List)
                            {
                                stkTypeID.Add(item.TypeID);
                            }
                            detailDict = productAllManger.GetProductMoreList(string.Join(",", stkTypeID), CrmBizObjectType.SalesTask);
                        }
                    }

                    // Second pass: each task fills one row, and more rows follow when it has
                    // several product lines.
                    foreach (var item in dataList.List)
                    {
                        var type = item.GetType();

                        var newRow = dataTable.NewRow();

                        // Custom form values are fetched per task and used for requested fields
                        // that have no matching property on the task object.
                        var customValue = formValueManager.GetValue(FormFieldType.EditForm, cTemplateId, item.TypeID, FormDataType.SalesTask);

                        foreach (var field in ColumnName)
                        {
                            var tableName = dictFields.Find(i => i.CoTableField == field).TagObjectValue;
                            var coFieldName = field;

                            // Some requested names are read from differently named properties: Job
                            // from Field5, MobilePhone from Field4, OfficePhone from Field3, Bonus
                            // from StatusName and qty from Qty.
                            if (field == "Job")
                            {
                                coFieldName = "Field5";
                            }
                            else if (field == "MobilePhone")
                            {
                                coFieldName = "Field4";
                            }
                            else if (field == "OfficePhone")
                            {
                                coFieldName = "Field3";
                            }
                            else if (field == "Bonus")
                            {
                                coFieldName = "StatusName";
                            }
                            else if (field == "qty")
                            {
                                coFieldName = "Qty";
                            }
                            // A property found by reflection wins over the custom value
                            // dictionary, which is only checked when no such property exists. Both
                            // paths write only into columns that were created in the first pass.
                            if (type.GetProperty(coFieldName) != null && dataTable.Columns.Contains(tableName))
                            {
                                newRow[tableName] = type.GetProperty(coFieldName).GetValue(item, null);
                            }
                            else if (dataTable.Columns.Contains(tableName) && customValue.Count > 0 && customValue.ContainsKey(field))
                            {
                                object value = null;
                                customValue.TryGetValue(field, out value);
                                newRow[tableName] = value;
                            }
                        }
                        // With "ProductAll" requested, product lines decide how many rows a task
                        // takes.
                        if (ColumnName.IndexOf("ProductAll") >= 0)
                        {
                            // Product rows belong to the task when their CoSalesTypeID text equals
                            // the task TypeID. The query is deferred, so Any, ToList and every
                            // Count() in the loop condition run the filter over detailDict again.
                            var pageDataTemp = (from temp in detailDict.AsEnumerable()
                                                where temp["CoSalesTypeID"].ToString().Equals(item.TypeID)
                                                select temp);
                            if (pageDataTemp.Any())
                            {
                                List<DataRow> detailList = pageDataTemp.ToList<DataRow>();

                                if (detailFiledsCoTemp != null && detailFiledsCoTemp.Count > 0)
                                {
                                    foreach (var field in detailFiledsCoTemp)
                                    {
                                        // The first product line fills the detail columns of the
                                        // task's own row.
                                        newRow[field.TagObjectValue] = this.GetDetailTableValue(field.CoTableField, 0, detailList);
                                    }
                                }
                                dataTable.Rows.Add(newRow);
                                // Each further product gets a row of its own with only detail
                                // columns set. For a task with 3 products, the first row holds the
                                // task fields plus product 1, and the next two rows hold only
                                // products 2 and 3.
                                for (int i = 1; i < pageDataTemp.Count(); i++)
                                {
                                    // Without detail fields, no extra rows are added, so extra
                                    // products leave no trace in the table.
                                    if (detailFiledsCoTemp != null && detailFiledsCoTemp.Count > 0)
                                    {
                                        DataRow newRow1 = dataTable.NewRow();
                                        foreach (var field in detailFiledsCoTemp)
                                        {
                                            newRow1[field.TagObjectValue] = this.GetDetailTableValue(field.CoTableField, i, detailList);
                                        }
                                        dataTable.Rows.Add(newRow1);
                                    }
                                }
                            }
                            else
                            {
                                // A task with no product lines still gets its row, with the detail
                                // columns left empty.
                                dataTable.Rows.Add(newRow);
                            }
                        }
                        else
                        {
                            dataTable.Rows.Add(newRow);
                        }
                    }
                }
                // The log entry is written only after the table is fully built, even when no
                // filter was given and the table is empty.
                LogInfoManager.Singleton.AddLog( CurrentUserInfo, LogAction.ExportData, CrmBizObjectType.SalesTask, "批量导出数据");
                return dataTable;
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions pass through unchanged, so callers see their original type
                // and message.
                throw;
            }
            catch (Exception ex)
            {
                // Any other error is logged in full, including its stack trace. It is then
                // rethrown as a ProgramException that carries only the message text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
