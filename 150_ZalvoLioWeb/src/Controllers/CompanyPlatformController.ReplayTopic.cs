/*
 * Handles a posted forum reply. It saves the reply, uploads its attachments, updates the parent
 * topic's reply count and awards employee points. It then fills ViewBag with the values the
 * TopicDetail_Item template reads and renders the new reply as a single item. Any failure is
 * returned as JSON instead of HTML, so the caller must handle both kinds of response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using System.Collections;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
	public partial class CompanyPlatformController : CompanyPlatformBaseController
    {

        #region 回复主题
        /// <summary>
        /// 回复主题
        /// </summary>
        /// <param name="newInfo">主题信息</param>
        /// <param name="addAnnexLst">附件列表</param>
        /// <param name="TopicCreatorTypeID">用户类型ID</param>
        /// <param name="uiRowCount">行索引</param>
        /// <returns>结果</returns>
        [ValidateInput(false)]
        [CrmHandleError]
        [HttpPost]
        public ActionResult ReplayTopicOperation(BbsTopicInfo newInfo, string addAnnexLst, string TopicCreatorTypeID, int uiRowCount)
        {
            try
            {
                // The description is re-encoded only when it has non-whitespace text; empty or
                // blank descriptions are saved unchanged.
                if (!string.IsNullOrWhiteSpace(newInfo.Description))
                {
                    newInfo.Description = ViewHelper.LocalImageEncode(newInfo.Description);
                }
                newInfo.CreatorIP = UserHelper.GetClientIP();
                BBsTopicManager bllTopicMgr = new BBsTopicManager();
                // The later steps read TypeID from the object that Add returns, so the save must
                // come before the attachment upload and the points step.
                newInfo = bllTopicMgr.Add(newInfo, null, null, null, null, "");

                //附件处理
                UploadAnnex(addAnnexLst, newInfo.TypeID, CrmBizObjectType.BBSTopic);
                //修改最后回复时间
                bllTopicMgr.UpdateReplayCount(newInfo.ColumnTypeID, newInfo.ParentTypeID);
                //处理员工积分
                EmployeeIntegral(newInfo.ColumnTypeID, newInfo.TypeID, newInfo.ParentTypeID, newInfo.DataType == (int)BbsTopicType.TopicReply || newInfo.DataType == 20, TopicCreatorTypeID);

                // These values are set after saving and are used only for rendering; they are not
                // passed to Add.
                newInfo.IsReplayTopic = true;
                newInfo.CreatorName = CurrentUserInfo.Name;
                newInfo.CreatorTypeId = TopicCreatorTypeID;
                newInfo.CreateDate = newInfo.ModifyDate = DateTime.Now;
                ViewBag.BbsRight = new RightManager().GetBBSRight(newInfo.ColumnTypeID);//版块权限
                ViewBag.TopicInfo = bllTopicMgr.GetTopicInfo(newInfo.ParentTypeID);
                ViewBag.ColumnInfo = new BBsCategoryManager().GetCategoryInfo(newInfo.ColumnTypeID);
                ViewBag.AnnexList = new Hashtable();//list之定义.避免模板取值报错
                // Only the first page of 1000 attachments is fetched for this reply.
                List<AnnexInfo> list = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.BBSTopic, CobjectTypeID = newInfo.TypeID, PageIndex = 1, PageSize = 1000 });
                // The Hashtable stays empty when there are no attachments; otherwise the list is
                // keyed by the reply's TypeID.
                if (list.Count > 0)
                {
                    ViewBag.AnnexList.Add(newInfo.TypeID, list);
                }
                ViewBag.IsShowIp = ConfigBuilder.Create<BbsConfigInfo>(true).IPShowInArtical;//IP显示设置
                // Subscription, contact, vote-result and voting values are fixed here rather than
                // looked up.
                ViewBag.IsSubscribe = false;
                ViewBag.CoCustomerList = null;//联系人信息
                ViewBag.IsViewResult = false;//是否查看结果
                ViewBag.IsCanVote = false;//是否可以投票
                ViewBag.VotoInfo = null;//投票信息
                // The floor number is one past the client's row count, so uiRowCount 5 shows as
                // floor 6.
                ViewBag.FloorIndex = uiRowCount + 1; //帖子楼层索引
                return View("TopicDetail_Item", newInfo);
            }
            catch (Exception ex)
            {
                // This also catches exceptions from the save and upload steps, which are already
                // done if a later step fails.
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
