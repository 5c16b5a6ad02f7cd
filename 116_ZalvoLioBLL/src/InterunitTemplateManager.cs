/*
 * Serves customer-template reads and writes by turning DAL rows and tables into model objects and
 * checking template names before any write. The constructor creates one
 * InterunitTemplateManageDAL, and every method shares it. Read methods wrap each DataRow in
 * CustomerTemplateInfo or ConstDefineCustomSettingInfo, or map two columns into a dictionary.
 * Write methods validate the name and ask the DAL whether it is already used, then update or
 * insert. Every public method except the constructor and ModifyFieldValidateSetting passes
 * CrmCustomException through unchanged. Those methods log any other exception with the
 * UNKNOWN_ERROR text and then throw a ProgramException that keeps only the original message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.Common.Resources;



namespace ZalvoLio.BLL
{
    /// <summary>
    /// 各单位模板信息管理
    /// </summary>
    public class InterunitTemplateManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and reused by every method, so a manager holds no
        /// per-call state beyond this reference.
        /// </summary>
        private InterunitTemplateManageDAL DAL;

        /// <summary>
        /// 构造函数
        /// </summary>
        public InterunitTemplateManager()
        {
            DAL = new InterunitTemplateManageDAL();
        }


        /// <summary>
        /// 获取模板列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<CustomerTemplateInfo> GetTemplateList()
        {
            try
            {
                ListAndTotalCount<CustomerTemplateInfo> temp = new ListAndTotalCount<CustomerTemplateInfo>();
                DataTable dt = DAL.SelectTemplateList();
                foreach (DataRow dr in dt.Rows)
                {
                    temp.List.Add(new CustomerTemplateInfo(dr));
                }
                // There is no paging here, so TotalCount is just the number of rows the DAL
                // returned and equals List.Count.
                temp.TotalCount = temp.List.Count;
                return temp;
            }
            catch (CrmCustomException)
            {
                // Exceptions that are already CrmCustomException are rethrown with their stack
                // intact; the general catch below handles only the rest.
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                // Only the message is carried into ProgramException; the full exception, including
                // its stack trace, survives only in the log entry written above.
                throw new ProgramException(excep.Message);
            }

        }

        /// <summary>
        /// 根据ID获取模板详细信息
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public CustomerTemplateInfo GetTemplate(int templateId)
        {
            try
            {
                DataRow dr = DAL.SelectTemplate(templateId);
                // A missing template is reported as a business error instead of returning null, so
                // a normal return is never null.
                if (dr == null)
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMERTEMPLATE_NOTFIND);
                }
                return new CustomerTemplateInfo(dr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 获取指定模板所有的客户验证属性
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetValidateRequirementFields(int templateId)
        {
            try
            {
                List<ConstDefineCustomSettingInfo> cdsInfos = new List<ConstDefineCustomSettingInfo>();
                DataTable dt = DAL.SelectValidateRequirementFields(templateId);
                foreach (DataRow drv in dt.Rows)
                {
                    cdsInfos.Add(new ConstDefineCustomSettingInfo(drv));
                }
                return cdsInfos;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 获取批量添加用的客户属性列表
        /// </summary>
        /// <returns>属性名称对V_TagObjectValue；属性标签V_TagObjectName</returns>
        public Dictionary<string, string> GetBtchAddFields(int templateid)
        {
            try
            {
                Dictionary<string, string> cdsInfos = new Dictionary<string, string>();
                DataTable dt = DAL.SelectBtchAddFields(templateid);
                foreach (DataRow drv in dt.Rows)
                {
                    // Keys come from the TagObjectName column and values from TagObjectValue.
                    // Dictionary.Add throws on a repeated TagObjectName, and the general catch
                    // turns that into a ProgramException, so the DAL rows must carry distinct
                    // names.
                    cdsInfos.Add(drv["TagObjectName"].ToString(), drv["TagObjectValue"].ToString());
                }
                return cdsInfos;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="templateid"></param>
        public void RemoveTemplate(int templateid)
        {
            try
            {
                // Template ID 1 is never deleted: the call returns normally and the DAL is not
                // touched.
                if (templateid != 1)
                {
                    DAL.DeleteTemplate(templateid);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 编辑模板，包括编辑模板名称和模板下属性的验证显示设置
        /// </summary>
        /// <param name="template"></param>
        /// <param name="fields"></param>
        public void EditTemplate(CustomerTemplateInfo template, List<ConstDefineCustomSettingInfo> fields)
        {
            try
            {
                // Both checks run before any write, so an empty, whitespace-only or already-used
                // name leaves the stored template and its field settings unchanged. The existence
                // check receives the template's own ID here, whereas CreateTemplate passes null.
                if (string.IsNullOrWhiteSpace(template.Name))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMERTEMPLATE_NAME_CONNOTEMPTY);
                }
                else if (DAL.IsExist(template.Name, template.TempletID))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMERTEMPLATE_ISEXIST);
                }
                // The template row is updated first. Then TemplateFieldManager saves the field
                // settings for the Customer object type under the same template ID. If the second
                // step throws, the first has already been executed.
                DAL.UpdateTemplate(template, fields);
                TemplateFieldManager bll = new TemplateFieldManager();
                bll.SaveFieldSetting(CrmBizObjectType.Customer, template.TempletID, fields);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }


        /// <summary>
        /// 修改客户模板字段验证
        /// </summary>
        /// <param name="template"></param>
        /// <param name="nameValidateIsByFirstEnLetter"></param>

        public void ModifyFieldValidateSetting(CustomerTemplateInfo template, bool nameValidateIsByFirstEnLetter)
        {
            // There is no try/catch here, so any DAL exception reaches the caller unwrapped and
            // unlogged.
            DAL.UpdateFieldValidateSetting(template, nameValidateIsByFirstEnLetter);
        }

        /// <summary>
        /// 创建模板
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns>返回新建的模板ID</returns>
        public int CreateTemplate( string templateName)
        {
            try
            {
                // The name rules are the same as in EditTemplate; since no template exists yet,
                // the existence check gets null in place of an ID.
                if (string.IsNullOrWhiteSpace(templateName))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMERTEMPLATE_NAME_CONNOTEMPTY);
                }
                else if (DAL.IsExist(templateName,null))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMERTEMPLATE_ISEXIST);
                }
                return DAL.InsertTemplate(templateName);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

    }
}
