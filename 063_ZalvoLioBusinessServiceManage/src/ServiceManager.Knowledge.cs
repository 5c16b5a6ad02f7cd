/*
 * Builds log descriptions for service records, and serves knowledge entries, service field values,
 * experts, the sign-or-write list, the column check and quality data for the service business
 * layer. GetLogDescription loads the default service template's detail fields and pairs each
 * template label with the matching property of a ServiceInfo; GetLogDescriptionBy feeds it a
 * record fetched by ID. The public methods pass their arguments to this.DAL and turn the returned
 * DataTable or DataSet rows into model objects, ListItem lists or ListAndTotalCount wrappers.
 * Apart from ColumnCheck, each method rethrows CrmCustomException unchanged and logs any other
 * exception before rethrowing it as a ProgramException with code -1. The instance members the code
 * reads are CurrentUserInfo and DAL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.BaseClass;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.CoObject;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Exception;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Business.BBS;


namespace ZalvoLio.Business.ServiceManage
{
    /// <summary>
    /// 服务管理业务层
    /// </summary>
    public partial class ServiceManager : CrmBllBase, IComment
    {
        #region 私有方法

         /// <summary>
        /// 获取获取日志描述
        /// </summary>
        /// <param name="newInfo">服务服务新对象</param>
        /// <returns>服务日志描述</returns>
        private string GetLogDescription(ServiceInfo newInfo)
        {
            // The labels come from the template, not from fixed text, so the log follows whatever
            // captions the default service template's detail fields carry. Each entry has the form
            // label, colon, value, followed by LogInfoManager.Singleton.Seg.
            try
            {
                // Resolves the default template for CrmBizObjectType.Service, with null as the
                // second argument, and keeps only its TempletID, which scopes the field query
                // below.
                CRMSystemTemplateManager manager = new CRMSystemTemplateManager(this.CurrentUserInfo);
                int templateID = manager.GetDefaultTemplate(ZalvoLio.Model.CrmBizObjectType.Service, null).TempletID;
                TemplateFieldManager tManager = new TemplateFieldManager(this.CurrentUserInfo);
                // Restricts the query to detail fields of the main template for the service object
                // type; the two null arguments to GetFieldList are passed through as given.
                FieldTemplateListQueryFilter filter = new FieldTemplateListQueryFilter();
                filter.CobjectType = CrmBizObjectType.Service;
                filter.FieldType = FieldTemplateFieldType.Detail;
                filter.TemplateId = templateID;
                filter.TemplateUsedType = FieldTemplateUsedType.MainTemplate;
                List<ConstDefineCustomSettingInfo> fieldList = tManager.GetFieldList(filter, null, null);

                StringBuilder sb = new StringBuilder();
                // TypeID is written with the literal caption "TypeID" instead of a template label,
                // so it leads every description.
                sb.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
                // SerialNumber, Subject and StyleName are appended with no Exists check before
                // them, unlike every field that follows, so these three appear in every
                // description the method returns.
                sb.Append(fieldList.Find(item => item.CoTableField == "SerialNumber").TagObjectValue + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
                sb.Append(fieldList.Find(item => item.CoTableField == "Subject").TagObjectValue + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
                sb.Append(fieldList.Find(item => item.CoTableField == "StyleName").TagObjectValue + ":" + newInfo.StyleName + LogInfoManager.Singleton.Seg);
                // From here on, each field is added only when the template's list contains it, and
                // its label is that entry's TagObjectValue. For example, if the ServiceState entry
                // has TagObjectValue "状态" and newInfo.ServiceState is "完成", the method appends
                // "状态:完成" plus the separator; a template without ServiceState adds nothing for
                // that field.
                if (fieldList.Exists(item => item.CoTableField == "ServiceState"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "ServiceState").TagObjectValue + ":" + newInfo.ServiceState + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "InterunitName"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "InterunitName").TagObjectValue + ":" + newInfo.InterunitName + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "LinkManName"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "LinkManName").TagObjectValue + ":" + newInfo.LinkManName + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "LinkManPhone"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "LinkManPhone").TagObjectValue + ":" + newInfo.LinkManPhone + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "LinkManMobilePhone"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "LinkManMobilePhone").TagObjectValue + ":" + newInfo.LinkManMobilePhone + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "LinkManDepartment"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "LinkManDepartment").TagObjectValue + ":" + newInfo.LinkManDepartment + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "ExcutorName"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "ExcutorName").TagObjectValue + ":" + newInfo.ExcutorName + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "DepartmentName"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "DepartmentName").TagObjectValue + ":" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "RequestDate"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "RequestDate").TagObjectValue + ":" + newInfo.RequestDate + LogInfoManager.Singleton.Seg);
                }
                // The quality entry is written only when QualityName is non-empty. A QualityName
                // field in the template wins. If the template has only a Quality field, its label
                // is paired with the Quality property instead, and with neither field present
                // nothing is added.
                if (!string.IsNullOrEmpty(newInfo.QualityName))
                {
                    if (fieldList.Exists(item => item.CoTableField == "QualityName"))
                    {
                        sb.Append(fieldList.Find(item => item.CoTableField == "QualityName").TagObjectValue + ":" + newInfo.QualityName + LogInfoManager.Singleton.Seg);
                    }
                    else if (fieldList.Exists(item => item.CoTableField == "Quality"))
                    {
                        sb.Append(fieldList.Find(item => item.CoTableField == "Quality").TagObjectValue + ":" + newInfo.Quality + LogInfoManager.Singleton.Seg);
                    }
                }
                if (fieldList.Exists(item => item.CoTableField == "Description"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Description").TagObjectValue + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Note"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Note").TagObjectValue + ":" + newInfo.Note + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Advise"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Advise").TagObjectValue + ":" + newInfo.Advise + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "ServiceResult"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "ServiceResult").TagObjectValue + ":" + newInfo.ServiceResult + LogInfoManager.Singleton.Seg);
                }
                // Field1 to Field5, Num1 to Num4 and Date1 to Date2 are concatenated through
                // default string conversion, so numbers and dates render in the current culture's
                // format and null values render as nothing.
                if (fieldList.Exists(item => item.CoTableField == "Field1"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Field1").TagObjectValue + ":" + newInfo.Field1 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Field2"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Field2").TagObjectValue + ":" + newInfo.Field2 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Field3"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Field3").TagObjectValue + ":" + newInfo.Field3 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Field4"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Field4").TagObjectValue + ":" + newInfo.Field4 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Field5"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Field5").TagObjectValue + ":" + newInfo.Field5 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Num1"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Num1").TagObjectValue + ":" + newInfo.Num1 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Num2"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Num2").TagObjectValue + ":" + newInfo.Num2 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Num3"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Num3").TagObjectValue + ":" + newInfo.Num3 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Num4"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Num4").TagObjectValue + ":" + newInfo.Num4 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Date1"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Date1").TagObjectValue + ":" + newInfo.Date1 + LogInfoManager.Singleton.Seg);
                }
                if (fieldList.Exists(item => item.CoTableField == "Date2"))
                {
                    sb.Append(fieldList.Find(item => item.CoTableField == "Date2").TagObjectValue + ":" + newInfo.Date2 + LogInfoManager.Singleton.Seg);
                }
                // Entries stay in the fixed order of the checks above, not in the template's field
                // order, and the last entry also ends with the separator.
                return sb.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

         /// <summary>
         /// 通过服务类型获取日志
         /// </summary>
         /// <param name="typeId">服务类型ID</param>
         /// <returns>日志描述</returns>
         private string GetLogDescriptionBy(string typeId) 
         {
            try
            {
                // Loads the full service record with GetServiceDetails for the given ID and
                // formats it with GetLogDescription, so each call runs both the record query and
                // the template query.
                return this.GetLogDescription(this.GetServiceDetails(typeId));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                // Logs and wraps errors the same way as GetLogDescription, under the data-access
                // error text.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
         
         }

        #endregion

        #region 公共方法

        /// <summary>
         /// 增加时使用的默认的咨询回复模板
        /// </summary>
        /// <returns>若存在则返回相应模板的全局编号，否则返回0，代表服务咨询回复表中的无模板信息记录</returns>
        public int GetDefaultFormIdOfStyle()
        {
            try
            {
                // The first row's ID column decides the result. A row with ID "12" returns 12. An
                // empty table, or an empty ID value, returns 0; a DBNull converts to "", so it
                // also returns 0. The summary reserves 0 for "no template". A non-numeric ID makes
                // Convert.ToInt32 throw, and that error ends up as a ProgramException.
                DataTable dt = this.DAL.SelectDefaultFormIdOfStyle();
                if (dt.Rows.Count > 0 && !"".Equals(dt.Rows[0]["ID"].ToString()))
                {
                    return Convert.ToInt32(dt.Rows[0]["ID"].ToString());
                }
                return 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存新知识
        /// </summary>
        /// <param name="info">服务咨询回复对象</param>
        public void SaveKownLedgeSet(ServiceKownledgeSet info)
        {
            try
            {
                // The object goes to the DAL insert as is; this layer does no validation, and
                // failures other than CrmCustomException are logged with the unknown-error text.
                this.DAL.InsertKownLedge(info);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

         /// <summary>
        /// 获取服务知识
        /// </summary>
        /// <returns>服务咨询回复对象</returns>
        public ListAndTotalCount<ServiceKownledgeSet> GetKownledgeList()
        {
            try
            {
                // Each returned row becomes one ServiceKownledgeSet. TotalCount is just the list's
                // own length, so this result is not paged; an empty table gives an empty list with
                // TotalCount 0.
                DataTable dt = this.DAL.SelectSeviceKown();
                List<ServiceKownledgeSet> infos = new List<ServiceKownledgeSet>();
                foreach (DataRow row in dt.Rows)
                {
                    infos.Add(new ServiceKownledgeSet(row));
                }
                return new ListAndTotalCount<ServiceKownledgeSet>{List = infos,TotalCount = infos.Count};
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务栏目名称
        /// </summary>
        /// <param name="templateId">服务模板id</param>
        /// <returns>服务栏目列表</returns>
        public List<ConstDefineCustomSettingInfo> GetServiceFields(int templateId)
        {
            try
            {
                List<ConstDefineCustomSettingInfo> constDefineCustomSettingInfo = new List<ConstDefineCustomSettingInfo>();
                // A null table, or one with no rows, leaves the list empty, so callers get an
                // empty list rather than null. Otherwise one ConstDefineCustomSettingInfo is built
                // per row, in the order the DAL returns them.
                DataTable table = this.DAL.SelectServiceFields(templateId);
                if(table != null && table.Rows.Count>0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        constDefineCustomSettingInfo.Add(new ConstDefineCustomSettingInfo(row));
                    }
                }
                return constDefineCustomSettingInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据ID获取服务知识
        /// </summary>
        /// <param name="id">知识ID</param>
        /// <returns>知识</returns>
        public ServiceKownledgeSet GetServiceKownledgeSet(int id)
        {
            try
            {
                ServiceKownledgeSet info =null;
                List<ListItem> items = new List<ListItem>();
                // The DataSet is read as two result tables. Tables[0] holds the knowledge record,
                // and only its first row is used; Tables[1] lists its fields. info stays null when
                // the first table has no rows.
                DataSet ds = this.DAL.SelectSeviceKownByID(id);
                DataTable table = ds.Tables[0];
                DataTable tableFields = ds.Tables[1];
                if (table!=null && table.Rows.Count > 0)
                {
                    info = new ServiceKownledgeSet(table.Rows[0]);
                }
                if (tableFields != null && tableFields.Rows.Count > 0)
                {
                    // Each field row becomes a ListItem with only Value set, taken from the Field
                    // column; Text is left unset. The list replaces info.Fields only when the
                    // second table has rows.
                    foreach (DataRow dr in tableFields.Rows)
                    {
                        items.Add(new ListItem{Value = dr["Field"].ToString()});
                    }
                    info.Fields = items;
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据ID删除知识
        /// </summary>
        /// <param name="id">知识ID</param>
        public void RemoveKown(int id)
        {
            try
            {
                // Deletion is left entirely to the DAL by ID; this layer does not look the entry
                // up first.
                this.DAL.DeleteSeviceKown(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
         
        }

        /// <summary>
        /// 获取服务栏目值
        /// </summary>
        /// <param name="typeId">服务ID</param>
        /// <returns>栏目值列表</returns>
        public List<ListItem> GetFieldValue(string typeId)
        {
            try
            {
                List<ListItem> items = new List<ListItem>();
                // Tables[0] holds field setting rows with CoTableField, TagObjectValue and
                // ShowType columns, and Tables[1] holds the service row whose values are read. If
                // either table is null or empty, the method returns an empty list.
                DataSet ds = this.DAL.SelectFieldValue(typeId);
                DataTable TableCustomValue = ds.Tables[0];
                DataTable tableService = ds.Tables[1];
                if (tableService != null && tableService.Rows.Count > 0 && TableCustomValue!=null && TableCustomValue.Rows.Count>0)
                {
                    // Subject is always the first item, with the literal "Subject" as Value
                    // instead of a label; this is why the loop skips the Subject row.
                    items.Add(new ListItem { Text = tableService.Rows[0]["Subject"].ToString(), Value = "Subject" });
                    foreach (DataRow dr in TableCustomValue.Rows)
                    {
                        // Rows with a blank CoTableField are ignored, because that value is used
                        // as the column name to index the service row.
                        if (!string.IsNullOrWhiteSpace(dr["CoTableField"].ToString()))
                        {
                            // A continue inside the switch moves on to the next field row of the
                            // foreach. The listed fields are left out entirely.
                            // QuestionClassification, TypeService and Urgent take their text from
                            // the QName, TypeServiceName and UrgentName columns rather than from a
                            // column named after the field. Only the default case falls through to
                            // the generic handling below.
                            switch (dr["CoTableField"].ToString())
                            {
                                case "AssistorName":
                                    continue;
                                case "ServiceKowner":
                                        continue;
                                case "ReserveTime":
                                        continue;
                                case "LinkManMobilePhone":
                                        continue;
                                case "LinkManPhone":
                                        continue;
                                case "LinkManName":
                                        continue;
                                case "InterunitName":
                                        continue;
                                case "ProductAll":
                                        continue;
                                case "ServiceFeeAll":
                                        continue;
                                case "InterunitAddress":
                                        continue;
                                case "Subject":
                                        continue;
                                case "QuestionClassification":
                                        // Example: a field row with CoTableField
                                        // "QuestionClassification" and TagObjectValue "问题分类", plus
                                        // a service row whose QName is "硬件", yields a ListItem
                                        // with Text "硬件" and Value "问题分类".
                                        items.Add(new ListItem { Text = tableService.Rows[0]["QName"].ToString(), Value = dr["TagObjectValue"].ToString() });
                                        continue;
                                case "TypeService":
                                        items.Add(new ListItem { Text = tableService.Rows[0]["TypeServiceName"].ToString(), Value = dr["TagObjectValue"].ToString() });
                                        continue;
                                case "Urgent":
                                        items.Add(new ListItem { Text = tableService.Rows[0]["UrgentName"].ToString(), Value = dr["TagObjectValue"].ToString() });
                                        continue;
                                default:
                                        break;
                            }
                            // ShowType is parsed as an integer and compared with
                            // FormFieldShowType.PictureSelectBox; a non-numeric value throws and
                            // ends up as a ProgramException.
                            if (Convert.ToInt32(dr["ShowType"].ToString()) == (int)FormFieldShowType.PictureSelectBox)
                            {
                                // For picture fields, the stored value is HTML-encoded and placed
                                // as the src of an img tag, so Text holds markup rather than plain
                                // text. For example, the value a.png becomes <img
                                // src="a.png"></img>.
                                items.Add(new ListItem()
                                    {
                                        Text = "<img src=\"" + System.Net.WebUtility.HtmlEncode(tableService.Rows[0][dr["CoTableField"].ToString()].ToString()) + "\"></img>",
                                        Value = dr["TagObjectValue"].ToString()
                                    });
                            }
                            else
                            {
                                // Every other field uses the service row's column with the same
                                // name as CoTableField. A CoTableField with no such column makes
                                // the DataRow indexer throw, and that error is wrapped like any
                                // other.
                                items.Add(new ListItem()
                                {
                                    Text = tableService.Rows[0][dr["CoTableField"].ToString()].ToString(),
                                    Value = dr["TagObjectValue"].ToString()
                                });
                            }
                        }
                    }
                }
                return items;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务专家
        /// </summary>
        public DataTable GetServiceKowner(string typeId)
        {
            try
            {
                // The DAL's DataTable is returned as is, with no mapping to model objects.
                return this.DAL.SelectServiceKowner(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取待签收或待完成服务列表
        /// </summary>
        public ListAndTotalCount<ServiceInfo> GetServiceSignOrWriteList(ServiceFilter filter,int pageIndex,int pageSize)
        {
            try
            {
                // Null or empty Key and Interunit values are set to empty strings before the
                // query. This writes into the caller's filter object, so the caller sees the
                // change after the call.
                filter.Key = !string.IsNullOrEmpty(filter.Key) ? filter.Key : string.Empty;
                filter.Interunit = !string.IsNullOrEmpty(filter.Interunit)
                                       ? filter.Interunit
                                       : string.Empty;
                int rows;
                // The query is scoped to the current user's TypeID. rows receives the DAL's out
                // count, which becomes TotalCount, while List holds the rows actually returned.
                DataTable dtServiceSign = this.DAL.SelectServiceSignOrWriteList(this.CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out rows,0);
                List<ServiceInfo> infos = new List<ServiceInfo>();
                foreach (DataRow row in dtServiceSign.Rows)
                {
                    // Each row is mapped with null as the second argument to the ServiceInfo
                    // constructor.
                    infos.Add(new ServiceInfo(row, null));
                }
                return new ListAndTotalCount<ServiceInfo> { TotalCount = rows, List = infos };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }


        /// <summary>
        /// 获取服务提交信息时栏目是否检查必填属性
        /// </summary>
        public string ColumnCheck(string typeId)
        {
            // There is no try/catch here, so DAL exceptions reach the caller unwrapped and
            // unlogged. A null DataSet, or an empty first table, throws a BusinessException saying
            // the template has no configured columns yet.
            DataSet ds = this.DAL.SelectColumnIsCheck(typeId);
            if (ds != null)
            {
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    // When the first table has rows, the result is the second column of the first
                    // row of Tables[1] as a string, or "" if that table is null or empty. Indexing
                    // Tables[1] requires the DataSet to hold at least two tables.
                    if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                    {
                        return ds.Tables[1].Rows[0][1].ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    throw new BusinessException("该模板还没有配置相应的栏目。", null, -1);
                }
            }
            else
            {
                throw new BusinessException("该模板还没有配置相应的栏目。", null, -1);
            }
        }

        /// <summary>
        /// 根据过滤条件查询服务信息
        /// </summary>
        /// <param name="filter">服务过滤条件</param>
        /// <returns>服务信息列表</returns>
        public DataSet GetServiceQualityData(ServiceFilter filter)
        {
            try
            {
                // The current user's TypeID is passed together with the filter, and the DataSet
                // comes back unmapped.
                return this.DAL.SelectQuality(this.CurrentUserInfo.TypeID, filter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, Exp));
                throw new ProgramException(Exp.Message, null, -1);
            }
        }

        #endregion
    }
}
