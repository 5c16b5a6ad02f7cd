#region 程序头
/*
 * 程序名称：InterunitManager.cs
 * 程序功能说明：往来客户模块的业务处理类
 * CLR版本：4.0.30319.1
 * 创建日期：[2011-6-21 15:49:23]
 */
#endregion

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.CoObject;

using System.Reflection;

namespace ZalvoLio.Business.InterunitManage
{
    public partial class InterunitManager : CrmBllBase, ZalvoLio.Model.IComment
    {
        #region 业务方法

        /// <summary>
        /// 得到导出数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="ColumnNames"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable GetAllExportData(InterunitSearchFilter filter, List<string> ColumnNames, List<string> ContactColumnName, int pageIndex, int pageSize, Boolean exprotcontact, Boolean isDelete, Boolean isCustomerList)
        {
            // Exceptions are split in two: CrmCustomException passes through unchanged, while any
            // other exception is logged and rethrown as a ProgramException that keeps only the
            // message.
            try
            {
                // The sort column is blanked before any list query runs, so a sort the caller set
                // on the filter is not passed on to the export.
                filter.SortColumn = "";
                List<InterunitInfo> list = null;
                // Rows come from one of three queries. The customer-list query and the common
                // query both take pageIndex, and the deleted-unit query uses whatever paging the
                // filter already carries. The list query's second argument is 0 here and 1 in the
                // other two branches.
                if (isCustomerList)
                {
                    filter.PageIndex = pageIndex;
                    // One export page covers several UI pages. For example, with pageSize 20 and
                    // AllowExportMaxPageCount 50, the filter's PageSize becomes 1000.
                    filter.PageSize = SystemConfigManager.Create<SystemConfigInfo>(true).AllowExportMaxPageCount * pageSize;
                    list = this.GetInterunitList(filter, 0).List;
                }
                else
                {
                    if (isDelete)
                    {
                        // PageIndex and PageSize are not set in this branch, so the pageIndex and
                        // pageSize arguments have no effect on deleted-unit exports.
                        list = this.GetDetetedInterunitList(filter, 1).List;
                    }
                    else
                    {
                        filter.PageIndex = pageIndex;
                        filter.PageSize = pageSize;
                        list = this.GetInterunitCommonList(filter, 1).List;
                    }

                }

                // Every column is typed string and named by a field's display label
                // (TagObjectValue), not by its field code. Row values are written using that
                // label.
                DataTable dt = new DataTable();

                // hasDiycell becomes true only when dynamic details-layout fields survive the
                // filter below. It controls whether per-unit form values are fetched and used as a
                // fallback source.
                Boolean hasDiycell = false;
                //这个可以自定义字段，可以这么取得，下面得到的
                TemplateFieldManager interunitFieldManager = new TemplateFieldManager(CurrentUserInfo);
                FieldTemplateListQueryFilter interunitFieldFilter = new FieldTemplateListQueryFilter();
                interunitFieldFilter.CobjectType = CrmBizObjectType.Interunit;
                interunitFieldFilter.FieldType = FieldTemplateFieldType.List;
                interunitFieldFilter.TemplateId = filter.TempletId;
                interunitFieldFilter.TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed;
                // This list maps each requested code (CoTableField) to its header label. It comes
                // from the new/edit layout of the template in filter.TempletId.
                List<ConstDefineCustomSettingInfo> interunitFields = interunitFieldManager.GetFieldList(interunitFieldFilter, null, null);

                TemplateFieldManager detailFieldManager = new TemplateFieldManager(CurrentUserInfo);
                FieldTemplateListQueryFilter detailFieldFilter = new FieldTemplateListQueryFilter();
                detailFieldFilter.CobjectType = CrmBizObjectType.Interunit;
                detailFieldFilter.FieldType = FieldTemplateFieldType.List;
                detailFieldFilter.TemplateId = filter.TempletId;
                detailFieldFilter.TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed;
                // A second field list, from the details layout of the same template, adds dynamic
                // fields that the new/edit layout may lack.
                List<ConstDefineCustomSettingInfo> detailFields = detailFieldManager.GetFieldList(detailFieldFilter, null, null);
                if (detailFields != null)
                {
                    // The only details fields kept are dynamic ones whose ShowType is neither a
                    // label field nor Text. Any remaining fields are appended to interunitFields,
                    // so their codes resolve to headers in the same lookups.
                    detailFields.RemoveAll(item => (item.IsDynamic && (item.ShowType.Value == FormFieldShowType.FieldType_LabelField || item.ShowType.Value == FormFieldShowType.Text)) || !item.IsDynamic);
                    if (detailFields.Count > 0)
                    {
                        interunitFields.AddRange(detailFields);
                        hasDiycell = true;
                    }
                }
                // Headers follow ColumnNames order. If a code matches no field, Find returns null
                // and reading TagObjectValue throws; the generic catch turns that into a
                // ProgramException. If two codes share a label, they share one column, and the
                // later code's value overwrites the earlier one's in each row.
                foreach (string columnName in ColumnNames)
                {
                    string name = interunitFields.Find(item => item.CoTableField == columnName).TagObjectValue;
                    if (!dt.Columns.Contains(name))
                    {
                        dt.Columns.Add(name, typeof(string));
                    }
                }

                // This stays null unless contacts are exported. Every later read of it is also
                // guarded by exprotcontact.
                List<ConstDefineCustomSettingInfo> linkManFields = null;

                if (exprotcontact)
                {
                    TemplateFieldManager linkManFieldManager = new TemplateFieldManager(CurrentUserInfo);
                    FieldTemplateListQueryFilter linkManFieldFilter = new FieldTemplateListQueryFilter();
                    linkManFieldFilter.CobjectType = CrmBizObjectType.LinkMan;
                    linkManFieldFilter.FieldType = FieldTemplateFieldType.List;
                    // Contact field labels always come from template 1, whatever filter.TempletId
                    // is.
                    linkManFieldFilter.TemplateId = 1;
                    linkManFieldFilter.TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed;
                    linkManFields = linkManFieldManager.GetFieldList(linkManFieldFilter, null, null);
                    foreach (string columnName in ContactColumnName)
                    {
                        // The prefix keeps contact headers separate from interunit headers that
                        // have the same label. For example, a contact field labelled "电话" becomes
                        // "联系人_电话".
                        string name = "联系人_" + linkManFields.Find(item => item.CoTableField == columnName).TagObjectValue;

                        if (!dt.Columns.Contains(name))
                        {
                            dt.Columns.Add(name, typeof(string));
                        }
                    }
                }
                //******************为了避免一大额客户10000多没有法导出，分这种情况取得列表要对应的资料。要在第一列表取得数据**************************
                LinkMananager lmm = new LinkMananager(CurrentUserInfo);
                // Contacts and form values are each fetched in one batch for all listed units,
                // instead of one query per unit inside the row loop.
                FormValueManager fvm = new FormValueManager(CurrentUserInfo);
                List<LinkManInfo> linklist = new List<LinkManInfo>();
                // The outer key is the unit's TypeID and the inner key is a field code. The inner
                // value is the stored form value.
                Dictionary<string, Dictionary<string, object>> dict = new Dictionary<string, Dictionary<string, object>>();
                if (exprotcontact || hasDiycell)
                {
                    // TypeIDs are collected only when contacts or dynamic values are needed. In
                    // every other case the two batch lookups are skipped and linklist and dict
                    // stay empty.
                    List<string> idlist = new List<string>();
                    //这里只要收集需要的质即可
                    foreach (InterunitInfo item in list)
                    {
                        idlist.Add(item.TypeID);

                    }
                    if (exprotcontact)
                    {
                        // This one call returns contacts for every collected unit. They are split
                        // per unit later by matching InterunitTypeID.
                        linklist = lmm.GetLinkManList(idlist);
                    }

                    if (hasDiycell)
                    {
                        // The IDs are joined into one comma-separated string. The template ID
                        // falls back to 1 when the filter carries none, which matches the fixed
                        // template used for contacts.
                        dict = fvm.GetDictValueByTypeIdArrStr(FormFieldType.Interunit, (filter.TempletId.HasValue ? filter.TempletId.Value : 1), string.Join(",", idlist), FormDataType.Interunit);
                    }
                }
                //**************************
                Dictionary<string, object> rowDict = new Dictionary<string, object>();
                foreach (InterunitInfo item in list)
                {
                    if (hasDiycell)
                    {
                        // TryGetValue sets rowDict to null when a unit has no stored values, so
                        // that unit gets no fallback values. When hasDiycell is false, rowDict
                        // stays the empty dictionary created above, and the Count > 0 test skips
                        // it.
                        dict.TryGetValue(item.TypeID, out rowDict);
                    }

                    // There are three row shapes. With contacts requested, a unit that has
                    // contacts yields one row per contact, each repeating the unit's columns. A
                    // unit with no contacts yields one row with blank contact columns. Without
                    // contact export, each unit yields one row.
                    if (exprotcontact)
                    {
                        // FindAll returns an empty list rather than null, so in practice only the
                        // Count test decides this branch.
                        List<LinkManInfo> linkLst = linklist.FindAll(items => items.InterunitTypeID == item.TypeID);
                        if (linkLst == null || linkLst.Count == 0)
                        {
                            // Values are read by reflection, using each column code as a property
                            // name on the unit object.
                            Type type = item.GetType();
                            DataRow row = dt.NewRow();
                            foreach (string columnName in ColumnNames)
                            {
                                string name = interunitFields.Find(items => items.CoTableField == columnName).TagObjectValue;

                                // A property on the unit object takes priority. Only when no such
                                // property exists does the value come from the dynamic form-value
                                // dictionary, under the same code.
                                if (type.GetProperty(columnName) != null && dt.Columns.Contains(name))
                                {
                                    // Some codes that hold IDs or raw values are swapped for their
                                    // display properties, such as Department to DepartmentName.
                                    // Field1 is replaced by FullAddress only when that property
                                    // exists; the other swaps assume their target property exists.
                                    if (columnName == "Field1" && type.GetProperty("FullAddress") != null)
                                    {
                                        row[name] = type.GetProperty("FullAddress").GetValue(item, null);
                                    }
                                    else if (columnName == "Department")
                                    {
                                        row[name] = type.GetProperty("DepartmentName").GetValue(item, null);
                                    }
                                    else if (columnName == "InterunitSex")
                                    {
                                        row[name] = type.GetProperty("InterunitSexCnName").GetValue(item, null);
                                    }
                                    else if (columnName == "Department1")
                                    {
                                        row[name] = type.GetProperty("Department1Name").GetValue(item, null);
                                    }
                                    else if (columnName == "Department2")
                                    {
                                        row[name] = type.GetProperty("Department2Name").GetValue(item, null);
                                    }
                                    else if (columnName == "Department3")
                                    {
                                        row[name] = type.GetProperty("Department3Name").GetValue(item, null);
                                    }
                                    else if (columnName == "Department4")
                                    {
                                        row[name] = type.GetProperty("Department4Name").GetValue(item, null);
                                    }
                                    else if (columnName == "ManagerTypeID")
                                    {
                                        row[name] = type.GetProperty("ManagerName").GetValue(item, null);
                                    }
                                    else if (columnName == "UserTypeID1")
                                    {
                                        row[name] = type.GetProperty("UserTypeID1Name").GetValue(item, null);
                                    }
                                    else if (columnName == "UserTypeID2")
                                    {
                                        row[name] = type.GetProperty("UserTypeID2Name").GetValue(item, null);
                                    }
                                    else
                                    {
                                        // Any code with no special mapping is exported as the
                                        // property's raw value.
                                        row[name] = type.GetProperty(columnName).GetValue(item, null);
                                    }
                                }
                                else if (dt.Columns.Contains(name) && rowDict != null && rowDict.Count > 0 && rowDict.ContainsKey(columnName))
                                {
                                    object val;
                                    rowDict.TryGetValue(columnName, out val);
                                    row[name] = val;
                                }

                            }
                            // This row has no contact columns set, so they stay empty for units
                            // without contacts.
                            dt.Rows.Add(row);
                        }
                        else
                        {
                            // The unit's columns are filled again for every contact, so a unit
                            // with three contacts appears on three rows that differ only in the
                            // contact columns.
                            foreach (LinkManInfo info in linkLst)
                            {
                                Type type = item.GetType();
                                Type type1 = info.GetType();
                                DataRow row = dt.NewRow();
                                foreach (string columnName in ColumnNames)
                                {
                                    // The unit-column logic here matches the no-contact branch:
                                    // display-property swaps first, then the form-value fallback.
                                    string name = interunitFields.Find(items => items.CoTableField == columnName).TagObjectValue;

                                    if (type.GetProperty(columnName) != null && dt.Columns.Contains(name))
                                    {
                                        if (columnName == "Field1" && type.GetProperty("FullAddress") != null)
                                        {
                                            row[name] = type.GetProperty("FullAddress").GetValue(item, null);
                                        }
                                        else if (columnName == "Department")
                                        {
                                            row[name] = type.GetProperty("DepartmentName").GetValue(item, null);
                                        }
                                        else if (columnName == "InterunitSex")
                                        {
                                            row[name] = type.GetProperty("InterunitSexCnName").GetValue(item, null);
                                        }
                                        else if (columnName == "Department1")
                                        {
                                            row[name] = type.GetProperty("Department1Name").GetValue(item, null);
                                        }
                                        else if (columnName == "Department2")
                                        {
                                            row[name] = type.GetProperty("Department2Name").GetValue(item, null);
                                        }
                                        else if (columnName == "Department3")
                                        {
                                            row[name] = type.GetProperty("Department3Name").GetValue(item, null);
                                        }
                                        else if (columnName == "Department4")
                                        {
                                            row[name] = type.GetProperty("Department4Name").GetValue(item, null);
                                        }
                                        else if (columnName == "ManagerTypeID")
                                        {
                                            row[name] = type.GetProperty("ManagerName").GetValue(item, null);
                                        }
                                        else if (columnName == "UserTypeID1")
                                        {
                                            row[name] = type.GetProperty("UserTypeID1Name").GetValue(item, null);
                                        }
                                        else if (columnName == "UserTypeID2")
                                        {
                                            row[name] = type.GetProperty("UserTypeID2Name").GetValue(item, null);
                                        }
                                        else
                                        {
                                            row[name] = type.GetProperty(columnName).GetValue(item, null);
                                        }
                                    }
                                    else if (dt.Columns.Contains(name) && rowDict != null && rowDict.Count > 0 && rowDict.ContainsKey(columnName))
                                    {
                                        object val;
                                        rowDict.TryGetValue(columnName, out val);
                                        row[name] = val;
                                    }
                                }
                                // Contact values are read by reflection from the contact object,
                                // under the "联系人_" headers built earlier.
                                foreach (string columnName in ContactColumnName)
                                {
                                    string name = "联系人_" + linkManFields.Find(items => items.CoTableField == columnName).TagObjectValue;
                                    //解决联系人信息中有名称不同的属性，要单独转化。
                                    string str = columnName;
                                    if (columnName == "Sex")
                                    {
                                        str = "SexCnName";
                                    }
                                    else if (columnName == "Classification1")
                                    {
                                        str = "Classification1Name";
                                    }
                                    else if (columnName == "Mobilephone")
                                    {
                                        str = "MobilePhone";
                                    }
                                    else if (columnName == "DEPARTMENT")
                                    {
                                        str = "Department";
                                    }
                                    else if (columnName == "Birthday")
                                    {
                                        str = "BirthDay";
                                    }
                                    // A contact column is filled only when the mapped property
                                    // exists on the contact object and its header was created.
                                    if (type1.GetProperty(str) != null && dt.Columns.Contains(name))
                                    {
                                        // Inactive is exported as "是" when its value's text is "1"
                                        // and as "否" for any other value, rather than as the raw
                                        // value.
                                        if (columnName == "Inactive")
                                        {
                                            if (type1.GetProperty(columnName).GetValue(info, null).ToString() == "1")
                                            {
                                                row[name] = "是";
                                            }
                                            else
                                                row[name] = "否";
                                        }
                                        else
                                            row[name] = type1.GetProperty(str).GetValue(info, null);
                                    }
                                }

                                // One row is added per contact, after both the unit columns and
                                // the contact columns are set.
                                dt.Rows.Add(row);
                            }
                        }
                    }
                    else
                    {
                        // Without contact export, each unit becomes exactly one row built from its
                        // own properties and form values.
                        Type type = item.GetType();
                        DataRow row = dt.NewRow();
                        foreach (string columnName in ColumnNames)
                        {
                            string name = interunitFields.Find(items => items.CoTableField == columnName).TagObjectValue;
                            // This path follows the same property-first, dictionary-second rule as
                            // the contact branches.
                            if (type.GetProperty(columnName) != null && dt.Columns.Contains(name))
                            {
                                if (columnName == "Field1" && type.GetProperty("FullAddress") != null)
                                {
                                    row[name] = type.GetProperty("FullAddress").GetValue(item, null);
                                }
                                else if (columnName == "Department")
                                {
                                    row[name] = type.GetProperty("DepartmentName").GetValue(item, null);
                                }
                                else if (columnName == "InterunitSex")
                                {
                                    row[name] = type.GetProperty("InterunitSexCnName").GetValue(item, null);
                                }
                                else if (columnName == "Department1")
                                {
                                    row[name] = type.GetProperty("Department1Name").GetValue(item, null);
                                }
                                else if (columnName == "Department2")
                                {
                                    row[name] = type.GetProperty("Department2Name").GetValue(item, null);
                                }
                                else if (columnName == "Department3")
                                {
                                    row[name] = type.GetProperty("Department3Name").GetValue(item, null);
                                }
                                else if (columnName == "Department4")
                                {
                                    row[name] = type.GetProperty("Department4Name").GetValue(item, null);
                                }
                                else if (columnName == "ManagerTypeID")
                                {
                                    row[name] = type.GetProperty("ManagerName").GetValue(item, null);
                                }
                                else if (columnName == "UserTypeID1")
                                {
                                    row[name] = type.GetProperty("UserTypeID1Name").GetValue(item, null);
                                }
                                else if (columnName == "UserTypeID2")
                                {
                                    row[name] = type.GetProperty("UserTypeID2Name").GetValue(item, null);
                                }
                                else
                                {
                                    row[name] = type.GetProperty(columnName).GetValue(item, null);
                                }
                            }
                            else if (dt.Columns.Contains(name) && rowDict != null && rowDict.Count > 0 && rowDict.ContainsKey(columnName))
                            {
                                object val;
                                rowDict.TryGetValue(columnName, out val);
                                row[name] = val;
                            }
                        }
                        // When a unit has neither a property nor a form value for a requested
                        // code, that cell is left empty rather than the row being skipped.
                        dt.Rows.Add(row);
                    }
                }


                // One export log entry is written per call, and only after the whole table has
                // been built. A failure anywhere earlier means no log entry.
                LogInfoManager.Singleton.AddLog(
                this.CurrentUserInfo, LogAction.Export, CrmBizObjectType.Interunit, "批量导出数据");
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The new exception carries only the message; the full exception with its stack
                // trace goes to the log just above.
                throw new ProgramException(ex.Message);
            }
        }


        //获得往来单位使用模板
        public int? GetUseTemplate(string interunitStyle)
        {
            // Returns the data layer's result unchanged, including null, for the given interunit
            // style.
            return DAL.SelectUseTemplate(interunitStyle);
        }

        /// <summary>
        /// 导入时判断往来单位设置是否启用审核。
        /// </summary>
        /// <param name="interunitStyle"></param>
        /// <returns></returns>
        public Boolean HasAudit(string interunitStyle)
        {
            // Delegates to the data layer with the style string and returns its answer as is.
            return DAL.HasAudit(interunitStyle);
        }
        /// <summary>
        /// 来起电话查询往来单位分区域。
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public String GetInetunitForIncomingCall(string phoneNumber)
        {
            try
            {
                // The lookup is scoped by the current user's TypeID together with the calling
                // phone number.
                return DAL.SelectInetunitForIncomingCall(CurrentUserInfo.TypeID, phoneNumber);
            }
            catch (CrmCustomException)
            {
                // As in the export method, custom exceptions pass through unchanged and any other
                // exception is logged and wrapped.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
