/*
 * Supplies the workflow designer with field lists and the department list as DataTables, read
 * through DbInstance. SelectFieldsByForms has two paths. When an object type is given, it first
 * looks up that type's form ID and name in CRM_CustomHtml, then runs a type-specific query that
 * merges built-in fields from CRM_ConstDefineCusSetting with custom fields from
 * CRM_CustomFieldConfig. Otherwise, or for a type with no branch, it lists the custom fields of
 * the comma-separated form IDs. Choice strings built by sqlEnumDataToString are bound as
 * parameters and replace the stored DefaultValueArray of select fields. Both methods log database
 * and unexpected errors and rethrow them as ProgramException, while CrmCustomException passes
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.CommonBusiness;
using TypeTemplateManagerDAL = ZalvoLio.DAL.TypeTemplateManagerDAL;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 工作流设计时需要调用的数据访问逻辑
    /// </summary>
    public partial class WorkFlowManageDAL : CrmDalBase
    {
        /// <summary>
        /// 根据表单取得对象实体字段
        /// </summary>
        /// <param name="formIds">表单ID集合</param>
        /// <param name="fieldName">搜索关键词</param>
        /// <param name="objType">对象类型</param>
        /// <param name="tempId">类型模板定义</param>
        /// <param name="excludeSomeFields">是否排除某些字段</param>
        /// <returns></returns>
        public DataTable SelectFieldsByForms(string formIds, string fieldName, CrmBizObjectType objType = CrmBizObjectType.None, string tempId = "", int excludeSomeFields = 0)
        {
            // Every query below runs inside this try, so the three catch blocks at the end
            // translate failures from any branch the same way. A FormatException from
            // Convert.ToInt32 or an index error on an empty DataTable counts as an unknown error.
            try
            {
                string strSql = "";
                // CrmBizObjectType.None selects the plain form-ID listing at the end. Any other
                // type first resolves its own form. The six types handled below each return from
                // their branch, so any other type falls through to the form-ID query after the
                // lookup has run.
                if (objType != CrmBizObjectType.None)
                {
                    // For Activity and Ordering the form is looked up by field type alone, so the
                    // first matching CRM_CustomHtml row is used whatever tempId is. The other
                    // types also require CoTemplateID to equal tempId.
                    if (objType == CrmBizObjectType.Activity || objType == CrmBizObjectType.Ordering)
                    {
                        strSql = "select ID,Name from CRM_CustomHtml where FieldType=@FieldType";
                    }
                    else
                    {
                        strSql = "select ID,Name from CRM_CustomHtml where FieldType=@FieldType and CoTemplateID=@CoTemplateID";
                    }

                    // These stay 0 and empty when no form row matches. The branch queries then
                    // report FormID 0 and an empty FormName on built-in rows. The Ordering and
                    // ReturnGoods custom-field halves filter on ConfigType=@FormID, so they return
                    // nothing.
                    int formId = 0;
                    string formName = "";
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                    {
                        // The FieldType code comes from CrmBizObjectTypeDBMap.ToFormFieldType for
                        // this object type and is cast to int before binding.
                        DbInstance.AddInParameter(cmd, "FieldType", DbType.Int32, (int)CrmBizObjectTypeDBMap.ToFormFieldType(objType));
                        // tempId is a string bound with DbType.Int32, so the provider has to turn
                        // it into an integer when the command executes.
                        DbInstance.AddInParameter(cmd, "CoTemplateID", DbType.Int32, tempId);
                        DataSet ds = DbInstance.ExecuteDataSet(cmd);
                        // Only the first row is read. The query has no ORDER BY, so with several
                        // matching forms the pick depends on the order the database returns them.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            DataRow dr = ds.Tables[0].Rows[0];
                            // Convert.ToInt32 expects a non-null numeric ID; formName takes the
                            // Name column as text.
                            formId = Convert.ToInt32(dr["ID"]);
                            formName = dr["Name"].ToString();
                        }
                    }

                    // The Service branch merges the template's built-in service fields with
                    // extension fields configured for the service type given by tempId.
                    if (objType == CrmBizObjectType.Service)
                    {
                        // Each call builds a string from one lookup table, using its id, Name and
                        // SortOrder columns. The seven strings are bound below and returned in
                        // DefaultValueArray for the matching select fields in place of the value
                        // stored in the settings table.
                        string sqlServiceState = sqlEnumDataToString("CRM_ServiceManageClass1", "id", "Name", "SortOrder");
                        string sqlQuality = sqlEnumDataToString("CRM_ServiceManageQuality", "id", "Name", "SortOrder");
                        string sqlFeeClass1 = sqlEnumDataToString("CRM_ServiceProcessClass1", "id", "Name", "SortOrder");
                        string sqlServices = sqlEnumDataToString("CRM_ServiceType", "id", "Name", "SortOrder");
                        string sqlUrgents = sqlEnumDataToString("CRM_ServiceUrgent", "id", "Name", "SortOrder");
                        string sqlCombox1 = sqlEnumDataToString("CRM_ServiceManageCombox1", "id", "Name", "SortOrder");
                        string sqlCombox2 = sqlEnumDataToString("CRM_ServiceManageCombox2", "id", "Name", "SortOrder");
                        // A value of 1 gives the narrower list. It keeps only main-form fields
                        // (isDetail=0), drops StyleName, ServiceKowner, AssistorName and
                        // ProductAll, leaves out show type 30 extension fields, and rewrites some
                        // built-in names. For example, a row with CoTableField 'ServiceState'
                        // comes back with Name 'Classification1'. Any other value keeps
                        // CoTableField as the name and drops only StyleName.
                        if (excludeSomeFields == 1)
                        {
                            // The first half reads built-in Service fields for the template and
                            // matches the search term against the display text TagObjectValue. The
                            // second half reads extension fields from the form of the default
                            // service template (FieldType 7) and keeps only those
                            // CRM_ServiceExtendSetting marks as shown on add for this service
                            // type; it matches the term against the field name. UNION ALL needs
                            // both halves to yield the same seven columns in the same order, so
                            // any added column must go into both.
                            strSql = @"select * from (
                                select ID,
                                Name=CASE CoTableField WHEN 'ServiceState' THEN 'Classification1'
							                                WHEN 'FeeName' THEN 'FeeType'
							                                WHEN 'QualityName' THEN 'Quality'
							                                WHEN 'Combox1Name' THEN 'combox1'
							                                WHEN 'Combox2Name' THEN 'combox2'
							                                WHEN 'QuestionClassification' THEN 'QuestionClassificationName'
							                                ELSE CoTableField
							                                END,
                                TagObjectValue as DisplayName,FormID=@FormID,
                                ShowType=case CoTableField when 'Subject' Then 1 else ShowType End,
                                DefaultValueArray=case CoTableField when 'ServiceState' Then @ServiceState 
                                                                    when 'QualityName' Then @ServiceQuality
                                                                    when 'FeeName' Then @feeType
                                                                    when 'TypeService' Then @serviceType
                                                                    when 'Urgent' Then @urgent
                                                                    when 'Combox1Name' Then @serviceCombox1
                                                                    when 'Combox2Name' Then @serviceCombox2
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='Service' and CoTempletID=@CoTempletID and TagObjectValue like @fieldName
                                AND isDetail=0 and isShowInAdd=1 AND CoTableField NOT IN('StyleName','ServiceKowner','AssistorName','ProductAll')
                                
                                union all
                                select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a 
                                LEFT JOIN CRM_CustomHtml b on a.ConfigType=b.ID 
                                INNER JOIN CRM_ServiceExtendSetting c ON a.Name=c.ConName AND c.ServiceTypeID=@CoTempletID and c.isShowInAdd=1
                                WHERE a.ConfigType=(SELECT ID FROM dbo.CRM_CustomHtml WHERE FieldType=7 AND CoTemplateID=(SELECT TempletID FROM dbo.CRM_SystemTemplet WHERE CobjectType='service' AND isDefault=1))
                                AND a.Name LIKE @fieldName and a.IsDel=0 and a.showtype<>30
                                ) a order by a.ID";
                        }
                        else
                        {
                            // Same shape as the narrower query, but names are raw CoTableField
                            // values, detail fields are included, and extension fields of every
                            // ShowType come back. Subject is still forced to ShowType 1.
                            strSql = @"select * from (
                                select ID,
                                Name=CoTableField,
                                TagObjectValue as DisplayName,FormID=@FormID,
                                ShowType=case CoTableField when 'Subject' Then 1 else ShowType End,
                                DefaultValueArray=case CoTableField when 'ServiceState' Then @ServiceState 
                                                                    when 'QualityName' Then @ServiceQuality
                                                                    when 'FeeName' Then @feeType
                                                                    when 'TypeService' Then @serviceType
                                                                    when 'Urgent' Then @urgent
                                                                    when 'Combox1Name' Then @serviceCombox1
                                                                    when 'Combox2Name' Then @serviceCombox2
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='Service' and CoTempletID=@CoTempletID and TagObjectValue like @fieldName 
                                AND isShowInAdd=1 AND CoTableField<>'StyleName'

                                union all
                                select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a 
                                LEFT JOIN CRM_CustomHtml b on a.ConfigType=b.ID 
                                INNER JOIN CRM_ServiceExtendSetting c ON a.Name=c.ConName AND c.ServiceTypeID=@CoTempletID and c.isShowInAdd=1
                                WHERE a.ConfigType=(SELECT ID FROM dbo.CRM_CustomHtml WHERE FieldType=7 AND CoTemplateID=(SELECT TempletID FROM dbo.CRM_SystemTemplet WHERE CobjectType='service' AND isDefault=1))
                                AND a.Name LIKE @fieldName and a.IsDel=0
                                ) a order by a.ID";
                        }

                        // Parameters are bound by name, so their order here does not matter, but
                        // every name used in the text must be added. CoTempletID feeds the
                        // built-in half and the CRM_ServiceExtendSetting join.
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                        {
                            DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, formId);
                            DbInstance.AddInParameter(cmd, "FormName", DbType.String, formName);
                            DbInstance.AddInParameter(cmd, "CoTempletID", DbType.Int32, tempId);
                            DbInstance.AddInParameter(cmd, "ServiceState", DbType.String, sqlServiceState);
                            DbInstance.AddInParameter(cmd, "ServiceQuality", DbType.String, sqlQuality);
                            DbInstance.AddInParameter(cmd, "feeType", DbType.String, sqlFeeClass1);
                            DbInstance.AddInParameter(cmd, "serviceType", DbType.String, sqlServices);
                            DbInstance.AddInParameter(cmd, "urgent", DbType.String, sqlUrgents);
                            DbInstance.AddInParameter(cmd, "serviceCombox1", DbType.String, sqlCombox1);
                            DbInstance.AddInParameter(cmd, "serviceCombox2", DbType.String, sqlCombox2);
                            // Wrapping the term in % makes LIKE a substring match: a fieldName of
                            // "Sub" becomes "%Sub%" and matches "Subject". A null or empty
                            // fieldName becomes "%%", which matches every non-null value. A _ or %
                            // typed in the term keeps its LIKE meaning.
                            DbInstance.AddInParameter(cmd, "fieldName", DbType.String, "%" + fieldName + "%");
                            // Returns the first table of the result. Rows are ordered by ID across
                            // both halves of the union, so built-in and extension fields can be
                            // interleaved.
                            return DbInstance.ExecuteDataSet(cmd).Tables[0];
                        }
                    }
                    else if (objType == CrmBizObjectType.WorkLeave)
                    {
                        // WorkLeave lists built-in fields only. Its LeaveType select gets its
                        // choices from the leave type lookup table.
                        string sqlLeaveType = sqlEnumDataToString("T_ZalvoLioPliugin_WorkAttendanceLeaveType", "id", "Name", "SortOrder");
                        // A value of 1 lists only main-form fields. Any other value includes
                        // detail fields but drops the TransferWorkAll entry.
                        if (excludeSomeFields == 1)
                        {
                            strSql = @"select ID,
                                CoTableField as Name,
                                TagObjectValue as DisplayName,
                                FormID=@FormID,
                                ShowType,
                                DefaultValueArray=case CoTableField when 'LeaveType' Then @LeaveType 
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='WorkLeave' and CoTempletID=@CoTempletID and TagObjectValue like @fieldName
                                AND isDetail=0 and isShowInAdd=1 order by ID";
                        }
                        else
                        {
                            strSql = @"select ID,
                                Name=CoTableField,
                                TagObjectValue as DisplayName,
                                FormID=@FormID,
                                ShowType,
                                DefaultValueArray=case CoTableField when 'LeaveType' Then @LeaveType 
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='WorkLeave' and CoTempletID=@CoTempletID and TagObjectValue like @fieldName
                                AND isShowInAdd=1 
                                AND CoTableField<>'TransferWorkAll' -- 子表统称字段，没有实际意义
                                order by ID";
                        }

                        // This text uses FormID, FormName, CoTempletID, LeaveType and fieldName,
                        // and all five are bound here.
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                        {
                            DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, formId);
                            DbInstance.AddInParameter(cmd, "FormName", DbType.String, formName);
                            DbInstance.AddInParameter(cmd, "CoTempletID", DbType.Int32, tempId);
                            DbInstance.AddInParameter(cmd, "LeaveType", DbType.String, sqlLeaveType);
                            // Same substring match as the other branches; the term is compared
                            // with TagObjectValue, the display text, not the field name.
                            DbInstance.AddInParameter(cmd, "fieldName", DbType.String, "%" + fieldName + "%");
                            return DbInstance.ExecuteDataSet(cmd).Tables[0];
                        }
                    }
                    else if (objType == CrmBizObjectType.Fee)
                    {
                        // The Fee style list keys CRM_FeeStyle on TypeID rather than id, while
                        // Classification1 uses ID. The two strings replace DefaultValueArray for
                        // the Style and Classification1 rows.
                        string sqlStyle = sqlEnumDataToString("CRM_FeeStyle", "TypeID", "Name", "SortOrder");
                        string sqlClass1 = sqlEnumDataToString("CRM_FeeClassification1", "ID", "Name", "SortOrder");
                        // Both variants drop Classification2. A value of 1 adds the isDetail=0
                        // filter; any other value keeps detail fields but drops TransferWorkAll.
                        if (excludeSomeFields == 1)
                        {
                            strSql = @"select ID,
                                CoTableField as Name,
                                TagObjectValue as DisplayName,
                                FormID=@FormID,
                                ShowType,
                                DefaultValueArray=case CoTableField when 'Style' Then @feeStyle
                                                                    when 'Classification1' Then @feeClass1 
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='Fee' and CoTempletID=@CoTempletID and TagObjectValue like @fieldName
                                AND isDetail=0 and isShowInAdd=1 AND CoTableField<>'Classification2' order by ID";
                        }
                        else
                        {
                            strSql = @"select ID,
                                Name=CoTableField,
                                TagObjectValue as DisplayName,
                                FormID=@FormID,
                                ShowType,
                                DefaultValueArray=case CoTableField when 'Style' Then @feeStyle
                                                                    when 'Classification1' Then @feeClass1 
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='Fee' and CoTempletID=@CoTempletID and TagObjectValue like @fieldName
                                AND isShowInAdd=1 
                                AND CoTableField<>'Classification2'
                                AND CoTableField<>'TransferWorkAll' -- 子表统称字段，没有实际意义
                                order by ID";
                        }

                        // Fee rows come from the settings table only, so FormID and FormName on
                        // every row are the values resolved by the lookup at the top.
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                        {
                            DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, formId);
                            DbInstance.AddInParameter(cmd, "FormName", DbType.String, formName);
                            DbInstance.AddInParameter(cmd, "CoTempletID", DbType.Int32, tempId);
                            DbInstance.AddInParameter(cmd, "feeStyle", DbType.String, sqlStyle);
                            DbInstance.AddInParameter(cmd, "feeClass1", DbType.String, sqlClass1);
                            DbInstance.AddInParameter(cmd, "fieldName", DbType.String, "%" + fieldName + "%");
                            return DbInstance.ExecuteDataSet(cmd).Tables[0];
                        }
                    }
                    else if (objType == CrmBizObjectType.Activity)
                    {
                        // Activity needs three choice strings plus the template's detail row, read
                        // through TypeTemplateManagerDAL, which decides whether Description is
                        // listed.
                        string sqlStyle = sqlEnumDataToString("CRM_ActivityStyle", "TypeID", "Name", "SortOrder");
                        string sqlClass1 = sqlEnumDataToString("CRM_ActivityClassification1", "id", "Name", "SortOrder");
                        string sqlClass2 = sqlEnumDataToString("CRM_ActivityClassification2", "id", "Name", "SortOrder");
                        TypeTemplateManagerDAL dal = new TypeTemplateManagerDAL();
                        // Convert.ToInt32 throws on an empty or non-numeric tempId. The non-1
                        // variant later reads Rows[0], so it also needs at least one detail row.
                        // Either failure reaches the general catch and surfaces as
                        // ProgramException.
                        DataTable dt = dal.GetTypeTemplateDetails(Convert.ToInt32(tempId));

                        if (excludeSomeFields == 1)
                        {
                            // Built-in Activity fields are filtered only by display text and
                            // flags, not by template. Custom fields come from the form that
                            // CRM_ContentTemplate assigns to the template ID. This variant always
                            // leaves out Description and renames StyleName, Classification1Name
                            // and Classification2Name to Style, Classification1 and
                            // Classification2.
                            strSql = @"select * from (
                                select ID,
                                Name=CASE CoTableField WHEN 'StyleName' THEN 'Style'
							                                WHEN 'Classification1Name' THEN 'Classification1'
							                                WHEN 'Classification2Name' THEN 'Classification2'
							                                ELSE CoTableField
							                                END,
                                TagObjectValue as DisplayName,FormID=@FormID,
                                ShowType=case CoTableField when 'Subject' Then 1 else ShowType End,
                                DefaultValueArray=case CoTableField when 'StyleName' Then @StyleName 
                                                                    when 'Classification1Name' Then @Classification1Name
                                                                    when 'Classification2Name' Then @Classification2Name
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='Activity' and TagObjectValue like @fieldName
                                AND isDetail=0 and isShowInAdd=1 AND CoTableField<>'Description'
                                
                                union all
                                select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a 
                                LEFT JOIN CRM_CustomHtml b on a.ConfigType=b.ID 
                                WHERE a.ConfigType=(SELECT FormID FROM dbo.CRM_ContentTemplate WHERE ID=@CoTempletID)
                                AND a.Name LIKE @fieldName and a.IsDel=0 and a.showtype<>30
                                ) a order by a.ID";
                        }
                        else
                        {
                            // This variant drops CreateDate and ModifyDate. It drops Description
                            // only when the template's useForm value reads "1". The spliced
                            // fragment is one of two fixed strings chosen in code.
                            strSql = @"select * from (
                                select ID,
                                Name=CoTableField,
                                TagObjectValue as DisplayName,FormID=@FormID,
                                ShowType=case CoTableField when 'Subject' Then 1 else ShowType End,
                                DefaultValueArray=case CoTableField when 'StyleName' Then @StyleName 
                                                                    when 'Classification1Name' Then @Classification1Name
                                                                    when 'Classification2Name' Then @Classification2Name
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='Activity' and TagObjectValue like @fieldName
                                AND isShowInAdd=1 AND CoTableField not in('CreateDate','ModifyDate')
                                " + (dt.Rows[0]["useForm"].ToString() == "1" ? " AND CoTableField<>'Description'" : "") + @"

                                union all
                                select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a 
                                LEFT JOIN CRM_CustomHtml b on a.ConfigType=b.ID 
                                WHERE a.ConfigType=(SELECT FormID FROM dbo.CRM_ContentTemplate WHERE ID=@CoTempletID)
                                AND a.Name LIKE @fieldName and a.IsDel=0
                                ) a order by a.ID";
                        }

                        // In the Activity text, CoTempletID appears only in the
                        // CRM_ContentTemplate lookup of the custom-field half.
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                        {
                            DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, formId);
                            DbInstance.AddInParameter(cmd, "FormName", DbType.String, formName);
                            DbInstance.AddInParameter(cmd, "CoTempletID", DbType.Int32, tempId);
                            DbInstance.AddInParameter(cmd, "StyleName", DbType.String, sqlStyle);
                            DbInstance.AddInParameter(cmd, "Classification1Name", DbType.String, sqlClass1);
                            DbInstance.AddInParameter(cmd, "Classification2Name", DbType.String, sqlClass2);
                            // Same "%term%" wrapping; the built-in half matches TagObjectValue and
                            // the custom half matches a.Name.
                            DbInstance.AddInParameter(cmd, "fieldName", DbType.String, "%" + fieldName + "%");
                            return DbInstance.ExecuteDataSet(cmd).Tables[0];
                        }
                    }
                    else if (objType == CrmBizObjectType.Ordering)
                    {
                        // Ordering reads six lookup tables, one for each select field named in the
                        // CASE expressions below.
                        string sqlOrderType = sqlEnumDataToString("T_ZalvoLioPliugin_OrderingType", "id", "Name", "SortOrder");
                        string sqlOrderState = sqlEnumDataToString("T_ZalvoLioPliugin_OrderingState", "id", "Name", "SortOrder");
                        string sqlPayType = sqlEnumDataToString("T_ZalvoLioPliugin_OrderingPayType", "id", "Name", "SortOrder");
                        string sqlOrderCommbox1 = sqlEnumDataToString("T_ZalvoLioPliugin_OrderingCommbox1", "id", "Name", "SortOrder");
                        string sqlOrderCommbox2 = sqlEnumDataToString("T_ZalvoLioPliugin_OrderingCommbox2", "id", "Name", "SortOrder");
                        string sqlOrderCommbox3 = sqlEnumDataToString("T_ZalvoLioPliugin_OrderingCommbox3", "id", "Name", "SortOrder");
                        // Both variants keep only fields listed for this ordering type in
                        // T_ZalvoLioPliugin_OrderingTypeFidesSetting, matched by TagObjectName for
                        // built-in fields and by Name for custom fields, so tempId acts as the
                        // ordering type ID here. A value of 1 also renames Content to
                        // OrderingContent, drops detail rows plus Excutor, Receiver, ProductAll
                        // and OrderType, and leaves out show type 30.
                        if (excludeSomeFields == 1)
                        {
                            // Custom fields come from the form found by the lookup at the top
                            // through ConfigType=@FormID, and they must themselves be flagged
                            // isShowInAdd.
                            strSql = @"select * from (
                                select ID,
                                Name=CASE CoTableField WHEN 'Content' THEN 'OrderingContent'
							                                ELSE CoTableField
							                                END,
                                TagObjectValue as DisplayName,FormID=@FormID,
                                ShowType,
                                DefaultValueArray=case CoTableField when 'OrderType' Then @OrderType 
                                                                    when 'OrderState' Then @OrderState
                                                                    when 'PayType' Then @PayType
                                                                    when 'Commbox1' Then @Commbox1
                                                                    when 'Commbox2' Then @Commbox2
                                                                    when 'Commbox3' Then @Commbox3
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='Ordering' 
                                AND TagObjectValue like @fieldName 
                                AND isDetail=0 
                                AND isShowInAdd=1 
                                AND CoTableField NOT IN('Excutor','Receiver','ProductAll','OrderType')
                                AND TagObjectName IN(SELECT TagObjectName FROM T_ZalvoLioPliugin_OrderingTypeFidesSetting WHERE OrderingTypeId=@CoTempletID)
                                
                                union all

                                select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a 
                                LEFT JOIN CRM_CustomHtml b on a.ConfigType=b.ID 
                                WHERE a.ConfigType=@FormID 
                                AND a.Name LIKE @fieldName 
                                AND a.IsDel=0 
                                AND a.isShowInAdd=1 
                                AND a.showtype<>30
                                AND a.Name IN(SELECT TagObjectName FROM T_ZalvoLioPliugin_OrderingTypeFidesSetting WHERE OrderingTypeId=@CoTempletID)
                                ) a order by a.ID";
                        }
                        else
                        {
                            strSql = @"select * from (
                                select ID,
                                Name=CoTableField,
                                TagObjectValue as DisplayName,FormID=@FormID,
                                ShowType,
                                DefaultValueArray=case CoTableField when 'OrderType' Then @OrderType 
                                                                    when 'OrderState' Then @OrderState
                                                                    when 'PayType' Then @PayType
                                                                    when 'Commbox1' Then @Commbox1
                                                                    when 'Commbox2' Then @Commbox2
                                                                    when 'Commbox3' Then @Commbox3
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='Ordering' 
                                AND TagObjectValue like @fieldName 
                                AND isShowInAdd=1 
                                AND TagObjectName IN(SELECT TagObjectName FROM T_ZalvoLioPliugin_OrderingTypeFidesSetting WHERE OrderingTypeId=@CoTempletID) 

                                union all

                                select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a 
                                LEFT JOIN CRM_CustomHtml b on a.ConfigType=b.ID 
                                WHERE a.ConfigType=@FormID 
                                AND a.Name LIKE @fieldName 
                                AND a.IsDel=0 
                                AND a.isShowInAdd=1 
                                AND a.Name IN(SELECT TagObjectName FROM T_ZalvoLioPliugin_OrderingTypeFidesSetting WHERE OrderingTypeId=@CoTempletID) 
                                ) a order by a.ID";
                        }

                        // FormID is used twice: as the reported FormID of built-in rows and as the
                        // ConfigType filter of the custom half.
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                        {
                            DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, formId);
                            DbInstance.AddInParameter(cmd, "FormName", DbType.String, formName);
                            DbInstance.AddInParameter(cmd, "CoTempletID", DbType.Int32, tempId);
                            DbInstance.AddInParameter(cmd, "OrderType", DbType.String, sqlOrderType);
                            DbInstance.AddInParameter(cmd, "OrderState", DbType.String, sqlOrderState);
                            DbInstance.AddInParameter(cmd, "PayType", DbType.String, sqlPayType);
                            DbInstance.AddInParameter(cmd, "Commbox1", DbType.String, sqlOrderCommbox1);
                            DbInstance.AddInParameter(cmd, "Commbox2", DbType.String, sqlOrderCommbox2);
                            DbInstance.AddInParameter(cmd, "Commbox3", DbType.String, sqlOrderCommbox3);
                            DbInstance.AddInParameter(cmd, "fieldName", DbType.String, "%" + fieldName + "%");
                            return DbInstance.ExecuteDataSet(cmd).Tables[0];
                        }
                    }
                    else if (objType == CrmBizObjectType.ReturnGoods)
                    {
                        // ReturnGoods binds its state list under the OrderState name, because the
                        // CASE matches the CoTableField value 'OrderState'.
                        string sqlState = sqlEnumDataToString("T_ZalvoLioPliugin_ReturnGoodsState", "id", "Name", "SortOrder");
                        string sqlCommbox1 = sqlEnumDataToString("T_ZalvoLioPliugin_ReturnGoodsCommbox1", "id", "Name", "SortOrder");
                        string sqlCommbox2 = sqlEnumDataToString("T_ZalvoLioPliugin_ReturnGoodsCommbox2", "id", "Name", "SortOrder");
                        string sqlCommbox3 = sqlEnumDataToString("T_ZalvoLioPliugin_ReturnGoodsCommbox3", "id", "Name", "SortOrder");
                        // A value of 1 renames Content to ReturnGoodsContent and drops detail
                        // rows, Excutor, Receiver, ProductAll and show type 30. Any other value
                        // lists every add-form field of the template plus every add-form custom
                        // field of the resolved form.
                        if (excludeSomeFields == 1)
                        {
                            strSql = @"select * from (
                                select ID,
                                Name=CASE CoTableField WHEN 'Content' THEN 'ReturnGoodsContent'
							                                ELSE CoTableField
							                                END,
                                TagObjectValue as DisplayName,FormID=@FormID,
                                ShowType,
                                DefaultValueArray=case CoTableField when 'OrderState' Then @OrderState 
                                                                    when 'Commbox1' Then @Commbox1
                                                                    when 'Commbox2' Then @Commbox2
                                                                    when 'Commbox3' Then @Commbox3
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='ReturnGoods' and CoTempletID=@CoTempletID and TagObjectValue like @fieldName
                                AND isDetail=0 and isShowInAdd=1 AND CoTableField NOT IN('Excutor','Receiver','ProductAll')
                                
                                union all
                                select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a 
                                LEFT JOIN CRM_CustomHtml b on a.ConfigType=b.ID 
                                WHERE a.ConfigType=@FormID AND a.Name LIKE @fieldName 
                                AND a.IsDel=0 and a.isShowInAdd=1 and a.showtype<>30
                                ) a order by a.ID";
                        }
                        else
                        {
                            strSql = @"select * from (
                                select ID,
                                Name=CoTableField,
                                TagObjectValue as DisplayName,FormID=@FormID,
                                ShowType,
                                DefaultValueArray=case CoTableField when 'OrderState' Then @OrderState 
                                                                    when 'Commbox1' Then @Commbox1
                                                                    when 'Commbox2' Then @Commbox2
                                                                    when 'Commbox3' Then @Commbox3
                                                                    else DefaultValueArray End,
                                FormName=@FormName from CRM_ConstDefineCusSetting where CoObject='ReturnGoods' and CoTempletID=@CoTempletID and TagObjectValue like @fieldName
                                AND isShowInAdd=1 

                                union all
                                select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a 
                                LEFT JOIN CRM_CustomHtml b on a.ConfigType=b.ID 
                                WHERE a.ConfigType=@FormID AND a.Name LIKE @fieldName
                                AND a.IsDel=0 and a.isShowInAdd=1 
                                ) a order by a.ID";
                        }

                        // CoTempletID filters only the built-in half here. The custom half depends
                        // on the FormID resolved at the top.
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                        {
                            DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, formId);
                            DbInstance.AddInParameter(cmd, "FormName", DbType.String, formName);
                            DbInstance.AddInParameter(cmd, "CoTempletID", DbType.Int32, tempId);
                            DbInstance.AddInParameter(cmd, "OrderState", DbType.String, sqlState);
                            DbInstance.AddInParameter(cmd, "Commbox1", DbType.String, sqlCommbox1);
                            DbInstance.AddInParameter(cmd, "Commbox2", DbType.String, sqlCommbox2);
                            DbInstance.AddInParameter(cmd, "Commbox3", DbType.String, sqlCommbox3);
                            DbInstance.AddInParameter(cmd, "fieldName", DbType.String, "%" + fieldName + "%");
                            return DbInstance.ExecuteDataSet(cmd).Tables[0];
                        }
                    }
                }
                
                // This is the form-ID path, used for None and for types without a branch above.
                // Each comma-separated piece that parses as an int is kept, and the rest are
                // skipped. For example, "12, 15,abc" gives 12 and 15, because int.TryParse accepts
                // the leading space in " 15".
                List<int> formIdList = new List<int>();
                // A null formIds throws here and is reported as an unknown error.
                string[] formIdArr = formIds.Split(',');
                if (formIdArr.Length > 0)
                {
                    foreach (string item in formIdArr)
                    {
                        int v = 0;
                        if (int.TryParse(item, out v))
                        {
                            formIdList.Add(v);
                        }
                    }
                }

                // The IN list is built only from the parsed integers, so for 12 and 15 the text
                // reads in(12,15). Unlike the branch queries, rows are ordered by form name and
                // then field name, deleted fields are excluded, and no choice strings replace
                // DefaultValueArray.
                strSql = @"select a.ID,a.Name,a.DisplayName,a.ConfigType as FormID,a.ShowType,a.DefaultValueArray,b.Name as FormName from CRM_CustomFieldConfig a left join CRM_CustomHtml b on a.ConfigType=b.ID where a.ConfigType in(" + string.Join(",", formIdList) + ") and a.Name like @fieldName and a.IsDel=0 order by b.Name,a.Name";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // Only fieldName is a parameter here, because the form IDs are already in the
                    // text. The term is matched against the field name, not the display name.
                    DbInstance.AddInParameter(cmd, "fieldName", DbType.String, "%" + fieldName + "%");
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // throw; rethrows custom exceptions with their type and stack trace intact. This
                // catch must stay ahead of the general Exception catch, or they would be wrapped
                // too.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the data-access message and the full exception
                // text. They are then replaced by a ProgramException carrying only the message, so
                // the caller never sees the original exception object.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception e)
            {
                // Anything else, such as a bad tempId conversion or a missing template detail row,
                // is logged as unknown and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 得到部门列表
        /// </summary>
        /// <returns>部门列表</returns>
        public DataTable SelectDepartmentList()
        {
            // Reads every department in one unfiltered query with no parameters.
            try
            {
                // Rows are ordered by orderTypeID rather than by ID or Name. ParentID comes back
                // as a plain column, and no hierarchy is built here.
                string strSql = "select ID,Name,TypeID,ParentID from CRM_Department order by orderTypeID";
                // Uses the command-type and text overload because the statement takes no inputs;
                // only the first table of the result is returned.
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                // Same translation as in SelectFieldsByForms: custom exceptions pass through
                // unchanged.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Database failures are logged and rethrown as ProgramException with only the
                // message kept.
                throw new ProgramException(ex.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                // Any other failure is logged as unknown and wrapped the same way.
                throw new ProgramException(e.Message);
            }
        }
    }
}
