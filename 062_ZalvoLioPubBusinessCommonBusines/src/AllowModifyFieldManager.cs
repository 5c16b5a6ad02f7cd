/*
 * Keeps, per business object, the set of fields that may be edited, with
 * AllowModifyFieldManagerDAL doing all database work. Add replaces a stored set: it first deletes
 * every row matched by the object type plus either scheme and task type or template, then inserts
 * the new rows. GetFieldList turns the selected rows into AllowModifyFieldInfo objects.
 * GetFormAllowModifyField compares that list against a form's fields to collect the read-only
 * ones. Each public method rethrows CrmCustomException unchanged and logs any other exception
 * before replacing it with a ProgramException carrying code -1.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
#endregion

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public class AllowModifyFieldManager : CrmBllBase
    {
        #region Constructor
        /// <summary>
        /// Created once in the constructor and shared by every method below.
        /// </summary>
        AllowModifyFieldManagerDAL DAL;
        public AllowModifyFieldManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new AllowModifyFieldManagerDAL();
        }
        #endregion

        #region public void Add(List<AllowModifyFieldInfo> fieldList, CrmBizObjectType objectType, string tempId, int schemeID, TaskType taskType)
        /// <summary>
        /// 添加允许修改字段
        /// </summary>
        public void Add(List<AllowModifyFieldInfo> fieldList, CrmBizObjectType objectType, string tempId, int schemeID, TaskType taskType)
        {
            try
            {
                //先删除
                this.Remove(schemeID, taskType, objectType, tempId);
                // The delete runs even when fieldList is null or empty, so passing an empty list
                // clears the stored set for that scheme and task type or template.
                if (fieldList != null && fieldList.Count > 0)
                {
                    // Rows are written with each item's own SchemeID, TaskType, FormID, TemplateID
                    // and ObjectType, not with this method's arguments. These must match the
                    // arguments used for the delete, or the delete and the insert address
                    // different sets.
                    this.DAL.Insert(fieldList);
                }
            }
            catch (CrmCustomException)
            {
                // Business exceptions pass through untouched so their client message is kept;
                // anything else is logged and replaced below.
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region public void Remove(int schemeID, TaskType taskType, CrmBizObjectType objectType, string tempId)
        /// <summary>
        /// 移除允许修改字段
        /// </summary>
        public void Remove(int schemeID, TaskType taskType, CrmBizObjectType objectType, string tempId)
        {
            try
            {
                
                // Removes the whole scope in one statement; the DAL decides which arguments form
                // the filter for the given object type.
                this.DAL.Delete(schemeID, taskType, objectType, tempId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region public List<AllowModifyFieldInfo> GetFieldList(int schemeID, TaskType taskType, CrmBizObjectType objectType, string typeTempId)
        /// <summary>
        /// 得到允许修改字段集合
        /// </summary>
        public List<AllowModifyFieldInfo> GetFieldList(int schemeID, TaskType taskType, CrmBizObjectType objectType, string typeTempId)
        {
            try
            {
                List<AllowModifyFieldInfo> fieldList = new List<AllowModifyFieldInfo>();
                // One row per allowed field, drawn from both the built-in and the custom field
                // sources.
                var dt = DAL.SelectFieldList(schemeID, taskType, objectType, typeTempId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        fieldList.Add(new AllowModifyFieldInfo(row));
                    }
                }
                // With no rows an empty list is returned rather than null, so callers such as
                // GetFormAllowModifyField can call Exists on it directly.
                return fieldList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region public void GetFormAllowModifyField(CrmBizObjectType bizObject, string tempId, int schemeID, TaskType taskType, int formID, out List<string> cantViewFields, out List<string> readonlyFields, out List<string> normalFields)
        /// <summary>
        /// 得到表单中不允许修改的字段
        /// </summary>
        public void GetFormAllowModifyField(CrmBizObjectType bizObject, string tempId, int schemeID, TaskType taskType, int formID, out List<string> cantViewFields, out List<string> readonlyFields, out List<string> normalFields)
        {
            try
            {
                FormManage formMgr = new FormManage(this.CurrentUserInfo);
                //得到表单不可见的字段
                cantViewFields = new List<string>();
                //得到表单只读的字段
                readonlyFields = new List<string>();
                //得到表单非只读的字段
                normalFields = new List<string>();
                //得到所有的允许修改的字段
                List<AllowModifyFieldInfo> fieldList = this.GetFieldList(schemeID, taskType, bizObject, tempId);
                //的到表单固有字段
                List<FormField> formFields = formMgr.GetFormFields(formID, 0);

                // A field counts as read-only when no allowed entry has a FieldID equal to its ID,
                // and the list records its FieldName. Example: allowed FieldIDs {3, 5} and form
                // fields with IDs 3 and 4 put only the name of field 4 in readonlyFields.
                if (formFields != null && formFields.Count > 0)
                {
                    foreach (FormField field in formFields)
                    {
                        //如果允许修改看字段集合中不存在此字段,说明这个字段是只读的
                        if (!fieldList.Exists(f => { return f.FieldID == field.ID ; }))
                        {
                            readonlyFields.Add(field.FieldName);
                        }
                    }
                }
                //得到表单的自定义字段集合
                Dictionary<int, List<FormField>> subTableFields = formMgr.GetSubTableFields(formID);
                // Sub-table fields go through the same test across every list in the dictionary
                // and land in the same readonlyFields list as the form's own fields.
                if (subTableFields != null && subTableFields.Count > 0)
                {
                    foreach (var fields in subTableFields.Values)
                    {
                        if (fields != null && fields.Count > 0)
                        {
                            foreach (var field in fields)
                            {
                                //如果允许修改看字段集合中不存在此字段,说明这个字段是只读的
                                if (!fieldList.Exists(f => { return f.FieldID == field.ID; }))
                                {
                                    readonlyFields.Add(field.FieldName);
                                }
                            }
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region public bool ExistsModifyFields(CrmBizObjectType objectType, string typeTempId, int schemeID, TaskType taskType)
        /// <summary>
        /// 判断某对象的某种流程是否存在允许修改的字段
        /// </summary>
        public bool ExistsModifyFields(CrmBizObjectType objectType, string typeTempId = "0", int schemeID = 0, TaskType taskType = 0)
        {
            try
            {

                // With the defaults, a non-scheme object is checked under template "0". For
                // SCHEME, the scheme ID and task type are used instead and the template is
                // ignored.
                return this.DAL.ExistsModifyFields(schemeID, taskType, objectType, typeTempId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

    }
}
