/*
 * Serves the pages that attach a dynamic form to a CRM object and save it, and the weekly
 * reservation view for a meeting room. CoFormSelectIndex and CoFormOpration put values into
 * ViewBag for their views. CoFormOptation takes the posted field names, reads each value from the
 * request and saves the form values, the detail XML and the link record. CoMeetRoomReserveRecord
 * works out a seven-day window and builds a block of ReserveChart.updateChart script calls that
 * the view receives as ViewBag.MeetDetail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.OA;
using System.Text;


namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// 选择表单页面
        /// </summary>
        /// <param name="ObjectA">表单使用的对象</param>
        /// <param name="ObjectATypeID">表单使用对象的编号</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoFormSelectIndex(string ObjectA, string ObjectATypeID)
        {
            try
            {
                // AddForm is true only for administrators, so the view can show or hide the option
                // to add a form.
                ViewBag.AddForm = CurrentUserInfo.IsAdmin;
                ViewBag.ObjectA = ObjectA;
                ViewBag.ObjectATypeID = ObjectATypeID;
                return View();
            }
            catch (Exception ex)
            {
                // Any exception is turned into a redirect to the error page, carrying only its
                // message.
                return RedirectToErrorPage(ex.Message);
            }

        }


        /// <summary>
        /// 创建、编辑form表单
        /// </summary>
        /// <param name="coTypeId"></param>
        /// <param name="coObject"></param>
        /// <param name="formId"></param>
        /// <param name="coid"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoFormOpration(string coTypeId, CrmBizObjectType? coObject = null, int formId = 0, int coid = 0)
        {
            try
            {
                FormManage frmManage = new FormManage();
                CoFormInfo frmInfo;
                // A coid of 0 means a new link, built from the query values; coObject.Value throws
                // when coObject is null, and the catch below turns that into an error-page
                // redirect.
                if (coid == 0)
                {
                    //coobject 在列表页面获取
                    frmInfo = new CoFormInfo
                        {
                            ID = 0,
                            CoObject = coObject.Value,
                            CoObjTypeId = coTypeId,
                            FormID = formId,
                            FormValueID = 0,
                            Description = string.Empty
                        };
                }
                else
                {
                    // For an existing link the stored record supplies CoObject, CoObjTypeId and
                    // FormID, so the query values are not used.
                    frmInfo = frmManage.GetCoFormInfo(coid);
                }

                // FormID must have a value here; GetForm loads the form definition so the view can
                // lay out its fields by type.
                ViewBag.FieldType = frmManage.GetForm(frmInfo.FormID.Value).FieldType;
                ViewBag.FormDataType = FormDataType.UserForm;
                // Picks the form data type from the object kind. Product and any kind not listed
                // keep the UserForm default set above, and User maps to ActionForm.
                switch (frmInfo.CoObject)
                {
                    case CrmBizObjectType.Account:
                        ViewBag.FormDataType = FormDataType.AccountForm;
                        break;
                    case CrmBizObjectType.Lead:
                        ViewBag.FormDataType = FormDataType.LeadForm;
                        break;
                    case CrmBizObjectType.User:
                        ViewBag.FormDataType = FormDataType.ActionForm;
                        break;
                    case CrmBizObjectType.Contact:
                        ViewBag.FormDataType = FormDataType.ContactForm;
                        break;
                    case CrmBizObjectType.Product:
                        break;
                    case CrmBizObjectType.Opportunity:
                        ViewBag.FormDataType = FormDataType.OpportunityForm;
                        break;
                }
                return View(frmInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存form表单信息(新增、编辑、复制）
        /// </summary>
        /// <param name="coinfo"></param>
        /// <param name="formFields">动态类型拼接的form</param>
        /// <returns></returns>
        [CrmHandleError, HttpPost]
        public ActionResult CoFormOptation(CoFormInfo coinfo, string formFields, string detailValueXML)
        {
            try
            {
                //对动态类型form表单进行提交
                Dictionary<string, object> fieldObdict = null;
                // When formFields is empty or whitespace nothing is saved, yet the action still
                // returns "OK".
                if (!string.IsNullOrWhiteSpace(formFields))
                {
                    //动态表单编辑、复制时候把表单值保存到Dictionary<string, object> fieldObdict
                    fieldObdict = new Dictionary<string, object>();
                    //视图提交过去的表单名称集合
                    string[] formNameArr = formFields.Split(',');
                    // formFields is a comma-separated list of input names, e.g. "f1,f2" reads
                    // Request["f1"] and Request["f2"]. A name repeated in the list makes
                    // Dictionary.Add throw, which the catch returns as a JSON error.
                    foreach (var o in formNameArr)
                    {
                        fieldObdict.Add(o, Server.UrlDecode(Request[o]));
                    }

                        // A FormID of 0 skips saving entirely, which also ends in "OK".
                        if (coinfo.FormID != 0 && fieldObdict != null && fieldObdict.Keys.Count > 0)
                        {
                            FormDataType fdType = FormDataType.UserForm;
                            // Same object-to-data-type mapping as in CoFormOpration, so values are
                            // saved under the type that page showed; Product again stays UserForm.
                            switch (coinfo.CoObject)
                            {
                                case CrmBizObjectType.Account:
                                    fdType = FormDataType.AccountForm;
                                    break;
                                case CrmBizObjectType.Lead:
                                    fdType = FormDataType.LeadForm;
                                    break;
                                case CrmBizObjectType.User:
                                    fdType = FormDataType.ActionForm;
                                    break;
                                case CrmBizObjectType.Contact:
                                    fdType = FormDataType.ContactForm;
                                    break;
                                case CrmBizObjectType.Product:
                                    break;
                                case CrmBizObjectType.Opportunity:
                                    fdType = FormDataType.OpportunityForm;
                                    break;
                            }
                            if (!string.IsNullOrWhiteSpace(coinfo.Description))
                            {
                                // The description arrives HTML-encoded and is decoded before it is
                                // stored.
                                coinfo.Description = Server.HtmlDecode(coinfo.Description);
                            }
                            if (!string.IsNullOrWhiteSpace(detailValueXML))
                            {
                                // The detail XML is posted URL-encoded and must be decoded before
                                // SetDetailValues parses it.
                                detailValueXML = Server.UrlDecode(detailValueXML);
                            }


                            FormValueManager frmValueMgr = new FormValueManager();

                            // SetValue gets the edit flag from coinfo.ID != 0 along with the
                            // existing FormValueID. The id it returns is written back to coinfo
                            // first, so the detail values and SaveCoForm below both use the same
                            // value record.
                            coinfo.FormValueID = frmValueMgr.SetValue(coinfo.FormID.Value, coinfo.CoObjTypeId, fdType,
                                fieldObdict, coinfo.ID != 0, coinfo.FormValueID);
                            frmValueMgr.SetDetailValues(coinfo.FormID.Value, coinfo.FormValueID.Value, coinfo.CoObjTypeId, fdType, detailValueXML);
                            frmValueMgr.SaveCoForm(coinfo);
                        }
                }

                // The client receives "OK" on success or the exception as JSON.
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }

        //首页与创建会议都可进入, 会议室预约记录，按周显示预约记录
        [HttpGet]
        public ActionResult CoMeetRoomReserveRecord(CrmBizObjectType mainObjectType, string mainObjectId, int? interval,
            int? year, int? month, int? week)
        {
            DateTime weekStart;
            // All three of year, month and week are needed. Otherwise the window starts from
            // DateTime.Now.SundayDate().
            if (year != null && month != null && week != null)
            {
                DateTime firstSunday = new DateTime(year.Value, month.Value, 1).FirstSundayDate();
                // Week n adds (n - 1) * 7 days to the date FirstSundayDate returns for the 1st of
                // the month, e.g. week 3 adds 14 days.
                weekStart = firstSunday.AddDays((week.Value - 1) * 7);
            }
            else
            {
                weekStart = DateTime.Now.SundayDate();
            }
            if (interval != null && interval.Value != 0)
            {
                // interval moves the window by whole weeks, e.g. -1 shows the week before and 2
                // shows two weeks ahead.
                weekStart = weekStart.AddDays(interval.Value * 7);
            }
            ViewBag.ThisWeekStartDate = weekStart;

            ViewBag.Year = weekStart.Year;
            ViewBag.Month = weekStart.Month;
            ViewBag.Week = weekStart.CurrentWeek();

            // Mindt is weekStart cut to midnight, while Maxdt adds six days to weekStart
            // unchanged.
            ViewBag.Mindt = new DateTime(weekStart.Year, weekStart.Month, weekStart.Day, 0, 0, 0);
            ViewBag.Maxdt = weekStart.AddDays(6);

            ViewBag.CoTypeID = mainObjectId;

            DateTime mindt = new DateTime(weekStart.Year, weekStart.Month, weekStart.Day, 0, 0, 0);

            // mainObjectId must be numeric. Convert.ToInt32 throws otherwise, and this action has
            // no catch.
            MeetRoomInfo roomInfo = new MeetRoomManager().GetDetail(Convert.ToInt32(mainObjectId));
            StringBuilder sbMeetDetail = new StringBuilder();
            // No chart calls are emitted for a room in the NotUse (禁用) state, so MeetDetail stays an
            // empty string.
            if (roomInfo.State != MeetRoomStateType.NotUse)
            {
                DateTime now = DateTime.Now;
                DateTime startTime;
                // If the window has already begun, the first chart span starts at the current time
                // rounded up to the next half hour. Otherwise it starts at the window's midnight.
                if (now >= weekStart)
                {

                    int minute = 0;
                    int hour = now.Hour;
                    // Rounding examples: 14:00 stays 14:00, 14:10 becomes 14:30, 14:45 becomes
                    // 15:00. At 23:45 hour becomes 24, and AddHours carries the time into the next
                    // day's midnight.
                    if (now.Minute > 0 && now.Minute <= 30)
                    {
                        minute = 30;
                    }
                    else if (now.Minute > 30 && now.Minute < 60)
                    {
                        minute = 0;
                        hour++;
                    }

                    startTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0).AddHours(hour).AddMinutes(minute);
                }
                else
                {
                    startTime = mindt;
                }
                // Fetches meetings for this room from weekStart's date through seven days minus
                // one second, so a meeting starting at the next window's midnight is left out.
                var mtlist = new MeetManager().GetList(weekStart.Date, weekStart.Date.AddDays(7).AddSeconds(-1), Convert.ToInt32(mainObjectId),
                    CurrentUserInfo.TypeID);

                // The first call passes TimeType.Past with a span from startTime to seven days
                // after weekStart. The dates are appended with default DateTime formatting, so the
                // script gets the server culture's format.
                sbMeetDetail.Append("ReserveChart.updateChart(");
                sbMeetDetail.Append(mainObjectId);
                sbMeetDetail.Append(",");
                sbMeetDetail.Append((int)TimeType.Past);
                sbMeetDetail.Append(",{start:'");
                sbMeetDetail.Append(startTime);
                sbMeetDetail.Append("',end:'");
                sbMeetDetail.Append(weekStart.AddDays(7));
                sbMeetDetail.Append("'});\r\n");

                foreach (MeetInfo dr in mtlist)
                {
                    sbMeetDetail.Append("ReserveChart.updateChart(");
                    sbMeetDetail.Append(dr.MeetRoomId);
                    string otherStr = "";
                    // Each meeting is classed against the current time: not yet started is Future,
                    // started but not ended is Now, and anything else is Past.
                    if (dr.StartTime > DateTime.Now)
                    {

                        otherStr += "," + (int)TimeType.Future;
                    }
                    else if (dr.StartTime < DateTime.Now && dr.EndTime > DateTime.Now)
                    {
                        otherStr += "," + (int)TimeType.Now;
                    }
                    else
                    {
                        otherStr += "," + (int)TimeType.Past;
                    }

                    // A meeting that began before weekStart and runs past it is drawn from the
                    // window's midnight instead of its real start.
                    if (dr.StartTime < weekStart && dr.EndTime > weekStart)
                    {
                        otherStr += ",{start:'" + mindt + "',end:'" + dr.EndTime + "'},";
                    }
                    else
                    {
                        otherStr += ",{start:'" + dr.StartTime + "',end:'" + dr.EndTime + "'},";
                    }
                    // The subject is JavaScript-string-encoded so quotes or line breaks in it
                    // cannot break the single-quoted literal in the emitted script.
                    otherStr += "{ID:" + dr.Id + ",Name:'" + HttpUtility.JavaScriptStringEncode(dr.Subject) + "'});";
                    sbMeetDetail.Append(otherStr);
                }

            }
            // The view receives the script text as a string, which is empty when no calls were
            // built.
            ViewBag.MeetDetail = sbMeetDetail.ToString();

            return View();
        }

    }
}
