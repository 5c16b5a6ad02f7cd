/*
 * Builds export, query and history data for sales tasks and records progress notes and competitor
 * entries on them. GetExportData turns one task, its custom form values and its product lines into
 * a string DataTable whose headers come from the default task template. The list readers turn DAL
 * rows into info objects, and the recent-change list drops rows whose modules the current user
 * lacks. SalesTaskProcessNoteAdd stores a note, then its form values, relation and stage history,
 * and finally notifies the other people on the task. Every public method rethrows
 * CrmCustomException unchanged and logs any other exception before rethrowing it as
 * ProgramException with only the message.
 */
namespace ZalvoLio.Business.SalesManage
{
    using ZalvoLio.Business.GatherManager;
    using ZalvoLio.Business.InterunitManage;
    using ZalvoLio.Business.SystemManage;
    using ZalvoLio.Common;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Common.Resources;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Model;
    using ZalvoLio.PubBusiness.CommonBusiness;
    using ZalvoLio.PubBusiness.Configuration;
    using ZalvoLio.PubBusiness.CoObject;
    using ZalvoLio.PubBusiness.ERP;
    using ZalvoLio.PubBusiness.LogManage;
    using ZalvoLio.PubBusiness.ProductModules;
    using ZalvoLio.PubBusiness.Template;
    using ZalvoLio.Business.WeiXinManage;
    using ZalvoLio.Frame.Const;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Transactions;
    using ZalvoLio.Frame.Configuration;
    using ZalvoLio.PubBusiness.Message;

    /// <summary>
    /// 任务管理类
    /// </summary>
    public partial class SalesTaskManager : CrmBllBase, IComment
    {
        #region 导出

        /// <summary>
        /// 获取要导出的任务数据
        /// </summary>
        /// <param name="typeId">任务typeId</param>
        /// <param name="ColumnName">需要导出的列</param>
        /// <returns>需要导出的数据集</returns>
        public System.Data.DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                // Both managers are bound to the current user. The single TemplateId read below
                // drives the main field list, the extension fields, the product detail fields and
                // the form values, so all four lookups describe the same template.
                TemplateFieldManager m_TemplateFieldManager = new TemplateFieldManager(CurrentUserInfo);
                CRMSystemTemplateManager m_TemplateManager = new CRMSystemTemplateManager(CurrentUserInfo);
                int TemplateId = m_TemplateManager.GetDefaultTemplate(CrmBizObjectType.SalesTask, null).TempletID;

                //取字段设计表主表需要导出字段及扩展字段
                FieldTemplateListQueryFilter qf = new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.SalesTask,
                    FieldType = FieldTemplateFieldType.Main,
                    TemplateId = TemplateId,
                    TemplateUsedType = FieldTemplateUsedType.ModulePage
                };

                // MainFiledList maps each CoTableField key, the form used in ColumnName, to its
                // TagObjectValue display text. The export uses that text as the column header, so
                // both header creation and value filling below look fields up here by key.
                List<ConstDefineCustomSettingInfo> MainFiledList = m_TemplateFieldManager.GetFieldList(qf);

                //获取扩展字段
                List<ConstDefineCustomSettingInfo> extFields = this.GetExtFiledsList(TemplateId);
                // Extension fields are merged only when the list exists. A null result leaves
                // MainFiledList with the main fields alone.
                if (extFields != null)
                {
                    // Multi-select and picture fields are dropped before the merge, so their keys
                    // never gain a header through this list.
                    extFields.RemoveAll
                    (
                        item => item.ShowType.Value == FormFieldShowType.MultiSelect || item.ShowType.Value == FormFieldShowType.Pictures
                    );

                    if (extFields.Count > 0)
                    {
                        MainFiledList.AddRange(extFields);
                    }
                }
                // The one task being exported. Its public properties supply the values of the
                // ordinary columns through reflection in the second loop.
                SalesTaskInfo salesTaskInfo = GetSalesTaskDetail(typeId);
                // Every column is typed as String and named by display header, not by field key,
                // so two keys with the same header share one column.
                DataTable dtExport = new DataTable();
                // prodef stays null and productData stays an empty table unless ColumnName
                // contains "ProductAll".
                List<ConstDefineCustomSettingInfo> prodef = null;
                DataTable productData = new DataTable();

