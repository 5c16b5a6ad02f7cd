/*
 * Business facade over FormManagerDAL for custom forms: paged listing, lookup by id or by field
 * type and template, deletion, usage lookup, field lists, template HTML and saving forms. Each
 * method creates a fresh DAL, maps returned rows into model objects where needed, and turns DAL
 * result codes into return values or BusinessExceptions. Custom CRM exceptions pass straight
 * through; other failures are logged with the generic unknown-error text and rethrown as
 * ApplicationException, not ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 表单管理Manage
    /// </summary>
    public class FormManage : CrmBllBase
    {
        /// <summary>
        /// 获取表单列表
        /// </summary>
        /// <param name="formType">表单类型 <see cref="ZalvoLio.Model.FormType"/></param>
        /// <param name="filedType">功能块类型 <see cref="ZalvoLio.Model.FormFieldType"/></param>
        /// <returns>表单列表 <see cref="ZalvoLio.Model.FormInfo"/></returns>
        public ListAndTotalCount<FormInfo> GetFormList(FormType? formType, FormFieldType? filedType, string strFormName, int pageindex, int pagesize)
        {
            try
            {
                List<FormInfo> list = new List<FormInfo>();
                // Both nullable filters and the name are passed to the DAL unchanged; table 0
                // holds the page rows.
                DataSet ds = new FormManagerDAL().GetFormListTable(formType, filedType, strFormName, pageindex, pagesize);
                // Each row of the first table becomes one FormInfo, in DAL order.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    list.Add(new FormInfo(dr));
                }
                // When the DataSet has a second table its first cell is the total count; otherwise
                // the count falls back to the rows on this page, e.g. 12 rows and no count table
                // gives 12.
                return new ListAndTotalCount<FormInfo>() { TotalCount = ds.Tables.Count > 1 ? Convert.ToInt32(ds.Tables[1].Rows[0][0]) : list.Count, List = list };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Only the message survives in the new ApplicationException; the full exception
                // text is kept in the log written just above.
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 获取自定义表单
        /// </summary>
        /// <param name="id">表单ID</param>
        /// <returns><see cref="ZalvoLio.Model.FormInfo"/></returns>
        public FormInfo GetForm(Int32 id)
        {
            try
            {
                // Returns null rather than throwing when the id matches nothing; only the first
                // row is used.
                DataTable dt = new FormManagerDAL().SelectForm(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new FormInfo(dt.Rows[0]);
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 获取自定义表单
        /// </summary>
        /// <param name="fieldtype">功能块类型</param>
        /// <param name="coTemplateID">模板ID</param>
        /// <returns><see cref="ZalvoLio.Model.FormInfo"/></returns>
        public FormInfo GetForm(FormFieldType fieldtype, int? coTemplateID = null)
        {
            try
            {
                // coTemplateID defaults to null and is passed through; as in the id overload, no
                // row yields null and only the first row is mapped.
                DataTable dt = new FormManagerDAL().SelectForm(fieldtype, coTemplateID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new FormInfo(dt.Rows[0]);
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 根据id删除
        /// </summary>
        public string RemoveForm(int formId)
        {
            try
            {
                // The DAL returns -1 when the form does not exist and any other value is treated
                // as success; the caller gets a user-facing message string, either deletion
                // succeeded or form not found, not a code.
                int result = new FormManagerDAL().DeleteForm(formId);
                return result != -1 ? "删除成功！" : "表单不存在！";
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 获取表单使用情况
        /// </summary>
        public DataTable GetFormUseInfo(int formId)
        {
            DataTable dt = null;
            try
            {
                // The DAL table is returned as is, with no mapping.
                dt = new FormManagerDAL().SelectFormUseInfo(formId);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }



        /// <summary>
        /// 获取表单的字段信息
        /// </summary>
        /// <param name="formId">表单ID</param>
        /// <param name="isDetail">是否需要过滤从表的字段 0 需要 ，1 不需要</param>
        /// <returns>表单字段<see cref="ZalvoLio.Model.FormField"/></returns>
        public List<FormField> GetFormFields(int formId, int isDetail)
        {

            try
            {
                // Each row becomes one FormField in DAL order; an empty table gives an empty list.
                DataTable dt = new FormManagerDAL().SelectFormFields(formId, isDetail);
                List<FormField> fieldList = new List<FormField>();
                foreach (DataRow dr in dt.Rows)
                {
                    fieldList.Add(new FormField(dr));
                }
                return fieldList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 获取表单的Html格式
        /// </summary>
        /// <param name="FormID">表单ID</param>
        /// <param name="Flag">获取格式类型0 设计Html 1显示Html</param>
        /// <returns>表单的Html格式</returns>
        public string GetFormTemplate(int FormID, int Flag, bool isDesign)
        {
            try
            {
                // isDesign is passed alongside Flag; how the two combine is decided by the DAL.
                return new FormManagerDAL().SelectFormTemplate(FormID, Flag, isDesign);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 获取设计的表单模板元素信息
        /// </summary>
        /// <param name="formId"></param>
        /// <returns>表单模板元素信息</returns>
        public DataTable FormTemplateDesignFieldInfo(int formId)
        {
            try
            {
                // Returns the DAL's table of design elements unchanged.
                return new FormManagerDAL().SelectFormTemplateDesignFields(formId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }



        }

        /// <summary>
        /// 保存表单模板的Html
        /// </summary>
        /// <param name="FormID">表单ID</param>
        /// <param name="Flag">Html类型  0(表单设计的Html) 1(表单显示的Html)</param>
        /// <param name="DesignHtml">表单设计Html代码</param>
        /// <param name="showHtml">表单显示Html代码</param>
        /// <returns>-5003编辑表单名称相同，-5004表单名称相同 </returns>
        public int SaveFormTemplateHtml(int FormID, int Flag, string DesignHtml, string showHtml)
        {
            try
            {
                // Any negative result becomes a BusinessException carrying that code as its third
                // argument, so callers can tell, say, -5003 from -5004; zero or a positive value
                // is returned.
                int result = new FormManagerDAL().SaveFormTemplateHtml(FormID, Flag, DesignHtml, showHtml);
                if (result < 0)
                {
                    throw new BusinessException("保存表单模板错误", null, result);
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }


        /// <summary>
        /// 保存表单
        /// </summary>
        /// <param name="form">表单信息<see cref="ZalvoLio.Model.FormInfo"/></param>
        /// <param name="masterFields">主表单元素列表</param>
        /// <param name="subFields">从表单元素列表</param>
        /// <returns>表单ID</returns>
        public int SaveForm(FormInfo form, List<FormField> masterFields, List<FormField> subFields = null)
        {
            try
            {
                // Flags become 1 only when the matching list is non-null and non-empty. Master
                // fields are added before sub fields, so with 3 master and 2 sub fields the DAL
                // gets one list of 5 with the master fields first, existsMaster 1 and existsDetail
                // 1.
                int existsMaster = 0;
                int existsDetail = 0;
                List<FormField> fieldList = new List<FormField>();
                if (masterFields != null && masterFields.Count > 0)
                {
                    fieldList.AddRange(masterFields);
                    existsMaster = 1;
                }
                if (subFields != null && subFields.Count > 0)
                {
                    fieldList.AddRange(subFields);
                    existsDetail = 1;

                }
                // The DAL takes the detail flag before the master flag.
                int formId = new FormManagerDAL().SaveForm(form, existsDetail, existsMaster, fieldList);
                // -1 from the DAL means the form name is already taken and is raised as a
                // BusinessException with code -1; any other value is returned as the form id.
                if (formId == -1)
                {
                    throw new BusinessException("表单名称已经存在。", null, -1);
                }

                return formId;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 根据主键ID获取配置表单信息
        /// </summary>
        /// <param name="relationid">主键</param>
        /// <returns>配置表单信息</returns>
        public CoFormInfo GetCoFormInfo(int relationid)
        {
            try
            {
                // A missing row is turned into a BusinessException with the COFORM_NOTFIND message
                // instead of a null result.
                DataRow coform = new FormManagerDAL().SelectCoFormInfo(relationid);
                if (coform == null)
                {
                    throw new BusinessException(UILang.Form.COFORM_NOTFIND);
                }
                return new CoFormInfo(coform);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ApplicationException(ex.Message);
            }
        }
    }
}
