/*
 * Manages schedule templates on top of CRMSystemTemplateManager, handing the current user to the
 * base and keeping its own ScheduleTemplateDAL for schedule-specific tables. Lookups turn a single
 * DataRow or a DataTable from the DAL into model objects and return null when no row is found.
 * SetTemplateSetting first creates or edits the template through a separate base-class manager and
 * only then writes the extra settings, so a new template's ID is known before its settings are
 * stored. The other methods rethrow CrmCustomException unchanged and log any other exception
 * before wrapping its message in a ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Business.MyTask
{
    public class ScheduleTemplateManager : ZalvoLio.PubBusiness.Template.CRMSystemTemplateManager
    {
        /// <summary>
        /// Created once in the constructor and shared by every method of this manager instance.
        /// </summary>
        private ScheduleTemplateDAL DAL;
        public ScheduleTemplateManager(ZalvoLio.Model.LoginUserInfo user)
            : base(user)
        {
            DAL = new ScheduleTemplateDAL();
        }

        /// <summary>
        /// 获取明细模板通过模板名
        /// </summary>
        /// <param name="SubType">子类型</param>
        /// <returns>明细模板信息</returns>
        public ZalvoLio.Model.CRMSystemTemplateInfo GetTemplate(string SubType)
        {
            try
            {
                // The object type is fixed to Schedule, so only schedule templates with this
                // SubType are found; a missing row yields null rather than an exception.
                var dr = DAL.SelectTemplate(ZalvoLio.Model.CrmBizObjectType.Schedule, SubType);
                return dr == null ? null : new ZalvoLio.Model.CRMSystemTemplateInfo(dr);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="templateid">模板id</param>
        public override void RemoveTemplate(int templateid)
        {
            try
            {
                // Only a return of 0 from this DAL call lets the base removal run; any other value
                // refuses removal with a BusinessException carrying the TEMPLATE_ISUSE message.
                if (DAL.DeleteTemplateCoResource(templateid) == 0)
                {
                    base.RemoveTemplate(templateid);
                }
                else
                {
                    throw new ZalvoLio.Common.Exception.BusinessException(ZalvoLio.Common.Resources.UILang.CrmCommon.TEMPLATE_ISUSE, null, -1);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Both ID strings must be non-blank, otherwise a BusinessException is thrown before
        /// anything is written; there is no try/catch here, so exceptions from the template manager
        /// or the DAL reach the caller as thrown.
        /// </summary>
        public void SetTemplateSetting(int? templateId, string templateName, string templeateDescription, string subType, int UseFormID, string strID, string strIsShowAdd)
        {
            if (string.IsNullOrWhiteSpace(strID) || string.IsNullOrWhiteSpace(strIsShowAdd))
            {
                throw new BusinessException("对象类型明细数据不正确。", null, -1);
            }

            ZalvoLio.Model.CRMSystemTemplateInfo templateInfo = new ZalvoLio.Model.CRMSystemTemplateInfo();
            // A null or 0 templateId takes the add branch, e.g. null or 0 goes to CreateTemplate
            // while 12 edits template 12; both branches set the same fixed values: not default,
            // form and flow disabled, Flag and FlowID 0, object type Schedule.
            if (templateId.HasValue && templateId.Value != 0)
            {  //修改
                templateInfo.TempletID = templateId.Value;
                templateInfo.isDefault = false;
                templateInfo.Name = templateName;
                templateInfo.SubType = subType;
                templateInfo.EnabledForm = false;
                templateInfo.CoObjectType = ZalvoLio.Model.CrmBizObjectType.Schedule;
                templateInfo.EnabledFlow = false;
                templateInfo.Flag = 0;
                templateInfo.FlowID = 0;
                templateInfo.UseFormID = UseFormID;
                templateInfo.Description = templeateDescription;

                ZalvoLio.PubBusiness.Template.CRMSystemTemplateManager templateManager = new ZalvoLio.PubBusiness.Template.CRMSystemTemplateManager(this.CurrentUserInfo);
                templateManager.EditTemplate(templateInfo);
            }
            else
            {  //添加
                templateInfo.isDefault = false;
                templateInfo.Name = templateName;
                templateInfo.SubType = subType;
                templateInfo.EnabledForm = false;
                templateInfo.CoObjectType = ZalvoLio.Model.CrmBizObjectType.Schedule;
                templateInfo.EnabledFlow = false;
                templateInfo.Flag = 0;
                templateInfo.FlowID = 0;
                templateInfo.UseFormID = UseFormID;
                templateInfo.Description = templeateDescription;

                ZalvoLio.PubBusiness.Template.CRMSystemTemplateManager templateManager = new ZalvoLio.PubBusiness.Template.CRMSystemTemplateManager(this.CurrentUserInfo);
                // CreateTemplate returns the new ID, which replaces the null or 0 input so the
                // settings below attach to the created template; -1 is passed as its second
                // argument.
                templateId = templateManager.CreateTemplate(templateInfo, -1);
            }

            // Runs after either branch with the existing or newly created ID, so the settings
            // write always follows the template write.
            DAL.SetTemplateSetting(templateId, templateName, strID, strIsShowAdd);
        }

        /// <summary>
        /// 取出所有日程样式
        /// </summary>
        /// <returns></returns>
        public ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleStyleInfo> GetAllScheduleStyle()
        {
            try
            {
                var ds = DAL.SelectAllScheduleStyle();
                // TotalCount is the row count of the whole table, since every row is mapped below;
                // an empty table gives 0 and an empty list.
                ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleStyleInfo> SList = new ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleStyleInfo>() { TotalCount = ds.Rows.Count, List = new List<ZalvoLio.Model.ScheduleStyleInfo>() };
                foreach (var item in ds.Rows)
                {
                    SList.List.Add(new ZalvoLio.Model.ScheduleStyleInfo(item as System.Data.DataRow));
                }
                return SList;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据TemplateID取出相应的日程类型
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public ZalvoLio.Model.ScheduleStyleInfo GetScheduleStyleByTemplateId(int templateId)
        {
            try
            {
                var dr = DAL.SelectScheduleStyleByTemplateId(templateId);
                // No matching row returns null to the caller instead of throwing.
                if (dr == null)
                {
                    return null;
                }
                return new ZalvoLio.Model.ScheduleStyleInfo(dr);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
