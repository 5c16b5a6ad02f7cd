/*
 * Returns one page of a creator's schedules for a single day, for the mobile list. Excute reads
 * userTypeId, userName, an optional day offset and an optional base date, works out the target
 * day, and runs spCRM_ScheduleListTeam with the request's page index and size. It then adds a
 * @TotalCount out-param taken from the first row and replaces each row's Content with a plain-text
 * preview. It also attaches result, comment, co-employee, unit, contact and attachment lists to
 * each row, and afterwards sets head icons for all rows in one call. A failure at any step comes
 * back as a failed FetchResult with the exception message.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Message;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace ZalvoLio.Mobile.Bll
{
    public class GetScheduleList : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                string userTypeId = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["userTypeId"] as string;
                string userName = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["userName"] as string;
                string days = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["days"] as string;
                string nowDate = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["nowDate"] as string;
                if (((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))
                    .ContainsKey("includeRoutineWork") && !string
                               .IsNullOrWhiteSpace
                                 (((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["includeRoutineWork"].ToString())) { object isIncludeRoutine = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["includeRoutineWork"]; }
                // Page index and size come from the command itself, not from Parameters. They are
                // turned into strings here and passed below as Int32 parameters.
                int pageIndex = cmd.PageIndex;
                string pageIndexStr = pageIndex.ToString();
                int pageSize = cmd.PageSize;
                string pageSizeStr = pageSize.ToString();
                // Only presence is checked. The filter actually uses userName together with the
                // logged-in user's TypeID.
                if (string.IsNullOrWhiteSpace(userTypeId) || string.IsNullOrWhiteSpace(userName))
                {
                    return new FetchResult { IsSuccess = false, Msg = "请选择被查看日程的创建人。" };
                }
                // A missing or blank offset counts as zero days.
                days = string.IsNullOrWhiteSpace(days) ? "0" : days;
                // With a base date, the target day is that date shifted by days. "1" gives the
                // next day, "-2" gives two days earlier and "0" keeps the same day. The result is
                // reformatted as yyyy-MM-dd, which drops any time part. A non-integer days value
                // makes int.Parse throw into the catch.
                if (!string.IsNullOrWhiteSpace(nowDate))
                {
                    var date = DateTime.Parse(nowDate);
                    date = date.AddDays(int.Parse(days));
                    nowDate = date.ToString("yyyy-MM-dd");
                }
                else
                {
                    // Without a base date, the target is today's server date and the days offset
                    // is not applied.
                    var date = DateTime.Now;
                    nowDate = date.ToString("yyyy-MM-dd");
                }

                CmdWrapper cmdWrapper = CmdHelper.CommandProc<LightScheduleBaseTdInfo>();
                cmdWrapper.Text = "spCRM_ScheduleListTeam";
                cmdWrapper.Parameters = new System.Collections.Generic.List<DbParam>() 
                {
                     
                    CmdHelper.CreateParam("@chvKeywords",string.Empty, Model.DataType.String, ParamDirection.Input),//关键字
                    CmdHelper.CreateParam("@chvDepartment",string.Empty, Model.DataType.String, ParamDirection.Input),//部门
                    CmdHelper.CreateParam("@dtmStartDate",UtilityManager.ToMorning(DateTime.Parse(nowDate)), Model.DataType.DateTime, ParamDirection.Input),//开始日期
                    CmdHelper.CreateParam("@dtmEndDate",UtilityManager.ToLateNight(DateTime.Parse(nowDate)), Model.DataType.DateTime, ParamDirection.Input),//结束日期
                    CmdHelper.CreateParam("@dtmCreateStartDate",null, Model.DataType.DateTime, ParamDirection.Input),//创建日期从
                    CmdHelper.CreateParam("@dtmCreateEndDate",null, Model.DataType.DateTime, ParamDirection.Input),//创建日期到
                    CmdHelper.CreateParam("@chvInterunitName",string.Empty, Model.DataType.String, ParamDirection.Input),//往来单位
                    CmdHelper.CreateParam("@chvCreatorName",userName , Model.DataType.String, ParamDirection.Input),//创建人姓名
                    CmdHelper.CreateParam("@chvGroupID",null, Model.DataType.Int32, ParamDirection.Input),//创建人部门
                    CmdHelper.CreateParam("@chvStatus",string.Empty, Model.DataType.String, ParamDirection.Input),
                    CmdHelper.CreateParam("@chvEmployeeTypeID",CurrentUser.TypeID, Model.DataType.String, ParamDirection.Input),
                    CmdHelper.CreateParam("@sortColumn",string.Empty, Model.DataType.String, ParamDirection.Input),
                    CmdHelper.CreateParam("@chvSort","2", Model.DataType.String, ParamDirection.Input),
                    CmdHelper.CreateParam("@intPageNo",pageIndexStr, Model.DataType.Int32, ParamDirection.Input),
                    CmdHelper.CreateParam("@pageSize", pageSizeStr, Model.DataType.Int32, ParamDirection.Input),
                    CmdHelper.CreateParam("@scheduleLevel",null, Model.DataType.Int32, ParamDirection.Input),//重要程度
                    CmdHelper.CreateParam("@IncludeReceive",true, Model.DataType.Boolean, ParamDirection.Input),
                    CmdHelper.CreateParam("@scheduleType",null, Model.DataType.Int32, ParamDirection.Input),//日程类型
                }; 
                FetchResult result = DbContext.Execute(cmdWrapper);
                // @TotalCount is the RecordCount of the first row, or 0 when there are no rows.
                // This out-param is added before the entity check below.
                result.OutParams.Add(new OutParam() { Name = "@TotalCount", value = result.Entities==null||result.Entities.Count==0?0: (result.Entities[0] as LightScheduleBaseTdInfo).RecordCount });
                if (result != null && result.Entities.Count > 0)
                {
                    foreach (LightScheduleBaseTdInfo schedule in result.Entities)
                    {
                        // The preview text is fetched separately for each row by TypeId rather
                        // than taken from the procedure's row. A null or blank value becomes ""
                        // before ClearHtml removes the HTML.
                        string strTemp = UtilityManager.GetScheduleContent(schedule.TypeId);

                        strTemp = StringExt.ClearHtml(!string.IsNullOrWhiteSpace(strTemp) ? strTemp : "");
                        // Only cleaned text longer than 60 characters goes through
                        // StringExt.GetString. A 40-character text is stored unchanged, while a
                        // 200-character one is passed to GetString with 60, 120, 120.
                        if (strTemp.Length > 60)
                        {
                            schedule.Content = StringExt.GetString(60, strTemp, 120, 120);
                        }
                        else
                        {
                            schedule.Content = strTemp;
                        }
                         

                        // These per-row lookups match GetScheduleDetail. Interunits and contacts
                        // are filtered with the current user's TypeID.
                        schedule.ResultList = UtilityManager.GetScheduleResult(schedule.TypeId);
                        schedule.CommentList = UtilityManager.GetSchedulePostil(schedule.TypeId);
                        schedule.KnownList = UtilityManager.GetScheduleCoEmployee(schedule.TypeId);
                        schedule.InterunitList = UtilityManager.GetScheduleCoInterunit(schedule.TypeId, CurrentUser.TypeID);
                        schedule.LinkManList = UtilityManager.GetScheduleCoLinkMan(schedule.TypeId, CurrentUser.TypeID);
                        schedule.Annexs = UtilityManager.GetAnnexList(this.CurrentUser, ZalvoLio.Model.CrmBizObjectType.Schedule, schedule.TypeId);

                    }
                    // Head icons are set once over the whole entity list after the loop, not per
                    // row.
                    LorneDor.Bll.Utility.SetScheduleHeadIcon(result.Entities, CurrentUser);
                }

                // The result is returned with the added out-param and the rewritten entities.
                return result;
            }
            catch (Exception ex)
            {

                // Every failure is reported as IsSuccess false with the exception text.
                return new FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }

    }
}
