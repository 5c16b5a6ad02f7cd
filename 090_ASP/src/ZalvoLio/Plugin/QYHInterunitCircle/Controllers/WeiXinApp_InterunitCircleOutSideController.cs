/*
 * Serves the WeChat enterprise-account pages and JSON endpoints for external contacts of partner
 * companies. It covers SMS-verified registration, self-service profile edits, and the forum,
 * communication and service-request screens, which render the inside-user views. Registration runs
 * in order: GetValidateCode, then CheckPhoneValidateCode, then SaveCommunityInterunitRegister. The
 * first two share a session entry holding the code, the phone and an expiry; the last creates an
 * employee and an operator login and pushes the employee to the WeChat address book as an uploaded
 * CSV and a batch job. Edits to the phone, WeChat number or photo check that the record belongs to
 * the current user, then write with an administrator context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.QYHInterunitCircleCommunicate;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.WeiXinWeb;
using Newtonsoft.Json;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// 外部人员访问crm功能（微信企业号应用）
    /// </summary>
    [SessionState(System.Web.SessionState.SessionStateBehavior.Required)]
    public class WeiXinApp_InterunitCircleOutSideController : CRMWeiXinAppBaseController
    {
        #region 权限验证

        /// <summary>
        /// Access gate for this controller, checked in order. Inside users are rejected first, then
        /// installations without the interunit module, then the caller's registration status. A
        /// missing registration, or a status of failed, returned for resubmission, not yet approved
        /// or in approval, throws its own message, so only a passed (or any other) status falls
        /// through. Checked is read with .Value, so a registration with no status throws
        /// InvalidOperationException instead of reaching these branches.
        /// </summary>
        protected override void CheckHasMoudle()
        {
            if (CurrentUserInfo.IsInSide)
            {
                throw new Exception(UILang.Base.CRMCircle_InSideCannotAccess);
            }

            if (!ModuleValidateManager.Instance.GetAllModules().Contains(SoftWareMoudle.InterunitModule))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledInterunitModule);
            }

            // The registration is looked up by the current user's TypeID, which for an external
            // user is the OutSideEmployeeTypeID that SaveCommunityInterunitRegister links to the
            // registration.
            CommunityInterunitRegisterInfo registerInfo = new CommunityManager(CurrentUserInfo)
                .GetCommunityRegisterCheckd(CurrentUserInfo.TypeID);

            if (registerInfo == null)
            {
                throw new BusinessException(UILang.Base.CRMCircle_NoRegisterApproved);
            }
            if (registerInfo.Checked.Value == CheckedStatusType.FailApproved)
            {
                throw new BusinessException(UILang.Base.CRMCircle_FailApproved);
            }
            if (registerInfo.Checked.Value == CheckedStatusType.PostApproved)
            {
                throw new BusinessException(UILang.Base.CRMCircle_PostApproved);
            }
            if (registerInfo.Checked.Value == CheckedStatusType.NotApproved || registerInfo.Checked.Value == CheckedStatusType.StartApproved)
            {
                throw new BusinessException(UILang.Base.CRMCircle_NotApproved);
            }
        }
        #endregion 权限验证

        /// <summary>
        /// Answers with empty content instead of a view.
        /// </summary>
        public ActionResult Index()
        {
            return Content(string.Empty);
        }

        #region 注册

        /// <summary>
        /// 验证手机验证码
        /// </summary>
        /// <param name="tel"></param>
        /// <param name="code"></param>
        /// <param name="oldPhone"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult CheckPhoneValidateCode(string tel, string code, string oldPhone = "")
        {
            // Validation failures are thrown as exceptions and turned into a JSON error by the
            // catch below, so the client always gets a JSON reply.
            try
            {
                if (String.IsNullOrWhiteSpace(tel))
                {
                    throw new Exception("请输入手机号码再提交！");
                }
                if (String.IsNullOrWhiteSpace(code))
                {
                    throw new Exception("请输入验证码再提交！");
                }
                // The tuple was stored by GetValidateCode: Item1 is the code text, Item2 is the
                // trimmed phone it was sent to, and Item3 is the expiry time. An entry that is
                // missing, has no code or has expired is removed, and the user must request a new
                // code.
                var validateInfo = Session["Community_ValidateCode_Session"] as Tuple<string, string, DateTime>;
                if (validateInfo == null || String.IsNullOrWhiteSpace(validateInfo.Item1)
                    || validateInfo.Item3 < DateTime.Now)
                {
                    Session.Remove("Community_ValidateCode_Session");
                    throw new System.Exception("手机验证码已失效，请重新获取。");
                }

                // Both the code and the phone must match, so a code sent to one number cannot
                // confirm another. A mismatch leaves the session entry in place, so the user can
                // retry until it expires.
                if (validateInfo.Item1 != code.Trim() || validateInfo.Item2 != tel.Trim())
                {
                    throw new Exception("验证码错误！");
                }
                // The entry is removed before any profile change, so a code works once, even if
                // UserPhoneModify then throws.
                Session.Remove("Community_ValidateCode_Session");
                //修改帐户时，检验验证码
                if (!String.IsNullOrWhiteSpace(oldPhone))
                {
                    //修改用户基本信息
                    UserPhoneModify(oldPhone, tel);
                }
                // With oldPhone empty this is only the registration check. With oldPhone set, the
                // verified tel replaces oldPhone on the current user's registration and employee.
                return CrmJson("ok");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 外部人员编辑->获取验证码
        /// </summary>
        /// <param name="receiverMobile"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult GetValidateCode(string receiverMobile)
        {
            try
            {
                int validateCode;
                using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    byte[] buffer = new byte[4];
                    rng.GetBytes(buffer);
                    // Reduces four random bytes modulo 899999 and adds 100000, giving a six-digit
                    // code from 100000 to 999998. For example, a raw value of 900000 gives 100000
                    // + 1 = 100001.
                    validateCode = 100000 + (int)(BitConverter.ToUInt32(buffer, 0) % 899999);
                }
                SmsConfigInfo config = SystemConfigManager.Create<SmsConfigInfo>(true);
                string sendContent;
                // An administrator context is built by hand because the caller may not have an
                // account yet; it is used to read the SMS template and sign name.
                var loginUserInfo = new LoginUserInfo() { TypeID = ConstDefined.AdminTypeID, Config = new UserConfigInfo() };
                // Takes the first template of this type for the administrator; an empty list
                // throws here and comes back as a JSON error.
                sendContent = new SmsTemplateManager(loginUserInfo).GetList(ConstDefined.AdminTypeID, SmsTemplateCoObject.InterunitCircleValidateCode)[0].TenentTempContent;
                // Prefixing "{0}" and formatting with an empty first argument leaves the template
                // text unchanged. The template's {1} receives the code and its {2} receives 2, the
                // same number of minutes the session entry below stays valid.
                sendContent = "{0}" + sendContent;
                sendContent = string.Format(sendContent, "", validateCode, 2);
                // Placement of the sign depends on the provider. Tencent gets it prepended in 【】,
                // and only when TengXunSmsSignState is 0 and a sign is set. Every other provider
                // gets the administrator's sign name appended in 【】 when it is not empty.
                switch (config.SMSProviderType)
                {
                    case SMSProviderType.Tencent:
                        if (config.TengXunSmsSignState == 0 && !string.IsNullOrEmpty(config.TengXunSmsSign))
                        {
                            sendContent = "【" + config.TengXunSmsSign + "】" + sendContent;
                        }
                        break;
                    default:
                        string signName = new SmsSignManager(loginUserInfo).GetName(loginUserInfo.TypeID);
                        if (!string.IsNullOrEmpty(signName))
                        {
                            sendContent = sendContent + "【" + signName + "】";
                        }
                        break;
                }
                List<SmsInfo> smsInfoList = new List<SmsInfo>();
                smsInfoList.Add(new SmsInfo
                {
                    ReceiverMobile = receiverMobile,
                    Content = sendContent,
                    ReceiverID = "0000000000",
                    RecevierType = SMSRecevierType.Customer,
                    SenderTypeId = ConstDefined.AdminTypeID
                });
                // Send returns a list describing failures. Any entry means the message was not
                // sent, and the first entry's Value is shown to the user.
                List<ZalvoLio.Common.Model.ListItem> result = SmsDefaultManager.Instance.Send(loginUserInfo, smsInfoList);
                if (result != null && result.Count > 0)
                {
                    throw new Exception("发送验证码时发生错误：" + result[0].Value);
                }
                //生成验证码。写入Session（2分钟后过期）
                Session["Community_ValidateCode_Session"] = Tuple.Create(validateCode.ToString(),
                    (receiverMobile ?? string.Empty).Trim(), DateTime.Now.AddMinutes(2));
                return CrmJson("ok");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 外部人员注册
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="tel"></param>
        /// <returns></returns>
        public ActionResult CommunityRegister(string employeeId, string tel)
        {
            try
            {
                // Builds the registration form for a phone number and recommender. It starts from
                // an empty record, fills company and contact fields from the partner address book,
                // and then lets an existing registration decide whether to show the form, an error
                // or the confirmation page.
                ViewBag.Layout = GetLayout();

                var info = new CommunityInterunitRegisterInfo();
                var comManager = new CommunityManager(null);
                var filter = new CommunityRegisterFilter();
                filter.LinkManMobilePhone = tel;
                info.SuggestEmployeeTypeID = employeeId;
                info.LinkManMobilePhone = tel;
                //根据外部联系人手机号查询注册信息，如果没有即检验是否是外协企业通讯录中的联系人信息
                CommunityInterunitRegisterInfo registerInfo = comManager.SelectCommunityRegisterByPhone(filter);
                if (registerInfo == null)
                {
                    registerInfo = comManager.SelectCommunityRegisterCheckPhone(filter);
                }

                //外协企业通讯录的联系人信息
                CommunityCoLinkMan crmLinkManInfo = new CommunityManager(null).GetCrmLinkManByPhone(tel);
                // Pre-fills the form from the partner-company address book entry that has this
                // phone, including any external employee already linked to it.
                if (crmLinkManInfo != null)
                {
                    info.LinkManTypeId = crmLinkManInfo.LinkManTypeID;
                    info.LinkManName = crmLinkManInfo.LinkManName;
                    info.InterunitTypeId = crmLinkManInfo.InterunitTypeID;
                    info.InterunitName = crmLinkManInfo.InterunitName;
                    info.OutSideEmployeeTypeID = crmLinkManInfo.ExternalEmployeeTypeID;
                }

                //外部人联系人注册信息
                if (registerInfo != null)
                {
                    // The stored recommender replaces the one passed in the query string.
                    info.SuggestEmployeeTypeID = registerInfo.SuggestEmployeeTypeID;

                    //审批状态
                    switch (registerInfo.Checked)
                    {
                        case CheckedStatusType.FailApproved:
                            return RedirectToErrorPage(String.Format("手机号:{0}已经注册，审批被拒绝{1}。", tel, String.IsNullOrWhiteSpace(registerInfo.CheckMessage) ? "" : "：" + registerInfo.CheckMessage));
                        case CheckedStatusType.StartApproved:
                        case CheckedStatusType.PostApproved:
                            info = registerInfo;
                            break;
                        case CheckedStatusType.PassApproved:
                            return RedirectToAction("RegisterConfirm", new { pass = true });
                        default: break;
                    }
                }
                return View(info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存外部人员信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [CrmHandleError, HttpPost]
        public ActionResult SaveCommunityInterunitRegister(CommunityInterunitRegisterInfo model)
        {
            // Saves a registration, puts it back into approval, and recreates the matching
            // external employee. Recommender, phone and name are required, and an outside
            // department must exist before anything is written. For a new record, the phone must
            // not belong to another registration. For an existing record, the stored phone must
            // equal the posted one, so this path cannot change the phone.
            try
            {
                #region
                if (string.IsNullOrWhiteSpace(model.SuggestEmployeeTypeID))
                {
                    throw new Exception("推荐人ID不能为空");
                }

                if (string.IsNullOrWhiteSpace(model.LinkManMobilePhone))
                {
                    throw new Exception("联系人手机号码不能为空");
                }

                if (string.IsNullOrWhiteSpace(model.LinkManName))
                {
                    throw new Exception("联系人姓名不能为空");
                }

                var orgMan = new ZalvoLio.PubBusiness.TreeManage.TreeCommonManager(TreeType.OrgMan, null);
                string outDepartment = orgMan.GetOutDepartment();
                if (string.IsNullOrWhiteSpace(outDepartment))
                {
                    throw new Exception("未找到外部部门,请联系管理员。");
                }

                // The WeChat number arrives URL-encoded from the client. Every save, new or
                // edited, resets the status to in approval.
                model.WXH = Server.UrlDecode(model.WXH);
                model.Checked = CheckedStatusType.StartApproved;
                model.CreateDate = DateTime.Now;

                var comManager = new CommunityManager(null);
                var empManager = new EmployeeManagerDAL();
                CommunityRegisterFilter filter = new CommunityRegisterFilter();
                int outSideRegisterId = 0;
                if (!model.ID.HasValue)
                {
                    filter.LinkManMobilePhone = model.LinkManMobilePhone;
                    // Registration phones stay unique: a new record is inserted only when no
                    // registration uses this phone, and InsertCommunityInterunitRegister returns
                    // the new ID.
                    if (comManager.SelectCommunityRegisterByPhone(filter) == null)
                    {
                        outSideRegisterId = comManager.InsertCommunityInterunitRegister(model);
                    }
                    else
                    {
                        throw new Exception(String.Format("手机号：{0},已被其它客户注册，请更换手机号。", model.LinkManMobilePhone));
                    }
                }
                else
                {
                    outSideRegisterId = (int)model.ID;
                    CommunityInterunitRegisterInfo stored = comManager.SelectCommunityRegisterByID(new CommunityRegisterFilter { ID = model.ID });
                    if (stored == null || stored.LinkManMobilePhone != model.LinkManMobilePhone)
                    {
                        throw new Exception(String.Format("手机号：{0}的注册信息不存在。", model.LinkManMobilePhone));
                    }
                    // The linked employee is taken from the stored record, not from the posted
                    // model, so the client cannot point the record at another employee.
                    model.OutSideEmployeeTypeID = stored.OutSideEmployeeTypeID;
                    comManager.UpdateCommunityInterunitRegisterCheckStatus(CheckedStatusType.StartApproved, model.ID.Value, "");
                    comManager.UpdateCommunityInterunitRegister(model);

                    // An edit discards the previously created employee: its operator login is
                    // removed first, then the employee row, then its WeChat contact. A fresh
                    // employee is created below in every case.
                    if (!String.IsNullOrWhiteSpace(model.OutSideEmployeeTypeID))
                    {
                        this.DelOperator(model.OutSideEmployeeTypeID);
                        empManager.Delete(model.OutSideEmployeeTypeID);
                        this.DeleteWeiXinSingleEmployee(model.OutSideEmployeeTypeID);
                    }
                }

                EmployeeExtInfo employee = new EmployeeExtInfo();
                employee.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Employee, ConstDefined.AdminTypeID);
                employee.EmployeeObjectStyle = EmployeeObjectStyle.InterunitEmployee;
                employee.EmployeeObjectStyleTypeID = String.Empty;
                employee.CreatorTypeID = ConstDefined.AdminTypeID;
                // Employee and login name join company name and contact name with an underscore.
                // For example, company "A" and contact "B" give "A_B".
                employee.Name = model.InterunitName + "_" + model.LinkManName;
                employee.Gender = model.LinkManSex;
                employee.Birthday = model.LinkManBirthDay;
                employee.Style = 0;
                employee.MobilePhone = model.LinkManMobilePhone;
                employee.Department = outDepartment;
                employee.isService = "false";
                employee.IsSL = 0;
                employee.WeiXiNumber = model.WXH;
                employee.LeaderTypeID = "";
                string outSideEmpId = empManager.InsertEmployee(employee);

                // Links the registration to the partner company, the contact and the new employee
                // ID. This is the link CheckHasMoudle and MyAccount later follow from the
                // logged-in TypeID.
                comManager.UpdateCommunityInterunitRegisterCoLinkManAndEmp(model.InterunitTypeId, model.LinkManTypeId,
                    outSideEmpId, CheckedStatusType.StartApproved, outSideRegisterId);
                this.SaveOperator(outSideEmpId, model.InterunitName + "_" + model.LinkManName);

                // Pushes the new employee to the WeChat address book. A sync failure is returned
                // as a JSON error after the database writes above have already run.
                this.SyncWeiXinSingleEmployee(outSideEmpId);

                return CrmJson("OK");
                #endregion
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Confirmation page shown after registration. pass is true when CommunityRegister finds
        /// the phone already approved; the page also gets the WeChat QR code from the system
        /// configuration.
        /// </summary>
        public ActionResult RegisterConfirm(bool pass = false)
        {
            try
            {
                ViewBag.Layout = GetLayout();
                ViewBag.WeiXinQrCode = SystemConfigManager.Create<SystemConfigInfo>(true).WeiXinQrCode;
                ViewBag.Pass = pass;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 注册

        /// <summary>
        /// 修改外部人员个人信息
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="weixin"></param>
        /// <returns></returns>
        public ActionResult UserInfoModify(string phone, string weixin)
        {
            try
            {
                // UserExists returning false makes this action return null, which MVC treats as an
                // empty result. The other user-facing actions below follow the same pattern.
                if (!UserExists())
                {
                    return null;
                }
                // Finds the registration by phone and WeChat number; MyAccount passes both values
                // from the approved record.
                CommunityInterunitRegisterInfo outSideEmployee = new CommunityManager(null)
                    .SelectCommunityRegisterByPhone(new CommunityRegisterFilter()
                    {
                        LinkManMobilePhone = phone,
                        WeiXinNumber = weixin
                    });
                if (outSideEmployee == null)
                {
                    throw new Exception("未找到手机号，帐户信息读取失败。");
                }

                // Photo attachments are keyed by the registration's employee ID; SavaHeadPic
                // writes them the same way.
                var annexList = new AnnexManager(null).GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.EmployeePhoto,
                    CobjectTypeID = outSideEmployee.OutSideEmployeeTypeID
                });
                ViewBag.AnnnexList = annexList;
                ViewBag.EmployeeTypeID = outSideEmployee.OutSideEmployeeTypeID;
                return View(outSideEmployee);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 修改基本信息中的手机
        /// </summary>
        /// <param name="oldPhone"></param>
        /// <param name="tel"></param>
        private void UserPhoneModify(string oldPhone, string tel)
        {
            // Moves a verified new phone onto the current user's registration, then onto the
            // employee record, then onto the WeChat contact. The registration found by oldPhone
            // must belong to the current user; otherwise it throws and nothing changes. The
            // employee update runs with an administrator context.
            try
            {
                var manager = new CommunityManager(null);
                var regmodel = manager.SelectCommunityRegisterByPhone(new CommunityRegisterFilter { LinkManMobilePhone = oldPhone });
                if (regmodel != null && regmodel.OutSideEmployeeTypeID == CurrentUserInfo.TypeID)
                {
                    regmodel.LinkManMobilePhone = tel;
                    manager.UpdateCommunityInterunitRegister(regmodel);
                    EmployeeInfo empInfo = new EmployeeManager(null).GetEmployeeInfoByTypeId(regmodel.OutSideEmployeeTypeID);
                    if (empInfo != null)
                    {
                        empInfo.MobilePhone = regmodel.LinkManMobilePhone;
                        new EmployeeManager(new LoginUserInfo() { TypeID = ConstDefined.AdminTypeID }).EmployeeEdit(empInfo);
                        this.SyncWeiXinSingleEmployee(empInfo.TypeID);
                    }
                }
                else
                {
                    throw new Exception("原手机号不存在，修改失败。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 微信相关操作

        /// <summary>
        /// 修改微信帐号
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult WxhModify(string wxh)
        {
            try
            {
                // The WeChat number comes URL-encoded and is decoded for display only.
                ViewBag.WXH = Server.UrlDecode(wxh);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 更新微信号
        /// </summary>
        /// <param name="wxh"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult SavaWxh(int regesterId, string wxh)
        {
            // Updates the WeChat number on the registration, then on the employee, then re-syncs
            // the contact. Writes happen only when the registration exists and belongs to the
            // current user, but the reply is "ok" either way.
            try
            {
                var manager = new CommunityManager(null);
                var model = manager.SelectCommunityRegisterByID(new CommunityRegisterFilter { ID = regesterId });
                if (model != null && model.OutSideEmployeeTypeID == CurrentUserInfo.TypeID)
                {
                    model.WXH = Server.UrlDecode(wxh);
                    manager.UpdateCommunityInterunitRegister(model);

                    EmployeeInfo empInfo = new EmployeeManager(null).GetEmployeeInfoByTypeId(model.OutSideEmployeeTypeID);
                    if (empInfo != null)
                    {
                        empInfo.WeiXiNumber = model.WXH;
                        new EmployeeManager(new LoginUserInfo() { TypeID = ConstDefined.AdminTypeID }).EmployeeEdit(empInfo);
                        this.SyncWeiXinSingleEmployee(empInfo.TypeID);
                    }
                }
                return CrmJson("ok");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 修改头像
        /// </summary>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult SavaHeadPic(string employeeTypeId, string addAnnexLst)
        {
            // Replaces the current user's profile photo. The posted employee ID must equal the
            // logged-in user. All existing photo attachments are removed before any new ones are
            // added, so a blank or "[]" list clears the photo.
            try
            {
                if (employeeTypeId != CurrentUserInfo.TypeID)
                {
                    throw new Exception("职员信息不匹配，修改失败。");
                }
                var annexMgr = new AnnexManager(null);
                var existAnnexList = annexMgr.GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.EmployeePhoto,
                    CobjectTypeID = employeeTypeId
                });
                List<int> annexIdList = new List<int>();
                if (existAnnexList != null && existAnnexList.Count > 0)
                {
                    foreach (var annex in existAnnexList)
                    {
                        annexIdList.Add((int)annex.Id);
                    }
                    annexMgr.Remove(annexIdList, CrmBizObjectType.EmployeePhoto);
                }

                if (!string.IsNullOrWhiteSpace(addAnnexLst) && addAnnexLst != "[]")
                {
                    var addAnnexList = (List<AnnexInfo>)JsonConvert.DeserializeObject(addAnnexLst, typeof(List<AnnexInfo>));
                    if (addAnnexList != null && addAnnexList.Count > 0)
                    {
                        // Owner and object type are set on the server, overriding whatever the
                        // client sent in the JSON.
                        addAnnexList.ForEach(item =>
                        {
                            item.CoObject = CrmBizObjectType.EmployeePhoto;
                            item.CoObjectTypeID = employeeTypeId;
                            item.CreatorTypeID = employeeTypeId;
                        });
                        annexMgr.Add(addAnnexList);
                    }
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion 微信相关操作

        #region 论坛

        /// <summary>
        /// 论坛列表
        /// </summary>
        /// <param name="lastPageIndex"></param>
        /// <param name="loadLastBeforeData"></param>
        /// <returns></returns>
        public ActionResult Community(int lastPageIndex = 1, bool loadLastBeforeData = false,
            string styleTypeId = "", string styleTypeName = "", string keyWords = "")
        {
            try
            {
                // Forum list using the inside-user view. Paging and filter values are passed
                // through to the page, and the style name and keywords are URL-decoded first.
                if (!UserExists())
                {
                    return null;
                }
                //新建链接
                ViewBag.AddBbsUrl = GetWeiXinUrl("AddNews", "WeiXinApp_CompanyPlatform");
                //动态链接
                ViewBag.DayNewsDetailUrl = GetWeiXinUrl("DayNewsDetail", "WeiXinApp_DayNews");

                ViewBag.AppKey = AppKey;
                ViewBag.LastPageIndex = lastPageIndex;
                ViewBag.LoadLastBeforeData = loadLastBeforeData;
                ViewBag.StyleTypeId = styleTypeId;
                ViewBag.styleTypeName = Server.UrlDecode(styleTypeName);
                ViewBag.KeyWords = Server.UrlDecode(keyWords);

                return View("~/Views/WeiXinApp_InterunitCircleInSide/Community.cshtml");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 论坛

        #region 沟通

        /// <summary>
        /// 沟通列表
        /// </summary>
        /// <returns></returns>
        public ActionResult Communicate()
        {
            try
            {
                // Communication list using the inside-user view, with links for adding a record
                // and opening its detail.
                if (!UserExists())
                {
                    return null;
                }
                ViewBag.CurrentUser = CurrentUserInfo.TypeID;
                ViewBag.IsInSide = CurrentUserInfo.IsInSide;
                ViewBag.AppKey = AppKey;
                //沟通添加操作入口
                ViewBag.CommunicateOperateUrl = GetWeiXinUrl("CommunicateOperate");

                //微信菜单跳转到本地页面
                ViewBag.CommunicateDetailUrl = GetWeiXinUrl("CommunicateDetail");

                return View("~/Views/WeiXinApp_InterunitCircleInSide/Communicate.cshtml");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 沟通详情页
        /// </summary>
        /// <param name="communicateId"></param>
        /// <returns></returns>
        public ActionResult CommunicateDetail(int communicateId)
        {
            // Communication detail page. Its own URL is built with communicateId and then passed
            // as the "Url" parameter, together with the object type and ID, to the schedule,
            // sales-task and service links.
            try
            {
                if (!UserExists())
                {
                    return null;
                }
                ViewBag.AppKey = AppKey;

                //留言链接
                ViewBag.CommunicateMessageUrl = GetWeiXinUrl("CommunicateMessage");

                //进展链接
                ViewBag.CommunicateProgressOperateUrl = GetWeiXinUrl("CommunicateProgressOperate");

                //参与职员链接
                ViewBag.CommunicateEmployeeUrl = GetWeiXinUrl("CommunicateEmployee");

                var parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("communicateId", communicateId.ToString()));
                ViewBag.CommunicateDetailUrl = GetWeiXinUrl("CommunicateDetail", AppKey, parameters);

                var objectParameters = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("ObjectType",CrmBizObjectType.Communicate.ToString()),
                    new KeyValuePair<string, string>("TypeId",communicateId.ToString())
                };
                objectParameters.Add(new KeyValuePair<string, string>("Url", ViewBag.CommunicateDetailUrl));

                ViewBag.ScheduleOperateUrl = GetWeiXinUrl("ScheduleSign", "WeiXinApp_MyTask", objectParameters);

                ViewBag.SaelsTaskOperateUrl = GetWeiXinUrl("SelectSalesTaskStyle", "WeiXinApp_SalesTask", objectParameters);

                ViewBag.ServiceProgressOperateUrl = GetWeiXinUrl("SelectServiceStyle", "WeiXinApp_Service", objectParameters);

                var communicateInfo = new CommunicateManager(CurrentUserInfo).GetCommunicateInfo(communicateId);
                // When a progress date exists, the default progress window runs from the start of
                // the day seven days earlier to the end of that date. For example, a last progress
                // on the 10th gives the 3rd, morning, to the 10th, late night.
                if (communicateInfo.LastProgressDate != null)
                {
                    ViewBag.ProgressStartDate = ((DateTime)communicateInfo.LastProgressDate).AddDays(-7).ToMorning();
                    ViewBag.ProgressEndDate = ((DateTime)communicateInfo.LastProgressDate).ToLateNight();
                }
                ViewBag.IsInSide = CurrentUserInfo.IsInSide;
                // IsSelf is true only for the creator of the communication.
                ViewBag.IsSelf = CurrentUserInfo.TypeID == communicateInfo.CreaterTypeId;

                // The BaiDuMapKey setting must exist. A missing key makes the lookup null,
                // ToString throws, and the request lands on the error page.
                ViewBag.MapKey = System.Configuration.ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();

                return View("~/Views/WeiXinApp_InterunitCircleInSide/CommunicateDetail.cshtml", communicateInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 沟通留言
        /// </summary>
        /// <param name="communicateId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CommunicateMessage(int communicateId)
        {
            try
            {
                // Message page for one communication; the view loads the messages itself using the
                // ID and AppKey.
                if (!UserExists())
                {
                    return null;
                }

                //基础信息
                ViewBag.AppKey = AppKey;
                ViewBag.CommunicateId = communicateId;

                return View("~/Views/WeiXinApp_InterunitCircleInSide/CommunicateMessage.cshtml");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 沟通进展增加
        /// </summary>
        /// <param name="communicateId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CommunicateProgressOperate(int communicateId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                //基础信息
                ViewBag.AppKey = AppKey;
                ViewBag.CommunicateId = communicateId;

                //沟通详情链接
                ViewBag.CommunicateDetailUrl = GetWeiXinUrl("CommunicateDetail");

                //与我相关页面是否显示日程
                ViewBag.EnableSchedule = false;

                return View("~/Views/WeiXinApp_InterunitCircleInSide/CommunicateProgressOperate.cshtml");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion 沟通

        #region 微服务请求

        /// <summary>
        /// 服务请求
        /// </summary>
        /// <returns></returns>
        public ActionResult ServiceRequest(ServiceRequestFilter filter)
        {
            try
            {
                // Service-request list. The filter gets defaults for missing values: start three
                // months ago, end now, and page 1 when LastPageIndex is 0.
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.AppKey = AppKey;
                ViewBag.OperateServiceRequestUrl = GetWeiXinUrl("ServiceRequestOperate");
                ViewBag.ServiceRequestDetailUrl = GetWeiXinUrl("ServiceRequestDetail");

                filter.StartTime = filter.StartTime == null ? DateTime.Now.AddMonths(-3) : filter.StartTime;
                filter.EndTime = filter.EndTime == null ? DateTime.Now : filter.EndTime;
                filter.LastPageIndex = filter.LastPageIndex == 0 ? 1 : filter.LastPageIndex;
                filter.QuestionStyleTypeName = Server.UrlDecode(filter.QuestionStyleTypeName);

                // Rights are read for the current user; when none are stored, an empty rights
                // object is used so the view still gets a value.
                ServiceRequestRightInfo right = new ServiceRequestManager(CurrentUserInfo)
                    .GetServiceRequestRightInfo(CurrentUserInfo.TypeID, InterunitCircleRightObjectType.User);
                if (right == null)
                {
                    right = new ServiceRequestRightInfo();
                }
                ViewBag.ServiceRequestRight = right;
                ViewBag.CurrentUserIsInSide = CurrentUserInfo.IsInSide;

                return View("~/Views/WeiXinApp_InterunitCircleInSide/ServiceRequest.cshtml", filter);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 服务请求信息
        /// </summary>
        /// <param name="serviceRequestId"></param>
        /// <returns></returns>
        public ActionResult ServiceRequestOperate(int serviceRequestId = 0)
        {
            try
            {
                // Form for a new or existing service request, chosen by serviceRequestId greater
                // than zero.
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.AppKey = AppKey;

                var user = CurrentUserInfo;
                ViewBag.IsInSide = user.IsInSide;
                ViewBag.AppName = AppName.ToString();

                ViewBag.ServiceRequestListUrl = GetWeiXinUrl("ServiceRequest");
                ViewBag.MapKey = System.Configuration.ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();


                ServiceRequestInfo info = new ServiceRequestInfo();
                if (serviceRequestId > 0)
                {
                    info = new ServiceRequestManager(user).GetServiceRequestInfo(serviceRequestId);
                    // A request with no catalogue product (InterunitProductId 0) shows the
                    // free-text ExtendProductName instead.
                    if (info.InterunitProductId == 0)
                    {
                        info.ProductName = info.ExtendProductName;
                    }
                }
                else
                {
                    // A new request from an external user is pre-filled with the partner company,
                    // the contact and the address. These are found through the
                    // EmployeeObjectStyleTypeID on the user's employee record.
                    var employee = new EmployeeManager(user).GetEmployeeInfoByTypeId(user.TypeID);
                    if (employee != null && !user.IsInSide)
                    {
                        var linkMan = new CommunityManager(user)
                            .GetCrmLinkManAndInterunitByTypeID(employee.EmployeeObjectStyleTypeID);
                        info.InterunitTypeId = linkMan.InterunitTypeID;
                        info.InterunitName = linkMan.InterunitName;
                        info.LinkManTypeId = linkMan.LinkManTypeID;
                        info.LinkManName = linkMan.LinkManName;
                        info.LinkManMobie = linkMan.LinkManMobilePhone;
                        info.InterunitAddress = linkMan.InterunitAddress;
                    }
                }
                // For a new request the attachments are looked up under ID "0".
                ViewBag.AnnnexList = new AnnexManager(user).GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.ServiceRequest,
                    CobjectTypeID = serviceRequestId.ToString()
                });

                return View("~/Views/WeiXinApp_InterunitCircleInSide/ServiceRequestOperate.cshtml", info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 服务请求详情
        /// </summary>
        /// <param name="serviceRequestId"></param>
        /// <returns></returns>
        public ActionResult ServiceRequestDetail(int serviceRequestId)
        {
            // Service-request detail with progress history and an edit switch.
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.AppKey = AppKey;

                var user = CurrentUserInfo;
                var opManager = new ServiceRequestManager(user);
                ServiceRequestRightInfo right = opManager.GetServiceRequestRightInfo(CurrentUserInfo.TypeID, InterunitCircleRightObjectType.User);
                if (right == null)
                {
                    right = new ServiceRequestRightInfo();
                }
                ViewBag.ServiceRequestRight = right;
                ViewBag.CurrentUserIsInSide = CurrentUserInfo.IsInSide;

                ViewBag.Edit = false;
                var model = opManager.GetServiceRequestInfo(serviceRequestId);
                if (String.IsNullOrWhiteSpace(model.ProductName))
                {
                    model.ProductName = model.ExtendProductName;
                }

                // Editing needs an editable status: untreated, or dispatching and assigned to the
                // current user. It also needs the EditSelf bit together with one of these: the
                // user is the creator, the user is the assigner, the user is the assignee, or the
                // user holds the EditAll bit. EditAll without EditSelf never enables editing.
                if (model.Status == ServiceRequestStatusType.Untreated
                    || (model.Status == ServiceRequestStatusType.Dispatching &&
                    model.DistributionEmployeeTypeId == CurrentUserInfo.TypeID))
                {
                    if ((right.OperationRight & (int)ServiceRequestRightType.EditSelf) == (int)ServiceRequestRightType.EditSelf
                        && (model.CreatorTypeId == CurrentUserInfo.TypeID
                        || model.CurrentUserIsAssigner == true
                        || model.DistributionEmployeeTypeId == CurrentUserInfo.TypeID
                        || (right.OperationRight & (int)ServiceRequestRightType.EditAll) == (int)ServiceRequestRightType.EditAll))
                    {
                        ViewBag.Edit = true;
                    }
                }

                ViewBag.ProgressList = opManager.GetServiceRequestProgressList(serviceRequestId);

                ViewBag.OperateServiceRequestUrl = GetWeiXinUrl("ServiceRequestOperate");
                ViewBag.OperateServiceEvaluate = GetWeiXinUrl("ServiceRequestEvaluateOperate");

                ViewBag.CurrentUser = CurrentUserInfo.TypeID;
                return View("~/Views/WeiXinApp_InterunitCircleInSide/ServiceRequestDetail.cshtml", model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 发表评价页面
        /// </summary>
        /// <param name="serviceRequestId"></param>
        /// <returns></returns>
        public ActionResult ServiceRequestEvaluateOperate(int serviceRequestId)
        {
            // Evaluation form for one service request, with a link back to its detail page.
            try
            {
                if (!UserExists())
                {
                    return null;
                }
                ViewBag.AppKey = AppKey;
                ViewBag.ServiceRequestId = serviceRequestId;

                ViewBag.ServiceRequestDetailUrl = GetWeiXinUrl("ServiceRequestDetail");

                return View("~/Views/WeiXinApp_InterunitCircleInSide/ServiceRequestEvaluateOperate.cshtml");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 微服务请求

        #region 外部人员帐户管理

        /// <summary>
        /// 外部人员帐户管理
        /// </summary>
        /// <returns></returns>
        public ActionResult MyAccount()
        {
            // Sends an approved external user to UserInfoModify with their phone and WeChat
            // number. BusinessException messages, covering a missing user, a missing registration
            // and each non-passed status, are shown on the outside error view with the exception
            // as model. Other errors go to the generic error page.
            try
            {
                if (!this.UserExists())
                {
                    throw new BusinessException("外部职员信息未找到。");
                }
                CommunityInterunitRegisterInfo registerInfo = new CommunityManager(null)
                    .SelectCommunityRegisterByEmployeeTypeId(new CommunityRegisterFilter()
                    {
                        OutSideEmployeeTypeID = CurrentUserInfo.TypeID
                    });
                if (registerInfo == null)
                {
                    throw new BusinessException("用户注册信息未找到。");
                }
                switch (registerInfo.Checked)
                {
                    case CheckedStatusType.FailApproved:
                        throw new BusinessException(string.Format("手机号:{0}注册审批未通过。", registerInfo.LinkManMobilePhone));
                    case CheckedStatusType.PostApproved:
                        throw new BusinessException(string.Format("手机号:{0}注册需要重新提交。", registerInfo.LinkManMobilePhone));
                    case CheckedStatusType.StartApproved:
                        throw new BusinessException(string.Format("手机号:{0}注册还未通过审批，请耐心等待。", registerInfo.LinkManMobilePhone));
                    case CheckedStatusType.PassApproved: //审批通过
                        return RedirectToAction("UserInfoModify", new
                        {
                            phone = registerInfo.LinkManMobilePhone,
                            weixin = registerInfo.WXH
                        });
                    default:
                        throw new BusinessException("获取注册信息审批状态错误。");
                }

            }
            catch (BusinessException ex)
            {
                return View("~/Views/WeiXinApp_InterunitCircleOutSide/OutSideErrorForWeiXin.cshtml", ex);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 外部人员帐户管理

        #region 文件、职员文件生成相关操作

        /// <summary>
        /// 创建CSV文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private String CreateFile(string fileName)
        {
            // Makes sure the CSV folder exists under the site, then creates or truncates the named
            // file. It closes the handle at once and returns the full physical path for
            // SaveEmpToCSVFile to write.
            FileStream fs = null;
            string csvfilesPath = System.Web.HttpContext.Current.Server.MapPath("~/UploadFolder/WeiXiCSVFile/");
            try
            {
                if (!Directory.Exists(csvfilesPath))
                {
                    Directory.CreateDirectory(csvfilesPath);
                }
                fs = System.IO.File.Create(csvfilesPath + fileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
            return csvfilesPath + fileName;
        }

        /// <summary>
        /// 保存CSV文件
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool SaveEmpToCSVFile(DataTable dt, string filePath)
        {
            // Writes the employee rows as UTF-8 CSV. The header's seven columns must stay in the
            // same order as the fields added per row: Name, TypeID, WeiXiNumber, MobilePhone,
            // Email, Department, Duty. Values are joined with commas and no quoting. On error it
            // rethrows, so callers get true or an exception.
            bool blnRet = true;
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(filePath, false, Encoding.UTF8);
                sw.WriteLine("姓名" + "," + "帐号" + "," + "微信号" + "," + "手机号" + "," + "邮箱" + ","
                    + "所在部门" + "," + "职位");
                List<String> strList = new List<String>();
                foreach (DataRow row in dt.Rows)
                {
                    strList.Clear();
                    strList.Add(row["Name"].ToString());
                    strList.Add(row["TypeID"].ToString());
                    strList.Add(row["WeiXiNumber"].ToString());
                    strList.Add(row["MobilePhone"].ToString());
                    strList.Add(row["Email"].ToString());
                    strList.Add(row["Department"].ToString());
                    strList.Add(row["Duty"].ToString());

                    sw.WriteLine(string.Join(",", strList));
                }
            }
            catch (Exception ex)
            {
                blnRet = false;
                throw ex;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Dispose();
                }
            }
            return blnRet;
        }

        #endregion CSV文件生成

        #region 职员相关操作

        /// <summary>
        /// 创建职员运维界面
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="loginName"></param>
        private void SaveOperator(string employeeId, string loginName)
        {
            // Creates the login for a new external employee with an administrator context. The
            // exception whose message equals CONFIG_LIMIT_LOGINNAME_RE is ignored, so registration
            // continues; every other exception is rethrown.
            try
            {
                new UserManager(new LoginUserInfo() { TypeID = ConstDefined.AdminTypeID, IsAdmin = true })
                    .AddOperator(employeeId, loginName, true);
            }
            catch (Exception ex)
            {
                if (ex.Message != UILang.EmployeeManage.CONFIG_LIMIT_LOGINNAME_RE)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 删除职员运维界面
        /// </summary>
        /// <param name="employeeId"></param>
        private void DelOperator(string employeeId)
        {
            // Removes the operator login of an employee before SaveCommunityInterunitRegister
            // deletes that employee.
            try
            {
                new UserManager(new LoginUserInfo() { TypeID = ConstDefined.AdminTypeID, IsAdmin = true })
                        .RemoveOperator(employeeId, true, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion 职员相关操作



        #region 操作微信号企业通讯录

        /// <summary>
        ///  单一职员同步到微信企业号
        /// </summary>
        /// <param name="employeeTypeId"></param>
        private void SyncWeiXinSingleEmployee(string employeeTypeId)
        {
            // Pushes one employee to the WeChat address book. An empty ID, or no incremental rows
            // for that ID, throws. Otherwise the rows are written to a CSV file with a fixed name
            // and uploaded as a temporary file. A batch user-update job is then started with the
            // callback URL, AES key and token of the WeiXinApp_Message Index app.
            try
            {
                DataTable dt = new DataTable();
                CRMWeixin crmWeixin = new CRMWeixin(new LoginUserInfo() { TypeID = ConstDefined.AdminTypeID });
                if (!string.IsNullOrWhiteSpace(employeeTypeId))
                {
                    dt = crmWeixin.GetIncrementalCRMEmployeeByTypeID(employeeTypeId);
                }
                if (dt.Rows.Count > 0)
                {
                    #region 生成CSV文件
                    string fileName = "0000000000" + "_Employee.csv";
                    //获取文件的物理路径
                    string filePath = CreateFile(fileName);
                    //保存到csv文件
                    bool blnRet = SaveEmpToCSVFile(dt, filePath);
                    //写File文件成功
                    if (blnRet)
                    {
                        var wmUploadResult = ZalvoLio.Frame.WeixinQYH.WeiXinMaterialManager.UploadTemporaryFile
                                    (CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token, WeiXinMaterialType.file,
                                        new HttpUploadingFile(filePath, Path.GetFileName(filePath)));
                        var callInfo = crmWeixin.GetCRMWeiXinAppInfo("WeiXinApp_Message", "Index");
                        var url = CRMWeixinAppManager.Instance.WeiXinCallBackBaseUrl + callInfo.WeiXinCallBackUrl;
                        var errInfo = WeiXinAsyncTaskManager.BatchUpdateUser(CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token,
                                    wmUploadResult.media_id, new WeiXinAsyncTaskCallBackInfo()
                                    {
                                        url = url,
                                        encodingaeskey = callInfo.WeiXinAppEncodingAESKey,
                                        token = callInfo.WeiXinAppToken
                                    });
                        // A nonzero errcode is mapped to a readable message and thrown. Only a
                        // started job is saved, with its job ID, as an External async task for the
                        // callback to match.
                        if (errInfo.errcode != 0)
                        {
                            throw new Exception(WeiXinErrCodeMessageMap.getErrMsg(errInfo.errcode));
                        }
                        crmWeixin.SaveAsyncTask(new CRMWeiXinAsyncTask()
                        {
                            JobId = errInfo.jobid,
                            ErrCode = errInfo.errcode.ToString(),
                            WeiXinAsyncTaskType = WeiXinAsyncTaskType.External,
                            ErrMsg = errInfo.errmsg
                        });
                    }
                    else
                    {
                        throw new Exception("导出CSV文件失败。");
                    }
                    #endregion 生成CSV文件
                }
                else
                {
                    throw new Exception("没有可同步的职员信息。");
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 删除微信企业通讯录
        /// </summary>
        /// <param name="employeeTypeId"></param>
        private void DeleteWeiXinSingleEmployee(string employeeTypeId)
        {
            // Deletes the WeChat contact only when the address book has it, so a missing contact
            // is not an error. A nonzero errcode from the delete call throws.
            try
            {
                CRMWeixinAppManager manager = CRMWeixinAppManager.Instance;
                if (manager.IsExistQYHContact(employeeTypeId))
                {
                    var result = WeiXinUserManager.DelUser(CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token, employeeTypeId);
                    if (result.errcode != 0)
                    {
                        throw new Exception("删除微信企业号职员错误：\r\n" +
                        " 1、职员在企业号通讯录中不存在；\r\n" +
                        " 2、须拥有指定职员的管理权限。");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion 企业通讯录操作
    }
}
