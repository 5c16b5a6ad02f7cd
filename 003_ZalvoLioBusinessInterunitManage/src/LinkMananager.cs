/*
 * Manages contact (联系人) records that belong to customer units: it lists, reads, saves, deletes and
 * exports contacts, and also handles work-experience rows, the advanced-query field list and
 * phone-number rows. Reads go through the DAL field and turn each DataRow into a model object.
 * Saves and deletes also call other services: the operation log (LogInfoManager), background tasks
 * (BehindTaskManager), reminders (RemindManager), attachments (AnnexManager) and the full-text
 * index (FullIndexManager). Log text comes from GetLogDescriptionByTypeId, which rereads the
 * stored contact, so it has to run after an insert or update and before a delete. Nearly every
 * method rethrows CrmCustomException unchanged and logs any other exception before rethrowing it
 * as ProgramException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Frame.Configuration;
using System.Reflection;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 联系人业务类
    /// </summary>
    public class LinkMananager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and used for all contact and work-experience queries in
        /// this class. Phone-number rows and the dimission and default flags go through a separate
        /// InterunitManageDAL created on each call.
        /// </summary>
        private LinkManManageDAL DAL;

        /// <summary>
        /// The user is passed to CrmBllBase and read back as CurrentUserInfo. Its TypeID scopes the
        /// list queries and is written as creator on inserts, log entries, background tasks and
        /// reminders.
        /// </summary>
        public LinkMananager(LoginUserInfo user)
            : base(user)
        {
            DAL = new LinkManManageDAL();
        }

        /// <summary> 查询联系人列表(在客户中，点击查询，联系人使用的时候，需要调用此方法)  </summary>
        /// <param name="interunitTypeID">公司客户TypeID,不能为空</param>
        /// <returns></returns>
        public ListAndTotalCount<LinkManInfo> GetLinkManList(string interunitTypeID)
        {
            try
            {
                ListAndTotalCount<LinkManInfo> result = new ListAndTotalCount<LinkManInfo>();
                result.List = new List<LinkManInfo>();
                // Passes the current user's TypeID, the customer TypeID and the fixed arguments 0
                // and true to the DAL. If the DAL returns null, the result holds an empty list and
                // TotalCount is never assigned.
                DataTable dt = DAL.SelectLinkManList(base.CurrentUserInfo.TypeID, interunitTypeID, 0, true);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        result.List.Add(new LinkManInfo(dr));
                    }
                    // Here TotalCount is simply the number of rows returned. The paged overload
                    // reads it from a RecordCount column instead.
                    result.TotalCount = result.List.Count;
                }
                return result;
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions pass through unchanged, so their messages reach the caller
                // as they are. Any other exception is written to the Logger with its full text and
                // replaced by a ProgramException that carries only ex.Message. The same pattern
                // repeats in most methods below.
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary> 查询联系人列表(为群邮件，查询会在客户中，点击查询，联系人使用的时候，需要调用此方法)  </summary>
        /// <param name="interunitTypeids">公司客户TypeID集合,不能为空</param>
        /// <returns></returns>
        public List<LinkManInfo> GetLinkManList(List<string> interunitTypeids)
        {
            try
            {
                // Each row becomes one LinkManInfo, in the order the DAL returns them. No total is
                // returned, so callers use the list's Count.
                DataTable dt = DAL.SelectLinkManList(interunitTypeids);
                List<LinkManInfo> result = new List<LinkManInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(new LinkManInfo(dr));
                }

                return result;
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

        /// <summary> 查询联系人列表  </summary>
        /// <param name="filter">联系人筛选条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="returnAll">返回所有 true是 false否</param>
        /// <returns></returns>
        public ListAndTotalCount<LinkManInfo> GetLinkManList(LinkManSearchFilter filter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                List<LinkManInfo> linkManList = new List<LinkManInfo>();
                ///获取联系人列表
                DataTable dt = DAL.SelectLinkManList(base.CurrentUserInfo.TypeID, filter, pageIndex, pageSize, returnAll);
                ///转换对象模型
                foreach (DataRow row in dt.Rows)
                {
                    linkManList.Add(new LinkManInfo(row));
                }

                // The overall total is read from the RecordCount column of the first row only. An
                // empty page, or a table without that column, gives 0. Example: if the DAL returns
                // 20 rows and the first row's RecordCount is 45, the result holds 20 items with
                // TotalCount 45.
                return new ListAndTotalCount<LinkManInfo>()
                {
                    TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount") ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = linkManList
                };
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

        #region 工作履历

        /// <summary> 获取工作履历列表(与联系人相关)  </summary>
        /// <param name="linkmantypeid"></param>
        /// <returns></returns>
        public List<WorkExperienceInfo> GetWorkExperienceList(string linkmantypeid)
        {
            try
            {
                List<WorkExperienceInfo> list = new List<WorkExperienceInfo>();
                // Loads every work-experience row for the given contact TypeID and wraps each one
                // in a WorkExperienceInfo. There is no paging and no total count.
                DataTable dt = DAL.SelectWorkExperienceList(linkmantypeid);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new WorkExperienceInfo(dr));
                }
                return list;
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

        /// <summary> 获取工作履历  </summary>
        /// <param name="wefid"></param>
        /// <returns></returns>
        public WorkExperienceInfo GetWorkExperience(int wefid)
        {
            try
            {
                // The DAL result is passed straight to the WorkExperienceInfo constructor. This
                // method has no not-found check of its own.
                return new WorkExperienceInfo(DAL.SelectWorkExperience(wefid));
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

        /// <summary> 删除工作履历  </summary>
        /// <param name="workid"></param>
        public void RemoveWorkExperience(int workid)
        {
            try
            {
                // Deletes by id through the DAL. Unlike contact saves and deletes, work-experience
                // changes write no operation-log entry.
                DAL.DeleteWorkExperience(workid);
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

        /// <summary> 保存工作履历  </summary>
        /// <param name="wef"></param>
        public void SaveWorkExperience(WorkExperienceInfo wef)
        {
            try
            {
                // Missing dates are filled with the current time before the DAL call, so the DAL
                // always receives both dates. A record that arrives with neither date gets a begin
                // and an end taken a moment apart, because DateTime.Now is read twice.
                if (!wef.WorkEndDate.HasValue)
                {
                    wef.WorkEndDate = DateTime.Now;
                }

                if (!wef.WorkBeginDate.HasValue)
                {
                    wef.WorkBeginDate = DateTime.Now;
                }
                // The same model instance, with its filled-in dates, goes to the DAL. The caller's
                // object therefore keeps the defaults after the call.
                DAL.SaveWorkExperience(wef);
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

        #endregion 工作履历 done

        #region 联系人新增编辑

        /// <summary> 联系人新增或编辑  </summary>
        /// <param name="newInfo">联系人信息</param>
        public void LinkManOperation(LinkManInfo newInfo, bool isAutoCreate)
        {
            try
            {
                // In a trial or expired installation, once the DAL reports 100 or more contacts
                // the save is refused with the trial-limit message. The check runs before the
                // choice between insert and update, so it also applies when an existing contact is
                // edited.
                if ((Configuration.Instance.isTrialVer || Configuration.Instance.Expired) && DAL.SelectLinkManTotal() >= 100)
                {
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "联系人", 100));
                }

                // The creator is set to the current user on every call, edits included. The update
                // call below also receives the user's TypeID as a separate argument.
                newInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                // Defaults for new or incomplete input: a null isSL becomes 1 and a blank Sex
                // becomes 男. Further down, the nullable flags Inactive, Classification1 and Notify
                // become 0.
                newInfo.isSL = newInfo.isSL ?? 1;
                newInfo.Sex = string.IsNullOrWhiteSpace(newInfo.Sex) ? "男" : newInfo.Sex;
                newInfo.BirthDay = newInfo.BirthDay ?? (DateTime?)null;
                // Blank or whitespace-only text fields are set to string.Empty, so the DAL never
                // receives null for them. Non-blank values are kept exactly as entered, including
                // any surrounding spaces.
                newInfo.Job = string.IsNullOrWhiteSpace(newInfo.Job) ? string.Empty : newInfo.Job;
                newInfo.Department = string.IsNullOrWhiteSpace(newInfo.Department) ? string.Empty : newInfo.Department;
                // Fax is tested with IsNullOrEmpty rather than IsNullOrWhiteSpace, so a
                // whitespace-only fax is stored as it is. The neighbouring fields would have it
                // blanked.
                newInfo.Fax = string.IsNullOrEmpty(newInfo.Fax) ? string.Empty : newInfo.Fax;
                newInfo.OfficePhone = string.IsNullOrWhiteSpace(newInfo.OfficePhone) ? string.Empty : newInfo.OfficePhone;
                newInfo.MobilePhone = string.IsNullOrWhiteSpace(newInfo.MobilePhone) ? string.Empty : newInfo.MobilePhone;
                newInfo.Call = string.IsNullOrWhiteSpace(newInfo.Call) ? string.Empty : newInfo.Call;
                newInfo.HomePhone = string.IsNullOrWhiteSpace(newInfo.HomePhone) ? string.Empty : newInfo.HomePhone;
                newInfo.MimiPhone = string.IsNullOrWhiteSpace(newInfo.MimiPhone) ? string.Empty : newInfo.MimiPhone;
                newInfo.OfficeEMail = string.IsNullOrWhiteSpace(newInfo.OfficeEMail) ? string.Empty : newInfo.OfficeEMail;
                newInfo.PersonEMail = string.IsNullOrWhiteSpace(newInfo.PersonEMail) ? string.Empty : newInfo.PersonEMail;
                newInfo.MailAddress = string.IsNullOrWhiteSpace(newInfo.MailAddress) ? string.Empty : newInfo.MailAddress;
                newInfo.PostalCode = string.IsNullOrWhiteSpace(newInfo.PostalCode) ? string.Empty : newInfo.PostalCode;
                newInfo.Address = string.IsNullOrWhiteSpace(newInfo.Address) ? string.Empty : newInfo.Address;
                newInfo.Description = string.IsNullOrWhiteSpace(newInfo.Description) ? string.Empty : newInfo.Description;
                // A null DefaultLinkMan becomes 0; any other value is kept as given.
                newInfo.DefaultLinkMan = newInfo.DefaultLinkMan ?? 0;
                newInfo.DepartmentTypeID = string.IsNullOrWhiteSpace(newInfo.DepartmentTypeID) ? string.Empty : newInfo.DepartmentTypeID;
                newInfo.Instrist = string.IsNullOrWhiteSpace(newInfo.Instrist) ? string.Empty : newInfo.Instrist;
                newInfo.Inactive = newInfo.Inactive ?? 0;
                newInfo.Hometown = string.IsNullOrWhiteSpace(newInfo.Hometown) ? string.Empty : newInfo.Hometown;
                newInfo.Classification1 = newInfo.Classification1 == null ? 0 : newInfo.Classification1;
                newInfo.Notify = newInfo.Notify ?? 0;
                // The generic fields Field1 to Field20 follow the same blank-to-empty rule as the
                // named text fields.
                newInfo.Field1 = string.IsNullOrWhiteSpace(newInfo.Field1) ? string.Empty : newInfo.Field1;
                newInfo.Field2 = string.IsNullOrWhiteSpace(newInfo.Field2) ? string.Empty : newInfo.Field2;
                newInfo.Field3 = string.IsNullOrWhiteSpace(newInfo.Field3) ? string.Empty : newInfo.Field3;
                newInfo.Field4 = string.IsNullOrWhiteSpace(newInfo.Field4) ? string.Empty : newInfo.Field4;
                newInfo.Field5 = string.IsNullOrWhiteSpace(newInfo.Field5) ? string.Empty : newInfo.Field5;
                newInfo.Field6 = string.IsNullOrWhiteSpace(newInfo.Field6) ? string.Empty : newInfo.Field6;
                newInfo.Field7 = string.IsNullOrWhiteSpace(newInfo.Field7) ? string.Empty : newInfo.Field7;
                newInfo.Field8 = string.IsNullOrWhiteSpace(newInfo.Field8) ? string.Empty : newInfo.Field8;
                newInfo.Field9 = string.IsNullOrWhiteSpace(newInfo.Field9) ? string.Empty : newInfo.Field9;
                newInfo.Field10 = string.IsNullOrWhiteSpace(newInfo.Field10) ? string.Empty : newInfo.Field10;
                newInfo.Field11 = string.IsNullOrWhiteSpace(newInfo.Field11) ? string.Empty : newInfo.Field11;
                newInfo.Field12 = string.IsNullOrWhiteSpace(newInfo.Field12) ? string.Empty : newInfo.Field12;
                newInfo.Field13 = string.IsNullOrWhiteSpace(newInfo.Field13) ? string.Empty : newInfo.Field13;
                newInfo.Field14 = string.IsNullOrWhiteSpace(newInfo.Field14) ? string.Empty : newInfo.Field14;
                newInfo.Field15 = string.IsNullOrWhiteSpace(newInfo.Field15) ? string.Empty : newInfo.Field15;
                newInfo.Field16 = string.IsNullOrWhiteSpace(newInfo.Field16) ? string.Empty : newInfo.Field16;
                newInfo.Field17 = string.IsNullOrWhiteSpace(newInfo.Field17) ? string.Empty : newInfo.Field17;
                newInfo.Field18 = string.IsNullOrWhiteSpace(newInfo.Field18) ? string.Empty : newInfo.Field18;
                newInfo.Field19 = string.IsNullOrWhiteSpace(newInfo.Field19) ? string.Empty : newInfo.Field19;
                newInfo.Field20 = string.IsNullOrWhiteSpace(newInfo.Field20) ? string.Empty : newInfo.Field20;
                // An empty TypeID marks a new contact. It is normalized to "" here and later
                // decides between InsertLinkMan and UpdateLinkMan.
                newInfo.TypeID = string.IsNullOrWhiteSpace(newInfo.TypeID) ? "" : newInfo.TypeID;
                //新增之前，检查同公司下，是否存在该手机号码的联系人
                if (!string.IsNullOrWhiteSpace(newInfo.MobilePhone) && DAL.CheckLinkManMobileIsExists(newInfo.InterunitTypeID, newInfo.TypeID, newInfo.MobilePhone))
                {
                    throw new BusinessException(UILang.LinkManManage.MOBILEPHONE_ISEXISTS);
                }
                //是新添加的
                if (string.IsNullOrWhiteSpace(newInfo.TypeID))
                {
                    //执行插入，并返回执行结果
                    int result = DAL.InsertLinkMan(ref newInfo, isAutoCreate);
                    //日志记录
                    if (result == 0)
                    {
                        // InsertLinkMan takes newInfo by ref, and a result of 0 is treated as
                        // success. The log entry, the background task and the phone rows are
                        // written only in that case. They all read newInfo.TypeID after the call,
                        // which the ref parameter lets the DAL set.
                        LogInfoManager.Singleton.AddLog(CurrentUserInfo, ZalvoLio.Model.LogAction.Add, CrmBizObjectType.LinkMan, GetLogDescriptionByTypeId(newInfo.TypeID));
                        //后台任务
                        BehindTaskManager behindTaskManager = new BehindTaskManager(CurrentUserInfo);
                        // Queues a LINKMAN_IMPORTNEW task in the Wait state with zero errors for
                        // the saved contact. The edit branch queues the same task.
                        behindTaskManager.Add(new BehindTaskInfo()
                        {
                            CreatorTypeID = this.CurrentUserInfo.TypeID,
                            TaskType = BehindTaskType.LINKMAN_IMPORTNEW,
                            TaskState = BehindTaskStateType.Wait,
                            CobjectTypeId = newInfo.TypeID,
                            ErrorCount = 0
                        });
                    }
                    //如果是手机号或者座机号则需要添加
                    if (result == 0 && (DataFormatValidate.IsMobileNo(newInfo.MobilePhone) || DataFormatValidate.IsPhoneNo(newInfo.MobilePhone)))
                    {
                        // Validation tests the whole field value, while InterunitPhoneNoAdd later
                        // splits it on commas. A field reaches that split only when its full value
                        // passes IsMobileNo or IsPhoneNo. The mobile and office numbers are
                        // checked and registered independently.
                        InterunitPhoneNoAdd(newInfo.MobilePhone, newInfo.InterunitTypeID, newInfo.TypeID, 0);
                    }
                    if (result == 0 && (DataFormatValidate.IsPhoneNo(newInfo.OfficePhone) || DataFormatValidate.IsMobileNo(newInfo.OfficePhone)))
                    {
                        InterunitPhoneNoAdd(newInfo.OfficePhone, newInfo.InterunitTypeID, newInfo.TypeID, 0);
                    }
                }
                //是修改
                else
                {
                    //执行修改
                    DAL.UpdateLinkMan(CurrentUserInfo.TypeID, newInfo);
                    // Runs before the flag 0 calls and is not guarded by any check. The raw
                    // MobilePhone value is passed unsplit to the DAL, even when it is empty or
                    // fails validation.
                    InterunitPhoneNoAdd(newInfo.MobilePhone, newInfo.InterunitTypeID, newInfo.TypeID, -1);//记录联系人电话号码  先删除原纪录
                    // After the flag -1 call, the current mobile and office numbers are added
                    // again with flag 0, each only if it matches a mobile or landline pattern.
                    if (DataFormatValidate.IsMobileNo(newInfo.MobilePhone) || DataFormatValidate.IsPhoneNo(newInfo.MobilePhone))
                    {
                        InterunitPhoneNoAdd(newInfo.MobilePhone, newInfo.InterunitTypeID, newInfo.TypeID, 0);//记录联系人电话号码  然后再增加
                    }
                    if (DataFormatValidate.IsPhoneNo(newInfo.OfficePhone) || DataFormatValidate.IsMobileNo(newInfo.OfficePhone))
                    {
                        InterunitPhoneNoAdd(newInfo.OfficePhone, newInfo.InterunitTypeID, newInfo.TypeID, 0);//记录联系人电话号码  然后再增加
                    }
                    //日志记录
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, ZalvoLio.Model.LogAction.MODIFY, CrmBizObjectType.LinkMan, GetLogDescriptionByTypeId(newInfo.TypeID));
                    //后台任务
                    BehindTaskManager behindTaskManager = new BehindTaskManager(CurrentUserInfo);
                    // Edits always log a MODIFY entry and queue the same waiting LINKMAN_IMPORTNEW
                    // task as inserts. The result of UpdateLinkMan is not checked.
                    behindTaskManager.Add(new BehindTaskInfo()
                    {
                        CreatorTypeID = this.CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.LINKMAN_IMPORTNEW,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = newInfo.TypeID,
                        ErrorCount = 0
                    });
                }

                // Every save, new or edited, first removes all reminders attached to this contact.
                // A contact saved with Notify 0 therefore loses its birthday reminder, and one
                // saved with Notify 1 gets a fresh reminder instead of a second copy.
                RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.LinkMan, newInfo.TypeID);
                //创建生日提醒任务
                if (newInfo.Notify == 1 && newInfo.BirthDay != null)
                {
                    // Moves the birthday into the current year and caps the day at that month's
                    // length. Example: a 29 February birthday in a non-leap current year becomes
                    // 28 February, while 15 August stays 15 August. The reminder window then runs
                    // from that day to the next day.
                    DateTime newBirthDay = new DateTime(DateTime.Now.Year, newInfo.BirthDay.Value.Month, Math.Min(newInfo.BirthDay.Value.Day, DateTime.DaysInMonth(DateTime.Now.Year, newInfo.BirthDay.Value.Month)));
                    ObjectRemindMessageInfo objRemind = new ObjectRemindMessageInfo();

                    // RemindDate and the creation times are the moment of saving. The birthday
                    // itself only sets BeginRemindDate and EndRemindDate.
                    objRemind.RemindDate = DateTime.Now;
                    objRemind.UseRemindType = 2;
                    objRemind.CreatDate = DateTime.Now;
                    objRemind.CreatorTypeID = CurrentUserInfo.TypeID;
                    objRemind.RemindType = RemindType.PERSON;

                    objRemind.BeginRemindDate = newBirthDay;
                    objRemind.EndRemindDate = newBirthDay.AddDays(1);

                    // Of the repeat settings, only RemindYear is set, to 1; the month, week,
                    // week-space and day settings are all 0.
                    objRemind.RemindYear = 1;
                    objRemind.RemindMonth = 0;
                    objRemind.RemindWeek = 0;
                    objRemind.RemindWeekSpace = 0;
                    objRemind.RemindDay = 0;

                    objRemind.IsFinished = false;
                    objRemind.IsOverRemind = true;
                    objRemind.RemindMail = string.Empty;
                    objRemind.IsRemindToMobile = false;
                    objRemind.MainCoObject = CrmBizObjectType.LinkMan;
                    objRemind.MainCoObjectTypeID = newInfo.TypeID;
                    objRemind.ObjectType = RemindMessageType.Remind;
                    // The receiver list and the creator both hold just the current user's TypeID.
                    // The contact is linked through MainCoObject, MainCoObjectTypeID and
                    // RemindLinkManLst.
                    objRemind.RemindReceiverLst = CurrentUserInfo.TypeID;

                    objRemind.RemindSubject = "联系人生日提醒";
                    objRemind.RemindDescription = "联系人生日提醒。";
                    objRemind.RemindCreatorTypeID = CurrentUserInfo.TypeID;
                    objRemind.RemindCreateDate = DateTime.Now;
                    objRemind.IsSystem = 1;
                    objRemind.RemindLinkManLst = newInfo.TypeID;

                    RemindManager.Instance.AppendRemindMessage(CurrentUserInfo, objRemind, false);
                }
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

        /// <summary> 获取联系人信息 </summary>
        /// <param name="typeId">联系人TypeID</param>
        /// <returns></returns>
        public LinkManInfo GetLinkManInfo(string typeId)
        {
            try
            {
                // When the DAL finds no row, this throws LINKMAN_NOTINFO instead of returning
                // null. GetExportData and GetLogDescriptionByTypeId therefore fail on an unknown
                // TypeID.
                DataTable dt = DAL.SelectLinkManInfo(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    LinkManInfo linkManInfo = new LinkManInfo(dt.Rows[0]);
                    // Notify is not taken from the stored row. It is recomputed as 1 when
                    // RemindMessageManager finds a reminder for this contact and 0 otherwise,
                    // which matches how LinkManOperation creates or clears the birthday reminder.
                    linkManInfo.Notify = new RemindMessageManager(CurrentUserInfo).GetRemindMessage(CrmBizObjectType.LinkMan, linkManInfo.TypeID, true) == null ? 0 : 1;

                    return linkManInfo;
                }
                else
                {
                    throw new BusinessException(UILang.LinkManManage.LINKMAN_NOTINFO);
                }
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

        /// <summary> 获取联系人附加信息 </summary>
        /// <param name="typeId">联系人TypeID</param>
        /// <returns></returns>
        public DataTable GetExternalInfo(string typeId)
        {
            try
            {
                // Returns null both for an empty result and for any failure. Custom exceptions are
                // swallowed and other exceptions are only logged, so a caller sees no difference
                // between missing data and an error.
                DataTable externalInfo = DAL.SelectExternalInfo(typeId);
                if (externalInfo != null && externalInfo.Rows.Count > 0)
                {
                    return externalInfo;
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                return null;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                return null;
            }
        }

        /// <summary>
        /// Wraps the single row returned for the TypeID in a LinkManInfo, or returns null when
        /// there is none. Unlike GetLinkManInfo, it does not throw on a missing row and does not
        /// recompute Notify.
        /// </summary>
        public LinkManInfo GetColProperty(string typeId)
        {
            try
            {
                DataRow result = DAL.SelectColProperty(typeId);
                if (result != null)
                {
                    return new LinkManInfo(result);
                }
                else
                {
                    return null;
                }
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
        #endregion

        /// <summary>
        /// When interunitTypeId is non-blank, every contact of that customer is deleted and
        /// linkManTypeId is ignored; otherwise only linkManTypeId is deleted. Each contact is
        /// handled in the order log, attachments, contact row, reminders. The log text rereads the
        /// contact, so it must be built before DeleteLinkMan.
        /// </summary>
        public void LinkManRemove(string linkManTypeId, string interunitTypeId = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(interunitTypeId))
                {
                    DataTable dataTable = DAL.SelectLinkManByInterunitTypeId(interunitTypeId);
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        List<string> objectTypeIdList = new List<string>();
                        object value;
                        string linkManId;
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            value = dataRow["TypeID"];
                            // TypeIDs that are DBNull or blank are skipped, so no empty id reaches
                            // the delete calls or the list of ids for index removal.
                            linkManId = value == DBNull.Value ? string.Empty : value.ToString();
                            if (!string.IsNullOrWhiteSpace(linkManId))
                            {
                                //日志
                                LogInfoManager.Singleton.AddLog(CurrentUserInfo, ZalvoLio.Model.LogAction.DELETE, CrmBizObjectType.LinkMan, GetLogDescriptionByTypeId(linkManId));
                                //删除全部附件
                                new AnnexManager(CurrentUserInfo).DelAll(CrmBizObjectType.LinkMan, linkManId);
                                //删除联系人
                                DAL.DeleteLinkMan(linkManId);
                                //移除待办事项
                                RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.LinkMan, linkManId);

                                objectTypeIdList.Add(linkManId);
                            }
                        }

                        // The index entries for all collected ids are removed in a single call
                        // after the loop. The single-contact branch below removes one id instead.
                        new FullIndexManager(CurrentUserInfo).Remove(CrmBizObjectType.LinkMan, objectTypeIdList);
                    }
                }
                else
                {
                    //日志
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, ZalvoLio.Model.LogAction.DELETE, CrmBizObjectType.LinkMan, GetLogDescriptionByTypeId(linkManTypeId));
                    //删除全部附件
                    new AnnexManager(CurrentUserInfo).DelAll(CrmBizObjectType.LinkMan, linkManTypeId);
                    //删除联系人
                    DAL.DeleteLinkMan(linkManTypeId);
                    //移除待办事项
                    RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.LinkMan, linkManTypeId);

                    // Same order as the per-customer loop: log, attachments, row, reminders, then
                    // index removal by the single TypeID.
                    new FullIndexManager(CurrentUserInfo).Remove(CrmBizObjectType.LinkMan, linkManTypeId);
                }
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

        #region 高级查询

        /// <summary> 获取客户及联系人高级查询字段列表  </summary>
        /// <returns></returns>
        public List<AdvancedFieldQueryInfo> GetAdvancedFieldList()
        {
            try
            {
                List<AdvancedFieldQueryInfo> afqiList = new List<AdvancedFieldQueryInfo>();
                // The DAL returns two tables. Rows in Tables[0] are typed by their TagObjectName
                // where it is a known contact tag. Rows in Tables[1] are always typed from their
                // ShowType column. Both kinds end up in one list, with Tables[0] first.
                DataSet ds = DAL.SelectAdvancedFieldList();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AdvancedFieldQueryInfo afqi = new AdvancedFieldQueryInfo();
                    // Sex and Classification1 are treated as Enum and Birthday as Date. Every
                    // other listed contact tag is String. Any unlisted tag, such as a custom
                    // field, falls to the default branch and takes its type from ShowType.
                    switch (dr["TagObjectName"].ToString())
                    {
                        case "TAG_LINKMAN_NAME":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_SEX":
                            afqi.DataType = FieldAbstractDataType.Enum;
                            break;
                        case "TAG_LINKMAN_BIRTHDAY":
                            afqi.DataType = FieldAbstractDataType.Date;
                            break;
                        case "TAG_LINKMAN_DEPARTMENT":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_JOB":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_OFFICEPHONE":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_FAX":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_MOBILEPHONE":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_CALL":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_HOMEPHONE":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_MIMIPHONE":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_OFFICEEMAIL": //邮箱是个字符串，需要模糊查询，不然无法确切定位
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_PERSONEMAIL":  //邮箱是个字符串，需要模糊查询，不然无法确切定位
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_MAILADDRESS":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_POSTALCODE":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_ADDRESS":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_DESCRIPTION":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_QQ":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_INTEREST":
                            afqi.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_CLASSIFICATION1":
                            afqi.DataType = FieldAbstractDataType.Enum;
                            break;
                        default:
                            // ShowType is cast to FormFieldShowType, and TemplateFieldManager maps
                            // that form-control type to a query data type. A DBNull ShowType would
                            // make Convert.ToInt32 throw, which ends up as ProgramException.
                            afqi.DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(dr["ShowType"]));
                            break;
                    }
                    afqi.DisplayName = dr["TagObjectValue"].ToString();
                    afqi.TagObjectName = dr["TagObjectName"].ToString();
                    afqi.FieldName = dr["CoTableField"].ToString();
                    // isSysData must hold something Convert.ToBoolean accepts, such as a bool, a
                    // number or the text True or False. DBNull throws here.
                    afqi.IsSyaData = Convert.ToBoolean(dr["isSysData"]);
                    afqiList.Add(afqi);
                }

                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    afqiList.Add(new AdvancedFieldQueryInfo()
                    {
                        DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(row["ShowType"])),
                        DisplayName = row["TagObjectValue"].ToString(),
                        TagObjectName = row["TagObjectName"].ToString(),
                        FieldName = row["CoTableField"].ToString(),
                        IsSyaData = Convert.ToBoolean(row["isSysData"])
                    }
                         );
                }
                return afqiList;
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

        #endregion

        /// <summary> 获取批量导出的列的数据 </summary>
        /// <param name="ColumnName">要导出的列</param>
        /// <param name="filter">联系人筛选条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public DataTable GetAllExportData(List<string> ColumnName, LinkManSearchFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Loads the custom-field template for contacts (template 1, detail UI). It maps
                // each requested column code (CoTableField) to a caption (TagObjectValue), and
                // that caption becomes the DataTable column name.
                TemplateFieldManager templateFieldManager = new TemplateFieldManager(base.CurrentUserInfo);

                FieldTemplateListQueryFilter fieldTemplateFilterInfo = new FieldTemplateListQueryFilter();
                fieldTemplateFilterInfo.CobjectType = CrmBizObjectType.LinkMan;
                fieldTemplateFilterInfo.FieldType = FieldTemplateFieldType.自定义的;
                fieldTemplateFilterInfo.TemplateId = 1;
                fieldTemplateFilterInfo.TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed;

                List<ConstDefineCustomSettingInfo> fieldsNameInfoList = templateFieldManager.GetFieldList(fieldTemplateFilterInfo, null, null);

                // Reuses the paged list query with returnAll set to 1. The page index and size are
                // passed through unchanged.
                List<LinkManInfo> cList = GetLinkManList(filter, pageIndex, pageSize, 1).List;
                
                System.Data.DataTable dt = new System.Data.DataTable();
                foreach (string columns in ColumnName)
                {
                    // InterunitName has no template entry, so it gets the fixed caption 客户名称. Rows
                    // later fill that column through GetColumnCHNName, which maps InterunitName to
                    // the same caption, so the two texts must stay identical.
                    if (columns == "InterunitName")
                    {
                        dt.Columns.Add("客户名称");
                        continue;
                    }
                    // Find returns null for a code that is not in the template, so every requested
                    // column other than InterunitName has to exist there for this line to succeed.
                    string s = fieldsNameInfoList.Find(item => item.CoTableField == columns).TagObjectValue;
                    // Two codes with the same caption share one column, and in each row the value
                    // written later wins.
                    if (!dt.Columns.Contains(s))
                    {
                        dt.Columns.Add(s);
                    }
                }
                foreach (LinkManInfo linkMan in cList)
                {
                    // Property lookups go through reflection on the runtime type, repeated for
                    // every cell.
                    Type type = linkMan.GetType();
                    DataRow row = dt.NewRow();
                    foreach (string cc in ColumnName)
                    {
                        if (cc == "InterunitName")
                        {
                            row[GetColumnCHNName(cc)] = linkMan.InterunitName;
                            continue;
                        }
                        string tagObjectValue = fieldsNameInfoList.Find(item => item.CoTableField == cc).TagObjectValue;
                        // Some template codes differ from LinkManInfo property names. Sex and
                        // Classification1 export their display-name properties, and Mobilephone,
                        // DEPARTMENT and Birthday are corrected in case. Example: the code Sex
                        // reads SexCnName into the caption found for Sex.
                        string cn = cc;
                        if (cc == "Sex")
                            cn = "SexCnName";
                        else if (cc == "Classification1")
                            cn = "Classification1Name";
                        else if (cc == "Mobilephone")
                            cn = "MobilePhone";
                        else if (cc == "DEPARTMENT")
                            cn = "Department";
                        else if (cc == "Birthday")
                            cn = "BirthDay";
                        // A code with no matching property, or whose caption column was not
                        // created, leaves the cell unset instead of failing the export.
                        if (type.GetProperty(cn) != null && dt.Columns.Contains(tagObjectValue))
                        {
                            if (cn == "Inactive")
                            {
                                // Inactive is shown as 是 when the value's text is exactly 1 and as
                                // 否 for anything else.
                                if (type.GetProperty(cn).GetValue(linkMan, null).ToString() == "1")
                                {
                                    row[tagObjectValue] = "是";
                                }
                                else
                                {
                                    row[tagObjectValue] = "否";
                                }
                            }
                            else
                            {
                                // Columns were added without a type, so they are string columns,
                                // and each property value is stored in them as text.
                                row[tagObjectValue] = type.GetProperty(cn).GetValue(linkMan, null);
                            }
                        }
                    }
                    dt.Rows.Add(row);
                }
                // One BATCHEXPORT log entry is written per export, after the whole table has been
                // built.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, ZalvoLio.Model.LogAction.BATCHEXPORT, CrmBizObjectType.LinkMan, "批量导出数据");
                return dt;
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

        /// <summary> 获取批量导出的列的数据 不带查询条件 导出不含翻页 用于导出选择的数据 at 2010-12-29 （早期超时问题需要） </summary>
        /// <param name="typeId">TypeId列表 逗号分割</param>
        /// <param name="ColumnName"> 要导出的列 </param>
        /// <returns></returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                // Builds the same template lookup and column layout as GetAllExportData. The rows
                // come from an explicit list of TypeIDs instead of a search filter, and there is
                // no paging.
                TemplateFieldManager templateFieldManager = new TemplateFieldManager(base.CurrentUserInfo);

                FieldTemplateListQueryFilter fieldTemplateFilterInfo = new FieldTemplateListQueryFilter();
                fieldTemplateFilterInfo.CobjectType = CrmBizObjectType.LinkMan;
                fieldTemplateFilterInfo.FieldType = FieldTemplateFieldType.自定义的;
                fieldTemplateFilterInfo.TemplateId = 1;
                fieldTemplateFilterInfo.TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed;

                List<ConstDefineCustomSettingInfo> fieldsNameInfoList = templateFieldManager.GetFieldList(fieldTemplateFilterInfo, null, null);
                System.Data.DataTable dt = new System.Data.DataTable();
                foreach (string columns in ColumnName)
                {
                    if (columns == "InterunitName")
                    {
                        dt.Columns.Add("客户名称");
                        continue;
                    }
                    string s = fieldsNameInfoList.Find(item => item.CoTableField == columns).TagObjectValue;
                    if (!dt.Columns.Contains(s))
                    {
                        dt.Columns.Add(s);
                    }
                }
                // typeId is split on plain commas, and the ids are neither trimmed nor checked for
                // blanks. Each id is loaded through GetLinkManInfo in list order. An id that finds
                // no row raises that method's error and stops the whole export.
                foreach (string linkManId in typeId.Split(','))
                {
                    LinkManInfo linkMan = GetLinkManInfo(linkManId);
                    Type type = linkMan.GetType();
                    DataRow row = dt.NewRow();
                    foreach (string cc in ColumnName)
                    {
                        if (cc == "InterunitName")
                        {
                            row[GetColumnCHNName(cc)] = linkMan.InterunitName;
                            continue;
                        }
                        string tagObjectValue = fieldsNameInfoList.Find(item => item.CoTableField == cc).TagObjectValue;
                        string cn = cc;
                        if (cc == "Sex")
                            cn = "SexCnName";
                        else if (cc == "Classification1")
                            cn = "Classification1Name";
                        else if (cc == "Mobilephone")
                            cn = "MobilePhone";
                        else if (cc == "DEPARTMENT")
                            cn = "Department";
                        else if (cc == "Birthday")
                            cn = "BirthDay";
                        if (type.GetProperty(cn) != null && dt.Columns.Contains(tagObjectValue))
                        {
                            if (cn == "Inactive")
                            {
                                if (type.GetProperty(cn).GetValue(linkMan, null).ToString() == "1")
                                {
                                    row[tagObjectValue] = "是";
                                }
                                else
                                {
                                    row[tagObjectValue] = "否";
                                }
                            }
                            else
                            {
                                row[tagObjectValue] = type.GetProperty(cn).GetValue(linkMan, null);
                            }
                        }
                    }
                    dt.Rows.Add(row);
                }
                // Logged once per call with the text 导出一条数据, however many ids were exported.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, ZalvoLio.Model.LogAction.BATCHEXPORT, CrmBizObjectType.LinkMan, "导出一条数据");
                return dt;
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

        /// <summary>
        /// With flag -1, strPhone goes to the DAL unchanged in one call. With any other flag,
        /// strPhone is split and each part is registered separately.
        /// </summary>
        public void InterunitPhoneNoAdd(string strPhone, string interunitTypeId, string linkManTypeId, int flag)
        {
            try
            {
                InterunitManageDAL dal = new InterunitManageDAL();
                if (flag == -1)//修改
                {
                    dal.InsertInterunitPhoneNo(strPhone, interunitTypeId, linkManTypeId, flag);
                }
                else//添加
                {
                    // Full-width commas are first turned into ASCII commas, then each non-blank
                    // part is trimmed and sent separately. Example: "A， B," becomes "A, B," and
                    // splits into "A", " B" and "", giving two DAL calls with "A" and "B".
                    string[] phone = strPhone.Replace('，', ',').Split(',');
                    foreach (string p in phone)
                    {
                        if (!string.IsNullOrWhiteSpace(p))
                            dal.InsertInterunitPhoneNo(p.Trim(), interunitTypeId, linkManTypeId, flag);
                    }
                }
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

        /// <summary> 设置联系人的离职状态 </summary>
        /// <param name="typeid">联系人typeid</param>
        /// <param name="isDimission">是否离职 true-离职   false-未离职</param>
        public void SetLinkManDimissionState(string typeid, bool isDimission)
        {
            try
            {
                // Goes through InterunitManageDAL rather than the contact DAL field. No log entry,
                // index change or reminder change is made here.
                new InterunitManageDAL().SetLinkManDimissionState(typeid, isDimission);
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

        /// <summary> 设置联系人 默认为 默认联系人 </summary>
        public void SetLinkManIsDefault(string typeid)
        {
            try
            {
                // The update is delegated entirely to InterunitManageDAL. No log entry or
                // background task is written.
                new InterunitManageDAL().SetLinkManIsDefault(typeid);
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
        /// <summary>
        /// Builds a fresh lookup table on every call and returns the caption for a known key, or
        /// the key itself when it is unknown. In this class only the InterunitName entry is used,
        /// by the two export methods.
        /// </summary>
        public string GetColumnCHNName(string htKey)
        {
            Hashtable ht = new Hashtable();
            ht.Add("Field1", "联系人");
            ht.Add("Subject", "跟单意向");
            ht.Add("Bonus", "跟单阶段");
            ht.Add("InterunitName", "客户名称");
            ht.Add("CreatorName", "创建人");
            ht.Add("StyleName", "跟单主分类");
            ht.Add("OfficePhone", "单位电话");
            ht.Add("Classification1Name", "跟单状态");
            ht.Add("Job", "职位");
            ht.Add("LastMoney", "成交金额");
            ht.Add("CreateDate", "创建日期");
            ht.Add("Sum", "预计成交金额");
            ht.Add("qty", "数量");
            ht.Add("MobilePhone", "手机");
            ht.Add("PlanEndTime", "预计成交日期");
            ht.Add("DepartmentName", "跟单部门");
            ht.Add("ExcutorName", "ExcutorName");
            if (ht.ContainsKey(htKey))
            {
                return ht[htKey].ToString();
            }
            else
            {
                return htKey;
            }
        }

        /// <summary>
        /// Builds log text from the detail-UI contact template. TypeID comes first, then Name,
        /// whose template entry is used without an existence check. Each further field is added
        /// only when the template contains its code. Every part ends with LogInfoManager's
        /// separator. Classification1 is written as its raw value, not its name.
        /// </summary>
        public static string GetLogDescription(LoginUserInfo user,LinkManInfo linkMan)
        {
            ///获取模板
            TemplateFieldManager templateFieldManager = new TemplateFieldManager(user);
            FieldTemplateListQueryFilter fieldTemplateFilterInfo = new FieldTemplateListQueryFilter();
            fieldTemplateFilterInfo.CobjectType = CrmBizObjectType.LinkMan;
            fieldTemplateFilterInfo.FieldType = FieldTemplateFieldType.自定义的;
            fieldTemplateFilterInfo.TemplateId = 1;
            fieldTemplateFilterInfo.TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed;
            List<ConstDefineCustomSettingInfo> fieldsNameInfoList = templateFieldManager.GetFieldList(fieldTemplateFilterInfo, null, null);
            ///按模板拼日志
            StringBuilder result = new StringBuilder();
            result.Append("TypeID:" + linkMan.TypeID + LogInfoManager.Singleton.Seg);
            result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Name").TagObjectValue + ":" + linkMan.Name + LogInfoManager.Singleton.Seg);

            // The codes tested here are property-style names such as SexCnName and BirthDay. A
            // field the template does not list is simply left out.
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "SexCnName"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "SexCnName").TagObjectValue + ":" + linkMan.SexCnName + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "BirthDay"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "BirthDay").TagObjectValue + ":" + linkMan.BirthDay + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Department"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Department").TagObjectValue + ":" + linkMan.Department + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Job"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Job").TagObjectValue + ":" + linkMan.Job + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "OfficePhone"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "OfficePhone").TagObjectValue + ":" + linkMan.OfficePhone + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Fax"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Fax").TagObjectValue + ":" + linkMan.Fax + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "MobilePhone"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "MobilePhone").TagObjectValue + ":" + linkMan.MobilePhone + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Call"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Call").TagObjectValue + ":" + linkMan.Call + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "HomePhone"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "HomePhone").TagObjectValue + ":" + linkMan.HomePhone + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "OfficeEMail"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "OfficeEMail").TagObjectValue + ":" + linkMan.OfficeEMail + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "PersonEMail"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "PersonEMail").TagObjectValue + ":" + linkMan.PersonEMail + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "MailAddress"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "MailAddress").TagObjectValue + ":" + linkMan.MailAddress + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "PostalCode"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "PostalCode").TagObjectValue + ":" + linkMan.PostalCode + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Address"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Address").TagObjectValue + ":" + linkMan.Address + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Description"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Description").TagObjectValue + ":" + linkMan.Description + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "QQNum"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "QQNum").TagObjectValue + ":" + linkMan.QQNum + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Instrist"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Instrist").TagObjectValue + ":" + linkMan.Instrist + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Hometown"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Hometown").TagObjectValue + ":" + linkMan.Hometown + LogInfoManager.Singleton.Seg);
            if (fieldsNameInfoList.Exists(item => item.CoTableField == "Classification1"))
                result.Append(fieldsNameInfoList.Find(item => item.CoTableField == "Classification1").TagObjectValue + ":" + linkMan.Classification1 + LogInfoManager.Singleton.Seg);

            return result.ToString();
        }

        private string GetLogDescriptionByTypeId(string typeId)
        {
            // Rereads the contact through a new manager for the same user, so the text reflects
            // what is stored. An unknown TypeID raises GetLinkManInfo's not-found error, which
            // also aborts the save or delete that called this method.
            LinkManInfo linkMan = new LinkMananager(base.CurrentUserInfo).GetLinkManInfo(typeId);

            TemplateFieldManager templateFieldManager = new TemplateFieldManager(base.CurrentUserInfo);
            FieldTemplateListQueryFilter fieldTemplateFilterInfo = new FieldTemplateListQueryFilter();
            fieldTemplateFilterInfo.CobjectType = CrmBizObjectType.LinkMan;
            fieldTemplateFilterInfo.FieldType = FieldTemplateFieldType.自定义的;
            fieldTemplateFilterInfo.TemplateId = 1;
            // Uses the new/edit UI template, unlike GetLogDescription, so the logged fields and
            // their order follow the edit form.
            fieldTemplateFilterInfo.TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed;
            List<ConstDefineCustomSettingInfo> listField = templateFieldManager.GetFieldList(fieldTemplateFilterInfo, null, null);
            // Rewrites template codes to LinkManInfo property names, the same renames the export
            // uses, so GetModelPropertyValue can find the properties. The change is made on the
            // field objects in the returned list.
            listField.ForEach(field =>
            {
                switch (field.CoTableField)
                {
                    case "DEPARTMENT":
                        field.CoTableField = "Department";
                        break;
                    case "Sex":
                        field.CoTableField = "SexCnName";
                        break;
                    case "Mobilephone":
                        field.CoTableField = "MobilePhone";
                        break;
                    case "Birthday":
                        field.CoTableField = "BirthDay";
                        break;
                    case "Classification1":
                        field.CoTableField = "Classification1Name";
                        break;
                    default: break;
                }
            });
            StringBuilder result = new StringBuilder();
            // The TypeID argument, not the reread object's TypeID, heads the text.
            result.Append("TypeID:" + typeId + LogInfoManager.Singleton.Seg);
            for (int i = 0; i < listField.Count; i++)
            {
                // The caption falls back to OldTagObjectName when TagObjectValue is empty.
                result.Append(listField[i].TagObjectValue != "" ? listField[i].TagObjectValue : listField[i].OldTagObjectName);
                result.Append(":");
                // Some tags are formatted specially. Inactive is written as 是 or 否, the birthday
                // adds 阴历 when isSL is 0, and the two e-mail fields and QQ are written only when
                // non-blank. All other fields are read by property name.
                if (listField[i].TagObjectName == "TAG_LINKMAN_INACTIVE")
                {
                    result.Append(linkMan.Inactive == 1 ? "是" : "否");
                } 
                else if (listField[i].TagObjectName == "TAG_LINKMAN_BIRTHDAY")
                {
                    result.Append(linkMan.BirthDayMonth);
                    result.Append(linkMan.BirthDayMonth);
                    // isSL 0 appends 阴历. The value 1, which LinkManOperation uses as its default,
                    // appends nothing.
                    if (linkMan.isSL == 0)
                    {
                        result.Append("阴历");
                    }
                }
                else if (listField[i].TagObjectName == "TAG_LINKMAN_OFFICEEMAIL")
                {
                    if(!string.IsNullOrWhiteSpace(linkMan.OfficeEMail))
                    result.Append(linkMan.OfficeEMail);
                }
                else if (listField[i].TagObjectName == "TAG_LINKMAN_PERSONEMAIL")
                {
                    if (!string.IsNullOrWhiteSpace(linkMan.PersonEMail))
                        result.Append(linkMan.PersonEMail);
                }
                else if (listField[i].TagObjectName == "TAG_LINKMAN_QQ")
                {
                    if (!string.IsNullOrWhiteSpace(linkMan.QQNum))
                        result.Append(linkMan.QQNum);
                }
                else
                    result.Append(ZalvoLio.BLL.UtilityManager.GetModelPropertyValue(linkMan, listField[i].CoTableField));

                // Every field ends with the separator, including empty ones, so each template
                // field always produces a label and a separator.
                result.Append(LogInfoManager.Singleton.Seg);
            }
            return result.ToString();
        }

        /// <summary> 联系人模糊查询  用在回访计划提醒待办</summary>
        public ListAndTotalCount<LinkManInfo> GetLinkmanFastSearchResult(string keyWords, string employeeTypeID, int pageIndex)
        {
            try
            {
                int totalCount = 0;
                //防止sql注入
                keyWords = keyWords.ReplaceSqlInjectChar();
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                DataTable dt = DAL.SelectLinkmanFastSearchResult(keyWords, employeeTypeID, pageIndex, out totalCount);

                ListAndTotalCount<LinkManInfo> result = new ListAndTotalCount<LinkManInfo>()
                {
                    TotalCount = totalCount,
                    List = new List<LinkManInfo>()
                };

                // Rows of the current page become LinkManInfo objects, while TotalCount keeps the
                // DAL's overall count.
                foreach (DataRow dr in dt.Rows)
                {
                    result.List.Add(new LinkManInfo(dr));
                }

                return result;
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

        /// <summary> 编辑联系人的归属人  </summary>
        /// <param name="typeid">联系人typeid</param>
        /// <param name="externalEmployeeTypeID">归属人typeid</param>
        public void EditExternalEmployeeTypeID(string typeid, string externalEmployeeTypeID)
        {
            try
            {
                // Only the owner is changed. No log entry, background task or index update
                // follows.
                DAL.UpdateExternalEmployeeTypeID(typeid, externalEmployeeTypeID);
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
    }
}
