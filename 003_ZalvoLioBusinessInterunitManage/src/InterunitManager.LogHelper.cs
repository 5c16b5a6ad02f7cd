/*
 * Helpers for customer logging and auditing. GetLogDescriptionByDel turns one customer row into a
 * log text using the fields of built-in export template 1. The other two methods return customer
 * names for a set of TypeIDs and the auditors for a customer style.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 客户日志描述、客户名称与审核人：新增/修改/删除客户时写日志和发审核通知所用
    /// （与 116 的 ZalvoLio.BLL.InterunitManager 的同名方法做同样的事）
    /// </summary>
    public partial class InterunitManager
    {
        /// <summary>
        /// 得到客户日志相关信息(内置模板)：TypeID 加内置模板导出字段的“名称:值”，字段间用日志分隔符
        /// </summary>
        private string GetLogDescriptionByDel(string typeId, string styleTypeId)
        {
            // The field list comes from template 1's standard export fields. The data row below is
            // read only for the columns those fields name.
            List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager(this.CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Interunit, FieldType = FieldTemplateFieldType.Standard, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.Export });
            DataRow dr = DAL.SelectInterunitInfo(typeId);
            if (dr == null)
            {
                return string.Empty;
            }
            StringBuilder sbLog = new StringBuilder();
            // The text starts with the TypeID and then has one "label:value" pair per field, each
            // followed by the log separator, e.g. "TypeID:X{Seg}Name:Acme{Seg}".
            sbLog.Append("TypeID:" + typeId + LogInfoManager.Singleton.Seg);
            foreach (ConstDefineCustomSettingInfo field in list)
            {
                //回收站中彻底删除时，字段名取 old 属性
                sbLog.Append(!string.IsNullOrWhiteSpace(field.TagObjectValue) ? field.TagObjectValue : field.OldTagObjectName);
                sbLog.Append(":");
                // A field whose column is missing from the row, or holds NULL, still writes its
                // label and the colon, but with an empty value.
                if (dr.Table.Columns.Contains(field.CoTableField) && dr[field.CoTableField] != DBNull.Value)
                {
                    sbLog.Append(dr[field.CoTableField].ToString());
                }
                sbLog.Append(LogInfoManager.Singleton.Seg);
            }
            return sbLog.ToString();
        }

        /// <summary>
        /// 获取客户名称（逗号分隔）
        /// </summary>
        public string GetInterunitNamesByTypeIds(List<string> typeIds)
        {
            // Each call delegates to a new instance of the BLL-layer manager.
            return new ZalvoLio.BLL.InterunitManager().GetInterunitNamesByTypeIds(typeIds);
        }

        /// <summary>
        /// 按客户类别取客户审核人
        /// </summary>
        public List<EmployeeInfo> GetInterunitAuditUser(string styleTypeId)
        {
            List<EmployeeInfo> list = new List<EmployeeInfo>();
            // A null table gives an empty list, not null. Each row becomes one EmployeeInfo.
            DataTable dt = DAL.SelectInterunitAuditUser(styleTypeId);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new EmployeeInfo(row));
                }
            }
            return list;
        }
    }
}
