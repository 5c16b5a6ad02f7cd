/*
 * Returns every schedule by one creator between two dates, for the mobile week view, each with the
 * creator's photo path. Excute validates userTypeId and userName and runs spCRM_ScheduleListTeam
 * with fixed paging and the parsed begin and end dates. For each row it then looks up the
 * creator's employee attachments and uses the first one's FilePath as HeadPicture. Unlike the
 * month and day queries, the dates are passed as parsed, without ToMorning or ToLateNight, so any
 * time part in beginDate or endDate is kept. Exceptions become a failed FetchResult with the
 * exception message.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Integral;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    public class GetWeekSchedule : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                // A missing key throws into the catch, and a non-string value becomes null and is
                // caught by the blank check below.
                string userTypeId = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["userTypeId"] as string;
                string userName = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["userName"] as string;
                string beginDate = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["beginDate"] as string;
                string endDate = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["endDate"] as string;
                if (((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))
                    .ContainsKey("includeRoutineWork") && !string
                               .IsNullOrWhiteSpace
                                 (((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["includeRoutineWork"].ToString())) { object isIncludeRoutine = ((System.Collections.Generic.IDictionary<string, object>)(cmd.Parameters))["includeRoutineWork"]; }
                if (string.IsNullOrWhiteSpace(userTypeId) || string.IsNullOrWhiteSpace(userName))
                {
                    return new FetchResult { IsSuccess = false, Msg = "请选择被查看的日程创建人。" };
                }
                // Uses the same procedure and row type as GetScheduleList, but is not restricted
                // to a single day.
                CmdWrapper cmdWrapper = CmdHelper.CommandProc<Model.LightScheduleBaseTdInfo>();
                cmdWrapper.Text = "spCRM_ScheduleListTeam";
                cmdWrapper.Parameters = new System.Collections.Generic.List<DbParam>() 
                {
                    CmdHelper.CreateParam("@chvKeywords",string.Empty, Model.DataType.String, ParamDirection.Input),//关键字
                    CmdHelper.CreateParam("@chvDepartment",null, Model.DataType.String, ParamDirection.Input),//部门
                    CmdHelper.CreateParam("@dtmStartDate",DateTime.Parse(beginDate), Model.DataType.DateTime, ParamDirection.Input),//开始日期
                    CmdHelper.CreateParam("@dtmEndDate",DateTime.Parse(endDate), Model.DataType.DateTime, ParamDirection.Input),//结束日期
                    CmdHelper.CreateParam("@dtmCreateStartDate",null, Model.DataType.DateTime, ParamDirection.Input),//创建日期从
                    CmdHelper.CreateParam("@dtmCreateEndDate",null, Model.DataType.DateTime, ParamDirection.Input),//创建日期到
                    CmdHelper.CreateParam("@chvInterunitName",string.Empty, Model.DataType.String, ParamDirection.Input),//往来单位
                    CmdHelper.CreateParam("@chvCreatorName",userName , Model.DataType.String, ParamDirection.Input),//创建人姓名
                    CmdHelper.CreateParam("@chvGroupID",0, Model.DataType.Int32, ParamDirection.Input),//创建人部门
                    CmdHelper.CreateParam("@chvStatus",null, Model.DataType.String, ParamDirection.Input),
                    CmdHelper.CreateParam("@chvEmployeeTypeID",CurrentUser.TypeID, Model.DataType.String, ParamDirection.Input),
                    CmdHelper.CreateParam("@sortColumn",string.Empty, Model.DataType.String, ParamDirection.Input),
                    CmdHelper.CreateParam("@chvSort","2", Model.DataType.String, ParamDirection.Input),
                    CmdHelper.CreateParam("@intPageNo",-1, Model.DataType.Int32, ParamDirection.Input),
                    CmdHelper.CreateParam("@pageSize", 1000000, Model.DataType.Int32, ParamDirection.Input),
                    CmdHelper.CreateParam("@scheduleLevel",null, Model.DataType.Int32, ParamDirection.Input),//重要程度
                    CmdHelper.CreateParam("@IncludeReceive",true, Model.DataType.Boolean, ParamDirection.Input),
                    CmdHelper.CreateParam("@scheduleType",null, Model.DataType.Int32, ParamDirection.Input),//日程类型
                }; 

                FetchResult result = DbContext.Execute(cmdWrapper);
                if (result != null && result.Entities.Count > 0)
                {
                    // One AnnexManager bound to the current user serves every row in the loop.
                    var annexManager = new ZalvoLio.PubBusiness.CommonBusiness.AnnexManager(CurrentUser);
                    foreach (Model.LightScheduleBaseTdInfo schedule in result.Entities)
                    {
                        // Looks up attachments of the Employee object whose TypeID is the row's
                        // creator. Rows with the same creator repeat the lookup.
                        var header = annexManager.GetList(new ZalvoLio.Model.AnnexFilter()
                        {
                            CobjectType = ZalvoLio.Model.CrmBizObjectType.Employee,
                            CobjectTypeID = schedule.CreatorTypeID
                        }, true);
                        // The first attachment's FilePath is used when the list is non-empty and
                        // the path is not blank. A null list, an empty list or a blank path all
                        // fall back to the bundled no-photo image.
                        schedule.HeadPicture = header != null && header.Count > 0 && !string.IsNullOrWhiteSpace(header[0].FilePath)
                            ? header[0].FilePath
                            : "/Resources/imgs/nophoto_weixin_single.png";
                    }
                }

                // The result is returned with only HeadPicture changed on each row. No @TotalCount
                // out-param is added.
                return result;
            }
            catch (Exception ex)
            {

                // Parsing, query and attachment failures are all reported as IsSuccess false with
                // the exception message.
                return new FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }

    }
}
