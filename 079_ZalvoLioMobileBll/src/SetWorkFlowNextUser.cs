/*
 * Hands a workflow instance to the chosen next executors and moves it on. The first entity of the
 * command supplies the flow, instance, node and object details, and
 * WorkFlowManager.HandUsersAndGotoNext does the work.
 */
using System;
using System.Linq;
using System.Web;
using ZalvoLio.Common;
using ZalvoLio.Frame;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll
{
    public class SetWorkFlowNextUser : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var jsonCmd = JsonConvert.DeserializeObject<CmdLight<WorkFlowNextUserInfo>>(cmdJson);

            var parameters = jsonCmd.Entities.FirstOrDefault();

            // Empty pieces are dropped, so "u1,,u2," gives two executors. With no try block, a
            // missing entity or Executors value throws to the caller.
            var nextExcuter = parameters.Executors.Split(',').Where(p => p != "").ToList();

            var workFlowManager = new ZalvoLio.Business.Flow.WorkFlowManager(CurrentUser);

            workFlowManager.HandUsersAndGotoNext(parameters.FlowID,
                                                 parameters.WFInstanceID,
                                                 parameters.CurrentNodeID,
                                                 parameters.NextNodeID,
                                                 nextExcuter,
                                                 parameters.Style,
                                                 (ZalvoLio.Model.CrmBizObjectType)parameters.CoSysObject,
                                                 (CRMWeiXinNewsInfo)null);
           
            // Success is reported whenever HandUsersAndGotoNext returns without throwing.
            return new FetchResult() { IsSuccess = true, Msg = "选择下节点处理人成功。" }; ;
        }
    }
}
