/*
 * Fetches task templates for the current user. The first call returns the default template for an
 * object type, a task type and an optional report scheme. The second returns the extension-field
 * table for new and edit pages. Both go straight to MyTaskTemplateDAL, and only the
 * default-template lookup adds error handling.
 */
using System;
using System.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 任务版式：按任务类型(Flag)和报告方案(SubType)取默认版式及其扩展字段
    /// </summary>
    public class MyTaskTemplateManager : ZalvoLio.PubBusiness.Template.CRMSystemTemplateManager
    {
        private MyTaskTemplateDAL DAL;

        public MyTaskTemplateManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new MyTaskTemplateDAL();
        }

        /// <summary>
        /// 获取任务类型的默认版式；有报告方案(SubType)时优先取该方案的版式
        /// </summary>
        public CRMSystemTemplateInfo GetDefaultTemplate(CrmBizObjectType CobjectType, TaskType type, string SubType = null)
        {
            try
            {
                DataRow dr = DAL.SelectDefaultTemplate(CobjectType, type, SubType);
                if (dr == null)
                {
                    // A missing template is reported as a business error, not returned as null,
                    // and the CrmCustomException catch passes it through unchanged.
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_NOTFIND);
                }
                return new CRMSystemTemplateInfo(dr);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                // Any other failure is logged with the full exception text and rethrown as a
                // ProgramException that keeps only the message, with code -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 新增/编辑页面的扩展字段
        /// </summary>
        public DataTable GetMyTaskFiledsToNewOrEdit(TaskType type, int templateID)
        {
            // No null or error handling here, so whatever the DAL returns or throws reaches the
            // caller as is.
            return DAL.SelectExtendFiledsToNewOrEdit(type, templateID);
        }
    }
}