                //存入导出的表头
                foreach (string filed in ColumnName)
                {
                    string strColumnsName = MainFiledList.Find(item => item.CoTableField == filed).TagObjectValue;
                    // "ProductAll" is a pseudo column. It never gets a column of its own and
                    // instead expands into one column per product detail field. The Contains check
                    // keeps a repeated header from being added twice, which DataTable would
                    // reject.
                    if (!dtExport.Columns.Contains(strColumnsName) && !filed.Equals("ProductAll"))
                    {
                        dtExport.Columns.Add(strColumnsName, typeof(String));
                    }
                    if (filed.Equals("ProductAll"))
                    {
                        // The detail field list of the same template is renamed by
                        // SetProductFiledNames and then ordered with SortCoTempleate. That
                        // comparison fixes the left-to-right order of the product columns.
                        prodef = m_TemplateFieldManager.GetDetailFiled(CrmBizObjectType.SalesTask, TemplateId, 1);
                        prodef = SetProductFiledNames(prodef);
                        prodef.Sort(new Comparison<ConstDefineCustomSettingInfo>(this.SortCoTempleate));
                        if (prodef != null && prodef.Count > 0)
                        {
                            foreach (ConstDefineCustomSettingInfo p in prodef)
                            {
                                // A product header that matches an existing main header reuses
                                // that column instead of adding a second one.
                                if (!dtExport.Columns.Contains(p.TagObjectValue))
                                {
                                    dtExport.Columns.Add(p.TagObjectValue, typeof(String));
                                }
                            }
                        }
                        // All product lines attached to this task, read by its TypeID. The second
                        // loop matches them again on CoSalesTypeID.
                        productData = new ProductManager(CurrentUserInfo).GetProductMoreList(salesTaskInfo.TypeID, CrmBizObjectType.SalesTask);
                    }
                }
                // Reflection is used because the set of columns is only known at run time from
                // ColumnName.
                Type type = salesTaskInfo.GetType();
                // dr is the task's main row. It is added to the table exactly once, either inside
                // the ProductAll branch or after the loop when boolProduct is still false.
                DataRow dr = dtExport.NewRow();
                bool boolProduct = false;

                //获取扩展字段的数据
                FormValueManager formValueManager = new FormValueManager(this.CurrentUserInfo);
                // Custom form values for this task keyed by field name. They fill a column only
                // when no property of SalesTaskInfo matches the requested key.
                Dictionary<string, object> dicMainFormData = formValueManager.GetValue(FormFieldType.SalesTaskField, TemplateId, salesTaskInfo.TypeID, FormDataType.SalesTask);
                
