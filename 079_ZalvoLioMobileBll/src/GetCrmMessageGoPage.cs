/*
 * Resolves the page target for an object type and id. It first looks up a flow object, and only
 * when none exists and the type is BusinessFollowUp does it look up a goal object instead. The
 * result is returned as a single CrmImMessageInfo entity.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using CrmImMessageInfo = ZalvoLio.Mobile.Model.CrmImMessageInfo;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取页面跳转目标。
    /// </summary>
    public class GetCrmMessageGoPage : BllBase
    {
        
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmdEx = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                // ToString accepts numbers as well as strings for these parameters. objectType
                // must still be numeric, but Convert.ToInt32 runs only when FlowObj is null,
                // because && short-circuits.
                string objectType = cmdEx.Parameters["objectType"].ToString();
                string typeId = cmdEx.Parameters["typeId"].ToString();

               
                CrmImMessageInfo result = new CrmImMessageInfo();
                result.FlowObj = Tool.GetFlowObj(CurrentUser,objectType,typeId);
                if (result.FlowObj == null && Convert.ToInt32(objectType) == (int)CrmBizObjectType.BusinessFollowUp)
                {
                    result.GoalObj = Tool.GetGoalObj(CurrentUser, "", "", "", "0", "", typeId);
                }                
                return new FetchResult
                {
                    IsSuccess = true,
                    Entities = new List<object> { 
                            result
                        }
                };   
            }
            catch (Exception e)
            {
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = e.Message
                };
            }
        }
    }
}
