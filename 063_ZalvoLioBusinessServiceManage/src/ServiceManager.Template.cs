/*
 * Template, custom-field and statistics operations for services: each public method makes one
 * data-layer call, turns the returned DataTable, DataSet or DataRow into model objects, and
 * handles errors the same way. A CrmCustomException is rethrown unchanged. Any other exception is
 * logged with a localized message and its full text, then rethrown as a ProgramException with code
 * -1. The two statistics methods and the detail list have no CrmCustomException branch, so even
 * those exceptions are logged and wrapped there. The template lookup falls back to the system
 * default Service template, and the advanced-query field list merges three result sets plus one
 * fixed field.
 */
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Common;

namespace ZalvoLio.Business.ServiceManage
{
    /// <summary>
    /// 实现服务管理各个功能
    /// </summary>
    public partial class ServiceManager : CrmBllBase, IComment
    {
        /// <summary>
        /// 根据类型ID获取服务模块模板ID	
        /// </summary>
        /// <param name="typeid">类型ID</param>
        public int GetTemplateIDByTypeID(string typeid)
        {
            try
            {
                // The data layer returns a table; only its first row's UsetempletID column is
                // read, so any extra rows are ignored.
                DataTable table = this.DAL.SelectTemplateIDByTypeID(typeid);

                // A stored value of "12" returns 12. A missing row, or a DBNull or empty value
                // (both give "" from ToString), falls back to the default Service template
                // resolved for the current user. A non-numeric value makes Convert.ToInt32 throw
                // FormatException, which the general catch below logs and wraps.
                if (table.Rows.Count > 0 && !"".Equals(table.Rows[0]["UsetempletID"].ToString()))
                    return Convert.ToInt32(table.Rows[0]["UsetempletID"].ToString());
                else
                    return
                    (new CRMSystemTemplateManager(base.CurrentUserInfo)).GetDefaultTemplate(CrmBizObjectType.Service, null).TempletID;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace, and it stops custom exceptions from
                // being logged and rewrapped by the general branch below.
                throw;
            }
            catch (System.Exception exception)
            {
                // The logged text includes exception.ToString(), so the stack trace is recorded
                // here, while only the message text is handed to the ProgramException.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存修改的服务模板
        /// </summary>
        /// <param name="typeid">类型ID</param>
        /// <param name="templateId">模板ID</param>
        public void SetChangeServiceTemplate(string typeid, int templateId)
        {
            try
            {
                // Both arguments go straight to the data layer with no checks in this method, so
                // an unknown typeid or templateId is handled, or not, by the DAL alone.
                this.DAL.ChangeServiceTemplate(typeid, templateId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据模板Id获取服务扩展字段信息
        /// </summary>
        /// <param name="templateID">模板Id</param>
        public List<TemplateCustormFiledsSettingInfo> GetServiceExtendFiledsInfo(int? templateID)
        {
            try
            {
                // The nullable template id is passed through unchanged; what a null selects is
                // decided by the data layer.
                DataTable dt = this.DAL.SelectExtendFileds(templateID);
                List<TemplateCustormFiledsSettingInfo> lst = new List<TemplateCustormFiledsSettingInfo>();
                // DataRowCollection is non-generic, so var gives object here and each element must
                // be cast to DataRow before it goes to the constructor. An empty table yields an
                // empty list, never null.
                foreach (var dr in dt.Rows)
                {
                    lst.Add(new TemplateCustormFiledsSettingInfo((DataRow)dr));
                }

                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取自定义字段列表
        /// </summary>
        /// <param name="templateID">模板ID,为空则用模板默认值</param>
        /// <param name="returnAll">是否返回全部,如果为ture,在自定义字段后将返回客户和联系人关联模板中的统计自定义字段</param>
        public List<ConstDefineCustomSettingInfo> GetExtFiledsList(int? templateID, bool returnAll)
        {
            try
            {
                // returnAll is forwarded unchanged, so any extra rows it adds come back from the
                // query and are converted like the rest.
                DataTable dt = this.DAL.SelectExtFiledsList(templateID, returnAll);
                List<ConstDefineCustomSettingInfo> lst = new List<ConstDefineCustomSettingInfo>();
                foreach (var dr in dt.Rows)
                {
                    lst.Add(new ConstDefineCustomSettingInfo((DataRow)dr));
                }

                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 切换流程是否启用
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <param name="isEnabled">是否启用</param>
        public void SetTemplateFlowEnabled(int templateID, int isEnabled)
        {
            try
            {
                // isEnabled is an int and is passed through without range checks, so any integer
                // reaches the data layer.
                this.DAL.UpdateTemplateFlowEnabled(templateID, isEnabled);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                // This method and those after it log with the UNKNOWN_ERROR prefix rather than
                // DATA_ACCESS_ERROR, so their log entries read differently from the ones above.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得高级查询相应的字段
        /// </summary>
        /// <param name="template">模板ID</param>
        public List<AdvancedFieldQueryInfo> GetAdvancedFieldList(int template)
        {
            try
            {
                List<AdvancedFieldQueryInfo> list = new List<AdvancedFieldQueryInfo>();

                // The DataSet must hold at least three tables. Table 0 gives fixed fields, table 1
                // further non-dynamic fields, and table 2 dynamic ones. Fewer tables make the
                // index throw, and the catch wraps that as a ProgramException.
                DataSet ds = DAL.SelectAdvancedFieldList(template);
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    AdvancedFieldQueryInfo info = new AdvancedFieldQueryInfo();
                    // The subject tag is forced to String before its show type is read, so its
                    // showType column is never parsed.
                    if (row["TagObjectName"].ToString() == "TAG_Service_Subject")
                    {
                        info.DataType = FieldAbstractDataType.String;
                    }
                    else
                    {
                        // int.Parse throws on an empty or non-numeric show type, which aborts the
                        // whole list through the catch below rather than skipping the row.
                        switch (int.Parse(row["showType"].ToString()))
                        {
                            // These selector and long-text show types are all mapped to String,
                            // overriding whatever TemplateFieldManager would return for them.
                            case (int)FormFieldShowType.LongTextbox:
                            case (int)FormFieldShowType.CustomerSelectBox:
                            case (int)FormFieldShowType.EmployeeSelectBox:
                            case (int)FormFieldShowType.ProductSelectBox:
                            case (int)FormFieldShowType.TreeSelectBox:
                            case (int)FormFieldShowType.ContactSelectBox:
                            case (int)FormFieldShowType.DepartmentSelectBox:
                            case (int)FormFieldShowType.EmployeeCoBox:
                                 info.DataType = FieldAbstractDataType.String;
                                 break;

                            // Drop-down, radio and checkbox fields are mapped to Number.
                            case (int)FormFieldShowType.DropDownList:
                            case (int)FormFieldShowType.Radiobox:
                            case (int)FormFieldShowType.Checkbox:
                                info.DataType = FieldAbstractDataType.Number;
                                break;

                            default:
                                {
                                    // Every other show type uses the shared mapping in
                                    // TemplateFieldManager, the same mapping used for tables 1 and
                                    // 2.
                                    info.DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(row["ShowType"]));
                                    break;
                                }
                        }
                    }
                    // The product-note tag gets a fixed label instead of the TagObjectValue
                    // column, so renaming that field in the data has no effect here.
                    if (row["TagObjectName"].ToString() == "TAG_Service_Commodity_Note")
                    {
                        info.DisplayName = "产品备注";
                    }
                    else
                    {
                        info.DisplayName = row["TagObjectValue"].ToString();
                    }
                    info.TagObjectName = row["TagObjectName"].ToString();
                    info.FieldName = row["CoTableField"].ToString();
                    // Convert.ToBoolean throws InvalidCastException on DBNull, so isSysData must
                    // be filled for every row.
                    info.IsSyaData = Convert.ToBoolean(row["isSysData"]);
                    info.IsDynamic = false;
                    // Blank values become 0, not null. A DBNull FormID gives "" and then 0, while
                    // "7" gives 7. So rows read from the tables always have FormID, RowID and
                    // TemplateID set; only the fixed entry appended last leaves them unset.
                    info.FormID = new int?(string.IsNullOrWhiteSpace(row["FormID"].ToString()) ? 0 : Convert.ToInt32(row["FormID"]));
                    info.RowID = new int?(string.IsNullOrWhiteSpace(row["RowID"].ToString()) ? 0 : Convert.ToInt32(row["RowID"]));
                    info.TemplateID = new int?(string.IsNullOrWhiteSpace(row["TemplateID"].ToString()) ? 0 : Convert.ToInt32(row["TemplateID"]));
                    list.Add(info);
                }
                // Table 1 rows skip the special-case labels and type overrides used for table 0
                // and take their data type only from TemplateFieldManager.
                foreach (DataRow row2 in ds.Tables[1].Rows)
                {
                    // Rows whose show type is InterunitTemplateImgInput are dropped from tables 1
                    // and 2; table 0 has no such filter.
                    if (Convert.ToInt32(row2["ShowType"]) != (int)FormFieldShowType.InterunitTemplateImgInput)
                    {
                        list.Add(new AdvancedFieldQueryInfo
                        {
                            DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(row2["ShowType"])),
                            DisplayName = row2["TagObjectValue"].ToString(),
                            TagObjectName = row2["TagObjectName"].ToString(),
                            FieldName = row2["CoTableField"].ToString(),
                            IsSyaData = Convert.ToBoolean(row2["isSysData"]),
                            IsDynamic = false,
                            FormID = new int?(string.IsNullOrWhiteSpace(row2["FormID"].ToString()) ? 0 : Convert.ToInt32(row2["FormID"])),
                            RowID = new int?(string.IsNullOrWhiteSpace(row2["RowID"].ToString()) ? 0 : Convert.ToInt32(row2["RowID"])),
                            TemplateID = new int?(string.IsNullOrWhiteSpace(row2["TemplateID"].ToString()) ? 0 : Convert.ToInt32(row2["TemplateID"]))
                        });
                    }
                }
                // Table 2 rows are built like table 1 rows but marked IsDynamic = true, which is
                // the only thing in the result that tells them apart.
                foreach (DataRow row3 in ds.Tables[2].Rows)
                {
                    if (Convert.ToInt32(row3["ShowType"]) != (int)FormFieldShowType.InterunitTemplateImgInput)
                    {
                        list.Add(new AdvancedFieldQueryInfo
                        {
                            DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(row3["ShowType"])),
                            DisplayName = row3["TagObjectValue"].ToString(),
                            TagObjectName = row3["TagObjectName"].ToString(),
                            FieldName = row3["CoTableField"].ToString(),
                            IsSyaData = Convert.ToBoolean(row3["isSysData"]),
                            IsDynamic = true,
                            FormID = new int?(string.IsNullOrWhiteSpace(row3["FormID"].ToString()) ? 0 : Convert.ToInt32(row3["FormID"])),
                            RowID = new int?(string.IsNullOrWhiteSpace(row3["RowID"].ToString()) ? 0 : Convert.ToInt32(row3["RowID"])),
                            TemplateID = new int?(string.IsNullOrWhiteSpace(row3["TemplateID"].ToString()) ? 0 : Convert.ToInt32(row3["TemplateID"]))
                        });
                    }
                }
                // The last-processed-time entry is always appended last, even when all three
                // tables are empty, so the list always has at least one item. Its order is table
                // 0, table 1, table 2, then this entry.
                list.Add(new AdvancedFieldQueryInfo
                {
                    DataType = TemplateFieldManager.GetDataTypeByFormFieldType(FormFieldShowType.DatetimeTextbox),
                    DisplayName = "最后处理时间",
                    TagObjectName = "TagLastExecTime",
                    FieldName = "LastExecTime",
                    IsSyaData = true,
                    IsDynamic = false
                });
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据服务ID修改服务状态
        /// </summary>
        /// <param name="typeID">服务ID</param>
        /// <param name="isOk">是否完成</param>
        public void SetServiceState(String typeID, Boolean isOk = true)
        {
            try
            {
                // isOk defaults to true, so a call with only the id passes true to the data layer.
                this.DAL.UpdateServiceState(typeID, isOk);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务统计列表
        /// </summary>
        /// <param name="filter">搜索条件</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="pageSize">条数</param>
        public ZalvoLio.Model.ListAndTotalCount<ServiceInfo> GetServiceStatisticsList(ZalvoLio.Model.ServiceFilter filter,
         int pageIndex, int pageSize)
        {
            try
            {
                int totalCount = 0;
                ListAndTotalCount<ServiceInfo> list = new ListAndTotalCount<ServiceInfo>();
                // Results are scoped by the current user's TypeID. The final false asks for the
                // paged rows rather than the totals, and totalCount is filled through the out
                // parameter before the list is built.
                DataTable dt = this.DAL.GetServiceStatistics(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out totalCount,false);
                list.List = new List<ServiceInfo>();
                // TotalCount comes from the query, not from the row count, so it can exceed the
                // number of rows on the page.
                list.TotalCount = totalCount;
                foreach (DataRow row in dt.Rows)
                {
                    list.List.Add(new ServiceInfo(row, null));
                }
                return list;
            }
            catch (Exception e)
            {
                // With no CrmCustomException branch, custom exceptions are logged here too and
                // lose their type, because they are rewrapped as ProgramException.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务统计列表合计项
        /// </summary>
        /// <param name="filter">搜索条件</param>
        public DataTable GetServiceStatisticsList_ColTotal(ZalvoLio.Model.ServiceFilter filter)
        {
            try
            {
                int totalCount = 0;
                // The same query with true and paging values of 0 returns the totals table, which
                // is handed back raw; the out count is discarded.
                return this.DAL.GetServiceStatistics(CurrentUserInfo.TypeID, filter, 0, 0, out totalCount,true);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务详细列表
        /// </summary>
        /// <param name="filter">搜索条件</param>
        public ListAndTotalCount<ServiceInfo> GetServiceDetailsList(ZalvoLio.Model.ServiceFilter filter, string type, string typeId,
        int pageIndex, int pageSize)
        {
            try
            {
                int totalCount = 0;
                ListAndTotalCount<ServiceInfo> list = new ListAndTotalCount<ServiceInfo>();
                // type and typeId are forwarded unchanged, alongside the current user's TypeID and
                // the paging values; how they narrow the result is up to the data layer.
                DataTable dt = this.DAL.GetServiceListDetails(CurrentUserInfo.TypeID, filter, type, typeId, pageIndex, pageSize, out totalCount);
                list.List = new List<ServiceInfo>();
                list.TotalCount = totalCount;
                foreach (DataRow row in dt.Rows)
                {
                    list.List.Add(new ServiceInfo(row, null));
                }
                return list;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询服务关联的单位
        /// </summary>
        /// <param name="servicetypeId">服务ID</param>
        public InterunitInfo GetServiceInterunit(string servicetypeId)
        {
            try
            {
                InterunitInfo info;
                // The data layer returns a single row or null.
                DataRow dr = this.DAL.SelectServiceInterunit(servicetypeId);
                if (dr != null)
                {
                    info = new InterunitInfo(dr, null);
                }
                else
                {
                    // When no unit is linked, an empty InterunitInfo is returned instead of null,
                    // so callers can read its properties without a null check.
                    info = new InterunitInfo();
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询客户相关的服务
        /// </summary>
        /// <param name="filter">搜索条件</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="pageSize">条数</param>
        public ListAndTotalCount<ServiceInfo> GetCoService(ServiceFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                List<ServiceInfo> lst = new List<ServiceInfo>();
                int count = 0;
                // count is the total number of matches across all pages, filled by the out
                // parameter, while dt holds only the requested page.
                var dt = DAL.SelectCoService(this.CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out count);
                foreach (DataRow row in dt.Rows)
                {
                    lst.Add(new ServiceInfo(row, null));
                }
                // The list and count are built once the loop finishes, so an empty page still
                // carries the full TotalCount.
                return new ListAndTotalCount<ServiceInfo>() { TotalCount = count, List = lst };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