                foreach (String field in ColumnName)
                {
                    //表格字段
                    string TagObjectValue = MainFiledList.Find(item => item.CoTableField == field).TagObjectValue;
                    // Some export keys read a differently named property. For example,
                    // "MobilePhone" reads SalesTaskInfo.Field4, "Bonus" reads StatusName and "qty"
                    // reads Qty. Every other key is used unchanged as the property name.
                    string propertyName = field;
                    if (propertyName == "Job")
                    {
                        propertyName = "Field5";
                    }
                    else if (field == "MobilePhone")
                    {
                        propertyName = "Field4";
                    }
                    else if (field == "OfficePhone")
                    {
                        propertyName = "Field3";
                    }
                    else if (field== "Bonus")
                    {
                        propertyName = "StatusName";
                    }
                    else if (field == "qty")
                    {
                        propertyName = "Qty";
                    }

                    // A property value is written only when the header column exists. The
                    // "ProductAll" header is never added as a column, so that key always falls
                    // through to the next branch.
                    if (type.GetProperty(propertyName) != null && dtExport.Columns.Contains(TagObjectValue))
                    {
                        dr[TagObjectValue] = type.GetProperty(propertyName).GetValue(salesTaskInfo, null);

                    }
                    else if (field.Equals("ProductAll"))
                    {
                        // Marks that the main row is added in this branch, so the check after the
                        // loop does not add it a second time.
                        boolProduct = true;
                        if (ColumnName.IndexOf("ProductAll") >= 0)
                        {
                            // Product lines are matched to the task by comparing the string form
                            // of CoSalesTypeID with the task's TypeID.
                            var datarow = productData.AsEnumerable().Where(temp => temp["CoSalesTypeID"].ToString().Equals(salesTaskInfo.TypeID));
                            if (datarow.Any())
                            {
                                List<DataRow> dataRows = datarow.ToList();
                                if (prodef != null && prodef.Count > 0)
                                {
                                    foreach (ConstDefineCustomSettingInfo p in prodef)
                                    {
                                        // The first product line (index 0) is written onto the
                                        // main row, so the first exported row carries both the
                                        // task values and product one.
                                        dr[p.TagObjectValue] = GetDetailTableValue(p.CoTableField, 0, dataRows);
                                    }
                                }
                                // The row is added now, but it stays the same object. Columns that
                                // come after "ProductAll" in ColumnName are still written into
                                // this already added row by later iterations.
                                dtExport.Rows.Add(dr);
                                for (int i = 1; i < datarow.Count(); i++)
                                {
                                    if (prodef != null && prodef.Count > 0)
                                    {
                                        DataRow drproduct = dtExport.NewRow();
                                        foreach (ConstDefineCustomSettingInfo p in prodef)
                                        {
                                            drproduct[p.TagObjectValue] = GetDetailTableValue(p.CoTableField, i, dataRows);
                                        }
                                        dtExport.Rows.Add(drproduct);
                                    }
                                }
                            }
                            else
                            {
                                // When the task has no product lines, the main row is still added,
                                // with its product columns left empty.
                                dtExport.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            dtExport.Rows.Add(dr);
                        }
                    }
                    else if (dtExport.Columns.Contains(TagObjectValue) && dicMainFormData.Count > 0 && dicMainFormData.ContainsKey(field))
                    {
                        object val;
                        dicMainFormData.TryGetValue(field, out val);
                        dr[TagObjectValue] = val;
                    }
                }
                // When "ProductAll" was not requested, the table ends with exactly one row, the
                // main row.
                if (!boolProduct)
                {
                    dtExport.Rows.Add(dr);
                }
                //写日志
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Exported, CrmBizObjectType.SalesTask, "导出一条数据:" + salesTaskInfo.Subject);
         
                return dtExport;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 导出

