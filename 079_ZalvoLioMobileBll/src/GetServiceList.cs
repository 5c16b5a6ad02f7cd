/*
 * Returns one page of service records for the mobile list by running stored procedure
 * spCRM_ServiceManageListForMobile with keyword, create-date range, current user, paging and
 * attention filter read from the command. After the query, a @TotalCount out parameter is added,
 * taken from the first returned row's RecordCount, or 0 when no rows come back.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Mobile.Bll
{
    public class GetServiceList : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

            var BeginDate = MobileParametersHandle.ReadDateTime(cmd.Parameters, "BeginDate");
            var EndDate = MobileParametersHandle.ReadDateTime(cmd.Parameters, "EndDate");
            var keywords = MobileParametersHandle.ReadString(cmd.Parameters, "Keywords");
            var StyleTypeID = MobileParametersHandle.ReadString(cmd.Parameters, "StyleTypeID");
            var isAttention = MobileParametersHandle.ReadInt(cmd.Parameters, "IsAttention");
            // Page index and size are passed to the procedure as strings.
            var pageStart = cmd.PageIndex.ToString();
            var pageSize = cmd.PageSize.ToString();

            var cmdW = CmdHelper.CommandProc<ServiceInfoForList>();
            cmdW.Text = "spCRM_ServiceManageListForMobile";
            // Given dates are widened with ToMorning and ToLateNight before being sent; a missing
            // date is passed through as null.
            cmdW.Parameters = new List<DbParam>()
            {
                CmdHelper.CreateParam("@chvKeywords", keywords),
                CmdHelper.CreateParam("@dtCreateDateLowerLimit",BeginDate.HasValue? BeginDate.Value.ToMorning():BeginDate),
                CmdHelper.CreateParam("@dtCreateDateUpperLimit",EndDate.HasValue?EndDate.Value.ToLateNight():EndDate),
                CmdHelper.CreateParam("@chvEmployeeTypeID",this.CurrentUser.TypeID),
                CmdHelper.CreateParam("@nPageNo", pageStart),
                CmdHelper.CreateParam("@nPageSize",pageSize),
                CmdHelper.CreateParam("@isAttention", isAttention)
            };

            // Results are mapped to ServiceInfoForList rows by the command built with CommandProc.
            var result = DbContext.Execute(cmdW);

            // Only the first row's RecordCount is read for the total; a null or empty entity list
            // yields 0.
            result.OutParams.Add(new OutParam()
            {
                Name = "@TotalCount",
                value = result.Entities == null || result.Entities.Count == 0 ? 0 : ((ServiceInfoForList)result.Entities[0]).RecordCount
            });
            
            return result;
        }
    }
}
