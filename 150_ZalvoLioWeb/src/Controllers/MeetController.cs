/*
 * MVC controller for meetings: a list, a combined add/edit form and its save, two detail pages,
 * delete, and a two-step cancel. Each action builds a MeetManager or AnnexManager per request and
 * passes in the current user's TypeID or Name from CurrentUserInfo. JSON actions turn any
 * exception into a CrmJson(ex) result, and page actions send it to the error page. Editing and
 * removing are allowed for an admin, the meeting's creator or its principal.
 */
using ZalvoLio.BLL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using ZalvoLio.OA;
using ZalvoLio.Web.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public class MeetController : OABaseController
    {
        [HttpGet]
        public ActionResult ManageIndex()
        {
            return View();
        }

        /// <summary>
        /// 获取会议列表
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns>列表JSON</returns>
        [HttpPost]       
        [CrmHandleError]
        public ActionResult GetMeetList(MeetFilter filter)
        {
            try
            {
                // Any EmployeeTypeID sent by the client is overwritten, so the list is always
                // scoped to the signed-in user.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;

                if (filter.EndTime.HasValue)
                    filter.EndTime = filter.EndTime.Value.Date.AddDays(1).AddSeconds(-1);

                return CrmJson(new MeetManager().GetList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 添加/修改界面
        /// </summary>
        /// <param name="id">会议ID(添加时赋值空)</param>
        /// <returns>会议信息实体</returns>
        [HttpGet]
        public ActionResult Operation(int? id, int? meetroomId, string starttime = null, string endtime = null)
        {
            try
            {
                var meet = new MeetInfo();

                // A room ID of -1 is treated the same as no room.
                if (meetroomId.HasValue && meetroomId.Value != -1)
                {
                    meet.MeetRoomId = meetroomId;
                }

                // With both times, each is parsed as given; with only a start, the end defaults to
                // 30 minutes later, e.g. 09:00 gives 09:30. Text that cannot be parsed throws and
                // ends on the error page.
                if (!string.IsNullOrWhiteSpace(starttime) && !string.IsNullOrWhiteSpace(endtime))
                {
                    meet.StartTime = Convert.ToDateTime(starttime);
                    meet.EndTime = Convert.ToDateTime(endtime);
                }
                else if (!string.IsNullOrWhiteSpace(starttime) && string.IsNullOrWhiteSpace(endtime))
                {
                    meet.StartTime = Convert.ToDateTime(starttime);
                    meet.EndTime = meet.StartTime.Value.AddMinutes(30);
                }

                // In edit mode the prefilled object is replaced by the stored meeting, so any room
                // or time query values are discarded.
                if (id.HasValue)
                {
                    meet = new MeetManager().GetDetail(id.Value);

                    ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.Meet,
                        CobjectTypeID = id.Value.ToString()
                    });
                }
                return View(meet);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 添加/修改会议
        /// </summary>
        /// <param name="meet">会议信息实体</param>
        /// <param name="members">参会人（逗号分隔的员工ID字符串）</param>
        /// <returns>会议ID</returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult Operation(MeetInfo meet, string members, string addAnnexLst, string deletedAnnexLst)
        {
            try
            {
                var memberList = new List<ListItem>();
                // Each comma-separated piece becomes one member item holding only its ID string; a
                // blank string leaves the list empty.
                if (!string.IsNullOrWhiteSpace(members))
                {
                    foreach (var member in members.Split(','))
                    {
                        memberList.Add(new ListItem { Value = member });
                    }
                }

                // The creator ID is set from the current user on both add and edit.
                meet.CreateTypeID = CurrentUserInfo.TypeID;
                
                var manager = new MeetManager();
                
                meet.Members = memberList;
                // A present Id selects edit; otherwise the meeting is added.
                if (meet.Id.HasValue)
                {
                    manager.Edit(meet);
                }
                else
                {
                    manager.Add(meet);                   
                }

                if (!string.IsNullOrEmpty(addAnnexLst))
                {
                   // Runs after the save and reads meet.Id at that point, so the attachments are
                   // tied to the meeting as it stands after Add or Edit.
                   UploadAnnex(addAnnexLst, meet.Id.ToString(), CrmBizObjectType.Meet);
                }

                if (!string.IsNullOrEmpty(deletedAnnexLst))
                {
                    DeleteAnnex(deletedAnnexLst, CrmBizObjectType.Meet);
                }

                // Returns the meeting ID as JSON.
                return this.CrmJson(meet.Id);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 会议详细界面
        /// </summary>
        /// <param name="typeId">会议ID</param>
        [HttpGet]
        public ActionResult Details(int typeId)
        {
            try
            {
                MeetManager manager = new MeetManager();

                // Whether the user may view the meeting comes from the manager and is separate
                // from the edit check below.
                ViewBag.HasRight = manager.HasRight(CurrentUserInfo.TypeID, typeId);

                MeetInfo info = manager.GetDetail(typeId);
                bool isEdit = false;
                
                // Edit rights: admin, creator, or principal.
                if (CurrentUserInfo.IsAdmin || info.CreateTypeID == CurrentUserInfo.TypeID || info.PrincipalTypeID == CurrentUserInfo.TypeID)
                    isEdit = true;

                ViewBag.IsEdit = isEdit;

                ViewBag.Id = typeId;
                                               
                bool isShowCancel= true;
                // The cancel option is hidden once the meeting is cancelled or its end time has
                // passed; a meeting with no end time keeps it.
                if (info.IsCancel ||(info.EndTime.HasValue && info.EndTime < DateTime.Now))
                {
                    isShowCancel = false;
                }
                ViewBag.IsShowCancel = isShowCancel;
                return View(info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoDetails(int typeId)
        {
            try
            {
                // Only the view-right flag is passed to the view, with no meeting model.
                ViewBag.HasRight = new MeetManager().HasRight(CurrentUserInfo.TypeID, typeId);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 删除会议及附件
        /// </summary>
        /// <param name="meetId">会议ID</param>
        [CrmHandleError]
        [HttpPost]
        public ActionResult Remove(int meetId)
        {
            try
            {
                MeetInfo info = new MeetManager().GetDetail(meetId);
                // Same rule as the edit check in Details; the CrmRightException is caught below
                // and returned as JSON.
                if (!(CurrentUserInfo.IsAdmin || info.CreateTypeID == CurrentUserInfo.TypeID || info.PrincipalTypeID == CurrentUserInfo.TypeID))
                    throw new ZalvoLio.Common.Exception.CrmRightException("对不起，您没有权限。");
                // Attachments are deleted before the meeting itself.
                new AnnexManager().DelAll(CrmBizObjectType.Meet, meetId.ToString());
                new MeetManager().Remove(meetId);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 取消会议
        /// </summary>
        /// <param name="typeId">会议ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Cancel(int? typeId)
        {
            // Only hands the meeting ID to the cancel form; nothing is loaded here.
            if(typeId!=null)
            {
                ViewBag.TypeID = typeId;
            }
            return View();
           
        }

        /// <summary>
        /// 取消会议
        /// </summary>
        /// <param name="meetId">会议ID</param>
        /// <param name="remark">备注</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult Cancel(int meetId, string remark)
        {
            try
            {

                // The cancelling user's TypeID and Name are passed along with the remark.
                new MeetManager().Cancel(meetId, remark, CurrentUserInfo.TypeID, CurrentUserInfo.Name);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
