/*
 * Handles internal and external mail: folder pages, filtered lists, compose, reply and forward
 * forms and saves, deletion, read marking, sending drafts, background receive and resend tasks,
 * detail and print views, and attachment lists. Internal mail goes through InsideMailManager and
 * external mail through OutsideMailManager. Attachments are kept by AnnexManager under the Email
 * or OutMail object type, keyed by the mail ID as a string. Saving an external mail can also add
 * an internal copy for employees, linked by ExPanMailID and given the external mail's stored
 * attachments. GET actions redirect to the error page on failure, while POST actions pass caught
 * exceptions to CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.CheckAndSign;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Const;
using Newtonsoft.Json;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.BehindTask;
using System.Text;
using DoddleReport;
using DoddleReport.OpenXml;
using System.IO;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Comment;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 邮件处理控制器
    /// </summary>
    public partial class MailController : CrmBaseController
    {
        /// <summary>
        /// 邮件主页
        /// </summary>
        [HttpGet]
        public ActionResult Index()
        {
            try
            {
                //outside mail button
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);

                //关联邮箱配置   
                StringBuilder str = new StringBuilder();
                // An empty keyword is passed, so the tree is built from whatever GetList returns
                // for no filter.
                List<OutsideMailSettingInfo> list = new MailSettingManager().GetList("");
                foreach (var item in list)
                {
                    // Each setting becomes one JavaScript object literal for the view's folder
                    // tree rather than strict JSON. Its children value is a call to treefolder
                    // with the setting's ID and address, so the view must define that function.
                    str.Append(" {");
                    // The default mailbox's text is wrapped in a bold span with a "(默认)" suffix,
                    // while the mail and value fields stay plain for every setting.
                    if (item.IsDefaultMail)
                    {
                        str.Append("\"text\":\"<span class=\\\"bold\\\">" + item.EmailAddress + "(默认)</span>\",");
                    }
                    else
                    {
                        str.Append("\"text\": \"" + item.EmailAddress + "\",");
                    }
                    str.Append("\"mail\": \"" + item.EmailAddress + "\",");
                    str.Append("\"value\": \"" + item.ID + "\",");
                    str.Append("\"isexpend\": true,");
                    str.Append("\"children\": treefolder(" + item.ID + ", \"" + item.EmailAddress + "\")");
                    str.Append(" },");
                }
                // Every entry ends with a comma, so TrimEnd drops only the last one. Settings 3
                // and 5 give " {…}, {…}", and with no settings ds is an empty string.
                ViewBag.ds = str.ToString().TrimEnd(',');

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 内部邮件（接收邮件）列表
        /// </summary>
        [HttpGet]
        public ActionResult Inside_ReceiveBox()
        {
            return View();
        }

        /// <summary>
        /// 内部邮件（发件箱）列表
        /// </summary>
        [HttpGet]
        public ActionResult Inside_SendBox()
        {
            return View();
        }


        /// <summary>
        /// 内部邮件（草稿箱）列表
        /// </summary>
        [HttpGet]
        public ActionResult Inside_DraftBox()
        {
            return View();
        }
        
        [CrmHandleError]
        [HttpPost]
        public ActionResult Inside_DataList(MailFilter filter)
        {
            try
            {
                // The filter's EmployeeTypeID is always the current user's, whatever the client
                // posted.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;

                List<InsideMailInfo> items = new InsideMailManager().GetList(filter);
                // TotalCount is read from filter.TotalCount after GetList has run, not from
                // items.Count, so it reflects whatever GetList leaves on the filter.
                var result = new ListAndTotalCount<InsideMailInfo>()
                {
                    List = items,
                    TotalCount = filter.TotalCount
                };
                return CrmJson(result);
            }
            catch(Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除内部邮件
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult InsideMail_Remove(string ids)
        {
            try
            {
                // Same comma parsing as the other removals: "1,2" gives [1, 2], and a null ids or
                // a bad piece throws before any mail is removed.
                string[] idList = ids.Split(',');
                List<int> selIDs = new List<int>();
                foreach (var str in idList)
                {
                    selIDs.Add(Convert.ToInt32(str));
                }

                new InsideMailManager().Remove(selIDs);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 内部邮件操作:新建、回复、转发
        /// </summary>
        [HttpGet]
        public ActionResult Inside_Operation(int? id, string paction)
        {
            try
            {
                ViewBag.AnnexConfig = ConfigBuilder.Create<AnnexConfigInfo>(true);//附件配置
                // Attachments are looked up under the Email type keyed by the mail ID as a string.
                // With no id the key is an empty string.
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Email, CobjectTypeID = id.HasValue ? id.ToString() : string.Empty });

                InsideMailInfo mail = new InsideMailInfo();
                if (id.HasValue)
                {
                    var mailManager = new InsideMailManager();
                    mail = mailManager.GetItemInfo(id.Value, false);
                    // paction is compared exactly. "replay" prefixes the subject with RE: and adds
                    // the original sender to EmployeeList as a recipient. "forward" only prefixes
                    // FW:, and any other value shows the stored mail unchanged.
                    if (paction == "replay")
                    {
                        mail.Subject = "RE:" + mail.Subject;
                        mail.EmployeeList.Add(new MailReceiverListItem() { TypeID = mail.SenderTypeID, Name = mail.SenderName });
                    }
                    else if (paction == "forward")
                    {
                        mail.Subject = "FW:" + mail.Subject;
                    }
                }

                return View(mail);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// 内部邮件已读的处理
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Inside_SetRead(int id)
        {
            try
            {
                new InsideMailManager().SetInsideMailIsRead(id);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 内部邮件保存：新建、回复、转发
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        [CrmHandleError]
        public ActionResult Inside_Operation(InsideMailInfo mail, string jsonAnnex, string deletedAnnexLst, string paction)
        {
            try
            {
                //主表
                mail.CreateTime = DateTime.Now;
                // Sender and creation time come from the server and session, overriding anything
                // posted with the mail.
                mail.SenderTypeID = CurrentUserInfo.TypeID;
                mail.SenderName = CurrentUserInfo.Name;
                // Content arrives URL-encoded. It is decoded, then run through LocalImageEncode,
                // and a null result is stored as an empty string, so ContentLen is 0 in that case.
                string str = Server.UrlDecode(mail.Content);
                mail.Content = ViewHelper.LocalImageEncode(str) == null ? "" : ViewHelper.LocalImageEncode(str);
                mail.ContentLen = mail.Content == null ? 0 : mail.Content.Length;//邮件内容长度

                // "edit" updates an existing draft: attachments named in deletedAnnexLst are
                // deleted first, and the raw jsonAnnex string goes to Edit. Every other paction
                // adds a new mail with the attachments deserialized here.
                if (paction == "edit")//编辑草稿
                {
                    DeleteAnnex(deletedAnnexLst, CrmBizObjectType.Email);//清除附件库历史数据
                    new InsideMailManager().Edit(mail, jsonAnnex);
                }
                else
                {
                    List<AnnexInfo> annexList = null;
                    // A null, empty or "[]" jsonAnnex leaves annexList null rather than an empty
                    // list.
                    if (!string.IsNullOrEmpty(jsonAnnex) && jsonAnnex != "[]")
                    {
                        annexList = JsonConvert.DeserializeObject(jsonAnnex, typeof(List<AnnexInfo>)) as List<AnnexInfo>;
                    }
                    new InsideMailManager().Add(mail, annexList, deletedAnnexLst, paction);
                }

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 把草稿箱中的邮件发送出去
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult InsideMail_DraftsSend(string ids)
        {
            try
            {
                // IDs are parsed as in the removals, so SendMailFormDraft is called only if every
                // piece converts.
                string[] idList = ids.Split(',');
                List<int> selIDs = new List<int>();
                foreach (var str in idList)
                {
                    selIDs.Add(Convert.ToInt32(str));
                }

                new InsideMailManager().SendMailFormDraft(selIDs);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }


        }

        /// <summary>
        /// 外部邮件（接收邮件)
        /// </summary>
        [HttpGet]
        public ActionResult Outside_ReceiveBox(string id, string mail)
        {
            try
            {
                // The mailbox id and address from the query string go to the view as strings,
                // unparsed and unchecked.
                ViewBag.ID = id;
                ViewBag.Mail = mail;
                return View();

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 外部邮件（发件箱)
        /// </summary>
        [HttpGet]
        public ActionResult Outside_SendBox(string id, string mail)
        {
            try
            {
                ViewBag.ID = id;
                ViewBag.Mail = mail;
                return View();

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 外部邮件（草稿箱)
        /// </summary>
        [HttpGet]
        public ActionResult Outside_DraftBox(string id, string mail)
        {
            try
            {
                ViewBag.ID = id;
                ViewBag.Mail = mail;
                return View();

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult Outside_DataList(MailFilter filter)
        {
            try
            {
                // As with internal mail, the owner is forced from the session, and TotalCount is
                // taken from the filter after GetList rather than from the list length.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;

                List<OutsideMailInfo> items = new OutsideMailManager().GetList(filter);
                var result = new ListAndTotalCount<OutsideMailInfo>()
                {
                    TotalCount = filter.TotalCount,
                    List = items
                };
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除外部邮件
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult OutsideMail_Remove(string ids)
        {
            try
            {
                // "6,8" gives [6, 8]; any piece that does not convert throws, and the error is
                // returned before Remove runs.
                string[] idList = ids.Split(',');
                List<int> selIDs = new List<int>();
                foreach (var str in idList)
                {
                    selIDs.Add(Convert.ToInt32(str));
                }

                new OutsideMailManager().Remove(selIDs);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除外部邮件
        /// </summary>
        [HttpPost]
        public ActionResult RemoveCoOutEmail(int mailid)
        {
            try
            {
                // RemoveCoMail takes a single mail ID. This action has no CrmHandleError
                // attribute, but its own catch still returns errors as JSON.
                new OutsideMailManager().RemoveCoMail(mailid);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 外部邮件操作:新建、回复、转发
        /// </summary>
        [HttpGet]
        public ActionResult Outside_Operation(int? id, string paction, CrmBizObjectType? mailobjtype)
        {
            try
            {
                // EnabledKH is computed as on Index, from the KH module check for the current
                // user.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);

                ViewBag.AnnexConfig = ConfigBuilder.Create<AnnexConfigInfo>(true);//附件配置
                // An empty attachment list is the default, replaced below only when an existing
                // mail is loaded.
                ViewBag.AnnexList = new List<AnnexInfo>();

                OutsideMailInfo mail = new OutsideMailInfo();
                var mailManager = new OutsideMailManager();
                if (id.HasValue)
                {
                    // For a CoOutEmail id, only subject, content and sender name are copied into a
                    // fresh OutsideMailInfo, and the view gets that record's attachments.
                    // ViewBag.MailID is not set on this path.
                    if (mailobjtype.HasValue && mailobjtype == CrmBizObjectType.CoOutEmail)
                    {
                        CoOutMailInfo model = mailManager.GetCoOutMailInfo(id.Value);
                        mail.Subject = model.Subject;
                        mail.Content = model.Content;
                        mail.SenderName = model.SenderName;
                        ViewBag.AnnexList = model.AnnexList;
                    }
                    else
                    {
                        ViewBag.MailID = id;
                        // Otherwise the stored external mail is loaded whole, and ViewBag.MailID
                        // carries its id to the view.
                        mail = mailManager.GetItemInfo(id.Value);
                        ViewBag.AnnexList = mail.AnnexList;
                    }
                    // A reply addresses the original sender by name, and a forward clears the
                    // recipient. Both prefix the subject as internal mail does.
                    if (paction == "replay")
                    {
                        mail.Subject = "RE:" + mail.Subject;
                        mail.ReciverName = mail.SenderName;
                    }
                    else if (paction == "forward")
                    {
                        mail.Subject = "FW:" + mail.Subject;
                        mail.ReciverName = "";
                    }
                }
                else
                {
                    // CheckDefaultEmailBox runs only when composing a new mail, not for replies or
                    // forwards. If it throws, the user lands on the error page instead of the
                    // form.
                    mailManager.CheckDefaultEmailBox();
                }


                return View(mail);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// 外部邮件保存：新建、回复、转发
        /// </summary>
        [CrmHandleError]
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult Outside_Operation(OutsideMailInfo mail, string jsonAnnex, string deletedAnnexLst, string paction, string Employee, string LinkManListID, string InterunitListID)
        {
            try
            {
                //主表
                mail.CreateTime = DateTime.Now;
                mail.SenderTypeID = CurrentUserInfo.TypeID;
                mail.SenderName = CurrentUserInfo.Name;
                string str = Server.UrlDecode(mail.Content);
                mail.Content = ViewHelper.LocalImageEncode(str) == null ? "" : ViewHelper.LocalImageEncode(str);
                mail.ContentLen = mail.Content == null ? 0 : mail.Content.Length;//邮件内容长度
                // The physical and virtual application paths are attached to the mail so the
                // managers receive them along with it.
                mail.AppDir = this.Request.PhysicalApplicationPath;
                mail.VirDir = this.Request.ApplicationPath;

                if (!string.IsNullOrWhiteSpace(LinkManListID))
                {
                    mail.lstLinkMan = new List<MailReceiverListItem>();
                    foreach (string tmp in LinkManListID.Split(Convert.ToChar(7)))
                    {
                        if (!string.IsNullOrWhiteSpace(tmp))
                        {
                            string[] itms = tmp.Split(Convert.ToChar(1));
                            if (itms.Length == 2)
                            {
                                mail.lstLinkMan.Add(new MailReceiverListItem { TypeID = itms[0], Email = itms[1] });
                            }
                        }
                    }
                }
                // Interunit recipients use the same format. This branch tests IsNullOrEmpty, so a
                // whitespace-only string still creates a list, which stays empty because its only
                // record is blank.
                if (!string.IsNullOrEmpty(InterunitListID))
                {
                    mail.lstInterunit = new List<MailReceiverListItem>();
                    foreach (string tmp in InterunitListID.Split(Convert.ToChar(7)))
                    {
                        if (!string.IsNullOrWhiteSpace(tmp))
                        {
                            string[] itms = tmp.Split(Convert.ToChar(1));
                            if (itms.Length == 2)
                            {
                                mail.lstInterunit.Add(new MailReceiverListItem { TypeID = itms[0], Email = itms[1] });
                            }
                        }
                    }
                }
                // Blank copy lists are normalised to empty strings, so the saved mail never holds
                // null or whitespace in these fields.
                if (string.IsNullOrWhiteSpace(mail.CarbonCopyList))
                {
                    mail.CarbonCopyList = "";
                }
                if (string.IsNullOrWhiteSpace(mail.SecretCopyList))
                {
                    mail.SecretCopyList = "";
                }

                //exPan
                InsideMailInfo insideMail = new InsideMailInfo();
                InsideMailManager insideMailManager = new InsideMailManager();
                // When Employee lists internal recipients, a parallel internal mail is prepared
                // with the same subject, length and type, and ID null so it is added as new. Its
                // content is the decoded text before LocalImageEncode, unlike the external mail's
                // content.
                if (!string.IsNullOrWhiteSpace(Employee))
                {
                    insideMail.CreateTime = DateTime.Now;
                    insideMail.SenderTypeID = CurrentUserInfo.TypeID;
                    insideMail.SenderName = CurrentUserInfo.Name;
                    insideMail.Subject = mail.Subject;
                    insideMail.ReciverTypeID = Employee;
                    insideMail.Content = str;
                    insideMail.ContentLen = mail.ContentLen;
                    insideMail.MailType = mail.MailType;
                    insideMail.ID = null;
                }

                List<AnnexInfo> annexList = null;
                // Unlike the internal save, whitespace-only jsonAnnex also leaves annexList null,
                // because IsNullOrWhiteSpace is used.
                if (!string.IsNullOrWhiteSpace(jsonAnnex) && jsonAnnex != "[]")
                {
                    annexList = JsonConvert.DeserializeObject(jsonAnnex, typeof(List<AnnexInfo>)) as List<AnnexInfo>;
                }
                var mailManager = new OutsideMailManager();
                // mailId keeps the ID as posted, before any save, and that is the value AddCoMail
                // receives; null means the mail was new.
                int? mailId = mail.ID;
                if (paction == "edit")//编辑草稿
                {
                    DeleteAnnex(deletedAnnexLst, CrmBizObjectType.OutMail);//清除附件库历史数据
                    // For an existing draft, the internal copy linked to it is found, its Email
                    // attachments are deleted and the copy is removed before the edit, so a fresh
                    // copy can be added afterwards.
                    if (mailId.HasValue)
                    {
                        int id = insideMailManager.GetItemIDByOutMailID(mail.ID.Value);
                        new AnnexManager().DelAll(CrmBizObjectType.Email, id.ToString());
                        insideMailManager.RemoveMail(mail.ID.Value);
                    }
                    mailManager.Edit(mail, annexList);
                    // Attachments are re-read under OutMail and the saved mail's ID, so AddCoMail
                    // and the internal copy get what Edit stored. Reading mail.ID.Value relies on
                    // the mail having an ID at this point.
                    List<AnnexInfo> list = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.OutMail, CobjectTypeID = mail.ID.Value.ToString() });
                    mailManager.AddCoMail(mail, mailId, list, paction);
                    if (!string.IsNullOrWhiteSpace(Employee))
                    {
                        insideMail.ExPanMailID = mail.ID;
                        insideMailManager.Add(insideMail, list);
                    }
                }
                else
                {
                    // New mail: Add receives the parsed attachments, the deleted list and paction.
                    // Then the same attachment lookup, AddCoMail call and optional internal copy
                    // follow as in the edit branch.
                    mailManager.Add(mail, annexList, deletedAnnexLst, paction);
                    List<AnnexInfo> list = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.OutMail, CobjectTypeID = mail.ID.Value.ToString() });
                    mailManager.AddCoMail(mail, mailId, list, paction);
                    if (!string.IsNullOrWhiteSpace(Employee))
                    {
                        insideMail.ExPanMailID = mail.ID;
                        insideMailManager.Add(insideMail, list);
                    }
                }

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 外部邮件接收
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult Outside_ReciveTask(int MailBoxID)
        {
            try
            {
                // The receive job is queued as a background task record stamped with the current
                // user and an error count of 0. The application paths and mailbox ID travel with
                // it to AddReciveTask.
                BehindTaskInfo info = new BehindTaskInfo();
                info.CreatorName = CurrentUserInfo.Name;
                info.CreatorTypeID = CurrentUserInfo.TypeID;
                info.CreateTime = DateTime.Now;
                info.ErrorCount = 0;
                info.TaskType = BehindTaskType.MailReceive;
                new OutsideMailManager().AddReciveTask(info, Request.PhysicalApplicationPath,this.Request.ApplicationPath, MailBoxID);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 重新发送
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult OutsideMail_Resend(string ids)
        {
            try
            {
                // Every piece must convert before the task is built; otherwise the error is
                // returned and nothing is resent.
                string[] idList = ids.Split(',');
                List<int> selIDs = new List<int>();
                foreach (var str in idList)
                {
                    selIDs.Add(Convert.ToInt32(str));
                }

                //再次发送事务任务
                BehindTaskInfo info = new BehindTaskInfo();
                info.CreatorName = CurrentUserInfo.Name;
                info.CreatorTypeID = CurrentUserInfo.TypeID;
                info.CreateTime = DateTime.Now;
                info.ErrorCount = 0;
                info.TaskType = BehindTaskType.MailSend;

                new OutsideMailManager().UpdateDraftSendMail(selIDs, info);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 外部邮件已读的处理
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Outside_SetRead(int id)
        {
            try
            {
                new OutsideMailManager().SetMailIsRead(id);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// （内部及外部）邮件详情
        /// </summary>
        [HttpGet]
        public ActionResult MailDetails(int id, bool isOutsideMail = false)
        {
            try
            {
                //权限控制
                SpecialRightType type = new RightManager().GetSpecialRight(RightModuleSpecialType.PublicEmail);
                bool hasMailRight = type == SpecialRightType.Personal;
                if (!hasMailRight)
                {
                    // 抛出异常
                    throw new BusinessException("您没有邮件功能的权限，无法查看邮件信息。");
                }
                if (isOutsideMail)//外部邮件
                {
                    var mailManager = new OutsideMailManager();
                    var mailInfo = mailManager.GetItemInfo(id);
                    // Only mail of type Reveive is marked read when opened; mail of any other type
                    // is left as it is.
                    if (mailInfo.MailType == MailType.Reveive)
                    {
                        mailManager.SetMailIsRead(id);
                    }
                    ViewBag.MailInfo = mailInfo;                  
                }
                else//内部邮件
                {
                    var insideManager = new InsideMailManager();
                    // Internal mail is loaded with true here, whereas the compose, print and
                    // list-detail actions pass false.
                    var insideInfo = insideManager.GetItemInfo(id, true);
                    if (insideInfo.MailType == MailType.Reveive)
                    {
                        insideManager.SetInsideMailIsRead(id);
                    }
                    ViewBag.MailInfo = insideInfo;
                }
                ViewBag.IsOutsideMail = isOutsideMail;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 外部关联邮件
        /// </summary>
        [HttpGet]
        public ActionResult CoOutMaildetail(int id)
        {
            try
            {
                return View(new OutsideMailManager().GetCoOutMailInfo(id));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 打印邮件
        /// </summary>
        [HttpGet]
        public ActionResult PrintEmail(int id, MailType mailType, int mailSettingID = 0, bool isOutsideMail = false)
        {
            try
            {
                // Read marking follows the mailType query value rather than the loaded mail's own
                // type, and happens only when it is Reveive.
                if (isOutsideMail)//外部邮件
                {
                    var mailManager = new OutsideMailManager();
                    ViewBag.MailInfo = mailManager.GetItemInfo(id);
                    if (mailType == MailType.Reveive)
                    {
                        new OutsideMailManager().SetMailIsRead(id);
                    }
                }
                else
                {
                    var mailManager = new InsideMailManager();
                    ViewBag.MailInfo = mailManager.GetItemInfo(id, false);
                    if (mailType == MailType.Reveive)
                    {
                        new InsideMailManager().SetInsideMailIsRead(id);
                    }
                }
                // The view receives the mail type as an int, plus the setting ID (0 when omitted)
                // and the inside/outside flag.
                ViewBag.MailType = (int)mailType;
                ViewBag.MailSettingID = mailSettingID;
                ViewBag.IsOutsideMail = isOutsideMail;
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

            // View() sits after the try, so it runs only when no exception has already redirected
            // to the error page.
            return View();
        }

        /// <summary>
        /// （列表中）邮件详情
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetMailDetails(int id, MailType? mailType, int mailSettingID = 0, bool isOutsideMail = false)
        {
            try
            {
                // A missing mailType falls back to the enum's default value. The JSON returned is
                // the whole mail from whichever manager matches isOutsideMail.
                if (!mailType.HasValue)
                {
                    mailType = default(MailType);
                }
                if (isOutsideMail)
                {
                    return CrmJson(new OutsideMailManager().GetItemInfo(id));
                }
                else
                {
                    return CrmJson(new InsideMailManager().GetItemInfo(id, false));
                }
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取内部邮件收件人
        /// </summary>
        [HttpGet]
        public CrmJsonResult GetInnerMailReceivers(int id)
        {
            try
            {
                var list = new InsideMailManager().GetReceiverEmployees(id);

                // Receiver names are joined with commas, so two receivers A and B give "A,B", and
                // no receivers give an empty string.
                return CrmJson(string.Join(",", list.Select(item => item.Name)));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 邮件内容页面 
        /// </summary>
        [HttpGet]
        public ActionResult MailContent()
        {
            return View();
        }

        /// <summary>
        /// 邮件附件页面 
        /// </summary>
        [HttpGet]
        public ActionResult AnnexList(int id, CrmBizObjectType mailobjtype)
        {
            try
            {
                // The view gets just the id and object type, the same pair that AnnexDataList
                // takes to list attachments.
                ViewBag.ID = id;
                ViewBag.mailobjtype = mailobjtype;
                return View();

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 附件列表
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult AnnexDataList(int id, CrmBizObjectType mailobjtype)
        {
            try
            {
                List<AnnexInfo> items = new List<AnnexInfo>();

                // The attachment key is the object type plus the owner ID as a string, matching
                // how mail attachments are looked up elsewhere here. A null result from GetList is
                // reported with TotalCount 0.
                AnnexFilter filter = new AnnexFilter();
                filter.CobjectType = mailobjtype;
                filter.CobjectTypeID = id.ToString();
                items = new AnnexManager().GetList(filter);
                var result = new ListAndTotalCount<AnnexInfo>()
                {
                    List = items,
                    TotalCount = items != null ? items.Count : 0
                };
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
