/*
 * Builds a string-typed DataTable of interunit records, with optional contact columns, for export.
 * GetExportData first reads the default and member field templates to turn each chosen field name
 * into a column header. It then loads every requested record with its contacts and fills cells by
 * reflection over the record and contact objects. Fields the record type has no property for are
 * filled from custom form values read in one batch before the loop. One export log entry is
 * written before the table is returned, and any other exception is logged and rewrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.BaseClass;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Exception;
using System.Reflection;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Common.Resources;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.FullSearch;

namespace ZalvoLio.Business.InterunitManage
{
    public partial class InterunitManager : CrmBllBase,IComment
    {
        #region 导出数据到Excel
        /// <summary>
        /// 导出数据到Excel
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetExportData(List<string> ColumnName, List<string> ContactColumnName, string typeId, bool exprotcontact, int templateId = 1)
        {
            // Everything runs inside one try block, so lookup failures anywhere below reach the
            // catch clauses at the end rather than returning a partial table.
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                //添加需要导出的列

                ///自定义字段
                bool isExportCustom = false;
                // Default-template custom fields of the interunit type; each entry maps a table
                // field (CoTableField) to its display name (TagObjectValue), which becomes the
                // column header.
                TemplateFieldManager fieldManager = new TemplateFieldManager(CurrentUserInfo);
                FieldTemplateListQueryFilter queryFilter = new FieldTemplateListQueryFilter();
                queryFilter.CobjectType = CrmBizObjectType.Interunit;
                queryFilter.FieldType = FieldTemplateFieldType.自定义的;
                queryFilter.TemplateId = templateId;
                queryFilter.TemplateUsedType = FieldTemplateUsedType.Default;
                List<ConstDefineCustomSettingInfo> InterunitColumnsNameList = fieldManager.GetFieldList(queryFilter, null, null);

                // A second query on the same template, this time for member-used fields; matching
                // ones are appended to the default list so their headers can be resolved too.
                TemplateFieldManager secFieldManager = new TemplateFieldManager(CurrentUserInfo);
                FieldTemplateListQueryFilter secFilter = new FieldTemplateListQueryFilter();
                secFilter.CobjectType = CrmBizObjectType.Interunit;
                secFilter.FieldType = FieldTemplateFieldType.自定义的;
                secFilter.TemplateId = templateId;
                secFilter.TemplateUsedType = FieldTemplateUsedType.Member;
                List<ConstDefineCustomSettingInfo> secFieldList = secFieldManager.GetFieldList(secFilter, null, null);
                if(secFieldList != null)
                {
                    // Member-template fields are kept only when they are dynamic and their show type
                    // is not the full-info form (with or without the register form); every other field
                    // is removed. ShowType.Value throws if a dynamic field has no show type.
                    secFieldList.RemoveAll(item=> {
                        if (item.IsDynamic)
                        {
                            if (item.ShowType.Value == FormFieldShowType.FullInfoFormAndRegisterForm || item.ShowType.Value == FormFieldShowType.FullInfoForm)
                            {
                                return true;
                            }
                            return false;
                        }
                        return true;
                    });
                    // Custom form values are only fetched later when at least one member field
                    // survived the filter; with none left, isExportCustom stays false and those
                    // values are never read.
                    if(secFieldList.Count > 0)
                    {
                        InterunitColumnsNameList.AddRange(secFieldList);
                        isExportCustom = true;
                    }
                }

                // Every requested name must match some field in InterunitColumnsNameList; Find
                // returns null otherwise, TagObjectValue throws, and the catch reports it as a
                // ProgramException.
                foreach (var columnName in ColumnName)
                {
                    var customName = InterunitColumnsNameList.Find(item => item.CoTableField == columnName).TagObjectValue;
                    // Two fields sharing a display name produce one column, and each later write
                    // to that header in a row overwrites the earlier value.
                    if (!dt.Columns.Contains(customName))
                    {
                        dt.Columns.Add(customName, typeof(string));
                    }
                }


                // Stays null unless contacts are exported with at least one contact column; the
                // row-building loop below uses that null to choose one row per record.
                List<ConstDefineCustomSettingInfo> LinkManColumnsNameList = null;
                if (exprotcontact && ContactColumnName != null && ContactColumnName.Count > 0)
                {
                    TemplateFieldManager fieldManager1 = new TemplateFieldManager(CurrentUserInfo);
                    FieldTemplateListQueryFilter queryFilter1 = new FieldTemplateListQueryFilter();
                    queryFilter1.CobjectType = CrmBizObjectType.LinkMan;
                    queryFilter1.FieldType = FieldTemplateFieldType.自定义的;
                    // Contact headers always come from template 1, whatever templateId was passed
                    // for the interunit fields.
                    queryFilter1.TemplateId = 1;
                    queryFilter1.TemplateUsedType = FieldTemplateUsedType.Default;
                    LinkManColumnsNameList = fieldManager1.GetFieldList(queryFilter1, null, null);

                    foreach (var columnName in ContactColumnName)
                    {
                        // Contact headers get the 联系人_ prefix, so a contact field whose display
                        // name matches an interunit field still gets its own column.
                        var customName = "联系人_" + LinkManColumnsNameList.Find(item => item.CoTableField == columnName).TagObjectValue;
                        if (!dt.Columns.Contains(customName))
                        {
                            dt.Columns.Add(customName, typeof(string));
                        }
                    }
                }

                // typeId is a comma-separated list of record ids, e.g. "A,B" yields two records in
                // that order; a repeated id yields repeated rows, and the same full string is
                // passed to the batch custom-value lookup.
                string[] strIds = typeId.Split(',');
                LinkMananager linkMgr = new LinkMananager(CurrentUserInfo);
                var formValueManager = new FormValueManager(this.CurrentUserInfo);
                // Custom values per record TypeID, then per field name; it stays empty when no
                // member fields are exported.
                Dictionary<string, Dictionary<string, object>> allcustmize = new Dictionary<string, Dictionary<string, object>>();
                // When isExportCustom is false this empty dictionary is never replaced, so the
                // custom-value branch below never matches.
                Dictionary<string, object> custmize = new Dictionary<string, object>();
                if(isExportCustom)
                {
                    allcustmize = formValueManager.GetDictValueByTypeIdArrStr(FormFieldType.Interunit, templateId, typeId, FormDataType.Interunit);
                }
                foreach (var Id in strIds)
                {
                    InterunitInfo info = GetInterunitInfo(Id, true);
                    List<LinkManInfo> list = linkMgr.GetLinkManList(Id).List;
                    if(isExportCustom)
                    {
                        // TryGetValue resets custmize to null when the record has no stored
                        // values, so the previous record's values are never carried into this one.
                        allcustmize.TryGetValue(info.TypeID, out custmize);
                    }
                    // A record gets a single row when it has no contacts or contacts are not
                    // exported (or no contact column is chosen); otherwise it gets one row per
                    // contact, with the record's own columns repeated on each row.
                    if (list.Count == 0 || !exprotcontact || LinkManColumnsNameList == null)
                    {
                        // Rows are filled by reflection: a column whose name is a property of
                        // InterunitInfo is read from the record, any other column is looked up
                        // among the custom values.
                        Type t = info.GetType();
                        DataRow dr = dt.NewRow();
                        foreach (var columnName in ColumnName)
                        {
                            var customName = InterunitColumnsNameList.Find(item => item.CoTableField == columnName).TagObjectValue;
                            // Only columns that exist in the table are written; a header missing
                            // from dt skips both branches and leaves the cell empty (DBNull).
                            if (t.GetProperty(columnName) != null && dt.Columns.Contains(customName))
                            {
                                // Code fields are exported as their display text: Field1 becomes
                                // the full address when that property exists, and each department,
                                // sex, manager and user-type id column reads its matching Name
                                // property instead of the raw value.
                                if (columnName == "Field1" && t.GetProperty("FullAddress") != null)
                                {
                                    dr[customName] = t.GetProperty("FullAddress").GetValue(info, null);
                                }
                                else if (columnName == "Department")
                                {
                                    dr[customName] = t.GetProperty("DepartmentName").GetValue(info, null);
                                }
                                else if (columnName == "InterunitSex")
                                {
                                    dr[customName] = t.GetProperty("InterunitSexCnName").GetValue(info, null);
                                }
                                else if (columnName == "Department1")
                                {
                                    dr[customName] = t.GetProperty("Department1Name").GetValue(info, null);
                                }
                                else if (columnName == "Department2")
                                {
                                    dr[customName] = t.GetProperty("Department2Name").GetValue(info, null);
                                }
                                else if (columnName == "Department3")
                                {
                                    dr[customName] = t.GetProperty("Department3Name").GetValue(info, null);
                                }
                                else if (columnName == "Department4")
                                {
                                    dr[customName] = t.GetProperty("Department4Name").GetValue(info, null);
                                }
                                else if (columnName == "ManagerTypeID")
                                {
                                    dr[customName] = t.GetProperty("ManagerName").GetValue(info, null);
                                }
                                else if (columnName == "UserTypeID1")
                                {
                                    dr[customName] = t.GetProperty("UserTypeID1Name").GetValue(info, null);
                                }
                                else if (columnName == "UserTypeID2")
                                {
                                    dr[customName] = t.GetProperty("UserTypeID2Name").GetValue(info, null);
                                }
                                else
                                {
                                    // Any other property is copied as it stands; since every
                                    // column is typeof(string), DataTable converts the value to
                                    // text on assignment.
                                    dr[customName] = t.GetProperty(columnName).GetValue(info, null);
                                }
                            }
                            else if(dt.Columns.Contains(customName))
                            {
                                // A custom field missing from this record's values leaves the cell
                                // empty rather than failing the export.
                                if(custmize != null && custmize.Count > 0 && custmize.ContainsKey(columnName))
                                {
                                    object customizeValue;
                                    custmize.TryGetValue(columnName, out customizeValue);
                                    dr[customName] = customizeValue;
                                }
                            }
                        }
                        // This branch adds exactly one row per record.
                        dt.Rows.Add(dr);
                    }
                    else if (list.Count > 0 && LinkManColumnsNameList != null)
                    {
                        // Contact branch: one row per contact, each repeating all of the record's
                        // own columns, so a record with three contacts produces three rows with
                        // identical interunit cells.
                        foreach (var linkMan in list)
                        {
                            // The record's type is fetched again for each contact; the interunit
                            // cell logic below matches the single-row branch exactly, so a change
                            // to one branch must be made in the other too.
                            Type t = info.GetType();
                            Type m = linkMan.GetType();
                            DataRow dr = dt.NewRow();
                            foreach (var columnName in ColumnName)
                            {
                                var customName = InterunitColumnsNameList.Find(item => item.CoTableField == columnName).TagObjectValue;
                                if (t.GetProperty(columnName) != null && dt.Columns.Contains(customName))
                                {
                                    if (columnName == "Field1" && t.GetProperty("FullAddress") != null)
                                    {
                                        dr[customName] = t.GetProperty("FullAddress").GetValue(info, null);
                                    }
                                    else if (columnName == "Department")
                                    {
                                        dr[customName] = t.GetProperty("DepartmentName").GetValue(info, null);
                                    }
                                    else if (columnName == "InterunitSex")
                                    {
                                        dr[customName] = t.GetProperty("InterunitSexCnName").GetValue(info, null);
                                    }
                                    else if (columnName == "Department1")
                                    {
                                        dr[customName] = t.GetProperty("Department1Name").GetValue(info, null);
                                    }
                                    else if (columnName == "Department2")
                                    {
                                        dr[customName] = t.GetProperty("Department2Name").GetValue(info, null);
                                    }
                                    else if (columnName == "Department3")
                                    {
                                        dr[customName] = t.GetProperty("Department3Name").GetValue(info, null);
                                    }
                                    else if (columnName == "Department4")
                                    {
                                        dr[customName] = t.GetProperty("Department4Name").GetValue(info, null);
                                    }
                                    else if (columnName == "ManagerTypeID")
                                    {
                                        dr[customName] = t.GetProperty("ManagerName").GetValue(info, null);
                                    }
                                    else if (columnName == "UserTypeID1")
                                    {
                                        dr[customName] = t.GetProperty("UserTypeID1Name").GetValue(info, null);
                                    }
                                    else if (columnName == "UserTypeID2")
                                    {
                                        dr[customName] = t.GetProperty("UserTypeID2Name").GetValue(info, null);
                                    }
                                    else
                                    {
                                        dr[customName] = t.GetProperty(columnName).GetValue(info, null);
                                    }
                                }
                                else if (dt.Columns.Contains(customName))
                                {
                                    if (custmize != null && custmize.Count > 0 && custmize.ContainsKey(columnName))
                                    {
                                        object customizeValue;
                                        custmize.TryGetValue(columnName, out customizeValue);
                                        dr[customName] = customizeValue;
                                    }
                                }
                            }
                            // After the record's cells, the contact's own columns are filled on
                            // the same row.
                            foreach (var columnName in ContactColumnName)
                            {
                                // The header is rebuilt with the same prefix used when the columns
                                // were created, so it matches the column added earlier.
                                var customName = "联系人_" + LinkManColumnsNameList.Find(item => item.CoTableField == columnName).TagObjectValue;
                                // Some contact field names differ from the LinkManInfo property
                                // names in case or suffix. linkManPropertyName maps them so reflection finds the
                                // property, while columnName still picks the header.
                                var linkManPropertyName = columnName;
                                //数据库名与类型名称不一致转换
                                if (columnName == "Sex")
                                {
                                    linkManPropertyName = "SexCnName";
                                }
                                else if (columnName == "Classification1")
                                {
                                    linkManPropertyName = "Classification1Name";
                                }
                                else if (columnName == "Mobilephone")
                                {
                                    linkManPropertyName = "MobilePhone";
                                }
                                else if (columnName == "DEPARTMENT")
                                {
                                    linkManPropertyName = "Department";
                                }
                                else if (columnName == "Birthday")
                                {
                                    linkManPropertyName = "BirthDay";
                                }

                                // The property must exist on LinkManInfo under the mapped name;
                                // contact fields without one, such as custom contact fields, leave
                                // the cell empty.
                                if (m.GetProperty(linkManPropertyName) != null && dt.Columns.Contains(customName))
                                {
                                    // Inactive is written as text: a stored value whose string
                                    // form is "1" becomes 是 (yes), anything else becomes 否 (no).
                                    if (columnName == "Inactive")
                                    {
                                        // Inactive is read under columnName itself, since it needs
                                        // no name mapping.
                                        if (m.GetProperty(columnName).GetValue(linkMan, null).ToString() == "1")
                                        {
                                            dr[customName] = "是";
                                        }
                                        else
                                        {
                                            dr[customName] = "否";
                                        }
                                    }
                                    else
                                    {
                                        // Mapped properties such as SexCnName supply the display
                                        // text in place of the stored code.
                                        dr[customName] = m.GetProperty(linkManPropertyName).GetValue(linkMan, null);
                                    }
                                }
                            }

                            // Each contact's row is added as soon as both the record's and the
                            // contact's cells are filled.
                            dt.Rows.Add(dr);
                        }
                    }
                }
                // A single log entry is written per call, however many records or rows were
                // exported.
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, ZalvoLio.Model.LogAction.Export, ZalvoLio.Model.CrmBizObjectType.Interunit, "导出一条数据");
                return dt;
            }
            catch (CrmCustomException)
            {
                // CrmCustomException passes through unchanged, so its own message and handling
                // reach the caller.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its full text first, then rethrown as a
                // ProgramException carrying only the message and code -1, which drops the original
                // stack trace from what the caller receives.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }


        }
        #endregion
    }
}