        /// <summary>
        /// 获取任务高级查询可选择字段集合
        /// </summary>
        /// <returns>任务高级查询可选择字段集合</returns>
        public List<AdvancedFieldQueryInfo> GetAdvancedFieldList()
        {
            try
            {
                // 存储查询字段列表
                List<AdvancedFieldQueryInfo> resutlt = new List<AdvancedFieldQueryInfo>();

                // The result holds several tables. Table 0 supplies the fixed task fields and
                // table 2 the dynamic form fields; table 1 is not read here.
                DataSet ds = DAL.SelectAdvancedFieldList();

                // 从标签里加载字段列表
                AdvancedFieldQueryInfo info;
                // Each fixed field is typed by its tag name. The display text, tag name, column
                // key and system flag are copied from the same row.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    info = new AdvancedFieldQueryInfo();

                    // 判断查询字段类型
                    switch (dr["TagObjectName"].ToString())
                    {
                        // These tags are queried as free text.
                        case "TAG_SALESTASK_LINKMANJOB":
                        case "TAG_SALESTASK_LINKMANMOBILEPHONE":
                        case "TAG_SALESTASK_LINKMANOFFICEPHONE":
                        case "TAG_SALESTASK_SUBJECT":
                        case "TAG_SALESTASK_CREATORNAME":
                        case "TAG_SALESTASK_EXCUTORNAME":
                        case "TAG_SALESTASK_DEPARTMENTNAME":
                            info.DataType = FieldAbstractDataType.String;
                            break;

                        // These tags are queried as numbers. One of them is matched by a literal
                        // display name instead of a TAG_ constant.
                        case "TAG_SALESTASK_QTY":
                        case "TAG_SALESTASK_SUM":
                        case "TAG_SALESTASK_LASTMONEY":
                        case "虚拟利润":
                            info.DataType = FieldAbstractDataType.Number;
                            break;

                        // These tags are queried as a single choice from an enumerated list.
                        case "TAG_SALESTASK_STYLE":
                        case "TAG_SALESTASK_STATUS":
                            info.DataType = FieldAbstractDataType.EnumableSingle;
                            break;

                        // These tags, including the two commodity date tags, are queried as dates.
                        case "TAG_SALESTASK_PLANENDTIME":
                        case "TAG_SALESTASK_CREATEDATE":
                        case "TAG_SalesTask_Commodity_Date1":
                        case "TAG_SalesTask_Commodity_Date2":
                            info.DataType = FieldAbstractDataType.Date;
                            break;

                        // A tag that matches no case keeps the DataType that a new
                        // AdvancedFieldQueryInfo starts with.
                        default:
                            break;
                    }

                    info.DisplayName = dr["TagObjectValue"].ToString();
                    info.TagObjectName = dr["TagObjectName"].ToString();
                    info.FieldName = dr["CoTableField"].ToString();
                    info.IsSyaData = Convert.ToBoolean(dr["isSysData"]);

                    resutlt.Add(info);
                }

                // Dynamic form fields get their DataType from their ShowType through
                // TemplateFieldManager.GetDataTypeByFormFieldType and are flagged IsDynamic.
                foreach (DataRow dr in ds.Tables[2].Rows)
                {
                    // Rows whose ShowType equals 12 are left out of the selectable fields.
                    if (Convert.ToInt32(dr["ShowType"]) != 12)
                    {
                        // A FormID, RowID or TemplateID that is empty or whitespace becomes 0
                        // instead of being passed to Convert.ToInt32.
                        resutlt.Add(new AdvancedFieldQueryInfo
                        {
                            DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(dr["ShowType"])),
                            DisplayName = dr["TagObjectValue"].ToString(),
                            TagObjectName = dr["TagObjectName"].ToString(),
                            FieldName = dr["CoTableField"].ToString(),
                            IsSyaData = Convert.ToBoolean(dr["isSysData"]),
                            IsDynamic = true,
                            FormID = string.IsNullOrWhiteSpace(dr["FormID"].ToString()) ? 0 : Convert.ToInt32(dr["FormID"]),
                            RowID = string.IsNullOrWhiteSpace(dr["RowID"].ToString()) ? 0 : Convert.ToInt32(dr["RowID"]),
                            TemplateID = string.IsNullOrWhiteSpace(dr["TemplateID"].ToString()) ? 0 : Convert.ToInt32(dr["TemplateID"])
                        });
                    }
                }
                return resutlt;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        
        /// <summary>
        /// 获取最近变动记录
        /// </summary>
        /// <param name="typeId">任务typeid</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页总数</param>
        /// <returns>获取最近变动记录</returns>
        public ListAndTotalCount<SalesTaskRecentChangeInfo> GetSalesTaskRecentChangeList(string typeId, int pageIndex, int pageSize)
        {
            try
            {
                List<SalesTaskRecentChangeInfo> list = new List<SalesTaskRecentChangeInfo>(); // 返回集合
                // Both the current user's TypeID and the task id go to the query, together with
                // the paging values.
                DataTable ds = DAL.SelectSalesTaskRecentChangeList(CurrentUserInfo.TypeID, typeId, pageIndex, pageSize);

                if (null != ds && ds.Rows.Count > 0)
                {
                    string objectType;

                    // The set of modules the current user has rights to is fetched once. Every
                    // flag below is derived from it, so the row loop does no further lookups.
                    HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

                    // 判断是否要加入客户联系人电话的权限
                    bool canAddInterunit = modules.Contains(SoftWareMoudle.InterunitManage);
                    bool canAddRcoSchedule = modules.Contains(SoftWareMoudle.MemberPersonalCenter);
                    bool canAddRcoContract = modules.Contains(SoftWareMoudle.ContractAuthManage);
                    bool canAddService = modules.Contains(SoftWareMoudle.Service);
                    bool canAddMyAssist = modules.Contains(SoftWareMoudle.IAmHelping);
                    bool canAddActivity = modules.Contains(SoftWareMoudle.Activity);
                    bool canAddPriceBook = modules.Contains(SoftWareMoudle.PriceBook);
                    bool canAddFee = modules.Contains(SoftWareMoudle.Fee);
                    bool canAddRcoCaseToCustomer = modules.Contains(SoftWareMoudle.AllCanReport);
                    bool canAddSalesTask = modules.Contains(SoftWareMoudle.SalesTask);
                    bool canAddBbs = modules.Contains(SoftWareMoudle.BBS);
                    foreach (DataRow dr in ds.Rows)
                    {
                        // The objectb column names the kind of record behind each change. The
                        // comparisons below are exact and case-sensitive, so "interunit" and
                        // "Interunit" are treated differently.
                        objectType = dr["objectb"].ToString();
                        //客户联系人电话权限
                        if (((objectType == "interunit" || objectType == "linkman" || objectType == "tel") && !canAddInterunit))
                        {
                            continue;
                        }
                        if (objectType == "Schedule" && !canAddRcoSchedule)
                        {
                            continue;
                        }
                        if (objectType == "MyTask" && !canAddMyAssist)
                        {
                            continue;
                        }
                        if (objectType == "Activity" && !canAddActivity)
                        {
                            continue;
                        }
                        // Both "ProPrice" and "Price" rows depend on the PriceBook module.
                        if ((objectType == "ProPrice" || objectType == "Price") && !canAddPriceBook)
                        {
                            continue;
                        }
                        if (objectType == "Fee" && !canAddFee)
                        {
                            continue;
                        }
                        if (objectType == "Contract" && !canAddRcoContract)
                        {
                            continue;
                        }
                        if (objectType == "allcanreport" && !canAddRcoCaseToCustomer)
                        {
                            continue;
                        }
                        // Task, task record and register rows all depend on the SalesTask module.
                        if ((objectType == "SalesTask" || objectType == "SaleTaskRecord" || objectType == "SalesRegister") && !canAddSalesTask)
                        {
                            continue;
                        }
                        if (objectType == "Service" && !canAddService)
                        {
                            continue;
                        }
                        if ( objectType == "BBS" && !canAddBbs)
                        {
                            continue;
                        }
                        // A row is kept when its kind passed every test above. Kinds that no test
                        // names are always kept.
                        list.Add(new SalesTaskRecentChangeInfo(dr));
                    }
                }

                // TotalCount comes from the recordcount column of the first returned row, or 0
                // when there are no rows or no such column. Rows skipped by the module checks are
                // not subtracted from it.
                return new ListAndTotalCount<SalesTaskRecentChangeInfo>
                 {
                     TotalCount = (ds != null && ds.Rows.Count > 0 && ds.Columns.Contains("recordcount")) ? Convert.ToInt32(ds.Rows[0]["recordcount"]) : 0,

                     List = list
                 };
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取订单的总额和奖金
        /// </summary>
        /// <param name="typeid">查询类型id</param>
        /// <param name="startdate">开始时间</param>
        /// <param name="enddate">结束时间</param>
        public ListAndTotalCount<object> GetBonusChanges(string typeid, DateTime? startdate, DateTime? enddate, int viewModel)
        {
            try
            {
                ListAndTotalCount<object> result = new ListAndTotalCount<object>();
                // This query uses a new SalesTaskManagerDAL instance rather than the DAL property,
                // and passes viewModel through unchanged.
                DataTable datatable = new SalesTaskManagerDAL().SelectBonusChanges(typeid, startdate, enddate, viewModel);
                if (datatable != null)
                {
                    foreach (DataRow dr in datatable.Rows)
                    {
                        // Each row becomes an anonymous object. DateScope becomes a string,
                        // Description keeps its raw cell value and Bonus becomes a trimmed string.
                        result.List.Add(new { DateScope = dr["DateScope"].ToString(), Description = dr["Description"], Bonus = dr["Bonus"].ToString().Trim() });
                    }
                    // TotalCount equals the number of rows added. A null table returns the new
                    // result without setting it.
                    result.TotalCount = result.List.Count;
                }
                return result;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取跟进阶段变更记录列表
        /// </summary>
        /// <param name="typeId">跟单typeId</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">页高</param>
        /// <returns>跟进阶段变更记录列表</returns>
        public ListAndTotalCount<SalesTaskMoveLogInfo> GetSalesTaskMoveLogList(string typeId, int pageIndex, int pageSize)
        {
            try
            {
                List<SalesTaskMoveLogInfo> resultList = new List<SalesTaskMoveLogInfo>();
                int totalCount;
                // The total is returned through the out parameter, separate from the rows of the
                // requested page.
                DataTable ds = DAL.SelectSalesTaskMoveLogList(typeId, pageIndex, pageSize, out totalCount);
                foreach (DataRow dr in ds.Rows)
                {
                    resultList.Add(new SalesTaskMoveLogInfo(dr));
                }
                return new ListAndTotalCount<SalesTaskMoveLogInfo> { TotalCount = totalCount, List = resultList };
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 临时处理V2E到History表
        /// </summary>
        public void UpdateSaleTaskRecordV2etoHistory(int recordID)
        {
            try
            {
                // The call is handed straight to the DAL with the record id; nothing else happens
                // here.
                DAL.UpdateSaleTaskRecordV2etoHistory(recordID);
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 初始化跟单阶段数据
        /// </summary>
        /// <param name="data"></param>
        private void InitSalesTaskProcessData(SalesTaskProcessNoteInfo data)
        {
            // MobilePostData is nullable. Only the value 1 changes the note, converting its line
            // breaks through StringExt.LineToBR before the note is stored.
            if (data.MobilePostData != null)
            {
                if (data.MobilePostData == 1)//来自手机的跟进！
                {
                    //添加回车换行
                    data.Description = StringExt.LineToBR(data.Description);
                }
            }

        }

        /// <summary>
        /// 增加任务进度说明
        /// </summary>
        /// <param name="processNoteInfo">执行情况说明</param>
        /// <param name="oldStatusID">原任务级别</param>
        public void SalesTaskProcessNoteAdd(SalesTaskProcessNoteInfo processNoteInfo, int oldStatusID, RelationInfo relation, bool checkAndSign, Dictionary<string, object> mainForm = null, List<string> subForm = null, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // The note is normalised first, so the description saved below already holds the
                // converted line breaks.
                InitSalesTaskProcessData(processNoteInfo);
                if (checkAndSign)
                {
                    // In check-and-sign mode a new note, one whose ID is null or 0, starts as
                    // CheckBefore. A note that already has an ID keeps its check status.
                    if (processNoteInfo.ID == null || processNoteInfo.ID == 0)// 是插入
                    {
                        processNoteInfo.CheckStatus = CheckStateType.CheckBefore;
                    }
                }

                //加入到数据库
                processNoteInfo.ID = DAL.InsertSalesTaskProcessNote(CurrentUserInfo.TypeID, processNoteInfo, checkAndSign);

                // Form values can be saved only after the insert above has set processNoteInfo.ID,
                // because they are keyed by that id as a string. They are saved only when FormID
                // is positive.
                if (processNoteInfo.FormID != null && processNoteInfo.FormID > 0)
                {
                    FormValueManager formValueManager = new FormValueManager(this.CurrentUserInfo);
                    // SetValue returns the row id of the main form record. The sub-form detail
                    // values below are attached to that row.
                    int rowId = formValueManager.SetValue(
                        processNoteInfo.FormID.Value,
                        processNoteInfo.ID.Value.ToString(),
                        FormDataType.SalesTaskRecord,
                        mainForm
                    );
                    if (subForm != null && subForm.Count > 0)
                    {
                        formValueManager.SetDetailValues(
                            processNoteInfo.FormID.Value,
                            rowId,
                            processNoteInfo.ID.Value.ToString(),
                            FormDataType.SalesTaskRecord,
                            subForm.ToArray()
                        );
                    }
                }


                // The relation is stored only in check-and-sign mode and is keyed by the new
                // note's id.
                if (checkAndSign)
                {
                    //保存关系
                    FlowCoEmployeeManager manager = new FlowCoEmployeeManager(CrmBizObjectType.SaleTaskRecord, CurrentUserInfo);
                    manager.RelationObject(relation, processNoteInfo.ID.ToString());
                }
                // When the stage is unchanged and the SalesTaskCancel setting is off, only the
                // task's latest adjust date is refreshed.
                if (processNoteInfo.SaleTaskLevel == oldStatusID && !SystemConfigManager.Create<SalesConfigInfo>(true).SalesTaskCancel)
                {
                    // 任务当前阶段存续的时间   
                    DAL.UpdateLatestAdjustDate(processNoteInfo.SaleTaskID);
                }

                // A stage change outside check-and-sign mode writes a history detail with Type 1.
                // Its Sum is LastMoney, or 0 when LastMoney is null.
                if (processNoteInfo.SaleTaskLevel != oldStatusID && !checkAndSign)
                {
                    var data = new SalesTaskDetailInfo
                    {
                        SalesTaskTypeID = processNoteInfo.SaleTaskID,
                        Date = processNoteInfo.SaleTaskLevelModifDate,
                        StatusID = processNoteInfo.SaleTaskLevel,
                        Sum = processNoteInfo.LastMoney == null ? 0 : processNoteInfo.LastMoney,
                        Type = 1,
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        Description = processNoteInfo.Description
                    };

                    // 记录进度
                    DAL.InsertSalesTaskDetail(data);
                }

                // The task and its assistors are read again after the writes to build the notice
                // recipients.
                SalesTaskInfo m_SalesTask = GetSalesTaskDetail(processNoteInfo.SaleTaskID);
                DataTable m_SalesTaskAssistor = GetSalesTaskAssistor(processNoteInfo.SaleTaskID);
                List<string> m_AssitorList = new List<string>();



                // Every assistor except the current user receives the notice.
                if (m_SalesTaskAssistor != null && m_SalesTaskAssistor.Rows.Count > 0)
                {
                    foreach (DataRow drAssitor in m_SalesTaskAssistor.Rows)
                    {
                        if (CurrentUserInfo.TypeID != drAssitor["TypeId"].ToString())
                        {
                            m_AssitorList.Add(drAssitor["TypeId"].ToString());
                        }
                    }
                }

                if (m_SalesTask != null)
                {
                    // The executor and the creator are added unless they are the current user. No
                    // notice is sent when the list ends up empty or the task was not found.
                    if (CurrentUserInfo.TypeID != m_SalesTask.ExcutorTypeID)
                    {
                        m_AssitorList.Add(m_SalesTask.ExcutorTypeID);
                    }
                    if (CurrentUserInfo.TypeID != m_SalesTask.CreatorTypeID)
                    {
                        m_AssitorList.Add(m_SalesTask.CreatorTypeID);
                    }
                    //发送通知
                    if (m_AssitorList != null && m_AssitorList.Count > 0)
                    {
                        // The in-app message embeds a RESLINK token holding the task's TypeID and
                        // the integer value of CrmBizObjectType.SalesTask, so the notice links to
                        // the task.
                        MessageManager.Instance
                                     .SendWithoutException(
                                                          CurrentUserInfo,
                                                          new CrmImMessageInfo
                                                          {
                                                              MsgType = MessageType.Signle,
                                                              Content = "跟单【 " + m_SalesTask.Subject + " 】有了新的进展『[RESLINK:查看详情|" + m_SalesTask.TypeID + "|" + ((int)CrmBizObjectType.SalesTask) + "]』",
                                                              SenderName = "管理员",
                                                              SenderTypeID = "0000000000",
                                                              BeginSendTime = DateTime.Now,
                                                              IsRead = false,
                                                              SourceType = MessageSourceType.SalesTaskMuserNotice,
                                                              SourceTypeID = processNoteInfo.SaleTaskID,
                                                              Subject = m_SalesTask.Subject
                                                          },
                                                         null,
                                                         m_AssitorList);

                        //微信端消息发送
                        base.AppMessageInit(m_SalesTask.TypeID, ref wxmessageinfo);

                        // The WeChat message is sent only when AppMessageInit left wxmessageinfo
                        // non-null. It goes to the same recipients as the in-app message.
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = "跟单【 " + m_SalesTask.Subject + " 】有了新的进展";
                            wxmessageinfo.Title = "跟单有新进展";
                            wxmessageinfo.toUser = m_AssitorList;

                            ZalvoLio.Business.WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                    }
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes progress records given as comma-separated integer ids, then removes each
        /// record's attachments.
        /// </summary>
        public void SalesTaskRecordRemove(string ids)
        {
            try
            {
                // A null, empty or whitespace ids string does nothing.
                if(!string.IsNullOrWhiteSpace(ids))
                {                    
                    AnnexManager annexManager = new AnnexManager(CurrentUserInfo);
                    List<int> saleTaskIds = new List<int>();
                    foreach (string id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Empty entries are skipped, so "3,,5" yields [3, 5]. A non-numeric entry
                        // throws FormatException, which the general catch logs and rethrows as
                        // ProgramException before anything is deleted.
                        saleTaskIds.Add(int.Parse(id));
                    }
                    int result=0;
                    DAL.DeleteSaleTaskRecord(saleTaskIds, out result);
                    // A result of -1 means the records were not deleted. The method stops with a
                    // BusinessException before any attachment is touched.
                    if (result == -1)
                    {
                        throw new BusinessException("删除进展记录失败，请直接删除跟单！");
                    }
                    // Attachments are removed one id at a time, after the delete call for the
                    // records has succeeded.
                    foreach (string id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        annexManager.DelAll(CrmBizObjectType.SaleTaskRecord, id);
                    }
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #region  竞争对手管理

        /// <summary>
        /// 添加竞争对手记录
        /// </summary>
        /// <param name="corrivalInfo">记录信息</param>
        /// <returns>主键值</returns>
        public int CoCorrivalAdd(SalesTaskCorrivalInfo corrivalInfo)
        {
            try
            {
                // Null or empty Subject, Content and SolveDescription are stored as empty strings.
                corrivalInfo.Subject = string.IsNullOrEmpty(corrivalInfo.Subject) ? string.Empty : corrivalInfo.Subject;
                corrivalInfo.Content = string.IsNullOrEmpty(corrivalInfo.Content) ? string.Empty : corrivalInfo.Content;
                corrivalInfo.SolveDescription = string.IsNullOrEmpty(corrivalInfo.SolveDescription) ? string.Empty : corrivalInfo.SolveDescription;

                // The value the DAL returns is passed back as the new record's key.
                int result = DAL.InsertCoCorrival(CurrentUserInfo.TypeID, corrivalInfo);
                return result;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改竞争对手记录
        /// </summary>
        /// <param name="corrivalInfo">记录信息</param>
        public void CoCorrivalEdit(SalesTaskCorrivalInfo corrivalInfo)
        {
            try
            {
                // The same empty-string normalisation as in CoCorrivalAdd is applied before the
                // update.
                corrivalInfo.Subject = string.IsNullOrEmpty(corrivalInfo.Subject) ? string.Empty : corrivalInfo.Subject;
                corrivalInfo.Content = string.IsNullOrEmpty(corrivalInfo.Content) ? string.Empty : corrivalInfo.Content;
                corrivalInfo.SolveDescription = string.IsNullOrEmpty(corrivalInfo.SolveDescription) ? string.Empty : corrivalInfo.SolveDescription;

                DAL.UpdateCoCorrival(corrivalInfo);
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 根据id获取竞争对手记录明细
        /// </summary>
        /// <param name="id">主键值</param>
        /// <returns>竞争对手数据模型</returns>
        public SalesTaskCorrivalInfo GetCorrivalDetails(int id)
        {
            try
            {
                DataTable dt = DAL.GetCoCorrivalDetails(id);
                // Only the first returned row is used. No row at all raises the not-exist
                // BusinessException instead of returning null.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new SalesTaskCorrivalInfo(dt.Rows[0]);
                }
                else
                {
                    throw new BusinessException(UILang.SalesTaskManage.SALESTASKCORRIVAL_NOTEXIST);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除竞争记录
        /// </summary>
        /// <param name="ids">资源ids</param>
        public void CorravalRemove(string ids)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    List<int> list = new List<int>();
                    // Attachments are removed inside the parse loop under the SalesRegister object
                    // type, one new AnnexManager per id. So attachments of ids parsed before a bad
                    // entry are already gone when its FormatException stops the loop.
                    foreach (string id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        list.Add(int.Parse(id));
                        //移除附件
                        new AnnexManager(this.CurrentUserInfo).DelAll(CrmBizObjectType.SalesRegister, id);
                    }
                    // All competitor records are deleted in one DAL call, after every id has been
                    // parsed and its attachments removed.
                    DAL.DeleteCorrival(list);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 


    }

}
