/*
 * Loads one schedule by TypeID and fills it in for the mobile detail screen. Excute reads typeId
 * and fails early when it is blank. It then runs an inline SELECT over CRM_Schedule, joined to
 * CRM_Employee twice for the creator and editor names and to CRM_ScheduleLevel for the level name
 * and color. Each returned row is enriched from UtilityManager with results, comments,
 * co-employees, linked units, contacts and attachments, and gets its reminder settings from
 * RemindManager. An exception at any step becomes a failed FetchResult with the exception message.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.Message;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZalvoLio.Mobile.Bll
{
    public class GetScheduleDetail : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                // A missing typeId key throws into the catch, and a non-string value becomes null
                // and fails the blank check.
                string typeId = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["typeId"] as string;
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    return new FetchResult { IsSuccess = false, Msg = "请选择要查看的日程。" };
                }


                // An inline text command whose columns map onto LightScheduleBaseDetailInfo. Text
                // is assigned after Parameters, and both only need to be set before Execute runs.
                CmdWrapper cmdWrapper = CmdHelper.CommandText<LightScheduleBaseDetailInfo>();
                cmdWrapper.Parameters = new System.Collections.Generic.List<DbParam>() 
                {
                    CmdHelper.CreateParam("@TypeID", typeId, Model.DataType
                                                     .String, ParamDirection.Input),
                };
                // The LEFT JOINs keep the schedule row even when its creator, editor or level
                // record is missing. In that case CreatorName, EditorName, LevelName and
                // LevelColor come back null.
                cmdWrapper.Text = @"SELECT a.ID,
                                a.TypeID ,
                                a.Type ,
                                a.CreatorTypeID ,
                                a.Date ,
                                a.Subject ,
                                a.Content ,
                                a.EvolveNote ,
                                a.CreateDate ,
                                a.IsAlert ,
                                a.HaveSendAlert ,
                                a.AlertDate ,
                                a.Cycle ,
                                a.CycleDay ,
                                a.CycleTime ,
                                a.Status ,
                                a.ExecutorTypeID ,
                                a.PlanEndTime ,
                                a.ActualEndTime ,
                                a.ViewTypeIDs ,
                                a.CruciformStatus ,
                                a.IsAlertToMobile ,
                                a.BeginDate ,
                                a.EndDate ,
                                a.Style ,
                                a.AlertSpaceDate ,
                                a.ModifyDate ,
                                a.Result ,
                                a.LenContent ,
                                a.LenResult,
                                b.Name AS CreatorName,
                                a.EditorTypeID,
                                c.Name AS EditorName,
                                a.LevelID,
                                d.Name AS LevelName,
                                d.color As LevelColor, 
                                a.Longitude,
                                a.Latitude,
                                a.AdressName,
                                a.SimpleContent,
                                a.IsSimpleModel,
                                a.ScheduleType,
                                a.FormID,a.MobileCanEdit
                        FROM    dbo.CRM_Schedule AS a
                        LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID
                        LEFT JOIN dbo.CRM_Employee AS c ON a.EditorTypeID=c.TypeID
                        LEFT Join dbo.CRM_ScheduleLevel d on a.LevelID= d.ID
                        WHERE   a.TypeID=@TypeID";
                FetchResult result = DbContext.Execute(cmdWrapper);
                // When no schedule has this TypeID, the result is returned with zero entities and
                // nothing is enriched.
                if (result != null && result.Entities.Count > 0)
                {
                    foreach (LightScheduleBaseDetailInfo schedule in result.Entities)
                    {
                        //工作日志 和日程一样 只是替换手机端的换行符
                        if (schedule.MobileCanEdit && schedule.Content != null)
                        {
                            // Turns <br>, <br/>, <br />, <p> and </p> tags, in any case, into
                            // newlines. For example, "a<br/>b" becomes "a\nb" and "<p>x</p>"
                            // becomes "\nx\n". Other tags stay as they are. Content is only
                            // rewritten when the row is mobile-editable and has content.
                            schedule.Content = Regex.Replace(schedule.Content, @"(<br\s*[/]*>)|(</p>)|(<p>)", "\n", RegexOptions.IgnoreCase);
                        }
                        // Each lookup runs once per row, keyed by that row's TypeId. The unit and
                        // contact lookups also receive the current user's TypeID.
                        schedule.ResultList = UtilityManager.GetScheduleResult(schedule.TypeId);
                        schedule.CommentList = UtilityManager.GetSchedulePostil(schedule.TypeId);
                        schedule.KnownList = UtilityManager.GetScheduleCoEmployee(schedule.TypeId);
                        schedule.InterunitList = UtilityManager.GetScheduleCoInterunit(schedule.TypeId, CurrentUser.TypeID);
                        schedule.LinkManList = UtilityManager.GetScheduleCoLinkMan(schedule.TypeId, CurrentUser.TypeID);
                        schedule.Annexs =UtilityManager.GetAnnexList(this.CurrentUser, ZalvoLio.Model.CrmBizObjectType.Schedule, schedule.TypeId);
                        //获取当前日程的提醒信息
                        ObjectRemindMessageInfo remindMessageInfo = ZalvoLio.PubBusiness.Message.RemindManager.Instance.GetRemindMessageBySystem(ZalvoLio.Model.CrmBizObjectType.Schedule, typeId);
                        // The reminder is looked up by the requested typeId. Because the WHERE
                        // clause matches on that TypeID, this is the same schedule as the row. A
                        // null lookup means there is no reminder.
                        if (remindMessageInfo != null)
                        {
                            schedule.IsRemind = true;
                            // Copies the seven reminder fields into the mobile RemindMessageInfo
                            // model instead of returning the business object.
                            schedule.RemindMessageInfo = new Model.RemindMessageInfo()
                            {
                                RemindDate = remindMessageInfo.RemindDate,
                                AdvanceDay = remindMessageInfo.AdvanceDay,
                                AdvanceHours = remindMessageInfo.AdvanceHours,
                                AdvanceMinute = remindMessageInfo.AdvanceMinute,
                                IsInterval = remindMessageInfo.IsInterval,
                                IntervalMinute = remindMessageInfo.IntervalMinute,
                                IsRemindToMobile = remindMessageInfo.IsRemindToMobile,
                                  
                            };
                        }
                        else
                        {
                            // Both fields are set explicitly so the client always receives a
                            // definite "no reminder" state.
                            schedule.IsRemind = false;
                            schedule.RemindMessageInfo = null;
                        }

                    }
                }

                // The same FetchResult is returned, with its entities modified in place by the
                // loop above.
                return result;
            }
            catch (Exception ex)
            {
                // Failures from parsing, the query or any enrichment call all collapse into one
                // failed result.
                return new FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }

    }
}
