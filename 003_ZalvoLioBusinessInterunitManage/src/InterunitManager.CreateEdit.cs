/*
 * Creates, bulk-creates, edits, merges and re-classifies customer records by checking business
 * rules, validating the data, handing writes to the DAL and then running follow-up work on
 * success. Create and edit share one sequence: normalize the record, enforce the leaf-node rules
 * for style and department, require a manager, run GetValidateInfo, write, then store custom form
 * values, phone numbers and a log entry. If the saved record is waiting for audit, both also
 * notify the auditors. Each write ends by queuing a pinyin-extraction background task for the
 * affected ids. Unexpected exceptions are logged and rethrown as ProgramException, while
 * CrmCustomException passes through untouched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common.Util;
using System.Collections;
using System.Reflection;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.WeiXinManage;

namespace ZalvoLio.Business.InterunitManage
{
    public partial class InterunitManager : CrmBllBase, IComment
    {

        #region 创建新的往来单位信息

        /// <summary> 
        /// 创建新的往来单位信息 
        /// </summary> 
        public InterunitValidateResult CreateInterunit(InterunitInfo newInfo, LinkManInfo linkMan, CrmBizObjectType? coObjectA = null, string coObjectATypeId = "", string coObjectOP = "",CRMWeiXinNewsInfo wxmessageinfo=null)
        {
            // Everything below sits in one try block, so any non-CrmCustomException, including DAL
            // or reflection errors, is logged once at the bottom and surfaces to the caller as a
            // ProgramException carrying only the message.
            try
            {
                //客户数量限制验证
                if (Configuration.Instance.isTrialVer || Configuration.Instance.Expired)
                {
                    // Trial and expired installs are capped at 100 customers. For example, with 99
                    // existing rows one more create is allowed, and at 100 every further create is
                    // refused before any data is touched.
                    if (DAL.SelectInterunitTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "客户", 100), null, -1);
                    }
                }

                //初始化数据
                InitInterunitInfo(newInfo);

                //客户相关的系统配置
                CustomerConfigInfo config = SystemConfigManager.Create<CustomerConfigInfo>(true);

                //判断分类为树叶验证
                TreeCommonManager treeMan = new TreeCommonManager(TreeType.InterunitStyle, this.CurrentUserInfo);
                // When the config disallows it, a style or department node that still has children
                // cannot hold a new customer, so a customer can only be placed on a leaf.
                TreeCommonManager deptMan = new TreeCommonManager(TreeType.Department, this.CurrentUserInfo);
                // This check runs after InitInterunitInfo, so it sees the Style value as
                // normalized there rather than as passed in.
                if (!config.AllowCreateInLeafStyle && treeMan.HasChildren(newInfo.Style, 1))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFSTYLE);
                }
                // The department check works the same way as the style check, using the department
                // tree manager.
                if (!config.AllowCreateInLeafDepartment && deptMan.HasChildren(newInfo.Department, 1))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFDEPT);
                }

                //如果负责人ID为空则报错 
                if (string.IsNullOrWhiteSpace(newInfo.ManagerTypeID))
                {
                    // A record without a manager is rejected before validation, so GetValidateInfo
                    // can assume ManagerTypeID is filled.
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_NOMANAGERTYPEID);
                }

                //个人客户信息生成(有联系人信息传入说明此客户是个人客户)
                if (newInfo.PersonCustomer)
                {
                    // Sex defaults to Male when unset, so the Value read in the initializer below
                    // cannot be null.
                    newInfo.InterunitSex = newInfo.InterunitSex.HasValue ? newInfo.InterunitSex.Value : SexType.Male;
                    // For a person customer, any linkMan passed in is discarded and replaced by a
                    // default contact copied from the customer's own fields. isSL and
                    // DefaultLinkMan are both set to 1.
                    linkMan = new LinkManInfo
                    {
                        Name = newInfo.Name,
                        OfficePhone = newInfo.Telephone,
                        Fax = newInfo.Fax,
                        OfficeEMail = newInfo.Email,
                        MobilePhone = newInfo.InterunitMobilePhone,

                        QQNum = newInfo.InterunitQQNum,
                        Sex = newInfo.InterunitSex.Value.ToString(),
                        BirthDay = newInfo.InterunitBirthday,
                        isSL = 1,

                        Holiday1 = newInfo.Holiday1,
                        Holiday2 = newInfo.Holiday2,
                        Holiday3 = newInfo.Holiday3,
                        Holiday4 = newInfo.Holiday4,
                        Holiday5 = newInfo.Holiday5,

                        //联系人备注/说明
                        Description = newInfo.Description,
                        //是默认联系人
                        DefaultLinkMan = 1
                    };
                }
                // The contact's mobile number is copied onto the customer before validation, so
                // the validator checks the number that will actually be stored.
                if (linkMan != null)
                {
                    newInfo.MobilePhone = linkMan.MobilePhone;
                }

                //验证客户信息
                InterunitValidateResult result = GetValidateInfo(newInfo, false);
                // A failed validation skips the whole write block, and the result is returned as a
                // normal value carrying the reasons rather than being thrown.
                if (result.ValidatePass)
                {
                    // newInfo is passed by ref. Every step after this reads newInfo.TypeID, so
                    // they rely on the value the insert leaves in it.
                    int i = DAL.InsertInterunit(this.CurrentUserInfo.TypeID,this.CurrentUserInfo.Name, ref newInfo,ModuleValidateManager.Instance.IsEssenceCRM,ModuleValidateManager.Instance.IsECTSaas);

                    // A return of 0 is the only success path. Any other code ends in a
                    // BusinessException in the else branch.
                    if (i == 0)
                    {
                        LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Add, CrmBizObjectType.Client, GetLogDescriptionByDel(newInfo.TypeID, newInfo.Style));

                        //添加自定义属性值
                        new FormValueManager(this.CurrentUserInfo).SetValue(FormFieldType.Interunit, newInfo.UsetempletID.Value, newInfo.TypeID, FormDataType.Interunit, newInfo.DynamicPropertys);

                        //生成电话号码
                        if (!string.IsNullOrWhiteSpace(newInfo.Telephone))
                        {
                            // Both ASCII and full-width commas and semicolons separate numbers.
                            // Each piece is checked exactly as entered, with no stripping of
                            // separators, so "010-1234" is tested as written.
                            string[] telephoneList = newInfo.Telephone.Split(new char[] { ',', '，', ';', '；' });
                            foreach (string item in telephoneList)
                            {
                                // Pieces that are neither a mobile nor a phone number, including
                                // empty pieces from doubled separators, are silently dropped.
                                if (DataFormatValidate.IsMobileNo(item) || DataFormatValidate.IsPhoneNo(item))
                                {
                                    // Each accepted number is stored with an empty third argument
                                    // and a 0 flag.
                                    DAL.InsertInterunitPhoneNo(item, newInfo.TypeID, string.Empty, 0);
                                }
                            }
                        }

                        //创建联系人
                        if (linkMan != null)
                        {
                            // The contact is only linked to the customer now, because the
                            // customer's TypeID does not exist until the insert above.
                            linkMan.InterunitTypeID = newInfo.TypeID;
                            // The person-customer flag is passed along so the contact manager can
                            // tell the auto-built contact from an ordinary one.
                            LinkMananager man = new LinkMananager(this.CurrentUserInfo);
                            man.LinkManOperation(linkMan, newInfo.PersonCustomer);
                        }

                        //创建对象关系
                        if (coObjectA.HasValue && !string.IsNullOrWhiteSpace(coObjectATypeId))
                        {
                            // The relation is only written when both the source object type and
                            // its id are given. A type without an id, or an id without a type, is
                            // ignored.
                            BasicObjectManagerDAL pubDAL = new BasicObjectManagerDAL();
                            // The new customer is always stored as the second (Client) side of an
                            // Association relation, and coObjectOP is passed through as given.
                            pubDAL.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.Association, coObjectA.Value,
                                coObjectATypeId, CrmBizObjectType.Client, newInfo.TypeID, 0, "", coObjectOP);
                        }

                        //提交审核的客户XML格式审核信息
                        InterunitInfo tempInterunit = this.GetInterunitInfo(newInfo.TypeID, false);
                        // The record is re-read instead of using newInfo, because the audit status
                        // and the StyleName used in the message text come from the stored row.
                        if (tempInterunit != null && tempInterunit.AuditStatus.HasValue && tempInterunit.AuditStatus.Value == CustomerAuditStatus.WaitingAudit)
                        {
                            // Auditors are looked up by the customer's style. When none are found,
                            // no notification of either kind is sent.
                            List<EmployeeInfo> listee = this.GetInterunitAuditUser(newInfo.Style);
                            if (listee != null && listee.Count > 0)
                            {
                                // The in-app notification is addressed to the customer record
                                // through SourceType and SourceTypeID, so it can link back to that
                                // customer.
                                CrmImMessageInfo message = new CrmImMessageInfo();
                                message.MsgType = MessageType.Notification;
                                message.SenderName = this.CurrentUserInfo.Name;
                                message.SenderTypeID = this.CurrentUserInfo.TypeID;
                                message.BeginSendTime = DateTime.Now;
                                message.IsRead = false;
                                message.SourceType = MessageSourceType.客户提醒;
                                message.SourceTypeID = newInfo.TypeID;
                                message.Subject = newInfo.Name;
                                // The auditors' employee TypeIDs become the recipient list, which
                                // is shared by the in-app message and the WeChat message.
                                List<string> list = new List<string>();
                                foreach (EmployeeInfo info in listee)
                                {
                                    list.Add(info.TypeID);
                                }
                                StringBuilder builder = new StringBuilder();
                                // The text names the current user, the current time, the style
                                // name and the customer name, in that order, matching placeholders
                                // {0} to {3}.
                                builder.Append(string.Format("{0}于{1}在{2}主分类下新增客户【{3}】,请你审批", this.CurrentUserInfo.Name, DateTime.Now, tempInterunit.StyleName, newInfo.Name));
                                // The RESLINK token carries the customer id and the numeric Client
                                // object type, separated by '|', inside the 『』 brackets.
                                builder.Append("『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)CrmBizObjectType.Client + "]』");
                                message.Content = builder.ToString();

                                // SendWithoutException is used so a delivery problem does not undo
                                // a customer that has already been saved.
                                CrmMsgSendResult crmresult = MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, message, null, list, false, false);

                                // wxmessageinfo is passed by ref and may be created or replaced
                                // here. The WeChat message is only sent if it is non-null
                                // afterwards.
                                AppMessageInit(newInfo.TypeID, ref wxmessageinfo);
                                if (wxmessageinfo != null)
                                {
                                    // The WeChat message reuses the recipient list and repeats the
                                    // in-app wording with a trailing full stop, under a fixed app
                                    // key and title.
                                    wxmessageinfo.AppKey = "WeiXinApp_DoWork";
                                    wxmessageinfo.messagecontent = string.Format("{0}于{1}在{2}主分类下新增客户【{3}】,请你审批。", this.CurrentUserInfo.Name, DateTime.Now, tempInterunit.StyleName, newInfo.Name);
                                    wxmessageinfo.Title = "客户审批";
                                    wxmessageinfo.toUser = list;
                                    // Errors from the WeChat send are appended to the in-app send
                                    // result instead of being thrown.
                                    crmresult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                }
                            }
                        }

                        //创建后台拼音抽取及分类纳入任务
                        BehindTaskManager manBehindTask = new BehindTaskManager(this.CurrentUserInfo);
                        // The pinyin-extraction task is queued last and in the Wait state with
                        // zero errors, so it only runs for a customer whose insert and follow-up
                        // steps got this far.
                        manBehindTask.Add(new BehindTaskInfo
                        {
                            CreatorTypeID = this.CurrentUserInfo.TypeID,
                            TaskType = BehindTaskType.CustomerPinyinExtract,
                            TaskState = BehindTaskStateType.Wait,
                            CobjectTypeId = newInfo.TypeID,
                            ErrorCount = 0
                        });
                    }
                    else
                    {
                        // Known DAL failure codes map to specific messages: -102 to the
                        // name-exists message and -101 to the serial-number-exists message. Any
                        // other non-zero code falls through to the generic create-failed message.
                        switch (i)
                        {
                            case -102:
                                throw new BusinessException(UILang.CustomerManage.CUSTOMER_NAME_EXIST);

                            case -101:
                                throw new BusinessException(UILang.CustomerManage.CUSTOMER_SERIALNUMBER_EXIST);
                        }
                        throw new BusinessException(UILang.CustomerManage.CUSTOMER_CREATEFAIL);
                    }
                }
                //验证失败，返回失败原因信息
                return result;
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown as is, so business messages reach the caller
                // unchanged and are not logged as unknown errors.
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Only ex.Message goes into the new exception. The full exception text, with its
                // stack trace, is kept only in the log line written just before.
                throw new ProgramException(ex.Message);
            }
        }
        #endregion


        /// <summary>批量新增客户</summary>
        /// <param name="bacthInfo">批量新增的客户列表信息相关</param>
        public object BatchCreateInterunit(InterunitBacthInputInfo bacthInfo)
        {
            // Unlike CreateInterunit, this path has no trial-count limit and no manager check.
            // Leaf rules are checked once for the batch-level style and department, not per item.
            try
            {
                //客户相关的系统配置
                CustomerConfigInfo config = SystemConfigManager.Create<CustomerConfigInfo>(true);

                //判断分类为树叶验证
                TreeCommonManager treeMan = new TreeCommonManager(TreeType.InterunitStyle, this.CurrentUserInfo);
                TreeCommonManager deptMan = new TreeCommonManager(TreeType.Department, this.CurrentUserInfo);
                if (!config.AllowCreateInLeafStyle && treeMan.HasChildren(bacthInfo.StyleTypeId, 1))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFSTYLE);
                }
                if (!config.AllowCreateInLeafDepartment && deptMan.HasChildren(bacthInfo.DepartmentTypeId, 1))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFDEPT);
                }

                //验证客户信息
                foreach (InterunitBacthInputItemInfo entity in bacthInfo.Items)
                {
                    // Only name, phone, email, Main (into Field4), full address (into Field1) and
                    // the two contacts' mobiles are copied for validation. Every other field stays
                    // at its default.
                    InterunitInfo info = new InterunitInfo { UsetempletID = bacthInfo.TemplateId };
                    info.Name = entity.Name;
                    info.Telephone = entity.Telephone;
                    info.Email = entity.Email;
                    info.Field4 = entity.Main;
                    info.Field1 = entity.FullAddress;
                    info.MobilePhone = entity.LinkMan1 != null ? entity.LinkMan1.Mobilephone : string.Empty;
                    info.MobilePhone2 = entity.LinkMan2 != null ? entity.LinkMan2.Mobilephone : string.Empty;

                    // Validation runs for every item before anything is written. If one item
                    // fails, the whole batch is rejected.
                    InterunitValidateResult result = GetValidateInfo(info, false);
                    //验证失败，返回失败原因信息
                    if (!result.ValidatePass)
                    {
                        // Returns on the first failing item, with ErrorType 0 and that item's
                        // result. Callers must handle this shape as well as the success shape at
                        // the end.
                        return new { ErrorType = 0, Result = result };
                    }
                }
                //批量创建客户信息
                int recordCount;
                // The DAL inserts the whole batch, reports the number of records created through
                // recordCount, and returns one row per item with its outcome.
                DataTable dt = DAL.BatchInsertInterunit(bacthInfo, out recordCount);

                List<object> retList = new List<object>();
                List<string> list = new List<string>();
                List<string> list1 = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    // Only IsFailed values 1 and 2 count as created. Any other value is reported
                    // back by name with the row's Description as the error.
                    if (Convert.ToInt32(row["IsFailed"]) != 1 && Convert.ToInt32(row["IsFailed"]) != 2)
                    {
                        retList.Add(new { Name = row["Name"].ToString(), Err = row["Description"].ToString() });
                    }
                    else
                    {
                        // The two success codes send ids to different background task types: 1 to
                        // plain pinyin extraction and 2 to extraction from email.
                        int sucType = Convert.ToInt32(row["IsFailed"]);
                        if (sucType == 1)
                        {
                            list.Add(row["TypeID"].ToString());
                        }
                        else if (sucType == 2)
                        {
                            list1.Add(row["TypeID"].ToString());
                        }
                    }
                }
                //创建后台分类纳入任务
                if (list.Count > 0)
                {
                    // AddBatch takes one template task with an empty CobjectTypeId plus the id
                    // list, so the ids come from the list, not from the template.
                    BehindTaskManager manBehindTask = new BehindTaskManager(this.CurrentUserInfo);
                    manBehindTask.AddBatch(
                        new BehindTaskInfo
                        {
                            CreatorTypeID = this.CurrentUserInfo.TypeID,
                            TaskType = BehindTaskType.CustomerPinyinExtract,
                            TaskState = BehindTaskStateType.Wait,
                            CobjectTypeId = "",
                            ErrorCount = 0
                        }, list);
                }
                // The email-based extraction queue is filled the same way, and only when at least
                // one row reported code 2.
                if (list1.Count > 0)
                {
                    BehindTaskManager manBehindTask = new BehindTaskManager(this.CurrentUserInfo);
                    manBehindTask.AddBatch(
                        new BehindTaskInfo
                        {
                            CreatorTypeID = this.CurrentUserInfo.TypeID,
                            TaskType = BehindTaskType.CustomerPinyinExtractFromEmail,
                            TaskState = BehindTaskStateType.Wait,
                            CobjectTypeId = "",
                            ErrorCount = 0
                        }, list1);
                }
                // On success the result has a created count and a failure list. The list is empty
                // when every row succeeded.
                return new { Created = recordCount, FailedRecords = retList };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 编辑往来单位信息

        /// <summary> 
        /// 编辑往来单位信息 
        /// </summary> 
        public InterunitValidateResult EditInterunit(InterunitInfo newInfo, bool hasValidate, bool onlyValidate, string validateField, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // This overload mirrors CreateInterunit, minus the trial limit and the person-customer
            // contact building. Validation can also be skipped through hasValidate.
            try
            {
                //初始化数据
                InitInterunitInfo(newInfo);

                //客户相关的系统配置
                CustomerConfigInfo config = SystemConfigManager.Create<CustomerConfigInfo>(true);

                //判断分类为树叶验证
                TreeCommonManager treeMan = new TreeCommonManager(TreeType.InterunitStyle, this.CurrentUserInfo);
                // The leaf checks reuse the create-time config flags, so moving an existing
                // customer onto a non-leaf node is blocked the same way as creating one there.
                TreeCommonManager deptMan = new TreeCommonManager(TreeType.Department, this.CurrentUserInfo);
                if (!config.AllowCreateInLeafStyle && treeMan.HasChildren(newInfo.Style, 1))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFSTYLE);
                }
                if (!config.AllowCreateInLeafDepartment && deptMan.HasChildren(newInfo.Department, 1))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_DENYCREATEINLEAFDEPT);
                }

                //如果负责人ID为空则报错 
                if (string.IsNullOrWhiteSpace(newInfo.ManagerTypeID))
                {
                    // An empty manager id is rejected even when hasValidate is false.
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_NOMANAGERTYPEID);
                }

                //验证客户信息
                InterunitValidateResult result = hasValidate ? GetValidateInfo(newInfo, onlyValidate, validateField) : new InterunitValidateResult();
                // With hasValidate false, a freshly constructed result is used and its
                // ValidatePass decides whether the update runs.
                if (result.ValidatePass)
                {
                    //更改数据和对应索引
                    int i = DAL.UpdateInterunit(this.CurrentUserInfo.TypeID, this.CurrentUserInfo.Name, newInfo);

                    // 0 is the only success code, and failures use the same mapping as create,
                    // including the create-failed message as the fallback.
                    if (i == 0)
                    {
                        //生成电话号码
                        DAL.InsertInterunitPhoneNo(string.Empty, newInfo.TypeID, string.Empty, -1);

                        if (!string.IsNullOrWhiteSpace(newInfo.Telephone))
                        {
                            // Numbers are split on the same separators as in create.
                            string[] telephoneList = newInfo.Telephone.Split(new char[] { ',', '，', ';', '；' });
                            foreach (string item in telephoneList)
                            {
                                // Dashes, parentheses and spaces are stripped before the number is
                                // checked and stored. For example, "(010) 1234-5678" becomes
                                // "01012345678".
                                string itemTel = item.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", "");
                                if (DataFormatValidate.IsMobileNo(itemTel) || DataFormatValidate.IsPhoneNo(itemTel))
                                {
                                    // Only the cleaned form of each number is stored, with flag 0
                                    // as in create.
                                    DAL.InsertInterunitPhoneNo(itemTel, newInfo.TypeID, string.Empty, 0);
                                }
                            }
                        }

                        //添加自定义属性值
                        new FormValueManager(this.CurrentUserInfo).SetValue(FormFieldType.Interunit, newInfo.UsetempletID.Value, newInfo.TypeID, FormDataType.Interunit, newInfo.DynamicPropertys);
                        // Unlike create, form values are written before the log entry, and the log
                        // action is Edit.
                        LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Edit, CrmBizObjectType.Client, GetLogDescriptionByDel(newInfo.TypeID, newInfo.Style));

                        //提交审核的客户XML格式审核信息
                        InterunitInfo tempInterunit = this.GetInterunitInfo(newInfo.TypeID, false);
                        // The stored row is re-read, so a record that is waiting for audit after
                        // the edit triggers a new request to the auditors.
                        if (tempInterunit != null && tempInterunit.AuditStatus.HasValue && tempInterunit.AuditStatus.Value == CustomerAuditStatus.WaitingAudit)
                        {
                            List<EmployeeInfo> listee = this.GetInterunitAuditUser(newInfo.Style);
                            if (listee != null && listee.Count > 0)
                            {
                                CrmImMessageInfo message = new CrmImMessageInfo();
                                message.MsgType = MessageType.Notification;
                                message.SenderName = this.CurrentUserInfo.Name;
                                message.SenderTypeID = this.CurrentUserInfo.TypeID;
                                message.BeginSendTime = DateTime.Now;
                                message.IsRead = false;
                                message.SourceType = MessageSourceType.客户提醒;
                                message.SourceTypeID = newInfo.TypeID;
                                message.Subject = newInfo.Name;
                                List<string> list = new List<string>();
                                foreach (EmployeeInfo info in listee)
                                {
                                    list.Add(info.TypeID);
                                }
                                StringBuilder builder = new StringBuilder();
                                // The wording says the customer was modified rather than added.
                                // The placeholder order is the same as in create.
                                builder.Append(string.Format("{0}于{1}修改了{2}主分类下的客户【{3}】,请你审批", this.CurrentUserInfo.Name, DateTime.Now, tempInterunit.StyleName, newInfo.Name));
                                builder.Append("『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)CrmBizObjectType.Client + "]』");
                                message.Content = builder.ToString();

                                // The send does not throw, so the update stays saved even if
                                // notification fails.
                                CrmMsgSendResult crmresult = MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, message, null, list, false, false);
                                AppMessageInit(newInfo.TypeID, ref wxmessageinfo);
                                if (wxmessageinfo != null)
                                {
                                    wxmessageinfo.AppKey = "WeiXinApp_DoWork";
                                    wxmessageinfo.messagecontent = string.Format("{0}于{1}修改了{2}主分类下的客户【{3}】,请你审批", this.CurrentUserInfo.Name, DateTime.Now, tempInterunit.StyleName, newInfo.Name);
                                    wxmessageinfo.Title = "客户审批";
                                    wxmessageinfo.toUser = list;
                                    // WeChat errors are collected into the in-app result the same
                                    // way as in create.
                                    crmresult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                }
                            }
                        }

                        //创建后台拼音抽取及分类纳入任务
                        BehindTaskManager manBehindTask = new BehindTaskManager(this.CurrentUserInfo);
                        // Pinyin extraction is queued again after every successful edit, because
                        // the name may have changed.
                        manBehindTask.Add(new BehindTaskInfo
                        {
                            CreatorTypeID = this.CurrentUserInfo.TypeID,
                            TaskType = BehindTaskType.CustomerPinyinExtract,
                            TaskState = BehindTaskStateType.Wait,
                            CobjectTypeId = newInfo.TypeID,
                            ErrorCount = 0
                        });
                    }
                    else
                    {
                        // Failure codes map exactly as in create.
                        switch (i)
                        {
                            case -102:
                                throw new BusinessException(UILang.CustomerManage.CUSTOMER_NAME_EXIST);

                            case -101:
                                throw new BusinessException(UILang.CustomerManage.CUSTOMER_SERIALNUMBER_EXIST);
                        }
                        throw new BusinessException(UILang.CustomerManage.CUSTOMER_CREATEFAIL);
                    }
                }
                //验证失败，返回失败原因信息
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Logged and wrapped the same way as in the create path.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 从列表界面编辑往来单位信息
        /// </summary>
        public InterunitValidateResult EditInterunit(string typeid, string field, string valuename, string valuekey)
        {

            // Loads the full stored record so that a single-cell change from a list view can go
            // through the complete edit path.
            InterunitInfo info = this.GetInterunitInfo(typeid, false);

            // field is the list column name, matched case-insensitively. Name-style columns are
            // mapped to the id fields behind them and take valuekey, not the display text.
            switch (field.ToLower())
            {
                case "stylename":
                    info.Style = valuekey;
                    break;
                case "classification1name":
                    info.c1TypeID = valuekey;
                    break;
                case "classification2name":
                    info.c2TypeID = valuekey;
                    break;
                case "classification3name":
                    info.c3TypeID = valuekey;
                    break;
                case "classification4name":
                    info.c4TypeID = valuekey;
                    break;
                case "classification6name":
                    info.c6TypeID = valuekey;
                    break;
                case "classification7name":
                    info.c7TypeID = valuekey;
                    break;
                case "classification8name":
                    info.c8TypeID = valuekey;
                    break;
                case "departmentname":
                    info.Department = valuekey;
                    break;
                case "department1name":
                    info.Department1 = valuekey;
                    break;
                case "department2name":
                    info.Department2 = valuekey;
                    break;
                case "department3name":
                    info.Department3 = valuekey;
                    break;
                case "department4name":
                    info.Department4 = valuekey;
                    break;
                case "fulladdress":
                    // The full-address column stores the display text (valuename) in Field1,
                    // because the value is free text rather than a key.
                    info.Field1 = valuename;
                    break;
                case "usertypeid1name":
                    info.UserTypeID1 = valuekey;
                    break;
                case "usertypeid2name":
                    info.UserTypeID2 = valuekey;
                    break;
                case "interunitsexcnname":
                    // Sex arrives as its display name. The enum-to-name table is searched in
                    // reverse, and the matching key is parsed back into SexType ignoring case.
                    Hashtable hash = EnumNameConvert.GetNamedEnumNameDict(typeof(SexType));
                    // An unknown display name leaves InterunitSex unchanged instead of failing.
                    if (hash.ContainsValue(valuename))
                    {
                        foreach (DictionaryEntry en in hash)
                        {
                            if (valuename == en.Value.ToString())
                            {
                                info.InterunitSex = (SexType)Enum.Parse(typeof(SexType), en.Key.ToString(), true);
                            }
                        }
                    }
                    break;//性别转换
                case "interunitbirthday":
                case "holiday1":
                case "holiday2":
                case "holiday3":
                case "holiday4":
                case "holiday5"://节日问候对应相应的实体类字段需要进行转换
                    {
                        DateTime holiday;
                        // The date columns are parsed from valuename. Text that does not parse
                        // leaves the property as it was, so the edit still goes through with the
                        // old date.
                        if (DateTime.TryParse(valuename, out holiday))
                        {
                            SetProperty(info, field, holiday);
                        }
                    }
                    break;
                default:
                    // Any other column is treated as a property name and set to the raw text by
                    // reflection. A column that matches no property changes nothing.
                    SetProperty(info, field, valuename);
                    break;
            }

            // hasValidate and onlyValidate are both true, and the edited column name is passed on,
            // so validation is run for this one field before the update.
            return this.EditInterunit(info, true, true, field);
        }

        /// <summary>
        /// Sets a public instance property by name, ignoring case. If the value cannot be converted
        /// to the property's type, PropertyInfo.SetValue throws, and that exception reaches the
        /// caller outside any try block here.
        /// </summary>
        private void SetProperty(InterunitInfo model, string fieldName, object value)
        {
            // A property name that matches no public instance property makes GetProperty return
            // null, and the value is then dropped without an error.
            PropertyInfo pro = typeof(InterunitInfo).GetProperty(fieldName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
            if (pro != null)
            {
                pro.SetValue(model, value, null);
            }
        }
        #endregion

        #region 合并往来单位

        /// <summary>
        /// 合并往来单位
        /// </summary>
        /// <param name="settingXML">合并设置</param>
        public void MargeInterunit(string settingXML)
        {
            //找到合并后的结果对应的对象到索引比对列表中，单独删除之
            string mayDelObjectID;
            // Both out values come from the DAL merge. Either one may come back empty, and each
            // step below is skipped in that case.
            string pyID;
            // The merge itself and the choice of survivor are driven by settingXML inside the DAL.
            // This method only cleans up afterwards.
            this.DAL.MargeInterunit(this.CurrentUserInfo.TypeID, settingXML, out mayDelObjectID, out pyID);
            if (!string.IsNullOrWhiteSpace(mayDelObjectID))
            {
                // The object id returned for removal is taken out of the full-text search index as
                // a Client, so it no longer shows up in searches.
                FullIndexManager manFullIndex = new FullIndexManager(this.CurrentUserInfo);
                manFullIndex.Remove(CrmBizObjectType.Client, mayDelObjectID);
            }

            //创建后台拼音抽取及分类纳入任务
            if (!string.IsNullOrWhiteSpace(pyID))
            {
                BehindTaskManager manBehindTask = new BehindTaskManager(this.CurrentUserInfo);
                // The returned pinyin id is queued for extraction the same way as after a create
                // or edit.
                manBehindTask.Add(new BehindTaskInfo
                {
                    CreatorTypeID = this.CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.CustomerPinyinExtract,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = pyID,
                    ErrorCount = 0
                });
            }
        }

        /// <summary>
        /// 往来单位合并视图
        /// </summary>
        /// <param name="settingXML"></param>
        /// <returns></returns>
        public DataSet ViewMargeInterunit(string settingXML)
        {
            // Builds the merge preview from the same settingXML without changing any data.
            return this.DAL.ViewMargeInterunit(this.CurrentUserInfo.TypeID, settingXML);
        }

        #endregion

        #region 更改客户分类
        /// <summary>
        /// 更改客户分类
        /// </summary>
        /// <param name="newStyle">新分户分类</param>
        public void ChangeInterunitStyle(string newStyle, List<string> interunitTypeIDLst, out List<string> cantEditNames)
        {
            // For an empty input list no rights check or update runs, and cantEditNames comes back
            // empty but not null.
            if (interunitTypeIDLst.Count > 0)
            {
                //去掉那些当前没有编辑权限的对象
                RightManager rightMan = new RightManager(this.CurrentUserInfo);
                // The parameter is replaced with only the ids the user may edit. The caller's list
                // object is not changed, and names of rejected records are returned through
                // cantEditNames.
                interunitTypeIDLst = rightMan.GetHasEditRightObjects(CrmBizObjectType.Client, interunitTypeIDLst, out cantEditNames);

                //开始执行更改操作
                this.DAL.UPdateInterunitStyle(newStyle, this.CurrentUserInfo.Name, interunitTypeIDLst);
            }
            else
            {
                // The out parameter must be assigned on every path, so this branch sets it to a
                // new empty list.
                cantEditNames = new List<string>();
            }
        }
        #endregion
    }
}
