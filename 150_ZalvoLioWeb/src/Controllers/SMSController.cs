/*
 * An ASP.NET MVC controller for SMS in the CRM. It serves pages for settings, send records, bulk
 * and manual sending, templates, groups, the signature and the account, plus the AJAX posts behind
 * them. The GET pages load data into a model or ViewBag and redirect to an error page on
 * exception. The data and POST actions return CrmJson with either a result or the caught
 * exception. Both sending paths build SmsInfo lists stamped with the current user's TypeID and the
 * current time, append the saved signature when one exists, and hand the list to
 * SmsDefaultManager.Send.
 */
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public class SMSController : CrmBaseController
    {
        #region 配置
        [HttpGet]
        public ActionResult ParameterSetting()
        {
            try
            {
                // Builds the SMS settings object and uses it as the page model. Any exception here
                // leads to the error page rather than a JSON reply, as in the other GET page
                // actions.
                var si = ConfigBuilder.Create<SmsConfigInfo>(true);
                return View(si);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 短信发送记录
        [CrmHandleError]
        public ActionResult SmsDataList(SmsFilter filter)
        {
            try
            {
                // Keywords come URL-encoded from the client, so they are decoded before filtering.
                // Null or whitespace keywords are passed on unchanged.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                // Getlist receives the filter object itself. TotalCount on the next line is read
                // from that filter after the call, not from list.Count, so the reported total is
                // whatever the filter holds once Getlist returns.
                var list = new SmsDefaultManager().Getlist(filter);
                return CrmJson(new ListAndTotalCount<SmsInfo>() { List = list, TotalCount = filter.TotalCount });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 群发短信
        [HttpGet]
        public ActionResult GroupSendIndex()
        {
            try
            {
                // These three ViewBag values feed the page: whether SMS is enabled, the current
                // user's templates, and whether the Customer module is valid for this user.
                ViewBag.hasSms = RightHelper.SmsEnable();
                ViewBag.Template = new SmsTemplateManager().GetList(CurrentUserInfo.TypeID);
                ViewBag.EnableKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Customer, CurrentUserInfo.TypeID);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [CrmHandleError]
        [HttpPost]
        public ActionResult GroupSendIndex(SmsInfo group, string str)
        {
            try
            {
                // When str is blank the list stays empty. Send is still called, with zero items,
                // and the reply reports total 0.
                var list = new List<SmsInfo>();
                if (!string.IsNullOrWhiteSpace(str))
                {//人员数据一般来说不为空
                    // The signature is appended once, before the loop, so every recipient gets
                    // identical text. For example, content "Hello" with signature "ABC" becomes
                    // "Hello【ABC】".
                    var signName = new SmsSignManager().GetName(CurrentUserInfo.TypeID);
                    if (!string.IsNullOrEmpty(signName))
                    {
                        group.Content = group.Content + "【" + signName + "】";
                    }
                    JsonSerializer js = new JsonSerializer();
                    // str is URL-decoded and parsed as a JSON array of SmsInfo. Only the receiver
                    // fields are copied from each item; content, sender and send time are set
                    // here. Malformed JSON makes Deserialize throw, and the catch returns the
                    // error via CrmJson(ex).
                    JsonTextReader jr = new JsonTextReader(new System.IO.StringReader(Server.UrlDecode(str)));
                    List<SmsInfo> SmsInfoList = js.Deserialize<List<SmsInfo>>(jr);
                    foreach (var item in SmsInfoList)
                    {
                        list.Add(new SmsInfo()
                        {
                            RecevierType = item.RecevierType,
                            ReceiverName = item.ReceiverName,
                            ReceiverMobile = item.ReceiverMobile,
                            ReceiverID = item.ReceiverID,
                            Content = group.Content,
                            SenderTypeId = CurrentUserInfo.TypeID,
                            SendTime = DateTime.Now,
                        });
                    }
                }
                // total is the number of messages built here, while rows is whatever Send returns
                // for them.
                return CrmJson(new { total = list.Count, rows = new SmsDefaultManager().Send(list) });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 发送短信
        [HttpGet]
        public ActionResult ManagerIndex()
        {
            return View();
        }

        [HttpGet]
        public ActionResult SignSetting()
        {
            try
            {
                // Loads the signature saved for the current user so the page can show it for
                // editing.
                ViewBag.Name = new SmsSignManager().GetName(CurrentUserInfo.TypeID);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult SignSetting(string name)
        {
            try
            {
                // Saves the signature under the current user's TypeID. Both send actions read it
                // back with GetName and append it to outgoing content.
                new SmsSignManager().Save(CurrentUserInfo.TypeID, name);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult SendOperation()
        {
            return View();
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult SendOperation(string content, string phonelist)
        {
            try
            {
                var smsList = new List<SmsInfo>();
                // Trailing commas are trimmed, so "a,b," splits into two numbers instead of
                // leaving an empty last entry. A null phonelist throws here and is returned
                // through CrmJson(ex).
                var PhoneStr = phonelist.TrimEnd(',');
                var phones = PhoneStr.Split(',');
                var signName = new SmsSignManager().GetName(CurrentUserInfo.TypeID);
                if (!string.IsNullOrEmpty(signName))
                {
                    content = content + "【" + signName + "】";
                }
                // Each number becomes its own SmsInfo with receiver type Employee and no receiver
                // name or ID. All of them share the signed content.
                foreach (var item in phones)
                {
                    var sms = new SmsInfo();
                    sms.Content = content;
                    sms.SenderTypeId = CurrentUserInfo.TypeID;
                    sms.SendTime = DateTime.Now;
                    sms.RecevierType = SMSRecevierType.Employee;
                    sms.ReceiverMobile = item;
                    smsList.Add(sms);
                }
                // The result of Send is not used. The client gets "OK" whenever no exception was
                // thrown.
                new SmsDefaultManager().Send(smsList);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult Remove(string ids)
        {
            try
            {
                // ids is a comma-separated list of integers. Convert.ToInt32 throws
                // FormatException on an empty or non-numeric entry. That happens before
                // RemoveSmsSendRecord runs, so no record is removed and the error goes back as
                // JSON.
                string[] Id = ids.Split(',');
                var idList = new List<int>();
                foreach (var item in Id)
                {
                    idList.Add(Convert.ToInt32(item));
                }
                new SmsDefaultManager().RemoveSmsSendRecord(idList);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 短信模板
        [HttpGet]
        public ActionResult TemplateIndex()
        {
            return View();
        }

        [HttpGet, CrmHandleError]
        public ActionResult TemplateDataList()
        {
            try
            {
                // The template list is scoped to the current user's TypeID. TotalCount is sent as
                // 0 here rather than the list length, unlike GroupDataList.
                var list = new SmsTemplateManager().GetList(CurrentUserInfo.TypeID);
                return CrmJson(new ListAndTotalCount<SmsTemplateInfo>()
                {
                    List = list,
                    TotalCount = 0
                });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult TemplateOperation(int? id)
        {
            try
            {
                // A new template gets an empty SmsTemplateInfo and a length of "0". An existing
                // one passes its content length to the view as a string, e.g. content of 12
                // characters gives "12".
                var smsInfo = new SmsTemplateInfo();
                if (id.HasValue)
                {
                    smsInfo = new SmsTemplateManager().GetTemplateInfo(id.Value);
                    ViewBag.txtlength = smsInfo.Content.Length.ToString();
                }
                else
                {
                    ViewBag.txtlength = "0";
                }
                return View(smsInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult TemplateOperation(SmsTemplateInfo o)
        {
            try
            {
                // The owner is set from the current user, overriding any posted value. Whether ID
                // has a value decides between Edit and Add.
                o.EmployeeTypeID = CurrentUserInfo.TypeID;
                if (o.ID.HasValue)
                    new SmsTemplateManager().Edit(o);
                else
                    new SmsTemplateManager().Add(o);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult GetTemplateInfo(int? tempID)
        {
            try
            {
                // Without a tempID the action returns an empty string. With one it returns only
                // the template's Content, not the whole template object.
                if (tempID.HasValue)
                {
                    var templateInfo = new SmsTemplateManager().GetTemplateInfo(tempID.Value);
                    return CrmJson(templateInfo.Content);
                }
                else
                {
                    return CrmJson("");
                }
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult TemplateRemove(string ids)
        {
            try
            {
                // Parsed the same way as in Remove: one bad entry throws before any template is
                // removed.
                string[] Id = ids.Split(',');
                var idList = new List<int>();
                foreach (var item in Id)
                {
                    idList.Add(Convert.ToInt32(item));
                }
                new SmsTemplateManager().Remove(idList);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 短信群组
        #region 群管理
        [HttpGet]
        public ActionResult GroupManagerIndex()
        {
            return View();
        }
        #endregion

        #region 群选择
        [HttpGet]
        public ActionResult GroupSelectIndex()
        {
            return View();
        }

        #endregion

        #region 群管理
        [CrmHandleError, HttpGet]
        public ActionResult GroupDataList()
        {
            try
            {
                // Groups are scoped to the current user. With no paging here, TotalCount is simply
                // the list length.
                var list = new SmsGroupManager().GetList(CurrentUserInfo.TypeID);
                return CrmJson(new ListAndTotalCount<SmsGroupInfo>()
                {
                    List = list,
                    TotalCount = list.Count
                });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult GroupOperation(int? id)
        {
            try
            {
                // EnableKH also sets the default type of a new group: CRM when the Customer module
                // is valid, otherwise General. Existing groups keep the type they were stored
                // with.
                ViewBag.EnableKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Customer, CurrentUserInfo.TypeID);
                SmsGroupInfo group;
                if (id.HasValue)
                {
                    group = new SmsGroupManager().GetGroupInfo(id.Value);
                }
                else
                {
                    group = new SmsGroupInfo();
                    group.Type = (ViewBag.EnableKH) ? MsgGroupType.CRM : MsgGroupType.General;
                }
                return View(group);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError, HttpPost]
        public ActionResult GroupMember(int id)
        {
            try
            {

                // Only the group's Member collection is returned to the caller, not the rest of
                // the group.
                var group = new SmsGroupManager().GetGroupInfo(id);
                return CrmJson(group.Member);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult GroupOperation(SmsGroupInfo g, string Ids)
        {
            try
            {
                // Ids is a URL-encoded JSON array of members. Their TypeID values are joined with
                // commas into g.TypeID, so members with TypeIDs "A1" and "B2" give "A1,B2". When
                // Ids is blank, Member and TypeID keep whatever was bound from the post.
                if (!string.IsNullOrWhiteSpace(Ids))
                {
                    var js = new JsonSerializer();
                    var jr = new JsonTextReader(new System.IO.StringReader(Server.UrlDecode(Ids)));
                    g.Member = js.Deserialize<List<SmsGroupMemberInfo>>(jr);
                    var S = new List<string>();
                    foreach (var m in g.Member)
                    {
                        S.Add(m.TypeID);
                    }
                    g.TypeID = string.Join(",", S);
                }
                // The creator is set from the current user before saving. A missing ID means Add;
                // otherwise the group is edited.
                g.CreatorTypeID = CurrentUserInfo.TypeID;
                if (!g.ID.HasValue)
                    new SmsGroupManager().Add(g);
                else
                    new SmsGroupManager().Edit(g);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult JoinGroupOperation(MsgGroupType type, string ids)
        {
            try
            {
                // A blank ids value goes straight to the error page, whose message says the
                // customer contact IDs must not be empty.
                if (string.IsNullOrWhiteSpace(ids))
                {
                    return RedirectToErrorPage("客户联系人ID不能为空");
                }
                // DisPlay is true only when ids holds a single entry. For example "5" gives true
                // and "5,6" gives false.
                ViewBag.DisPlay = (ids.Split(',').Length == 1);
                ViewBag.IDS = ids;
                ViewBag.MsgGroupType = (int)type;
                ViewBag.GroupList = new SmsGroupManager().GetList(CurrentUserInfo.TypeID);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 用于增加短信联系人，组存在则添加到当前组中否则新建组
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult JoinGroupOperation(SmsGroupInfo groupInfo)
        {
            try
            {
                // The creator is stamped first. With an ID, the posted members are added to that
                // existing group; without one, the same object is saved as a new group. The reply
                // is true when no exception occurred.
                groupInfo.CreatorTypeID=CurrentUserInfo.TypeID;
                if (groupInfo.ID.HasValue)
                {
                    new SmsGroupManager().AddMemberToGroup(groupInfo);
                }
                else
                {

                    new SmsGroupManager().Add(groupInfo);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult GroupRemove(string ids)
        {
            try
            {
                // Same parsing as the other removals: an invalid id throws before
                // SmsGroupManager.Remove is called.
                string[] Id = ids.Split(',');
                var idList = new List<int>();
                foreach (var item in Id)
                {
                    idList.Add(Convert.ToInt32(item));
                }
                new SmsGroupManager().Remove(idList);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #endregion

        #region 账号管理
        /// <summary>
        /// 修改账户页面加载
        /// </summary>
        [HttpGet]
        public ActionResult UpdateAccount()
        {
            try
            {
                // Loads the same settings object as ParameterSetting, to prefill the account form.
                var sms = ConfigBuilder.Create<SmsConfigInfo>(true);
                return View(sms);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 仅保存配置，用于修改账号后
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult changeAccount(SmsConfigInfo sms)
        {
            try
            {
                // Only saves the posted settings. Unlike UpdateAccount, no account change is sent
                // through SmsDefaultManager first.
                ConfigUpdater.SaveToDatabase<SmsConfigInfo>(sms);
                return CrmJson("ok");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 修改账号
        /// </summary>
        [CrmHandleError, HttpPost]
        public ActionResult UpdateAccount(SmsConfigInfo sms)
        {
            try
            {
                //修改账户
                new SmsDefaultManager().UpdateAccount(sms.MobileUserName
                    , sms.MobileUserPassword
                    , sms.MobileUserLinkname
                    , sms.MobileUserEmail
                    , sms.MobileUserEntname
                    , sms.MobileUserPhone
                    , sms.MobileUserMobile
                    );
                // The settings are saved only after UpdateAccount returns without throwing. If the
                // account update fails, the stored configuration is left as it was.
                ConfigUpdater.SaveToDatabase<SmsConfigInfo>(sms);
                return CrmJson("ok");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 注册账号
        /// </summary>
        [CrmHandleError, HttpPost]
        public ActionResult SmsAccountRegister(SmsConfigInfo sms)
        {
            try
            {
                new SmsDefaultManager().Register(new SmsAccountInfo()
                {
                    Account = sms.MobileUserName,
                    CompanyName = sms.MobileUserEntname,
                    CompanyPhone = sms.MobileUserPhone,
                    Contact = sms.MobileUserLinkname,
                    Email = sms.MobileUserEmail,
                    Mobile = sms.MobileUserMobile,
                    Password = sms.MobileUserPassword
                });
                // Same order as UpdateAccount: if Register throws, the settings are not saved and
                // the error is returned as JSON.
                ConfigUpdater.SaveToDatabase<SmsConfigInfo>(sms);
                return CrmJson("ok");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 临时手动输入接收者页面
        [HttpGet]
        public ActionResult ManualInputReceiver()
        {
            return View();
        }
        #endregion

        #region 账户操作
        [HttpPost, CrmHandleError]
        public ActionResult SmsAccountInfo(string Account, string Pwd)
        {
            try
            {
                // The account and password are passed straight to GetSmsAccountInfo, and its
                // result is serialized as-is.
                return CrmJson(new SmsDefaultManager().GetSmsAccountInfo(Account, Pwd));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        [HttpPost, CrmHandleError]
        public ActionResult Recharge(string CardNo)
        {
            try
            {
                // The card number goes to Charge unchanged. "OK" means only that no exception was
                // thrown.
                new SmsDefaultManager().Charge(CardNo);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        [HttpPost, CrmHandleError]
        public ActionResult getBalance()
        {
            try
            {
                // Returns whatever GetBalance reports, with no account arguments taken from the
                // request.
                return CrmJson(new SmsDefaultManager().GetBalance());
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 设置短信开启或关闭
        /// </summary>
        [HttpPost, CrmHandleError]
        public ActionResult SmsEnableOrDisable(bool enable)
        {

            try
            {
                // Stores "yes" or "no" under the IfAllowUseMobileMsg key. It then clears the cache
                // entry keyed by the SmsConfigInfo type name, so a cached settings object does not
                // keep the old switch value.
                ConfigUpdater.SaveToDatabase("IfAllowUseMobileMsg", (enable)?"yes":"no");
                ConfigBuilder.ClearConfigCache(typeof(SmsConfigInfo).ToString());
                return CrmJson("ok");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
