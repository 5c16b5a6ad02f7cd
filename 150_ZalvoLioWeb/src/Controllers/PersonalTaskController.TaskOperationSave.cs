/*
 * Handles the posted create-or-edit form for a personal task and returns a JSON result. It splits
 * the comma-separated id lists, URL-decodes the content and, for non-plain content forms, gathers
 * rich-text parts from the request. It then hands everything to MyTaskManager for an edit or a
 * create. After that it applies attachment additions and deletions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 个人任务控制器
    /// </summary>
    public partial class PersonalTaskController : MyTaskBaseController
    {
        #region 个人任务基础操作

        /// <summary>
        /// 新建、编辑个人任务
        /// </summary>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public CrmJsonResult TaskOperation(
            MyTaskDetailInfo model,
            string exectorLst,
            string receiverLst,
            string interunitLst,
            string feeLst,
            string salestaskLst,
            DateTime targetDate,
            string addAnnexLst,
            string deletedAnnexLst,
            string detailFieldsStr = "",
            string detailValueXML = "")
        {
            // Any exception, from parsing, the manager or the annex calls, is caught and returned
            // as a JSON error instead of propagating.
            try
            {
                #region 参数处理
                // A null, empty or whitespace string gives an empty list rather than a list
                // holding one empty entry; "a,b" becomes ["a","b"].
                List<string> exectorlist = string.IsNullOrWhiteSpace(exectorLst) ? new List<string>() : exectorLst.Split(',').ToList();
                List<string> recvlist = string.IsNullOrWhiteSpace(receiverLst) ? new List<string>() : receiverLst.Split(',').ToList();
                List<string> feeList = string.IsNullOrWhiteSpace(feeLst) ? new List<string>() : feeLst.Split(',').ToList();
                List<string> interunitlist = string.IsNullOrWhiteSpace(interunitLst) ? new List<string>() : interunitLst.Split(',').ToList();
                List<string> salestasklist = string.IsNullOrWhiteSpace(salestaskLst) ? new List<string>() : salestaskLst.Split(',').ToList();

                MyTaskManager mgr = new MyTaskManager();
               
                // Decoding happens before the rich-text check, so the split below works on decoded
                // text.
                model.Content = ViewHelper.LocalImageEncode(Server.UrlDecode(model.Content));
                #region  富文本内容处理

                Dictionary<string, object> richMsg = null;
                // For a set, non-zero ContentForm, Content holds comma-separated request field
                // names. Each name maps to its URL-decoded request value, and Content is then
                // cleared so only richMsg carries the body. A repeated name makes Add throw.
                if (model.ContentForm.HasValue && ((int)model.ContentForm) != 0 && !string.IsNullOrWhiteSpace(model.Content))
                {
                    richMsg = new Dictionary<string, object>();
                    string attID = model.Content;
                    string[] attIDList = attID.Split(',');
                    foreach (string id in attIDList)
                    {
                        richMsg.Add(id, Server.UrlDecode(Request[id]));
                    }
                    model.Content = string.Empty;
                }
                #endregion

                string[] detailFieldsArr = string.IsNullOrWhiteSpace(detailFieldsStr) ? new string[] { } : detailFieldsStr.Split(',');
                if (!string.IsNullOrWhiteSpace(detailValueXML))
                {
                    detailValueXML = Server.UrlDecode(detailValueXML);
                }
                #endregion

                // A non-empty TypeID selects edit, otherwise create; targetDate reaches only the
                // create call, while edit gets null there.
                if (!string.IsNullOrWhiteSpace(model.TypeID))
                {
                    mgr.EditMyTask(model, exectorlist, recvlist, interunitlist, feeList, salestasklist, null, richMsg, detailFieldsArr, detailValueXML);
                }
                else
                {
                    mgr.CreateMyTask(model, exectorlist, recvlist, interunitlist, feeList, salestasklist, targetDate, richMsg,
                                     detailFieldsArr, detailValueXML);
                }
                
                // Runs after the save and uses model.TypeID as it stands at that point.
                UploadAnnex(addAnnexLst, model.TypeID, CrmBizObjectType.MyTask);
                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.MyTask);

                return CrmJson(new { success = true, taskID = model.TypeID });
            }
            catch (System.Exception ex)
            {
                return CrmJson(ex);
            }
        }
        
        #endregion
    }
}
