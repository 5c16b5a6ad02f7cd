/*
 * Manages salary bill templates on top of CRMSystemTemplateManager, passing renames, deletions and
 * listings to a SalaryBillTemplateDAL. CreateTemplate extends the base creation. After the base
 * returns the new ID, it stores that ID on the template and registers a form for it. It then
 * copies the default salary bill template's field settings into the new template and form and
 * writes an audit log entry. Custom exceptions pass through; others are logged and rewrapped as
 * ProgramException.
 */
using System;
using System.Collections.Generic;

using ZalvoLio.Model;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;

using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;
using System.Data;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 工资单模板管理
    /// </summary>
    public class SalaryBillTemplateManager : CRMSystemTemplateManager
    {
        #region 构造函数

        /// <summary>
        /// Salary-bill data access, created once in the constructor and used by every method here.
        /// </summary>
        private SalaryBillTemplateDAL DAL;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SalaryBillTemplateManager(ZalvoLio.Model.LoginUserInfo user)
            : base(user)
        {
            this.DAL = new SalaryBillTemplateDAL();
        }
        #endregion

        #region 工资单模板
        /// <summary>
        /// 修改工资单模板
        /// </summary>
        /// <param name="template"></param>
        public void UpdateSalaryBillTemplate(CRMSystemTemplateInfo template)
        {
            try
            {
                DAL.UpdateSalaryBillTemplate(template);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除工资单模板
        /// </summary>
        /// <param name="templateId"></param>
        public void RemoveSalaryBillTemplate(int templateId)
        {
            try
            {
                // The DAL removes the template, its custom HTML and its field settings in one
                // batch; unlike creation, no log entry is written here.
                DAL.RemoveSalaryBillTemplate(templateId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 创建工资单模板
        /// </summary>
        /// <param name="template">我们要创建的新模板对象</param>
        /// <param name="copyTemplateID">要复制的模板ID</param>
        /// <returns>新创建的模板id</returns>
        public override int CreateTemplate(ZalvoLio.Model.CRMSystemTemplateInfo template, int copyTemplateID = -1)
        {
            try
            {
                //基类得到新建模板的ID
                int newTemplateId = base.CreateTemplate(template, copyTemplateID);
                // The ID must be set on the template before InsertTemplateFormRecord runs, because
                // that method reads TempletID from it; as a result, the caller's object also ends
                // up holding the new ID.
                template.TempletID = newTemplateId;
                //插入表单记录
                int newFormId = DAL.InsertTemplateFormRecord(template);
                //插入字段记录【CRM_ConstDefineCusSetting】
                int defaultTemplateId = GetDefaultTemplate(CrmBizObjectType.SalaryBill).TempletID;
                // Fields are copied from the default salary bill template, not from
                // copyTemplateID, which is used only in the base call.
                DAL.InsertTemplateFields(newTemplateId, newFormId, defaultTemplateId);
                //记录新建工资单模板日志
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.CreateSystemTemplateSalaryBill, CrmBizObjectType.SalaryBill, "模版ID：" + newTemplateId + "模版名称：" + template.Name);
                // The log entry is written only after all inserts succeed, and the returned ID is
                // the one the base class produced.
                return newTemplateId;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工资单模板
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public ListAndTotalCount<CRMSystemTemplateInfo> GetTemplateList(string keyword)
        {
            try
            {
                ListAndTotalCount<CRMSystemTemplateInfo> result = new ListAndTotalCount<CRMSystemTemplateInfo>();

                DataTable dt = DAL.SelectTemplateList(keyword);

                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes a CRMSystemTemplateInfo through its DataRow constructor,
                    // which reads the columns returned by SELECT *.
                    result.List.Add(new CRMSystemTemplateInfo(dr));
                }

                // The total is counted here from the fetched rows, so TotalCount always equals
                // List.Count and no paging applies.
                result.TotalCount = result.List.Count;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
