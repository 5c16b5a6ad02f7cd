/*
 * Business layer for form definitions: each public method hands its work to a FormManagerDAL
 * instance and turns the returned DataTable or DataSet rows into model objects, grouping them
 * where needed. All methods except GetSubTableFields share one error policy: a CrmCustomException
 * passes through unchanged, and any other exception is logged with the unknown-error text and
 * rethrown as an ApplicationException. The TypeID of the current user from the base class sets
 * creator and editor ids, filters lists by rights and owns copied forms. Remove, save and copy
 * write an audit log entry only after their DAL call has returned without error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using ZalvoLio.Model;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.SystemInterfaces;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;


namespace ZalvoLio.PubBusiness.Template
{
    public class FormManage : CrmBllBase, IFormManager
    {
        /// <summary>
        /// Data access object created once in the constructor and used by every method of this
        /// instance.
        /// </summary>
        private FormManagerDAL DAL;

        public FormManage(LoginUserInfo m_LoginUserInfo) : base(m_LoginUserInfo) 
        {
            DAL = new FormManagerDAL();
        }

        /// <summary>
        /// Turns the flat field-usage rows into a list in which master fields stay one entry per
        /// row and detail fields are grouped into one entry per table name. For example, rows A
        /// (detail, T1), B (master), C (detail, T1) give [T1 group {A, C}, B]. A group takes the
        /// position of its first detail row. A null or empty table gives an empty list.
        /// </summary>
        public List<MobileFormField> GetFormFieldUsedList(int formId)
        {
            try
            {
                var dt = DAL.SelectFormFieldUsedList(formId);
                List<MobileFormField> mobileFormField = new List<MobileFormField>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Maps each table name to its group entry; the same object is also in the
                    // result list, so adding to it here fills the returned group.
                    var itemDic = new Dictionary<string, MobileFormField>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        var fieldInfo = new FormFieldUseInfo(dr);
                        if (fieldInfo.isDetail == 1)
                        {

                            // Only the first detail row of a table creates a group; without this
                            // check each detail row would add its own entry and the duplicate key
                            // would make Add throw.
                            if (!itemDic.ContainsKey(fieldInfo.TableName))
                            {
                                var mfField = new MobileFormField { isDetail = true, TableName = fieldInfo.TableName, DetailFields = new List<FormFieldUseInfo>() };
                                itemDic.Add(fieldInfo.TableName, mfField);
                                mobileFormField.Add(mfField);
                            }
                            itemDic[fieldInfo.TableName].DetailFields.Add(fieldInfo);
                        }
                        else
                        {
                            mobileFormField.Add(new MobileFormField { isDetail = false, TableName = fieldInfo.TableName, FieldInfo = fieldInfo });
                        }
                    }
                }

                return mobileFormField;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are, so callers still see their type and
                // error code.
                throw;
            }
            catch (Exception e)
            {
                // The full exception, stack trace included, goes only to the log; the
                // ApplicationException thrown next carries just the message text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }
        
        /// <summary>
        /// Returns one page of forms plus the total count, and passes each row the display names of
        /// the object types the user's modules allow.
        /// </summary>
        public ListAndTotalCount<FormInfo> GetFormList(FormType? formType, FormFieldType? filedType, string strFormName, int pageindex, int pagesize)
        {
            DataSet ds = null;
            List<FormInfo> info = new List<FormInfo>();
            try
            {
               
                // The IsEssenceCRM flag from the module validator is passed through, so the DAL
                // can narrow the query by edition.
                ds = DAL.GetFormListTable(formType, filedType, ModuleValidateManager.Instance.IsEssenceCRM,strFormName, pageindex, pagesize);
                
                // Modules granted to the current user's type; each granted module from the checks
                // below adds one object-type display name to objTypeBytmpl.
                var tempMoudles = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                List<string> objTypeBytmpl = new List<string>();
                //记录可以显示的对象集合
                if(tempMoudles.Contains(SoftWareMoudle.Customer))
                {
                   objTypeBytmpl.Add( CrmBizObjectTypeDBMap.ToDisplayName(CrmBizObjectType.Customer ));
                }
                if (tempMoudles.Contains(SoftWareMoudle.Sales))
                {
                    objTypeBytmpl.Add(CrmBizObjectTypeDBMap.ToDisplayName(CrmBizObjectType.Order));
                }
                if (tempMoudles.Contains(SoftWareMoudle.Marketing))
                {
                    objTypeBytmpl.Add(CrmBizObjectTypeDBMap.ToDisplayName(CrmBizObjectType.MarketActivity));
                }
                if (tempMoudles.Contains(SoftWareMoudle.Mobile))
                {
                    objTypeBytmpl.Add(CrmBizObjectTypeDBMap.ToDisplayName(CrmBizObjectType.Mobile));
                }
                if (tempMoudles.Contains(SoftWareMoudle.Contacts))
                {
                    objTypeBytmpl.Add(CrmBizObjectTypeDBMap.ToDisplayName(CrmBizObjectType.Contacts));
                } 
                if (tempMoudles.Contains(SoftWareMoudle.BID))
                {
                    objTypeBytmpl.Add(CrmBizObjectTypeDBMap.ToDisplayName(CrmBizObjectType.BidBasic));
                }
                if(tempMoudles.Contains(SoftWareMoudle.Applicant))
                {
                    objTypeBytmpl.Add(CrmBizObjectTypeDBMap.ToDisplayName(CrmBizObjectType.Applicant));
                }
                

                // Assumes the first table exists; a null DataSet throws here and ends up as an
                // ApplicationException through the catch below.
                foreach (var dr in ds.Tables[0].Rows)
                {
                    info.Add(new FormInfo((DataRow)dr, objTypeBytmpl));
                }

                return new ListAndTotalCount<FormInfo> { 
                    TotalCount = ds.Tables.Count>1? Convert.ToInt32(ds.Tables[1].Rows[0][0]):info.Count,
                    List = info
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }
      
        /// <summary>
        /// Looks a form up by id; only the first row is used, with no object-type list, and null is
        /// returned when no row comes back.
        /// </summary>
        public FormInfo GetForm(int id)
        {
            try
            {
                DataTable dt = DAL.SelectForm(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new FormInfo(dt.Rows[0], null);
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
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }

   
        /// <summary>
        /// Same single-row lookup as GetForm(int), but keyed by field type and an optional template
        /// id, which is passed to the DAL as null when omitted.
        /// </summary>
        public FormInfo GetForm(FormFieldType fieldtype, int? coTemplateID = null)
        {
            try
            {
                DataTable dt = DAL.SelectForm(fieldtype, coTemplateID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new FormInfo(dt.Rows[0], null);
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
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// The log entry is written only when DeleteForm returns without throwing; its text names
        /// the action, not the form id.
        /// </summary>
        public void RemoveForm(int formId)
        {
            try
            {
                DAL.DeleteForm(formId);
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.RemoveForm, CrmBizObjectType.Form, "表单删除");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }
        /// <summary>
        /// 查询表单的使用情况
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public DataTable GetFormUseInfo(int formId)
        {
            try
            {
              // The usage table is returned as the DAL gives it, with no mapping.
              return  DAL.SelectFormUseInfo(formId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// isDetail is passed straight to the DAL, and each returned row becomes one FormField in
        /// row order.
        /// </summary>
        public List<FormField> GetFormFields(int formId, int isDetail)
        {
            try
            {
                var dt = DAL.SelectFormFields(formId, isDetail);

                // Relies on the DAL returning a table; a null table throws and is wrapped as an
                // ApplicationException.
                return (from DataRow dr in dt.Rows
                       select new FormField(dr)).ToList();

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }
     
        

        /// <summary>
        /// Groups the detail fields (isDetail = 1) by TablePrefix, one list per sub-table. Unlike
        /// the other methods it has no try/catch, so DAL and mapping exceptions reach the caller
        /// unwrapped and unlogged.
        /// </summary>
        public Dictionary<int, List<FormField>> GetSubTableFields(int formId)
        {
            var subDic = new Dictionary<int, List<FormField>>();
            DataTable dt = DAL.SelectFormFields(formId, 1);
            foreach (DataRow dr in dt.Rows)
            {
                var fld = new FormField(dr);
                // A missing prefix counts as sub-table 1 and is written back into the field. For
                // example, prefixes null, 2, 1 give {1: [first, third], 2: [second]}.
                fld.TablePrefix = fld.TablePrefix ?? 1;
                // Creates the list the first time a prefix is seen, so the Add below always has a
                // target.
                if (!subDic.ContainsKey(fld.TablePrefix.Value))
                {
                    subDic[fld.TablePrefix.Value] = new List<FormField>();
                }
                subDic[fld.TablePrefix.Value].Add(fld);
            }
            return subDic;

        }
        public string GetFormTemplate(int FormID,int Flag,bool isDesign)
        {
            try
            {
                // Returns the template text for the form and flag as the DAL gives it; isDesign is
                // passed on to the DAL unchanged.
                return DAL.SelectFormTemplate(FormID, Flag,isDesign);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }            
        }
        public DataTable FormTemplateDesignFieldInfo(int formId, int flag)
        {
            try
            {
                // Raw table of the designer's field information for the form and flag.
                return DAL.SelectFormTemplateDesignFields(formId, flag);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }    
        }
       
        /// <summary>
        /// Saves the designer output in two DAL calls: first the field-usage info serialized to
        /// XML, then the design and display HTML. The HTML save result is the return value.
        /// </summary>
        public int SaveFormTemplateHtml(int FormID, int Flag,string DesignHtml,string showHtml, FormDesignerFieldUsedInfo  FormDesignerFieldUsedInfo)
        {
            try
            {
                // The usage object is serialized to one XML string so the whole list goes to the
                // DAL in a single call.
                string list = Utility.Object2Xml<FormDesignerFieldUsedInfo>(FormDesignerFieldUsedInfo);
                 DAL.SaveFormFieldUsedList(list, FormID);
                int result = DAL.SaveFormTemplateHtml(FormID, Flag, DesignHtml,showHtml);
                // A negative result from the HTML save is reported as a BusinessException carrying
                // that result code.
                if (result < 0)
                    throw new BusinessException("保存表单模板错误",null, result);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Creates the form when form.ID is 0 and updates it otherwise. The master and sub-form
        /// fields go to the DAL in one list, together with the optional ids in dellist.
        /// </summary>
        public int SaveForm(FormInfo form,List<FormField> masterFields, List<FormField> subFields=null, List<int> dellist=null)
        {
            try
            {
                // The ID decides which audit field gets the current user's type id: creator for a
                // new form, editor for an existing one.
                if (form.ID == 0)
                {
                    form.CreatorTypeID = CurrentUserInfo.TypeID;
                }
                else
                {
                    form.EditorTypeID = CurrentUserInfo.TypeID;
                }
                // A null master list is replaced so sub-fields can still be appended and the DAL
                // never gets null.
                if (masterFields == null)
                    masterFields = new List<FormField>();//表单字段信息
                if (subFields != null && subFields.Count>0)
                {
                    // Sub-form fields are appended to the caller's own masterFields list, so that
                    // list is changed in place.
                    masterFields.AddRange(subFields);//子表单字段 
                }
                       
                
                int result = DAL.SaveForm(form, masterFields, dellist);
                // The DAL signals a duplicate form name with -1; other values are returned to the
                // caller unchanged.
                if (result == -1)
                {
                    throw new BusinessException("表单名称已经存在。", null,result);
                }
                // form.ID is read again after the DAL call to pick the create or modify log
                // action.
                if (form.ID == 0)
                {
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.CreateForm, CrmBizObjectType.Form, "表单添加");
                }
                else
                {
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.ModifyForm, CrmBizObjectType.Form, "表单修改");
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }
        /// <summary>
        /// 根据相关信息id得到相关信息详细
        /// </summary>
        /// <param name="relationid"></param>
        /// <returns></returns>
        public CoFormInfo GetCoFormInfo(int relationid)
        {
            try
            {
                var row = DAL.SelectCoFormInfo(relationid);
                // A missing row is turned into a BusinessException with code -1 instead of a null
                // return.
                if (row == null)
                    throw new BusinessException(UILang.Form.COFORM_NOTFIND, null, -1);
                return new CoFormInfo(row);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }
        /// <summary>
        /// 得到可见表单集合 
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetFormListForComboxByRight(CrmBizObjectType type,string keyWords="")
        {
            try
            {
                // The current user's type id is passed so the DAL can return only forms visible to
                // that user; the default empty keyWords is passed as it is.
                return DAL.SelectFormListForComboxByRight(type, CurrentUserInfo.TypeID, keyWords);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// 清空表单发送设置
        /// </summary>
        /// <param name="formId"></param>
        public void FormClearSet(int formId)
        {
            try
            {
                // Passes straight through to the DAL, with no log entry unlike remove and copy.
                DAL.FormClearSet(formId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }
        /// <summary>
        /// Copies a form under a new name owned by the current user's type. The DAL result codes
        /// are mapped to messages, and the log entry is written only when none of them occurs.
        /// </summary>
        public void FormCopy(int formId,string formName)
        {
            try
            {
                int result = DAL.FormCopy(formId, formName, CurrentUserInfo.TypeID);
                // -1 means the source form was not found, -2 that the name is taken, -3 that the
                // copy failed; each is thrown with code -1, so only the message tells them apart.
                if (result == -1)
                    throw new BusinessException("未找到指定表单。",null, -1);
                if (result == -2)
                    throw new BusinessException("表单名称已存在，请重新输入。", null, -1);
                if (result == -3)
                    throw new BusinessException("表单复制失败。", null, -1);
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.FormCopy, CrmBizObjectType.Form, "表单复制");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }
        }
        /// <summary>
        /// 得到表单可做为编码规则的字段
        /// </summary>
        /// <param name="FormID"></param>
        /// <returns></returns>
        public List<FieldCoProperties> GetFormFieldCoPropertyies(int FormID)
        {
            // Groups the candidate fields by their DataType, one FieldCoProperties per type, each
            // holding (DisplayName, FieldName) pairs. For example, rows (1, A, a), (2, B, b), (1,
            // C, c) give type 1 with [A/a, C/c] and type 2 with [B/b].
            try
            {
                var dt = DAL.GetFormFieldCoPropertyies(FormID);
                var fieldProperties = new Dictionary<int, FieldCoProperties>();
                int fieldType;
                foreach (DataRow row in dt.Rows)
                {
                    // A DBNull DataType makes Convert.ToInt32 throw, which the catch below wraps
                    // as an ApplicationException.
                    fieldType = Convert.ToInt32(row["DataType"]);
                    if (!fieldProperties.ContainsKey(fieldType))
                    {
                        // The first row of a type creates its entry, casting the integer to
                        // FormFieldShowType, with an empty pair list.
                        fieldProperties.Add(fieldType,new FieldCoProperties { DataType=(FormFieldShowType)fieldType ,CoProperties=new List<KeyValuePair<string,string>>()} );
                    }
                    // The pair key is the display name and the value is the column name.
                    fieldProperties[fieldType].CoProperties.Add(new KeyValuePair<string, string>(row["DisplayName"].ToString(), row["FieldName"].ToString()));
                }
                return fieldProperties.Values.ToList();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ApplicationException(e.Message);
            }    
        }
    }
}
