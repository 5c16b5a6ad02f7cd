/*
 * Records progress notes on sales tasks and serves two views about them. The POST action saves a
 * note, stores its attachments, and can add two schedule entries linked to the sales task: a
 * next-contact reminder and a completed event. It also updates the task state when it has changed,
 * then returns a JSON flag. The GET actions only fill ViewBag for their views.
 */
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public partial class SaleManageController : SaleManageBaseController
    {
        #region 销售跟单-进展记录

        /// <summary>
        /// Request validation is off so Description may carry markup; it is passed through
        /// ViewHelper.LocalImageEncode before anything stores it.
        /// </summary>
        [ValidateInput(false)]
        [CrmHandleError]
        [HttpPost]
        public ActionResult SalesTaskProcessNote(SalesTaskProcessNoteInfo processNoteInfo, string NotifyTime, string jsonAnnex)
        {
            try
            {
                // Encoding first means the saved note and both schedule texts use the encoded
                // description.
                processNoteInfo.Description = ViewHelper.LocalImageEncode(processNoteInfo.Description);
                SalesTaskManager salesTaskManager = new SalesTaskManager();
                // The task detail is read once and supplies StatusID, Subject, Classification1 and
                // TypeID below; a null StatusID makes .Value throw, which the catch turns into a
                // JSON error.
                var detailInfo = salesTaskManager.GetSalesTaskDetail(processNoteInfo.SaleTaskID);
                salesTaskManager.SalesTaskProcessNoteAdd(processNoteInfo, detailInfo.StatusID.Value);
                // Attachments are keyed by processNoteInfo.ID as a progress-note object, so this
                // runs after the add call.
                UploadAnnex(jsonAnnex, processNoteInfo.ID.ToString(), CrmBizObjectType.CRM_SALETASK_PROCESSNOTE);

                #region 创建进展记录下次联系

                // NotifyTime is parsed with Convert.ToDateTime under the current culture; a bad
                // value throws here, after the note and its attachments are already saved.
                if (!string.IsNullOrWhiteSpace(NotifyTime))
                {

                    ScheduleDetailInfo scheduleInfo = new ScheduleDetailInfo()
                    {
                        Type = ScheduleType.Event,
                        CreateDate = DateTime.Now,
                        Subject = "销售跟单【" + detailInfo.Subject + "】进展记录下次联系",
                        Content = "进展记录：" + processNoteInfo.Description,
                        IsRemind = true,
                        HaveSendAlert = false,
                        BeginRemindDate = Convert.ToDateTime(NotifyTime),
                        PlanEndTime = Convert.ToDateTime(NotifyTime),
                        ActualEndTime = Convert.ToDateTime(NotifyTime),
                        IsCycleRemind = true,
                        CycleDay = 0,
                        CycleTime = Convert.ToDateTime("2002-01-01 00:00:01"),
                        Status = TaskCompleteStateType.NotCompleted,
                        ExecutorTypeID = this.CurrentUserInfo.TypeID,
                        CruciformStatus = "00",
                        IsRemindToMobile=false,
                        #region 时间凌驾处理
                        BeginDate = DateTime.Now.Date,
                        EndDate = DateTime.Now.AddDays(1).Date,
                        #endregion
                    };

                    #region 提醒

                    //提醒

                    RemindMessageInfo remindMessageInfo = new RemindMessageInfo()
                    {
                        BeginRemindDate = (DateTime)scheduleInfo.BeginRemindDate,
                        CreatDate = DateTime.Now,
                        CreatorTypeID = this.CurrentUserInfo.TypeID,
                        CreatorName = this.CurrentUserInfo.Name,
                        EndRemindDate = (DateTime)scheduleInfo.BeginRemindDate,
                        LastRemindDate = (DateTime)scheduleInfo.BeginRemindDate,
                    };

                    #endregion

                    // The four empty lists and the reminder message go to CreateSchedule, and the
                    // entry is linked to the sales task by SaleTaskID.
                    new ScheduleManager().CreateSchedule(scheduleInfo, new List<string>(), new List<string>()
                        , new List<string>(), new List<string>(), remindMessageInfo, processNoteInfo.SaleTaskID, CrmBizObjectType.CRM_SALETASK, "");

                }

                #endregion

                #region 创建行程相关事务

                // This entry is already Completed and spans one day from SaleTaskLevelModifDate: a
                // start at 00:00:00 gives an end of 23:59:59 the same day. A null date makes
                // .Value throw.
                if (processNoteInfo.ToSchedule)
                {
                    List<string> selectedResources = new List<string>();
                    // The optional InterunitTypeID is the only resource passed, in the third list
                    // argument.
                    if (!string.IsNullOrWhiteSpace(processNoteInfo.InterunitTypeID))
                    {

                        selectedResources.Add(processNoteInfo.InterunitTypeID);

                    }


                    new ScheduleManager().CreateSchedule(new ScheduleDetailInfo()
                    {
                        ActualEndTime = null,
                        BeginDate = processNoteInfo.SaleTaskLevelModifDate,
                        EndDate = processNoteInfo.SaleTaskLevelModifDate.Value.AddDays(1).AddSeconds(-1),
                        BeginRemindDate = processNoteInfo.SaleTaskLevelModifDate,
                        Subject = "销售跟单【" + detailInfo.Subject + "】进展记录",
                        Result = "进展记录：" + processNoteInfo.Description,
                        Status = TaskCompleteStateType.Completed,
                        IsOpen = true,
                        IsRemind = false,
                        IsRemindToMobile = false,
                        Type = ScheduleType.Event,
                        IsCycleRemind = false,
                        EndRemindDate = processNoteInfo.SaleTaskLevelModifDate.Value.AddDays(1).AddSeconds(-1)
                    }, new List<string>(), selectedResources, new List<string>(), new List<string>(), null, processNoteInfo.SaleTaskID, CrmBizObjectType.CRM_SALETASK, "");
                }


                #endregion

                //更新进度
                if (detailInfo.Classification1.Value != Convert.ToInt32(processNoteInfo.SaleTaskState))
                {

                    // This runs only when the stored Classification1 differs from the submitted
                    // state. Convert.ToInt32 returns 0 for a null string but throws for
                    // non-numeric text.
                    salesTaskManager.EditSalesTaskState(detailInfo.TypeID, Convert.ToInt32(processNoteInfo.SaleTaskState));

                }

                // The level returned for the note's StyleTypeID is compared with the note's
                // SaleTaskLevel.
                var value = new SaleTaskLevelManageDAL().SelectSaleTaskLevelOfAlert(processNoteInfo.StyleTypeID);


                // The JSON result is true only when the two levels are equal.
                return this.CrmJson(processNoteInfo.SaleTaskLevel == value);
            }

            catch (Exception ex)
            {
                // Any failure comes back as JSON through CrmJson; steps finished before it stay in
                // place.
                return this.CrmJson(ex);
            }
        }

        #endregion

        #region 更多变化


        [HttpGet]
        public ActionResult SalesMoreChange(string typeId)
        {
            ViewBag.SalesTaskTypeId = typeId;
            // The recent changes for the task are read with the arguments null, typeId, 1 and 50.
            ViewBag.SalesTaskRecentChange = this.FilterRecentChangeOfAvailModules(null, typeId, 1, 50);
            return View();
        }
        #endregion

        #region 销售流程

        [HttpGet]
        public ActionResult SaleProcessDetails(int pid)
        {
            try
            {
                // Attachments are looked up under the same object type that UploadAnnex uses
                // above, with pid as the owner ID.
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.CRM_SALETASK_PROCESSNOTE, CobjectTypeID = pid.ToString() });
                ViewBag.SalesProcess = new SalesTaskManager().GetSalesTaskRecord(pid);
                return View();
            }
            catch (Exception e)
            {
                // Unlike the POST action, this action sends errors to an error page with the
                // exception message.
                return this.RedirectToErrorPage(e.Message);
            }

        }

        #endregion


    }
}
