/*
 * Business layer for object layout templates. It lists, fetches, creates, edits and deletes
 * template records by passing calls to CRMSystemTemplateManagerDAL and turning each returned
 * DataRow into a CRMSystemTemplateInfo. Every public method uses one error pattern: a
 * CrmCustomException is rethrown as it is, and any other exception is written to the inherited
 * Logger with the unknown-error text, then replaced by a ProgramException that carries the
 * original message. Lookups that find no row throw a BusinessException, and create and edit learn
 * of a name clash through an out code from the data layer. All methods except the list method are
 * virtual, so a subclass can change them.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.Template
{
    ///<summary>
    /// 布局管理业务逻辑层(各种对象模板布局)
    ///</summary>
    public class CRMSystemTemplateManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and used by every method. It is private, so a subclass
        /// that needs other data access must hold its own instance.
        /// </summary>
        private CRMSystemTemplateManagerDAL DAL;
        
        public CRMSystemTemplateManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            DAL = new CRMSystemTemplateManagerDAL();
        }

        /// <summary>
        /// 获取布局管理列表
        /// </summary>
        public ListAndTotalCount<CRMSystemTemplateInfo> GetTemplateList(CrmBizObjectType CoobjectType, string SubType = null)
        {
            try
            {
                ListAndTotalCount<CRMSystemTemplateInfo> CRMSystemTemplatelist = new ListAndTotalCount<CRMSystemTemplateInfo>();
                // Each row the data layer returns becomes one item, and no paging happens here. An
                // empty table gives an empty list with TotalCount 0.
                foreach ( System.Data.DataRow dr in DAL.SelectTemplateList(CoobjectType, SubType).Rows )
                {
                    CRMSystemTemplatelist.List.Add(new CRMSystemTemplateInfo(dr));
                }
                // TotalCount is the number of rows loaded, not a wider total; for example, 7 rows
                // give TotalCount 7.
                CRMSystemTemplatelist.TotalCount = CRMSystemTemplatelist.List.Count;
                return CRMSystemTemplatelist;
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


    
        /// <summary>
        /// 获取单个对象布局
        /// </summary>
        public virtual CRMSystemTemplateInfo GetTemplate(int templateId)
        {
            try
            {
                System.Data.DataRow dr = DAL.SelectTemplate(templateId);
                // An unknown id raises TEMPLATE_NOTFIND instead of returning null, so a caller of
                // this method never receives a null template.
                if ( dr == null )
                {
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_NOTFIND);
                }
                return new CRMSystemTemplateInfo(dr);
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取默认布局
        /// </summary>
        public virtual CRMSystemTemplateInfo GetDefaultTemplate(CrmBizObjectType CobjectType, string SubType = "")
        {
            try
            {
                // SubType defaults to an empty string here but to null in GetTemplateList, and the
                // data layer receives whichever is passed. A missing default throws below, whereas
                // the ContractTemplateManager override returns null.
                System.Data.DataRow dr = DAL.SelectDefaultTemplate(CobjectType, SubType);
                if ( dr == null )
                {
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_NOTFIND);
                }
                return new CRMSystemTemplateInfo(dr);
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="templateid">模板编号</param>
        public virtual void RemoveTemplate(int templateid)
        {
            try
            {
                // No existence or usage check happens here. ContractTemplateManager adds an in-use
                // check before it calls this method.
                DAL.DeleteTemplate(templateid);
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 创建新的模板
        /// </summary>
        /// <param name="template">需要创建的模板</param>
        /// <param name="copyTemplateID">需要复制的源模板</param>
        /// <returns>新模板的编号</returns>
        public virtual int CreateTemplate(CRMSystemTemplateInfo template, int copyTemplateID = -1)
        {
            try
            {
                // A null, empty or whitespace-only name is rejected before any database call.
                if ( string.IsNullOrWhiteSpace(template.Name) )
                {
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_NAME_CONNOTEMPTY);
                }
                int code;
                // res is the value from the data layer and is returned as the new template's id.
                // code is a status from the same call.
                int res = DAL.InsertTemplate(template, out code);
                // Status 1 means the name is already taken. For example, code 1 raises
                // TEMPLATE_ISEXIST and res is thrown away.
                if ( code == 1 )
                {
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_ISEXIST);
                }
                return res;
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 编辑模板
        /// </summary>
        /// <param name="template">需要编辑的模板</param>
        public virtual void EditTemplate(CRMSystemTemplateInfo template)
        {
            try
            {
                if ( string.IsNullOrWhiteSpace(template.Name) )
                {
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_NAME_CONNOTEMPTY);
                }
                int code;
                // Uses the same status convention as CreateTemplate, but the check runs only after
                // the update call has returned.
                DAL.UpdateTemplate(template, out code);
                if ( code == 1 )
                {
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_ISEXIST);
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
