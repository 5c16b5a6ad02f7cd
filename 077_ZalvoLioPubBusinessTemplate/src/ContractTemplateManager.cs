/*
 * Specialises the template manager for layouts served by ContractTemplateDAL, which it holds next
 * to the base class's private data layer. Its default-template lookup returns null instead of
 * throwing. Removal is refused unless the contract data layer returns zero. SetTemplateSetting
 * first creates or edits the template header through a fresh base manager. It then resolves the
 * default template and hands all setting strings, with the resulting ids, to the contract data
 * layer in one call. Error handling follows the base pattern of rethrowing CrmCustomException and
 * wrapping everything else.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Template
{
    public class ContractTemplateManager : CRMSystemTemplateManager
    {
        /// <summary>
        /// Separate from the base class's private DAL. Only the members written here use it, while
        /// inherited calls such as EditTemplate still go through the base data layer.
        /// </summary>
        private ContractTemplateDAL dal;

        public ContractTemplateManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            dal = new ContractTemplateDAL();
        }

        public override CRMSystemTemplateInfo GetDefaultTemplate(CrmBizObjectType CobjectType, string SubType = "")
        {
            try
            {
                DataRow dr = dal.SelectDefaultTemplate(CobjectType, SubType);
                // Returns null where the base throws TEMPLATE_NOTFIND. SetTemplateSetting relies
                // on this to detect that no default exists.
                if ( dr == null )
                    return null;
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
        public override void RemoveTemplate(int templateid)
        {
            try
            {
                // A result of zero lets the base delete run. Any other result, for example 3,
                // raises TEMPLATE_ISUSE, and the base delete is not called.
                if ( dal.DeleteTemplateCoResource(templateid) == 0 )
                {
                    base.RemoveTemplate(templateid);
                }
                else
                {
                    throw new BusinessException(UILang.CrmCommon.TEMPLATE_ISUSE, null, -1);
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

        /// <summary>
        /// 设置布局相关明细、主次布局
        /// </summary>
        public void SetTemplateSetting(CrmBizObjectType type, string strID, string strIsShowAdd, string strIsSecrecy, string strIsShow,
                                     string subStrID, string strSubIsShowInAdd, string strSubIsSecrecy, string strSubIsShow, string order,
                                     string strDetailId, string strDetailIsShowInAdd, string strDetailIsSecrecy, int? mainID,
                                     string CoTypeID, string Name, bool IsDefault, bool UseForm
                )
        {
            try
            {
                // Only the four main-field strings are required; the sub, detail and order strings
                // may be blank.
                if (String.IsNullOrWhiteSpace(strID) || String.IsNullOrWhiteSpace(strIsShowAdd) ||
                    String.IsNullOrWhiteSpace(strIsSecrecy) || String.IsNullOrWhiteSpace(strIsShow))
                {
                    throw new BusinessException("对象类型明细数据不正确。");
                }

                CRMSystemTemplateInfo tmp = new CRMSystemTemplateInfo();
                // A null or zero mainID means a new template; any other value edits that template
                // in place.
                if (mainID != null && mainID != 0)
                {
                    tmp.TempletID = mainID.Value;
                    tmp.isDefault = IsDefault;
                    tmp.Name = Name;
                    tmp.SubType = CoTypeID;
                    tmp.EnabledForm = UseForm;
                    tmp.CoObjectType = type;
                    // A plain base manager is used, so the header change goes through the base
                    // data layer and its name checks. A blank or duplicate Name throws before any
                    // settings are saved.
                    CRMSystemTemplateManager ct = new CRMSystemTemplateManager(this.CurrentUserInfo);
                    ct.EditTemplate(tmp);
                }
                else
                {
                    tmp.isDefault = IsDefault;
                    tmp.Name = Name;
                    tmp.SubType = CoTypeID;
                    tmp.EnabledForm = UseForm;
                    tmp.CoObjectType = type;
                    // New templates start with flow disabled, Flag 0 and FlowID 0. The edit branch
                    // leaves these fields unset on tmp.
                    tmp.EnabledFlow = false;
                    tmp.Flag = 0;
                    tmp.FlowID = 0;
                    CRMSystemTemplateManager ct = new CRMSystemTemplateManager(this.CurrentUserInfo);
                    // mainID now holds the new id, so mainID has a value in both branches below.
                    mainID = ct.CreateTemplate(tmp);
                }
                // With no default template for this type, the override returns null; the template
                // then stands as its own default, so nothing is copied into it.
                CRMSystemTemplateInfo dt = GetDefaultTemplate(type, null);
                int defaultID = dt == null ? mainID.Value : dt.TempletID;
                // A blank CoTypeID, or the text "null" in any case such as "NULL", looks up the
                // default with no subtype.
                CRMSystemTemplateInfo dtc = GetDefaultTemplate(type, string.IsNullOrWhiteSpace(CoTypeID) || CoTypeID.ToLower() == "null" ? null : CoTypeID);
                // True when no general default exists, or when the default found for this subtype
                // is the general default with no subtype of its own.
                bool isSystemDefault = dt == null || (string.IsNullOrWhiteSpace(dtc.SubType) && dtc.isDefault);
                // The template id, the resolved default id and the isSystemDefault flag go to the
                // data layer in one call, together with every setting string unchanged.
                dal.SetTemplateSetting(type, mainID, strID, strIsShowAdd, strIsSecrecy, strIsShow, subStrID, strSubIsShowInAdd, strSubIsSecrecy, strSubIsShow, order, strDetailId, strDetailIsShowInAdd, strDetailIsSecrecy, CoTypeID, Name, IsDefault, UseForm, defaultID, isSystemDefault);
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
        /// 更新明细排序
        /// </summary>
        public void UpdateDetialSort(CrmBizObjectType type, List<int> lst, int? CoTypeID)
        {
            try
            {
                // Passed straight through. Failures other than CrmCustomException are logged under
                // the data-access text, not the unknown-error text used by the other methods.
                dal.UpdateDetialSort(type, lst, CoTypeID);
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

    }
}
