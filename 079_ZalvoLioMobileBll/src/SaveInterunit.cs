/*
 * Creates a customer record from mobile input. It resolves the template for the chosen style and
 * sets the audit status from two things: whether that style requires audit and whether the user's
 * rights include adding without audit. It then asks the manager to create the customer. If
 * creation reports duplicates, it builds one message listing each group of matching customers and
 * returns it as a failure. Otherwise it stores any attachments under the new customer's id and
 * reports success. Deserialization runs before the try, so malformed JSON or a null Entities list
 * throws out of Excute instead of becoming a failed result.
 */
using System;
using System.Linq;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using Newtonsoft.Json;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 保存联系客户
    /// </summary>
    public class SaveInterunit : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var entity = JsonConvert.DeserializeObject<CmdLight<CrmBizObjectPostData<InterunitInfo>>>(cmdJson).Entities.FirstOrDefault();
            if (entity == null)
            {
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = "参数错误。"
                };
            }
            try
            {
                string styleTypeId = entity.MasterData.Style;
                RightManager rmgr = new RightManager(CurrentUser);
                InterunitManager mgr = new InterunitManager(CurrentUser);
                //获取使用的模版ID
                int? useTempletID = null;
                // A style counts only if the manager returns a template for it. An unknown style
                // is blanked here so that the record falls through to WaitingAudit below.
                if (!string.IsNullOrWhiteSpace(styleTypeId))
                {
                    useTempletID = mgr.GetUseTemplate(styleTypeId);
                }
                if (useTempletID == null)
                {
                    styleTypeId = string.Empty;
                }
                if (!string.IsNullOrWhiteSpace(styleTypeId))
                {
                    // The return value is not used, so this check can stop the save only by
                    // throwing, which the catch turns into a failed result.
                    rmgr.HasOperationRight(OperationRightType.Add, styleTypeId);
                    if (mgr.HasAudit(styleTypeId))
                    {
                        // This is a bitmask test on the user's rights for the style. If every bit
                        // of AddNoAudit is present, the AND leaves exactly AddNoAudit and the
                        // customer is saved as Audit. If any bit is missing, the customer is saved
                        // as WaitingAudit.
                        entity.MasterData.AuditStatus = (((int)rmgr.GetOperationRight(RightModuleOpType.InterUnitOper, styleTypeId) & (int)OperationRightType.AddNoAudit) == (int)OperationRightType.AddNoAudit) ? CustomerAuditStatus.Audit : CustomerAuditStatus.WaitingAudit;
                    }
                    else
                    {
                        entity.MasterData.AuditStatus = CustomerAuditStatus.Audit;
                    }
                }
                else
                {
                    // With no usable style, the customer always waits for audit whatever the
                    // user's rights.
                    entity.MasterData.AuditStatus = CustomerAuditStatus.WaitingAudit;
                }
                // This is null when no template was found for the style.
                entity.MasterData.UsetempletID = useTempletID;

                // This second check uses the style exactly as sent, not the possibly blanked
                // styleTypeId.
                rmgr.HasOperationRight(OperationRightType.Add, entity.MasterData.Style);
                // The result carries ValidatePass and one list of matching customers per duplicate
                // category. The message is built only when the pass flag is false.
                var validateResult =  mgr.CreateInterunit(entity.MasterData, null);
                if (!validateResult.ValidatePass)//验证有问题
                {
                    // Each non-empty category appends a label and a bracketed segment, in a fixed
                    // order ending with exact name matches. Entries inside a segment have no
                    // separator. For example, matches X by P and Y by Q give "客户名称：X 创建人：P客户名称：Y
                    // 创建人：Q" inside the brackets.
                    var validateMsg = "客户的以下信息违反了验证选项约束：";
                    var interunitNamesMsg = string.Empty;
                    if (validateResult.InterunitMobilePhoneEauals.Count > 0)
                    {
                        foreach (var item in validateResult.InterunitMobilePhoneEauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "手机相同的客户：【" + interunitNamesMsg + "】";
                    }

                    // The buffer is reset before each category so one segment never carries
                    // entries from the previous one.
                    interunitNamesMsg = string.Empty;
                    if (validateResult.QQEauals.Count > 0)
                    {
                        foreach (var item in validateResult.QQEauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "QQ相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.EmailEauals.Count > 0)
                    {
                        foreach (var item in validateResult.EmailEauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "邮件相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.FaxEauals.Count > 0)
                    {
                        foreach (var item in validateResult.FaxEauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "传真相同的客户：【" + interunitNamesMsg + "】";
                    }


                    interunitNamesMsg = string.Empty;
                    if (validateResult.MobilePhoneEauals.Count > 0)
                    {
                        foreach (var item in validateResult.MobilePhoneEauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "联系人手机相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.TelephoneEauals.Count > 0)
                    {
                        foreach (var item in validateResult.TelephoneEauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "电话相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.Field6Eauals.Count > 0)
                    {
                        foreach (var item in validateResult.Field6Eauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "开户行相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.Field5Eauals.Count > 0)
                    {
                        foreach (var item in validateResult.Field5Eauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "邮编相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.Field4Eauals.Count > 0)
                    {
                        foreach (var item in validateResult.Field4Eauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "主页相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.Field3Eauals.Count > 0)
                    {
                        foreach (var item in validateResult.Field3Eauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "增值税号相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.Field2Eauals.Count > 0)
                    {
                        foreach (var item in validateResult.Field2Eauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "账号相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.Field1Eauals.Count > 0)
                    {
                        foreach (var item in validateResult.Field1Eauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "地址相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.NamePyEauals.Count > 0)
                    {
                        foreach (var item in validateResult.NamePyEauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "名称拼音相同的客户：【" + interunitNamesMsg + "】";
                    }

                    interunitNamesMsg = string.Empty;
                    if (validateResult.NameEauals.Count > 0)
                    {
                        foreach (var item in validateResult.NameEauals)
                        {
                            interunitNamesMsg += "客户名称：" + item.Name + " 创建人：" + item.CreatorName;

                        }
                        validateMsg += "名称相同的客户：【" + interunitNamesMsg + "】";
                    }

                    // Nothing from the attachments is stored on this path.
                    return new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = validateMsg
                    };
                }

                // This runs only after validation passes and reads MasterData.TypeID after
                // CreateInterunit has run.
                if (entity.MasterData.Annexs != null && entity.MasterData.Annexs.Count > 0)
                {
                    entity.MasterData.Annexs.ForEach(item =>
                    {
                        // Creator and upload time are set on the server to the current user and
                        // the current time, replacing whatever the client sent.
                        item.CreatorTypeID = CurrentUser.TypeID;
                        item.CoObjectTypeID = entity.MasterData.TypeID;
                        item.CoObject = CrmBizObjectType.Interunit;
                        item.UploadTime = DateTime.Now;
                    });
                    new AnnexManager(CurrentUser).Add(entity.MasterData.Annexs);
                }

               
                return new FetchResult()
                {
                    IsSuccess = true,
                    Msg = "添加客户成功。"
                };
            }
            catch (Exception e)
            {
                // Errors from the right checks, the creation and the attachment insert all end
                // here as a failed result with the exception message.
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = e.Message
                };
            }
        }

    }
}
