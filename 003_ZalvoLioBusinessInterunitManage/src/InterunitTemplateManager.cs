/*
 * Manages templates whose object type is System, building on CRMSystemTemplateManager. It covers
 * lookups by id or by style code, the required-validation and batch-add field lists, create or
 * copy, edit, remove, and which interunit styles use a template. Rows and tables come from
 * InterunitTemplateManageDAL and are wrapped in model objects or passed straight through. Changes
 * run the base-class operation first, then the DAL co-resource step, then write an audit entry
 * through LogInfoManager.Singleton. Most methods let CrmCustomException through and log everything
 * else before rethrowing it as ProgramException; ModifyFieldValidateSetting has no such wrapper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.InterunitManage
{
    ///<summary>商业往来的模板管理器</summary>
    public class InterunitTemplateManager : CRMSystemTemplateManager
    {
        /// <summary>
        /// Created once in the constructor and shared by every method of this manager.
        /// </summary>
        private InterunitTemplateManageDAL TheDAL;

        ///<summary>构造函数</summary>
        public InterunitTemplateManager(LoginUserInfo user)
            : base(user)
        {
            this.TheDAL = new InterunitTemplateManageDAL();
        }

        ///<summary>根据模板ID得到模板详细信息</summary>
        public override CRMSystemTemplateInfo GetTemplate(int templateId)
        {
            #region 核心代码
            try
            {
                DataRow rowTemplate = TheDAL.SelectTemplate(templateId);
                // A missing id is treated as an error here, while the string overload returns null
                // for the same situation.
                if (rowTemplate == null)
                {
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_NOTFIND);
                }

                CRMSystemTemplateInfo template = new CRMSystemTemplateInfo(rowTemplate);

                return template;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        ///<summary>根据模板编码得到模板详细信息</summary>
        public CRMSystemTemplateInfo GetTemplate(string interunitStyle)
        {
            #region 核心代码
            try
            {
                DataRow rowTemplate = TheDAL.SelectTemplate(interunitStyle);
                // Absence by style code is a normal result, so callers get null instead of an
                // exception.
                if (rowTemplate == null)
                {
                    return null;
                }

                CRMSystemTemplateInfo template = new CRMSystemTemplateInfo(rowTemplate);

                return template;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        ///<summary>得到模板需要验证的字段</summary>
        public List<ConstDefineCustomSettingInfo> GetValidateRequirementFields(int templateId)
        {
            #region 核心代码
            try
            {
                List<ConstDefineCustomSettingInfo> validateFields = new List<ConstDefineCustomSettingInfo>();

                DataTable dtRequirementFields = TheDAL.SelectValidateRequirementFields(templateId);
                // Each row becomes one ConstDefineCustomSettingInfo in row order; when no rows
                // come back, an empty list is returned.
                foreach (DataRow dr in dtRequirementFields.Rows)
                {
                    validateFields.Add(new ConstDefineCustomSettingInfo(dr));
                }

                return validateFields;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        ///<summary>获取批量添加的字段</summary>
        public Dictionary<string, string> GetBtchAddFields(int templateid)
        {
            #region 核心代码
            try
            {
                Dictionary<string, string> dicBtchAddFields = new Dictionary<string, string>();

                DataTable dtBtchAddFields = TheDAL.SelectBtchAddFields(templateid);
                foreach (DataRow dr in dtBtchAddFields.Rows)
                {
                    // Dictionary.Add throws on a duplicate TagObjectName, and that error surfaces
                    // as ProgramException through the general catch; for example, rows (A,1) and
                    // (B,2) give {A:1, B:2}.
                    dicBtchAddFields.Add(dr["TagObjectName"].ToString(), dr["TagObjectValue"].ToString());
                }

                return dicBtchAddFields;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        ///<summary>删除模板</summary>
        public override void RemoveTemplate(int templateid)
        {
            #region 核心代码
            try
            {
                // Template id 1 is never removed: the call returns without error, without deleting
                // co-resources and without writing a log entry.
                if (templateid != 1)
                {
                    // The base removal runs first; if it throws, the co-resource delete and the
                    // log entry are skipped.
                    base.RemoveTemplate(templateid);

                    //删除模板下的关联协作物
                    TheDAL.DeleteTemplateCoResource(templateid);
                    // The log text embeds the id, so templateid 7 gives "模版ID：7".
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Remove, CrmBizObjectType.System, "模版ID：" + templateid);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        ///<summary>修改模板</summary>
        public void EditTemplate(CRMSystemTemplateInfo template, List<ConstDefineCustomSettingInfo> fields)
        {
            #region 核心代码
            try
            {
                // The base edit runs first; if it throws, the field settings are not saved and
                // nothing is logged.
                base.EditTemplate(template);

                TemplateFieldManager templateFieldManager = new TemplateFieldManager(CurrentUserInfo);
                // The field settings are saved under object type System and the template's own id,
                // using a new TemplateFieldManager for the same user.
                templateFieldManager.SaveFieldSetting(CrmBizObjectType.System, template.TempletID, fields);
                // The id and name are joined without a separator, so id 5 with name X logs
                // "模版ID：5模版名称：X".
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.UpDate, CrmBizObjectType.System, "模版ID：" + template.TempletID + "模版名称：" + template.Name);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        ///<summary>修改客户资料验证设置</summary>
        public void ModifyFieldValidateSetting(CRMSystemTemplateInfo template, bool nameValidateIsByFirstEnLetter)
        {
            // There is no try/catch here, so any DAL exception propagates as thrown without being
            // logged by this class.
            TheDAL.UpdateFieldValidateSetting(template, nameValidateIsByFirstEnLetter);
            LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Setting, CrmBizObjectType.System, "客户资料验证选择设置");
        }

        ///<summary>创建模板</summary>
        public override int CreateTemplate(CRMSystemTemplateInfo template, int copyTemplateID = -1)
        {
            #region 核心代码
            try
            {
                // The object type is forced to System before creation, overwriting any value the
                // caller set.
                template.CoObjectType = CrmBizObjectType.System;
                // Only the template is passed to the base; the copy source reaches the DAL alone,
                // through CreateTemplateCoResource.
                int templateID = base.CreateTemplate(template);
                // The new id and the copy source go to the DAL together; the default of -1 means
                // no source template.
                TheDAL.CreateTemplateCoResource(templateID, copyTemplateID);

                // -1 is logged as Add and any other value as Copy; for example, copyTemplateID 3
                // records a Copy entry for the new id.
                if (copyTemplateID == -1)//创建模板
                {
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Add, CrmBizObjectType.System, "模版ID：" + templateID + "模版名称：" + template.Name);
                }
                else
                {
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Copy, CrmBizObjectType.System, "模版ID：" + templateID + "模版名称：" + template.Name);
                }
                return templateID;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        ///<summary>获取模板适用的往来单位类型</summary>
        public DataTable GetInterunitStylesToUseTemplate(int templateID)
        {
            try
            {
                // The DataTable is returned as-is, and failures here are logged with the
                // DATA_ACCESS_ERROR prefix instead of UNKNOWN_ERROR.
                return TheDAL.SelectStylesToUseTemplate(templateID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        ///<summary>获取所有往来单位类型</summary>
        public DataTable GetInterunitAllStyles()
        {
            try
            {
                return TheDAL.SelectInterunitAllStyles();
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        ///<summary>模板关联往来单位类型</summary>
        public void SetSaveStyleSetting(int templateID, string check, string uncheck)
        {
            try
            {
                // The check and uncheck strings are passed to the DAL unchanged, so their format
                // is set entirely by SaveStyleSetting.
                TheDAL.SaveStyleSetting(templateID, check, uncheck);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        ///<summary>获取是否需要生成二维码</summary>
        public bool isMakeQRCode(int templateID)
        {
            try
            {
                // The flag comes straight from the DAL for this template id; any failure is logged
                // and rethrown instead of yielding false.
                return TheDAL.isMakeQrCode(templateID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
