/*
 * Business layer for contacts ("link men") of client units. It turns DAL DataTables into
 * LinkManInfo and WorkExperienceInfo objects, saves and deletes contacts, and builds export tables
 * and log text. Saving a contact runs a fixed chain: trial-limit check, normalizing blank fields,
 * mobile duplicate check, insert or update, phone-number registration, an operation log entry, an
 * SMS background task, then replacing the birthday reminder. Log text comes from reloading the
 * stored contact, so the record must exist when logging runs. In each data method,
 * CrmCustomException passes up unchanged and any other exception is logged and wrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Reflection;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Collections;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;


namespace ZalvoLio.BLL
{
    public class LinkMananager : CrmBllBase
    {
        /// <summary>
        /// 数据实体
        /// </summary>
        private LinkManManageDAL DAL;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LinkMananager()
        {
            // Each manager instance owns its own DAL object, so code that creates a new
            // LinkMananager, as GetLogDescriptionByTypeId does, also creates a new DAL.
            DAL = new LinkManManageDAL();
        }

        /// <summary>
        /// 获取联系人列表
        /// </summary>
        /// <returns>LinkManInfo列表</returns>
        public ListAndTotalCount<LinkManInfo> GetLinkManList(string interunitTypeID)
        {
            try
            {
                // This overload returns every contact of one client unit in a single call;
                // TotalCount is the number of rows actually read, not a paged total.
                ListAndTotalCount<LinkManInfo> listAndTotalCount = new ListAndTotalCount<LinkManInfo>();
                listAndTotalCount.List = new List<LinkManInfo>();

                DataTable myDataTable = DAL.SelectLinkManList(interunitTypeID, 0);

                // A null table leaves List empty and TotalCount at its default value, so the
                // caller gets an empty result rather than an exception.
                if (myDataTable != null)
                {
                    for (int i = 0; i < myDataTable.Rows.Count; i++)
                    {
                        listAndTotalCount.List.Add(new LinkManInfo(myDataTable.Rows[i]));
                    }

                    // Example: three rows read give a List of three contacts and TotalCount 3.
                    listAndTotalCount.TotalCount = listAndTotalCount.List.Count;
                }

                return listAndTotalCount;
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions are rethrown as they are, so their message and type reach
                // the caller untouched.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is written to the log with its full text, then replaced by a
                // ProgramException that carries only the message, so the caller does not get the
                // original exception object.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Batch form for several client units: a single DAL query covers all the IDs, and the
        /// result is a plain list with no total count.
        /// </summary>
        public List<LinkManInfo> GetLinkManList(List<string> interunitTypeids)
        {
            try
            {
                DataTable myDataTable = DAL.SelectLinkManList(interunitTypeids);
                List<LinkManInfo> LinkManInfoes = new List<LinkManInfo>();
                foreach (DataRow myDataRow in myDataTable.Rows)
                {
                    LinkManInfoes.Add(new LinkManInfo(myDataRow));
                }
                return LinkManInfoes;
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
        /// 获取联系人列表
        /// </summary>
        /// <param name="filter">自己组成的搜索过滤器</param>
        /// <param name="pageIndex">第几页</param>
        /// <param name="pageSize">每页显示条数</param>
        /// <param name="returnAll">是否返回全部</param>
        /// <returns>LinkManInfo列表</returns>
        public ListAndTotalCount<LinkManInfo> GetLinkManList(LinkManSearchFilter filter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                List<LinkManInfo> linkManList = new List<LinkManInfo>();

                // Paged search. pageIndex, pageSize and returnAll are forwarded to the DAL
                // unchanged; GetAllExportData passes 1 for returnAll to pull the rows it exports.
                DataTable tb = DAL.SelectLinkManList(filter, pageIndex, pageSize, returnAll);

                foreach (DataRow dr in tb.Rows)
                {
                    linkManList.Add(new LinkManInfo(dr));
                }

                // The total comes from a RecordCount column on the first row, so the query is
                // expected to repeat the full match count on each page row. With no rows or no
                // such column the total is 0. Example: page 2 of size 20 holds 20 rows whose
                // RecordCount is 57, giving a List of 20 and TotalCount 57.
                ListAndTotalCount<LinkManInfo> linkListAndCount = new ListAndTotalCount<LinkManInfo>
                {
                    TotalCount = tb != null && tb.Rows.Count > 0 && tb.Columns.Contains("RecordCount") ? Convert.ToInt32(tb.Rows[0]["RecordCount"]) : 0,
                    List = linkManList
                };

                return linkListAndCount;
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
        /// 获得经历信息list
        /// </summary>
        /// <param name="linkmantypeid">联系人typeid</param>
        /// <returns>WorkExperienceInfo列表</returns>
        public List<WorkExperienceInfo> GetWorkExperienceList(string linkmantypeid)
        {
            try
            {
                List<WorkExperienceInfo> workList = new List<WorkExperienceInfo>();

                // All work-experience rows of one contact are mapped one object per row, in the
                // order the DAL returns them.
                DataTable tb = DAL.SelectWorkExperienceList(linkmantypeid);

                foreach (DataRow dr in tb.Rows)
                {
                    workList.Add(new WorkExperienceInfo(dr));
                }

                return workList;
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
        /// 根据经历Id获得工作工作经历的一条记录
        /// </summary>
        /// <param name="wefid"></param>
        /// <returns></returns>
        public WorkExperienceInfo GetWorkExperience(int wefid)
        {
            try
            {
                // The DAL result goes straight into the WorkExperienceInfo constructor, so the
                // case where no record matches is handled, or not, by that constructor.
                return new WorkExperienceInfo(DAL.SelectWorkExperience(wefid));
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
        /// 根据Id删除个工作经历的记录
        /// </summary>
        /// <param name="workid"></param>
        public void RemoveWorkExperience(int workid)
        {
            try
            {
                // Deletes by work-experience ID; nothing here checks whether the row existed.
                DAL.DeleteWorkExperience(workid);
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
        /// 保存工作经历
        /// </summary>
        /// <param name="wef"></param>
        public void SaveWorkExperience(WorkExperienceInfo wef)
        {
            try
            {
                // Missing begin or end dates are filled with the current time before saving. The
                // change is made on the caller's object, so the caller sees the filled dates
                // afterwards.
                if (!wef.WorkEndDate.HasValue)
                {
                    wef.WorkEndDate = DateTime.Now;
                }

                if (!wef.WorkBeginDate.HasValue)
                {
                    wef.WorkBeginDate = DateTime.Now;
                }

                DAL.SaveWorkExperience(wef);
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
        /// 联系人的新增或修改
        /// </summary>
        /// <param name="newInfo"></param>
        public void LinkManOperation(LinkManInfo newInfo)
        {
            #region 插入数据
            try
            {
                //试用版只能添加 100 条记录
                if (Configuration.Instance.isTrialVer && DAL.SelectLinkManTotal() >= 100)
                {
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "联系人", 100));
                }

                // The current user is stamped as creator on every save, updates included.
                newInfo.CreatorTypeID = CurrentUserInfo.TypeID;

                newInfo.isSL = newInfo.isSL == null ? 1 : 0;

                // A missing sex defaults to SexType.Male. The other blank text fields are stored as
                // empty strings rather than null, and the caller's object is changed in place.
                newInfo.Sex = !string.IsNullOrWhiteSpace(newInfo.Sex) ? newInfo.Sex : SexType.Male.ToString();
                newInfo.BirthDay = newInfo.BirthDay == null ? null : newInfo.BirthDay;
                newInfo.Job = string.IsNullOrWhiteSpace(newInfo.Job) ? string.Empty : newInfo.Job;
                newInfo.Department = string.IsNullOrWhiteSpace(newInfo.Department) ? string.Empty : newInfo.Department;
                // Fax uses IsNullOrEmpty, so a whitespace-only fax is kept as entered, while the
                // other text fields here treat whitespace as blank.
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
                // The nullable numeric fields DefaultLinkMan, Classification1 and Notify fall back
                // to 0, so the DAL does not receive null for them.
                newInfo.DefaultLinkMan = newInfo.DefaultLinkMan ?? 0;
                newInfo.DepartmentTypeID = string.IsNullOrWhiteSpace(newInfo.DepartmentTypeID) ? string.Empty : newInfo.DepartmentTypeID;
                newInfo.Instrist = string.IsNullOrWhiteSpace(newInfo.Instrist) ? string.Empty : newInfo.Instrist;
                newInfo.Inactive = newInfo.Inactive == null ? 0 : 1;
                newInfo.Hometown = string.IsNullOrWhiteSpace(newInfo.Hometown) ? string.Empty : newInfo.Hometown;
                newInfo.Classification1 = newInfo.Classification1 == null ? 0 : newInfo.Classification1;
                // Notify controls the reminder block at the end of this method: only the value 1
                // leads to a birthday reminder being written.
                newInfo.Notify = newInfo.Notify == null ? 0 : (int)newInfo.Notify;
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
                // A blank TypeID becomes the empty string. Below, an empty TypeID means insert and
                // any other value means update.
                newInfo.TypeID = string.IsNullOrWhiteSpace(newInfo.TypeID) ? "" : newInfo.TypeID;
                
                //手机号验证重复
                #region 手机号验证重复
                if (!string.IsNullOrWhiteSpace(newInfo.MobilePhone) && (DAL.CheckLinkManMobileIsExists(newInfo.InterunitTypeID, newInfo.TypeID, newInfo.MobilePhone)))
                {
                    throw new BusinessException(UILang.LinkManManage.MOBILEPHONE_ISEXISTS);
                }
                #endregion

                if (string.IsNullOrWhiteSpace(newInfo.TypeID))
                {
                    // InsertLinkMan takes the info by ref. Everything after it uses newInfo.TypeID
                    // as the new contact's ID, for the log, phone registration, the SMS task and
                    // the reminder.
                    int result = DAL.InsertLinkMan(ref newInfo);//增加日志记录
                    // Only a result of 0 leads to the add log and the phone and SMS steps. Any
                    // other result skips them but still reaches the reminder block below.
                    if (result == 0)
                    {
                        LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.Linkman, GetLogDescriptionByTypeId((newInfo.TypeID)));
                    }
                    if (result == 0 && (DataFormatValidate.IsMobileNo(newInfo.MobilePhone)||DataFormatValidate.IsPhoneNo(newInfo.MobilePhone)))
                    {
                        // On insert, phone registration (flag 0, comma-split) runs only when
                        // MobilePhone passes the mobile or phone format check. In that same case,
                        // an SMS_Service background task in Wait state with zero errors is queued
                        // for the new contact, created by the current user.
                        InterunitPhoneNoAdd(newInfo.MobilePhone, newInfo.InterunitTypeID, newInfo.TypeID, 0);
                        //post后台任务
                        new BehindTaskManager().Add(new BehindTaskInfo
                        {
                            CreatorTypeID = CurrentUserInfo.TypeID,
                            TaskType = BehindTaskType.SMS_Service,
                            TaskState = BehindTaskStateType.Wait,
                            CobjectTypeId = newInfo.TypeID,
                            ErrorCount = 0
                        });

                    }

                }
                else
                {
                    // Update path. The contact row is written first, then its phone registrations
                    // are redone: one call with flag -1 passes the whole MobilePhone string once,
                    // without splitting.
                    DAL.UpdateLinkMan(newInfo);
                    InterunitPhoneNoAdd(newInfo.MobilePhone, newInfo.InterunitTypeID, newInfo.TypeID, -1);                    
                    // Only a number that passes the mobile or phone format check is registered
                    // again with flag 0, one DAL call per comma-separated part.
                    if (DataFormatValidate.IsMobileNo(newInfo.MobilePhone) || DataFormatValidate.IsPhoneNo(newInfo.MobilePhone))
                    {
                        InterunitPhoneNoAdd(newInfo.MobilePhone, newInfo.InterunitTypeID, newInfo.TypeID, 0);
                    }
                    // The edit log is written after UpdateLinkMan, so GetLogDescriptionByTypeId
                    // reloads and describes the saved values. An SMS_Service task is then queued
                    // on every update, whatever the number's format, unlike the insert path.
                    LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.Linkman, GetLogDescriptionByTypeId((newInfo.TypeID)));//更新日志
                    //post后台任务
                    new BehindTaskManager().Add(new BehindTaskInfo
                    {
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.SMS_Service,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = newInfo.TypeID,
                        ErrorCount = 0
                    });

                }

                //保存联系人生日提醒

                #region 增加或更新提醒
                RemindMessageManager remindManager = new RemindMessageManager();
                // Any earlier LinkMan reminder for this contact is deleted first, so each save
                // leaves at most one birthday reminder from this method. Turning Notify off
                // removes the existing one, and GetLinkManInfo reads Notify back from whether such
                // a reminder exists.
                remindManager.RemoveRemindMessage(RemindMessageType.LinkMan, newInfo.TypeID);//先删除以前该联系人的提醒记录

                // A reminder is written only when Notify is 1 and a birthday is set; in every
                // other case the contact ends up with none.
                if (newInfo.Notify == 1)
                {
                    if (newInfo.BirthDay != null)
                    {
                        // The reminder is placed in the current calendar year, on the birthday's
                        // month and day.
                        int remindYear = DateTime.Now.Year;
                        // The day is clamped to the month's length in that year. For example, a
                        // birthday on day 29 of month 2, in a year whose month 2 has 28 days,
                        // gives day 28. This keeps the DateTime constructor below from throwing.
                        int remindDay = Math.Min(((DateTime)newInfo.BirthDay).Day, DateTime.DaysInMonth(remindYear, ((DateTime)newInfo.BirthDay).Month));
                        DateTime remindTime = new DateTime(remindYear, ((DateTime)newInfo.BirthDay).Month, remindDay);
                        // A one-time reminder covering one day from remindTime, with the current
                        // user as both creator and receiver. The message embeds a RESLINK marker
                        // holding the contact ID and the numeric Linkman object type, so the
                        // reminder can link back to the contact.
                        remindManager.WriteRemindMessage(new RemindMessageInfo
                        {
                            ObjectType = RemindMessageType.LinkMan,
                            ObjectTypeID = newInfo.TypeID, //联系人ID
                            RemindType = RemindType.OnlyOne,
                            BeginRemindDate = remindTime, //提醒日期
                            EndRemindDate = remindTime.AddDays(1),
                            RemindYear = 1,
                            RemindMonth = 0,
                            RemindWeek = 0,
                            RemindWeekSpace = 0,
                            RemindDay = 0,
                            IsOverRemind = true,
                            IsFinished = false,
                            CreatorTypeID = CurrentUserInfo.TypeID,//创建人 
                            ReciveTypeID = CurrentUserInfo.TypeID,//当前用户作为提醒接收者
                            RemindMail = string.Empty,//提醒邮箱
                            IsRemindToMobile = false,//是否提醒到手机
                            MsgContent = "生日提醒：联系人“" + newInfo.Name + "”今天生日 ,『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)CrmBizObjectType.Linkman + "]』"
                        }, true);
                    }
                }
                #endregion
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
            #endregion
        }

        /// <summary>
        /// 根据联系人ID获取联系人映像
        /// </summary>
        /// <param name="typeId">联系人主键ID</param>
        /// <returns></returns>
        public LinkManInfo GetLinkManInfo(string typeId)
        {
            try
            {
                DataTable tb = DAL.SelectLinkManInfo(typeId);

                // Only the first matching row is used. When no row matches, BusinessException with
                // the not-found text is thrown, so callers such as the log builders and
                // GetExportData stop on an unknown ID.
                if (tb != null && tb.Rows.Count > 0)
                {
                    LinkManInfo linkManInfo = new LinkManInfo(tb.Rows[0]);

                    // Notify is not taken from the contact row. It is 1 when a LinkMan reminder
                    // exists for this contact and 0 otherwise, which mirrors how LinkManOperation
                    // writes or removes that reminder.
                    linkManInfo.Notify = new RemindMessageManager().GetRemindMessage(RemindMessageType.LinkMan, linkManInfo.TypeID) == null ? 0 : 1;

                    return linkManInfo;
                }

                throw new BusinessException(UILang.LinkManManage.LINKMAN_NOTINFO);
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
        /// 删除联系人
        /// </summary>
        /// <param name="linkManTypeId">联系人ID</param>
        /// <param name="interunitTypeId"></param>
        public void LinkManRemove(string linkManTypeId, string interunitTypeId = null)
        {
            try
            {
                // With a client unit ID, every contact of that unit is deleted and linkManTypeId
                // is ignored. Without one, only linkManTypeId is deleted.
                if (!String.IsNullOrWhiteSpace(interunitTypeId))
                {
                    DataTable tb = DAL.SelectLinkManByInterunitTypeId(interunitTypeId);
                    if (tb != null && tb.Rows.Count > 0)
                    {
                        List<string> linkManIds = new List<string>();
                        foreach (DataRow dr in tb.Rows)
                        {
                            // Rows with a null or blank TypeID are skipped, so they are not
                            // logged, deleted or removed from the index.
                            var linkManId = dr["TypeID"] == DBNull.Value ? string.Empty : dr["TypeID"].ToString();
                            if (!string.IsNullOrWhiteSpace(linkManId))
                            {
                                // The log entry is built before DeleteLinkMan because
                                // GetLogDescriptionByTypeId reloads the contact, and that reload
                                // would throw once the row is gone.
                                LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.Linkman, GetLogDescriptionByTypeId(linkManId));
                                DAL.DeleteLinkMan(linkManId);
                                // IDs are collected so the full-text index entries can be removed
                                // in one call after the loop.
                                linkManIds.Add(linkManId);
                            }
                        }
                        //删除联系人对应索引
                        new FullIndexManager().Remove(CrmBizObjectType.Linkman, linkManIds);
                    }
                }
                else
                {
                    // Same order as the batch path: build the log text from the stored record,
                    // delete the row, then drop the contact's full-text index entry.
                    LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.Linkman, GetLogDescriptionByTypeId(linkManTypeId));
                    DAL.DeleteLinkMan(linkManTypeId);
                    //删除联系人对应索引
                    new FullIndexManager().Remove(CrmBizObjectType.Linkman, linkManTypeId);
                }
                
              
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

        #region 添加高级字段搜索
        /// <summary>
        /// Builds the advanced-search field list from two result tables. Table 0 holds fields whose
        /// data type is fixed by tag name in the switch below. Table 1 holds further fields whose
        /// type is derived from their form ShowType. The DataSet must contain at least these two
        /// tables.
        /// </summary>
        public List<AdvancedFieldQueryInfo> GetAdvancedFieldList()
        {
            try
            {
                List<AdvancedFieldQueryInfo> infoList = new List<AdvancedFieldQueryInfo>();

                DataSet myDataSet = DAL.SelectAdvancedFieldList();

                foreach (DataRow item in myDataSet.Tables[0].Rows)
                {
                    AdvancedFieldQueryInfo info = new AdvancedFieldQueryInfo();

                    // Sex and Classification1 map to Type, birthday maps to DateTime, and the
                    // other listed tags map to String. A tag not listed leaves DataType at the
                    // default of a new AdvancedFieldQueryInfo.
                    switch (item["TagObjectName"].ToString())
                    {
                        case "TAG_LINKMAN_NAME":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_SEX":
                            info.DataType = FieldAbstractDataType.Type;
                            break;
                        case "TAG_LINKMAN_BIRTHDAY":
                            info.DataType = FieldAbstractDataType.DateTime;
                            break;
                        case "TAG_LINKMAN_DEPARTMENT":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_JOB":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_OFFICEPHONE":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_FAX":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_MOBILEPHONE":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_CALL":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_HOMEPHONE":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_MIMIPHONE":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_OFFICEEMAIL":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_PERSONEMAIL":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_MAILADDRESS":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_POSTALCODE":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_ADDRESS":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_DESCRIPTION":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_QQ":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_INTEREST":
                            info.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_LINKMAN_CLASSIFICATION1":
                            info.DataType = FieldAbstractDataType.Type;
                            break;
                    }

                    // Display name, tag name, table column and system flag are copied from the row
                    // whether or not the tag matched a case above.
                    info.DisplayName = item["TagObjectValue"].ToString();
                    info.TagObjectName = item["TagObjectName"].ToString();
                    info.FieldName = item["CoTableField"].ToString();
                    info.IsSyaData = Convert.ToBoolean(item["isSysData"]);

                    infoList.Add(info);

                }

                foreach (DataRow item in myDataSet.Tables[1].Rows)
                {
                    AdvancedFieldQueryInfo info = new AdvancedFieldQueryInfo();

                    // ShowType is read as an integer, cast to FormFieldShowType and translated
                    // into a search data type by TemplateFieldManager.
                    info.DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(item["ShowType"]));
                    info.DisplayName = item["TagObjectValue"].ToString();
                    info.TagObjectName = item["TagObjectName"].ToString();
                    info.FieldName = item["CoTableField"].ToString();
                    info.IsSyaData = Convert.ToBoolean(item["isSysData"]);

                    infoList.Add(info);

                }

                return infoList;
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

        #endregion 添加高级字段搜索

        #region 导出数据

        public DataTable GetAllExportData(List<string> ColumnName, LinkManSearchFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Column headers come from the ManageUiUsed base-field template of template 1.
                // ColumnName holds CoTableField names, and each name other than InterunitName
                // needs a match in this list, because Find returns null otherwise and reading
                // TagObjectValue then fails.
                List<ConstDefineCustomSettingInfo> infoList = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Linkman,
                    FieldType = FieldTemplateFieldType.BaseField,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.ManageUiUsed
                });
                // With returnAll set to 1, the rows exported are whatever the paged search returns
                // for that flag, using the given page arguments.
                List<LinkManInfo> linkManInfoes = GetLinkManList(filter, pageIndex, pageSize, 1).List;



                DataTable dt = new DataTable();

                // Columns are created in ColumnName order. Two names that share one display name
                // produce a single column, and InterunitName gets a fixed string column.
                foreach (string item in ColumnName)
                {
                    if (item == "InterunitName"){
                        // This header text must be the same as what GetColumnCHNName returns for
                        // InterunitName, because the row loop fills this column through that
                        // lookup.
                        dt.Columns.Add("客户名称", typeof(string)); 
                    }else{
                        var tempConstDefineCustomSettingInfo = infoList.Find(delegate(ConstDefineCustomSettingInfo infoItem)
                        {
                            return infoItem.CoTableField == item;
                        });
                        var column = tempConstDefineCustomSettingInfo.TagObjectValue;
                        if (!dt.Columns.Contains(column))
                        {

                            // Template columns are typed object so that any property value, such
                            // as a nullable date or a number, can be stored as it is.
                            dt.Columns.Add(column, typeof(object));
                        }
                    }
                }

                Type linkManType;
                foreach (LinkManInfo linkManInfo in linkManInfoes)
                {
                    linkManType = linkManInfo.GetType();
                    DataRow dr = dt.NewRow();
                    foreach (string item in ColumnName)
                    {
                        if (item == "InterunitName")
                        {
                            // The client name goes under the header produced by GetColumnCHNName,
                            // which resolves to the column added above.
                            dr[GetColumnCHNName(item)] = linkManInfo.InterunitName;
                            continue; ;
                        }
                        var tempConstDefineCustomSettingInfo = infoList.Find(delegate(ConstDefineCustomSettingInfo infoItem)
                        {
                            return infoItem.CoTableField == item;
                        });
                        var column = tempConstDefineCustomSettingInfo.TagObjectValue;
                        // Template field names differ from LinkManInfo property names, and
                        // Type.GetProperty is case-sensitive, so some names are remapped. For
                        // example, Sex becomes SexCnName so the export shows readable text, and
                        // Mobilephone becomes MobilePhone.
                        string temp = item;
                        if (item == "Sex")
                        {
                            temp = "SexCnName";
                        }
                        else if (item == "Classification1")
                        {
                            temp = "Classification1Name";
                        }
                        else if (item == "Mobilephone")
                        {
                            temp = "MobilePhone";
                        }
                        else if (item == "DEPARTMENT")
                        {
                            temp = "Department";
                        }
                        else if (item == "Birthday")
                        {
                            temp = "BirthDay";
                        }
                        // A cell is filled only when the property exists and its header column
                        // exists; otherwise it stays DBNull.
                        if (linkManType.GetProperty(temp) != null && dt.Columns.Contains(column))
                        {
                            // Inactive is exported as 是 when its value's text is "1" and as 否 for
                            // any other value.
                            if (temp == "Inactive")
                            {
                                var isDisable = linkManType.GetProperty(temp).GetValue(linkManInfo, null).ToString();
                                if (isDisable == "1")
                                {
                                    dr[column] = "是";
                                }
                                else
                                {
                                    dr[column] = "否";
                                }
                            }
                            else
                            {
                                // Other properties are copied as reflection returns them, with no
                                // formatting.
                                dr[column] = linkManType.GetProperty(temp).GetValue(linkManInfo, null);
                            }
                        }
                    }

                    dt.Rows.Add(dr);
                }

                // One export log entry is written per call, and only after every row has been
                // built.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Linkman, "批量导出数据");

                return dt;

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
        /// Uses the same column building and cell filling as GetAllExportData, but the rows come
        /// from a comma-separated list of contact IDs, each loaded through GetLinkManInfo.
        /// </summary>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                List<ConstDefineCustomSettingInfo> infoList = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Linkman,
                    FieldType = FieldTemplateFieldType.BaseField,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.ManageUiUsed
                });

                DataTable dt = new DataTable();

                foreach (string item in ColumnName)
                {
                    if (item == "InterunitName")
                    {
                        dt.Columns.Add("客户名称", typeof(string)); 
                    }
                    else
                    {
                        var tempConstDefineCustomSettingInfo = infoList.Find(delegate(ConstDefineCustomSettingInfo infoItem)
                        {
                            return infoItem.CoTableField == item;
                        });
                        var column = tempConstDefineCustomSettingInfo.TagObjectValue;
                        if (!dt.Columns.Contains(column))
                        {

                            dt.Columns.Add(column, typeof(object));
                        }
                    }
                }

                // Example: "a,b" gives two rows in that order. Any ID with no stored contact makes
                // GetLinkManInfo throw, and the whole export fails without a log entry.
                string[] ids = typeId.Split(',');
                foreach (string id in ids)
                {
                    // Each load also queries the contact's reminder to set Notify, so the export
                    // costs two lookups per ID.
                    LinkManInfo linkManInfo = GetLinkManInfo(id);
                    Type linkManType = linkManInfo.GetType();
                    DataRow dr = dt.NewRow();
                    foreach (string item in ColumnName)
                    {
                        if (item == "InterunitName") {
                            dr[GetColumnCHNName(item)] = linkManInfo.InterunitName;
                            continue;
                        }
                        var tempConstDefineCustomSettingInfo = infoList.Find(delegate(ConstDefineCustomSettingInfo infoItem)
                        {
                            return infoItem.CoTableField == item;
                        });
                        var column = tempConstDefineCustomSettingInfo.TagObjectValue;
                        string temp = item;
                        if (item == "Sex")
                        {
                            temp = "SexCnName";
                        }
                        else if (item == "Classification1")
                        {
                            temp = "Classification1Name";
                        }
                        else if (item == "Mobilephone")
                        {
                            temp = "MobilePhone";
                        }
                        else if (item == "DEPARTMENT")
                        {
                            temp = "Department";
                        }
                        else if (item == "Birthday")
                        {
                            temp = "BirthDay";
                        }
                        if (linkManType.GetProperty(temp) != null && dt.Columns.Contains(column))
                        {
                            if (temp == "Inactive")
                            {
                                var isDisable = linkManType.GetProperty(temp).GetValue(linkManInfo, null).ToString();
                                if (isDisable == "1")
                                {
                                    dr[column] = "是";
                                }
                                else
                                {
                                    dr[column] = "否";
                                }
                            }
                            else
                            {
                                dr[column] = linkManType.GetProperty(temp).GetValue(linkManInfo, null);
                            }
                        }
                    }

                    dt.Rows.Add(dr);
                }

                // Logged as a single-record export even when several IDs were given.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Linkman, "导出一条数据");

                return dt;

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

        #endregion 导出数据

        public void InterunitPhoneNoAdd(string strPhone, string interunitTypeId, string linkManTypeId, int flag)
        {
            try
            {

                // Flag -1 sends the whole strPhone to the DAL in one call, without splitting or
                // trimming. LinkManOperation uses it on update before registering the numbers
                // again.
                if (flag == -1)
                {
                    InterunitManageDAL interunitmanagedal = new InterunitManageDAL();
                    interunitmanagedal.InsertInterunitPhoneNo(strPhone, interunitTypeId, linkManTypeId, flag);
                }
                else
                {
                    // For any other flag, full-width commas are turned into ASCII commas and the
                    // string is split. Example: "111，222, " becomes "111", "222" and " "; the
                    // blank part is skipped, so there are two calls, each with a trimmed number.
                    string[] array = strPhone.Replace('，', ',').Split(',');
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(array[i]))
                        {
                            // A new InterunitManageDAL is created for each number.
                            InterunitManageDAL interunitmanagedal = new InterunitManageDAL();
                            interunitmanagedal.InsertInterunitPhoneNo(array[i].Trim(), interunitTypeId, linkManTypeId, flag);
                        }
                    }
                }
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

        public void SetLinkManDimissionState(string typeid, bool isDimission)
        {
            try
            {
                // The dimission state is written through InterunitManageDAL, not through this
                // class's DAL field.
                new InterunitManageDAL().SetLinkManDimissionState(typeid, isDimission);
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
        /// Maps a handful of field keys to display text and returns the key itself when the key is
        /// unknown. The table is rebuilt on every call. In this class only the InterunitName entry
        /// is used, by the two export methods.
        /// </summary>
        public string GetColumnCHNName(string htKey)
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("Field1", "联系人");
            hashtable.Add("Subject", "跟单意向");
            hashtable.Add("Bonus", "跟单阶段");
            hashtable.Add("InterunitName", "客户名称");
            hashtable.Add("CreatorName", "创建人");
            hashtable.Add("StyleName", "跟单主分类");
            hashtable.Add("OfficePhone", "单位电话");
            hashtable.Add("Classification1Name", "跟单状态");
            hashtable.Add("Job", "职位");
            hashtable.Add("LastMoney", "成交金额");
            hashtable.Add("CreateDate", "创建日期");
            hashtable.Add("Sum", "预计成交金额");
            hashtable.Add("qty", "数量");
            hashtable.Add("MobilePhone", "手机");
            hashtable.Add("PlanEndTime", "预计成交日期");
            hashtable.Add("DepartmentName", "跟单部门");
            hashtable.Add("ExcutorName", "ExcutorName");

            if (hashtable.ContainsKey(htKey))
            {
                return hashtable[htKey].ToString();
            }
            return htKey;
        }



        public static string GetLogDescription(LinkManInfo linkMan)
        {
            // Builds log text from a contact object already in memory. TypeID comes first, then
            // label:value pairs, each followed by the log separator, with labels taken from the
            // ManageUiUsed base-field template.
            List<ConstDefineCustomSettingInfo> infoList = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.Linkman,
                FieldType = FieldTemplateFieldType.BaseField,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.ManageUiUsed
            });

            StringBuilder sb = new StringBuilder();
            sb.Append("TypeID:" + linkMan.TypeID + LogInfoManager.Singleton.Seg);
            // Name is looked up without an Exists check, so the template must contain a Name
            // entry. Every later field is added only when the template lists its CoTableField.
            sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Name"; }).TagObjectValue + ":" + linkMan.Name + LogInfoManager.Singleton.Seg);
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "SexCnName"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "SexCnName"; }).TagObjectValue + ":" + linkMan.SexCnName + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "BirthDay"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "BirthDay"; }).TagObjectValue + ":" + linkMan.BirthDay + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Department"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Department"; }).TagObjectValue + ":" + linkMan.Department + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Job"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Job"; }).TagObjectValue + ":" + linkMan.Job + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "OfficePhone"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "OfficePhone"; }).TagObjectValue + ":" + linkMan.OfficePhone + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Fax"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Fax"; }).TagObjectValue + ":" + linkMan.Fax + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "MobilePhone"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "MobilePhone"; }).TagObjectValue + ":" + linkMan.MobilePhone + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Call"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Call"; }).TagObjectValue + ":" + linkMan.Call + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "HomePhone"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "HomePhone"; }).TagObjectValue + ":" + linkMan.HomePhone + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "OfficeEMail"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "OfficeEMail"; }).TagObjectValue + ":" + linkMan.OfficeEMail + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "PersonEMail"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "PersonEMail"; }).TagObjectValue + ":" + linkMan.PersonEMail + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "MailAddress"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "MailAddress"; }).TagObjectValue + ":" + linkMan.MailAddress + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "PostalCode"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "PostalCode"; }).TagObjectValue + ":" + linkMan.PostalCode + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Address"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Address"; }).TagObjectValue + ":" + linkMan.Address + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Description"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Description"; }).TagObjectValue + ":" + linkMan.Description + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "QQNum"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "QQNum"; }).TagObjectValue + ":" + linkMan.QQNum + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Instrist"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Instrist"; }).TagObjectValue + ":" + linkMan.Instrist + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Hometown"; }))
            {
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Hometown"; }).TagObjectValue + ":" + linkMan.Hometown + LogInfoManager.Singleton.Seg);
            }
            if (infoList.Exists(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Classification1"; }))
            {
                // Classification1 is logged as its stored value, whereas GetLogDescriptionByTypeId
                // reads Classification1Name.
                sb.Append(infoList.Find(delegate(ConstDefineCustomSettingInfo item) { return item.CoTableField == "Classification1"; }).TagObjectValue + ":" + linkMan.Classification1 + LogInfoManager.Singleton.Seg);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 通过联系人ID获取联系人日志描述
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        private string GetLogDescriptionByTypeId(string typeId)
        {
            // The contact is reloaded from the database, so this works only for stored IDs.
            // Callers therefore log after an insert or update and before a delete.
            var linkMan = new LinkMananager().GetLinkManInfo(typeId);//获取联系人信息
            // Uses the DetailsUiUsed template, whereas the exports and the static builder use
            // ManageUiUsed. The set and order of logged fields follow that template.
            TemplateFieldManager templateFieldManager = new TemplateFieldManager();

            //获取动态模板
            List<ConstDefineCustomSettingInfo> infoList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.Linkman,
                FieldType = FieldTemplateFieldType.BaseField,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
            });

            // Template column names are rewritten to LinkManInfo property names so that
            // GetModelPropertyValue below can read them. The rewrite changes the template objects
            // held in infoList.
            infoList.ForEach(action =>
            {
                switch (action.CoTableField)//更新修改表字段名称
                {
                    case "DEPARTMENT":
                        action.CoTableField = "Department";
                        break;
                    case "Sex":
                        action.CoTableField = "SexCnName";
                        break;
                    case "Mobilephone":
                        action.CoTableField = "MobilePhone";
                        break;
                    case "Birthday":
                        action.CoTableField = "BirthDay";
                        break;
                    case "Classification1":
                        action.CoTableField = "Classification1Name";
                        break;
                }
            });

            StringBuilder sb = new StringBuilder();

            // The text starts with the ID that was passed in, not with the ID of the reloaded
            // contact.
            sb.Append("TypeID:" + typeId + LogInfoManager.Singleton.Seg);//获取uuid
            for (int i = 0; i < infoList.Count; i++)
            {
                // The label is the display value, or OldTagObjectName when the display value is
                // empty.
                sb.Append(infoList[i].TagObjectValue != "" ? infoList[i].TagObjectValue : infoList[i].OldTagObjectName);
                sb.Append(":");

                // Inactive prints 是 only when its value is 1, and 否 otherwise, including null.
                if (infoList[i].TagObjectName == "TAG_LINKMAN_INACTIVE")
                {
                    sb.Append(linkMan.Inactive == 1 && linkMan.Inactive != null ? "是" : "否");
                }
                else if (infoList[i].TagObjectName == "TAG_LINKMAN_BIRTHDAY")
                {
                    sb.Append(linkMan.BirthDayMonth);
                    sb.Append(linkMan.BirthDayMonth);
                    // 阴历 is appended after the birthday text when isSL is 0.
                    if (linkMan.isSL == 0 && linkMan.isSL != null) { sb.Append("阴历"); }
                }
                else if (infoList[i].TagObjectName == "TAG_LINKMAN_OFFICEEMAIL")
                {
                    // The two emails and QQ are appended only when they are not blank; otherwise
                    // the entry keeps just its label and colon.
                    if (!string.IsNullOrWhiteSpace(linkMan.OfficeEMail))
                    {
                        sb.Append(linkMan.OfficeEMail);                        
                    }
                }
                else if (infoList[i].TagObjectName == "TAG_LINKMAN_PERSONEMAIL")
                {
                    if (!string.IsNullOrWhiteSpace(linkMan.PersonEMail))
                    {
                        sb.Append(linkMan.PersonEMail);                        
                    }
                }
                else if (infoList[i].TagObjectName == "TAG_LINKMAN_QQ")
                {
                    if (!string.IsNullOrWhiteSpace(linkMan.QQNum))
                    {
                        sb.Append(linkMan.QQNum);                        
                    }
                }
                else sb.Append(UtilityManager.GetModelPropertyValue(linkMan, infoList[i].CoTableField));
                
                // Each field, even one with no value, ends with the separator, so the finished
                // text always ends with Seg.
                sb.Append(LogInfoManager.Singleton.Seg);
            }
            return sb.ToString();
        }

        #region 联系人快捷搜索窗口
        /// <summary>
        /// 获取联系人快捷搜索结果
        /// </summary>
        /// <param name="keyWords">搜索关键字</param>
        /// <param name="employeeTypeID">职员ID</param>
        /// <param name="pageIndex">页索引</param>
        /// <returns></returns>
        public ListAndTotalCount<LinkManInfo> GetLinkmanFastSearchResult(string keyWords, string employeeTypeID, int pageIndex)
        {
            try
            {
                int recordCount = 0;
                
                // Both inputs pass through ReplaceSqlInjectChar before they reach the DAL query.
                keyWords = keyWords.ReplaceSqlInjectChar();
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();                                
                // A separate LinkManManageDAL is created here instead of using the DAL field. The
                // total match count comes back through recordCount and becomes TotalCount,
                // independent of how many rows this page holds.
                DataTable tb = new LinkManManageDAL().SelectLinkmanFastSearchResult(keyWords, employeeTypeID, pageIndex, out recordCount);

                ListAndTotalCount<LinkManInfo> listAndCount = new ListAndTotalCount<LinkManInfo>
                {
                    TotalCount = recordCount,
                    List = new List<LinkManInfo>()
                };

                foreach (DataRow dr in tb.Rows)
                {
                    listAndCount.List.Add(new LinkManInfo(dr));
                }

                return listAndCount;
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
