/*
 * Handles a like or unlike on a business object from a mobile request. It first asks
 * EvaluateManager whether the current user has already praised the object and picks the reply
 * message from that answer. It then submits a Praise evaluation for that object and user.
 */
using System;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Model;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Bll
{
    public class AddSignInSupport : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var entity = JsonConvert.DeserializeObject<CmdLight<Model.EvaluateInfo>>(cmdJson).Entities.FirstOrDefault();
            if (entity == null)
            {
                return new FetchResult() { IsSuccess = false, Msg = "参数错误。" };
            }
            bool isPraise;
            bool isPoor;
            // isPraise is read before AddEvaluate runs, so the message reflects the state before
            // this request: an existing praise gives the cancel-like text, otherwise the like
            // text.
            EvaluateManager.Instance.GetEmployeeEvaluate((CrmBizObjectType)entity.CoObject, entity.CoObjectTypeID, base.CurrentUser.TypeID, out isPraise, out isPoor);

            string resultMsg = isPraise ? "取消赞成功" : "点赞成功";

            ZalvoLio.Model.EvaluateInfo evaluateModel = new ZalvoLio.Model.EvaluateInfo()
            {
                CoObject = (CrmBizObjectType)entity.CoObject,
                CoObjectTypeID = entity.CoObjectTypeID,
                EvaluateType = EvaluateType.Praise,
                CreateTypeID = base.CurrentUser.TypeID,
                CreateDate = DateTime.Now,
                PraiseEvaluateCount = 0,
                PoorEvaluateCount = 0
            };
            EvaluateManager.Instance.AddEvaluate(evaluateModel);

            return new FetchResult() { IsSuccess = true, Msg = resultMsg };
        }
    }

}
