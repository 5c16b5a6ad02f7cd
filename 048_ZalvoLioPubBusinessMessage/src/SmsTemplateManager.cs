/*
 * Keeps SMS templates in the CRM_MobileMsgTemp table and, when the configured provider is Tencent,
 * repeats each template change on Tencent Cloud SMS before the database write. The constructor
 * loads one SmsConfigInfo object, and every method reads the provider type, the
 * TengXunAppId/TengXunAppKey account and the sign id from it. Under Tencent, Add, Edit and Remove
 * call the remote template service first. They reach SmsTemplateManagerDAL only after the service
 * returns result 0, so a remote failure throws and leaves the table untouched. The list and
 * single-item readers load rows through the DAL and then copy the live review status from Tencent
 * into TenentTempState. The sign methods call Tencent directly and store nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.Configuration;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// Business-layer manager on CrmBllBase. Each method creates a new SmsTemplateManagerDAL for
    /// its own database work, so no database object is kept between calls.
    /// </summary>
    public class SmsTemplateManager : CrmBllBase
    {
        /// <summary>
        /// Provider settings loaded in the constructor and read by every method; nothing in this
        /// class writes to them.
        /// </summary>
        private SmsConfigInfo smsConfig;

        /// <summary>
        /// The login user goes to CrmBllBase, and the SMS configuration is fetched here once for
        /// the whole lifetime of the instance.
        /// </summary>
        public SmsTemplateManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            smsConfig = SystemConfigManager.Create<SmsConfigInfo>(true);
        }

        /// <summary>
        /// 新增短信模板
        /// </summary>
        /// <param name="template"></param>
        public void Add(SmsTemplateInfo template)
        {
            // Templates with no owner type are filed as SMS_OTHER. The DAL's Insert reads
            // TemplateCoObject.Value, so this default keeps that call from failing on null.
            if (!template.TemplateCoObject.HasValue)
            {
                template.TemplateCoObject = SmsTemplateCoObject.SMS_OTHER;
            }

            // SubmitTenentSms either returns true after storing the remote id on the template or
            // throws. So the row is inserted only after Tencent has accepted the template, and it
            // already carries TenentTempId.
            if (smsConfig.SMSProviderType == SMSProviderType.Tencent)
            {
                // 提交短信模板给腾讯云审核
                if (SubmitTenentSms(template))
                {
                    SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
                    dal.Insert(template);
                }
            }
            else
            {
                // Other providers keep templates only in the local table, with no remote
                // submission.
                SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
                dal.Insert(template);
            }
        }
        /// <summary>
        /// 提交腾讯云短信模板
        /// </summary>
        public bool SubmitTenentSms(SmsTemplateInfo template)
        {
            // Both account fields must be present before any remote call; a missing one throws
            // instead of returning false.
            if (string.IsNullOrEmpty(smsConfig.TengXunAppId) || string.IsNullOrEmpty(smsConfig.TengXunAppKey))
            {
                throw new Exception("腾讯云短信模板新增失败!腾讯云短信账户不能为空！");//模板的提交审核接口
            }
            // Tencent template type is 1 when IsTenentMarketSms is set and true, and 0 when it is
            // false or null.
            int smsType = template.IsTenentMarketSms.HasValue && template.IsTenentMarketSms.Value ? 1 : 0;
            ZalvoLio.Frame.SMSService.AddSMSTemplateResult ret = ZalvoLio.Frame.SMSService.TencentSMS.AddSMSTemplate(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, template.TenentTempContent, smsType);
            // Result 0 with a data object is the only success path. The returned id overwrites
            // TenentTempId on the caller's object, which Add then persists. Every other outcome
            // throws, so this method never returns false.
            if (ret.result == 0)//如果审核提交成功，保存腾讯云短信模板Id
            {
                if (ret.data != null)
                {
                    template.TenentTempId = ret.data.id;
                    return true;
                }
                else
                {
                    throw new Exception("腾讯云短信模板新增失败!");
                }
            }
            else
            {
                throw new Exception("腾讯云短信模板新增失败!");
            }
        }

        /// <summary>
        /// 修改短信模板
        /// </summary>
        /// <param name="template"></param>
        public void Edit(SmsTemplateInfo template)
        {
            // Same SMS_OTHER default as in Add; the DAL's Update chooses its SQL from this value.
            if (!template.TemplateCoObject.HasValue)
            {
                template.TemplateCoObject = SmsTemplateCoObject.SMS_OTHER;
            }

            // Tencent templates are edited by replacement: the old remote template is deleted, and
            // the new content is submitted as a fresh template whose id replaces TenentTempId.
            if (smsConfig.SMSProviderType == SMSProviderType.Tencent)
            {
                // Account check before any remote call, as in SubmitTenentSms.
                if (string.IsNullOrEmpty(smsConfig.TengXunAppId) || string.IsNullOrEmpty(smsConfig.TengXunAppKey))
                {
                    throw new Exception("腾讯云短信模板修改失败!腾讯云短信账户不能为空！");//模板的提交审核接口
                }
                int smsType = template.IsTenentMarketSms.HasValue && template.IsTenentMarketSms.Value ? 1 : 0;
                if (template.TenentTempId.HasValue)//如果可以去腾讯云修改模板内容
                {
                    // The delete runs first. If the later add fails, the old remote template is
                    // already gone while the row still holds the old TenentTempId, and the method
                    // throws.
                    ZalvoLio.Frame.SMSService.SMSTemplateResult result = ZalvoLio.Frame.SMSService.TencentSMS.DelSMSTemplate(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, new List<int>() { template.TenentTempId.Value });
                    if (result.result == 0)
                    {
                        ZalvoLio.Frame.SMSService.AddSMSTemplateResult ret = ZalvoLio.Frame.SMSService.TencentSMS.AddSMSTemplate(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, template.TenentTempContent, smsType);
                        if (ret.result == 0)//如果审核提交成功，保存腾讯云短信模板Id
                        {
                            if (ret.data != null)
                            {
                                template.TenentTempId = ret.data.id;
                                SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
                                dal.Update(template);
                            }
                            else
                            {
                                throw new Exception("腾讯云短信模板修改失败!");
                            }
                        }
                        else
                        {
                            throw new Exception("腾讯云短信模板修改失败!");
                        }
                    }
                    else
                    {
                        throw new Exception("腾讯云短信模板修改失败!");
                    }
                }
                else//如果不可以编辑
                {
                    // TemplateCoObject was defaulted above, so here a template with no Tencent id
                    // yet is submitted as a new remote template.
                    if (template.TemplateCoObject.HasValue)
                    {
                        ZalvoLio.Frame.SMSService.AddSMSTemplateResult ret = ZalvoLio.Frame.SMSService.TencentSMS.AddSMSTemplate(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, template.TenentTempContent, smsType);
                        if (ret.result == 0)//如果审核提交成功，保存腾讯云短信模板Id
                        {
                            if (ret.data != null)
                            {
                                // Storing the new id before Update is what links the row to its
                                // remote template.
                                template.TenentTempId = ret.data.id;
                                SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
                                dal.Update(template);
                            }
                            else
                            {
                                throw new Exception("腾讯云短信模板修改失败!");
                            }
                        }
                        else
                        {
                            throw new Exception("腾讯云短信模板修改失败!");
                        }
                    }
                    else
                    {
                        throw new Exception("腾讯云短信模板修改失败!");
                    }
                }
            }
            else
            {
                // Non-Tencent providers only update the row.
                SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
                dal.Update(template);
            }
        }
        /// <summary>
        /// 模块确认短信模板同步模板内容
        /// </summary>
        /// <param name="template"></param>
        public void UpdateSmsTemplateInfo(SmsTemplateInfo template)
        {
            // Writes the template to the table with no remote call, so TenentTempId and
            // TenentTempContent are saved exactly as the caller set them.
            SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
            dal.Update(template);
        }
        /// <summary>
        /// 删除短信模板(批量)
        /// </summary>
        /// <param name="lstId"></param>
        public void Remove(List<int> lstId)
        {
            // Remote templates are removed before the rows; a failed remote delete throws and
            // leaves every row in place.
            if (smsConfig.SMSProviderType == SMSProviderType.Tencent)
            {
                if (string.IsNullOrEmpty(smsConfig.TengXunAppId) || string.IsNullOrEmpty(smsConfig.TengXunAppKey))
                {
                    throw new Exception("腾讯云短信模板删除失败!腾讯云短信账户不能为空！");//模板的提交审核接口
                }
                // An empty id list is rejected under Tencent, while other providers pass it
                // straight to Delete.
                if (lstId.Count > 0)
                {
                    // Business ids are first mapped to their distinct Tencent ids, so rows without
                    // a TenentTempId add nothing to the remote request.
                    ZalvoLio.Frame.SMSService.SMSTemplateResult result = ZalvoLio.Frame.SMSService.TencentSMS.DelSMSTemplate(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, GetTencentTempIdList(lstId));
                    if (result.result == 0)
                    {
                        SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
                        dal.Delete(lstId);
                    }
                    else
                    {
                        throw new Exception("腾讯云短信模板删除失败!");
                    }
                }
                else
                {
                    throw new Exception("腾讯云短信模板删除失败!");
                }
            }
            else
            {
                SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
                dal.Delete(lstId);
            }
        }

        /// <summary>
        /// 获取短信模板(某个员工看到的所有模板)
        /// </summary>
        public List<SmsTemplateInfo> GetList(string EmployeeTypeID,SmsTemplateCoObject tempObject= SmsTemplateCoObject.SMS_OTHER)
        {
            // Templates visible to one employee type. The DAL applies EmployeeTypeID only when
            // tempObject is SMS_OTHER; any other type returns every row of that type.
            List<SmsTemplateInfo> lstTemp = new List<SmsTemplateInfo>();
            SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
            DataTable table = dal.SelectTempInfoList(EmployeeTypeID,tempObject);
            try
            {
                foreach (DataRow item in table.Rows)
                {
                    lstTemp.Add(new SmsTemplateInfo(item));
                }
                //调用腾讯云短信（根据腾讯云短信模板Id,获取模板审核状态status:0审核通过 1审核失败 2审核中。）
                if (smsConfig.SMSProviderType == SMSProviderType.Tencent)
                {
                    // With no account configured, the database rows are returned without a review
                    // status instead of failing.
                    if (string.IsNullOrEmpty(smsConfig.TengXunAppId) || string.IsNullOrEmpty(smsConfig.TengXunAppKey))
                    {
                        return lstTemp;
                    }
                    // Duplicate remote ids are sent once; e.g. rows with TenentTempId 5, 5 and 9
                    // give [5, 9].
                    List<int> idList = lstTemp.Where(s => s.TenentTempId.HasValue).Select(p => p.TenentTempId.Value).Distinct().ToList();
                    if (idList.Count > 0)
                    {
                        var ret = ZalvoLio.Frame.SMSService.TencentSMS.QuerySMSTemplate(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, idList);
                        // A non-zero result leaves TenentTempState as loaded on every row; it does
                        // not throw.
                        if (ret.result == 0)
                        {
                            if (ret.data.Count == 0)
                            {
                                return lstTemp;
                            }
                            foreach (var item in ret.data)
                            {
                                // Each returned status is copied to every row with that id, so in
                                // the example above both rows with id 5 get the same state.
                                for (int i = 0; i < lstTemp.Count; i++)
                                {
                                    if (item.id == lstTemp[i].TenentTempId)
                                    {
                                        lstTemp[i].TenentTempState = item.status;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (CrmCustomException ex)
            {
                // Custom exceptions pass up unchanged. Anything else is logged with the
                // unknown-error text and rethrown as ProgramException, built from the message
                // only.
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return lstTemp;
        }
        /// <summary>
        /// Same flow as GetList without the employee-type filter: every row whose TempCoObject
        /// matches tempObject, SMS_OTHER included, gets its status from Tencent.
        /// </summary>
        public List<SmsTemplateInfo> GetList2(SmsTemplateCoObject tempObject = SmsTemplateCoObject.SMS_OTHER)
        {
            List<SmsTemplateInfo> lstTemp = new List<SmsTemplateInfo>();
            SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
            DataTable table = dal.SelectTempInfoList2(tempObject);
            try
            {
                foreach (DataRow item in table.Rows)
                {
                    lstTemp.Add(new SmsTemplateInfo(item));
                }
                //调用腾讯云短信（根据腾讯云短信模板Id,获取模板审核状态status:0审核通过 1审核失败 2审核中。）
                if (smsConfig.SMSProviderType == SMSProviderType.Tencent)
                {
                    if (string.IsNullOrEmpty(smsConfig.TengXunAppId) || string.IsNullOrEmpty(smsConfig.TengXunAppKey))
                    {
                        return lstTemp;
                    }
                    // As in GetList, ids are deduplicated and each status is copied onto all
                    // matching rows.
                    List<int> idList = lstTemp.Where(s => s.TenentTempId.HasValue).Select(p => p.TenentTempId.Value).Distinct().ToList();
                    if (idList.Count > 0)
                    {
                        var ret = ZalvoLio.Frame.SMSService.TencentSMS.QuerySMSTemplate(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, idList);
                        if (ret.result == 0)
                        {
                            if (ret.data.Count == 0)
                            {
                                return lstTemp;
                            }
                            foreach (var item in ret.data)
                            {
                                for (int i = 0; i < lstTemp.Count; i++)
                                {
                                    if (item.id == lstTemp[i].TenentTempId)
                                    {
                                        lstTemp[i].TenentTempState = item.status;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return lstTemp;
        }

        /// <summary>
        /// 获取单一的短信模板
        /// </summary>
        /// <param name="id">模板id</param>
        /// <returns></returns>
        public SmsTemplateInfo GetTemplateInfo(int id)
        {
            SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
            DataTable table = dal.SelectTempInfo(id);
            // A missing id throws BusinessException before the try block, so it is neither logged
            // nor wrapped.
            if (table.Rows.Count == 0)
            {
                throw new BusinessException(UILang.Mail.AddressBook_NotFound);
            }
            try
            {
                SmsTemplateInfo result = new SmsTemplateInfo(table.Rows[0]);
                if (smsConfig.SMSProviderType == SMSProviderType.Tencent)
                {
                    if (string.IsNullOrEmpty(smsConfig.TengXunAppId) || string.IsNullOrEmpty(smsConfig.TengXunAppKey))
                    {
                        return result;
                    }
                    if (result.TenentTempId.HasValue)
                    {
                        // Only one id is queried, so only the first entry of the reply is used.
                        var ret = ZalvoLio.Frame.SMSService.TencentSMS.QuerySMSTemplate(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, new List<int>() { result.TenentTempId.Value });
                        if (ret.result == 0)
                        {
                            if (ret.data.Count == 0)
                            {
                                return result;
                            }
                            result.TenentTempState = ret.data[0].status;
                        }
                    }
                }
                // Without an account, a Tencent id or a successful non-empty reply, the row is
                // returned with TenentTempState as loaded.
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据业务短信模板ID获取腾讯云平台的模板ID
        /// </summary>
        /// <param name="lstId">业务短信模板ID</param>
        /// <returns></returns>
        public List<int> GetTencentTempIdList(List<int> lstId)
        {
            List<SmsTemplateInfo> lstTemp = new List<SmsTemplateInfo>();
            SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
            // Rows are loaded by business id, and only those with a Tencent id contribute. E.g.
            // ids [3, 4, 7], where 3 and 7 both map to 11 and 4 has none, give [11].
            DataTable table = dal.SelectTempList(lstId);
            foreach (DataRow item in table.Rows)
            {
                lstTemp.Add(new SmsTemplateInfo(item));
            }
            return lstTemp.Where(p => p.TenentTempId.HasValue).Select(o => o.TenentTempId.Value).Distinct().ToList();
        }

        /// <summary>
        /// 查询腾讯云短信签名
        /// </summary>
        public TencentSmsSign QuerySMSSign()
        {
            // Returns null when no account is set, no sign id is stored, Tencent returns an error
            // or the reply list is empty; callers must handle null.
            if (string.IsNullOrEmpty(smsConfig.TengXunAppId) || string.IsNullOrEmpty(smsConfig.TengXunAppKey))
            {
                return null;
            }
            if (!string.IsNullOrEmpty(smsConfig.TengXunSmsSignId))
            {
                // TengXunSmsSignId is stored as text, and int.Parse throws FormatException if it
                // is not a whole number.
                var ret = ZalvoLio.Frame.SMSService.TencentSMS.QuerySMSSign(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, new List<int>() { int.Parse(smsConfig.TengXunSmsSignId) });
                if (ret.result == 0)
                {
                    if (ret.data.Count == 0)
                    {
                        return null;
                    }
                    // Maps the first returned sign to its id, text and review status.
                    return new TencentSmsSign()
                    {
                        TengXunSmsSignId = ret.data[0].id,
                        TengXunSmsSign = ret.data[0].text,
                        TengXunSmsSignState = ret.data[0].status
                    };
                }
            }
            return null;
        }
        /// <summary>
        /// 添加腾讯云短信签名
        /// </summary>
        /// <param name="Sign">短信签名名称</param>
        /// <returns>短信签名Id</returns>
        public int AddSMSSign(string Sign)
        {
            // The account check throws only when the provider is Tencent; otherwise the call goes
            // ahead with whatever account values are configured.
            TencentSmsAcountValidate();
            // An empty sign name, an error result and a null data object all give -1, so -1 means
            // no sign was created.
            if (!string.IsNullOrEmpty(Sign))
            {
                var ret = ZalvoLio.Frame.SMSService.TencentSMS.AddSMSSign(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, Sign);
                if (ret.result == 0)
                {
                    if (ret.data != null)
                    {
                        return ret.data.id;
                    }
                    else//腾讯云那端返回异常,这里返回-1
                    {
                        return -1;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// 删除腾讯云短信签名
        /// </summary>
        public bool DelSMSSign()
        {
            // Deletes the sign whose id is stored in the configuration. Returns false when no id
            // is stored or Tencent returns an error.
            TencentSmsAcountValidate();
            if (!string.IsNullOrEmpty(smsConfig.TengXunSmsSignId))
            {
                var ret = ZalvoLio.Frame.SMSService.TencentSMS.DelSMSSign(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, new List<int>() { int.Parse(smsConfig.TengXunSmsSignId) });
                if (ret.result == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 修改腾讯云短信签名(先删除，再添加)
        /// </summary>
        /// <param name="Sign">短信签名名称</param>
        /// <returns>短信签名Id</returns>
        public int UpdateSMSSign(string Sign)
        {
            TencentSmsAcountValidate();
            // Replacement is delete then add: if the delete fails, nothing is added and -1 is
            // returned. The new id is only returned; this class does not write it back to
            // smsConfig.
            if (!string.IsNullOrEmpty(smsConfig.TengXunSmsSignId))
            {
                if (!string.IsNullOrEmpty(Sign))
                {
                    var delRet = ZalvoLio.Frame.SMSService.TencentSMS.DelSMSSign(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, new List<int>() { int.Parse(smsConfig.TengXunSmsSignId) });
                    if (delRet.result == 0)
                    {
                        var addRet = ZalvoLio.Frame.SMSService.TencentSMS.AddSMSSign(smsConfig.TengXunAppId, smsConfig.TengXunAppKey, Sign);
                        if (addRet.result == 0)
                        {
                            if (addRet.data != null)
                            {
                                return addRet.data.id;
                            }
                            else//腾讯云那端返回异常,这里返回-1
                            {
                                return -1;
                            }
                        }
                    }
                }
                else
                {
                    // An empty new name with a stored id only removes the existing sign and
                    // returns -1.
                    DelSMSSign();
                    return -1;
                }
            }
            else if (!string.IsNullOrEmpty(Sign))
            {
                // With no stored sign id this is a plain add.
                return AddSMSSign(Sign);
            }
            return -1;
        }
        /// <summary>
        /// 腾讯云短信账户验证
        /// </summary>
        private void TencentSmsAcountValidate()
        {
            // Non-Tencent providers pass without any check.
            if (smsConfig.SMSProviderType == SMSProviderType.Tencent)
            {
                if (string.IsNullOrEmpty(smsConfig.TengXunAppId) || string.IsNullOrEmpty(smsConfig.TengXunAppKey))
                {
                    throw new Exception("腾讯云短信账户不能为空!");
                }
            }
        }
    }
}
