using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common.Web;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Business.BBS;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Model;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    public partial class Plug_QYHInterunitCircleController : ZalvoLio.Web.CrmBaseController
    {
        #region 默认审批人设置

        public ActionResult CircleApprovalUserSelect(InterunitCircleMessageType messageType)
        {
            try
            {
                ViewBag.MessageType = messageType;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 消息发送 
        private List<SmsTemplateInfo> GetSmsTemplateList(SMSProviderType smsProviderType, SmsTemplateCoObject? smsTempType = null)
        {
            smsTempType = smsTempType == null ? SmsTemplateCoObject.Private : smsTempType;

            List<SmsTemplateInfo> list = new SmsTemplateManager(CurrentUserInfo).GetList2(smsTempType.Value);
            if (smsProviderType == SMSProviderType.TenentSMS)
                return list.Where(p => p.TenentTempState == (int)TemplateTenentState.Pass).ToList();
            else
                return list.ToList();
        }      

        /// <summary>
        /// 消息发送
        /// </summary>
        /// <param name="messageType"></param>
        /// <returns></returns>
        public ActionResult MessageSend(InterunitCircleMessageType messageType)
        {
            try
            {
                SmsConfigInfo smsConfig = SystemConfigManager.Create<SmsConfigInfo>(true);

                ViewBag.MessageType = messageType;
                ViewBag.Template = GetSmsTemplateList(smsConfig.SMSProviderType, SmsTemplateCoObject.InterunitCircleMember);

                ViewBag.SMSProviderType = smsConfig.SMSProviderType;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 拒稿原因维护
        public ActionResult RefuseReasonList()
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        public ActionResult GetRefuseReasonList(RefuseReasonFilter filter)
        {
            try
            {
                ListAndTotalCount<RefuseReasonInfo> result = new CommunityManager(CurrentUserInfo).GetRefuseReasonList(filter);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        public ActionResult RemoveRefuseReason(string ids)
        {
            try
            {
                new CommunityManager(CurrentUserInfo).RemoveRefuseReason(ids);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        public ActionResult RefuseReasonOperation()
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        public ActionResult SaveRefuseReason(string title)
        {
            try
            {
                RefuseReasonInfo info = new RefuseReasonInfo();
                info.Title = Server.UrlDecode(title);
                info.Reason = Server.UrlDecode(title);
                new CommunityManager(CurrentUserInfo).AddRefuseReason(info);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 圈圈参数设置

        public ActionResult CircleParameterSetting()
        {
            try
            {
                if (!CurrentUserInfo.IsAdmin)
                    throw new Exception(ZalvoLio.Common.Resources.UILang.Base.NOTGOADMINPAGE);

                SmsTemplateManager mgr = new SmsTemplateManager(CurrentUserInfo);

                ViewBag.ValidateCodeTempleate = mgr.GetList(ZalvoLio.Common.Resources.ConstDefined.AdminTypeID, SmsTemplateCoObject.InterunitCircleValidateCode);
                ViewBag.FailApprovedTempleate = mgr.GetList(ZalvoLio.Common.Resources.ConstDefined.AdminTypeID, SmsTemplateCoObject.InterunitCircleFailApproved);


                SmsConfigInfo smsConfig = SystemConfigManager.Create<SmsConfigInfo>(true);
                ViewBag.IsTenentSMS = smsConfig.SMSProviderType == SMSProviderType.TenentSMS;
                ViewBag.SMSProviderType = smsConfig.SMSProviderType;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        public ActionResult SaveCircleParameterSetting(string templateJSON)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(templateJSON))
                {
                    List<SmsTemplateInfo> templateList = (List<SmsTemplateInfo>)JsonConvert.DeserializeObject(templateJSON, typeof(List<SmsTemplateInfo>));
                    if (templateList != null && templateList.Count > 0)
                    {
                        var mgr = new SmsTemplateManager(CurrentUserInfo);
                        foreach (var info in templateList)
                        {
                            mgr.UpdateSmsTemplateInfo(info);
                        }
                    }
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        public ActionResult SaveTenentSms(int smsId)
        {
            try
            {
                var mgr = new SmsTemplateManager(CurrentUserInfo);
                var smsInfo = mgr.GetTemplateInfo(smsId);
                if (smsInfo != null)
                {
                    mgr.SubmitTenentSms(smsInfo);
                    mgr.UpdateSmsTemplateInfo(smsInfo);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 圈圈栏目设置

        public ActionResult CircleColumnSet()
        {
            if (!CurrentUserInfo.IsAdmin)
                throw new Exception(ZalvoLio.Common.Resources.UILang.Base.NOTGOADMINPAGE);

            List<CommunityColumnInfo> infoList = new CommunityManager(CurrentUserInfo).GetCommunityColumnList(true);
            return View(infoList);
        }

        public ActionResult CircleColumnSelect(bool moreSelect)
        {
            try
            {
                BBsCategoryManager mgr = new BBsCategoryManager(CurrentUserInfo);

                var tempTable = mgr.GetCategoryList("001001%", null, false);
                if (tempTable != null && tempTable.Columns.Contains("IsExpand"))
                    tempTable.Columns.Remove("IsExpand");
                ViewData["bbsCategory-col1"] = ConvertDataTableToJsonTreeData(tempTable, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = "001001",
                    ParentFieldName = "ParentTypeID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Summary",
                    StyleFieldName = "NodeStyle",
                    IconClsFieldName = "NodeIcon",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true,
                    IsExpendThirdLevel = true,
                    IsExpendFourthLevel = true,
                    IsExpendFifthLevel = true
                }, false);

                if (ViewData["bbsCategory-col1"] == null)
                    ViewData["bbsCategory-col1"] = "[]";

                tempTable = mgr.GetCategoryList("001002%", null, false);
                if (tempTable != null && tempTable.Columns.Contains("IsExpand"))
                    tempTable.Columns.Remove("IsExpand");
                ViewData["bbsCategory-col2"] = ConvertDataTableToJsonTreeData(tempTable, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = "001002",
                    ParentFieldName = "ParentTypeID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Summary",
                    StyleFieldName = "NodeStyle",
                    IconClsFieldName = "NodeIcon",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true,
                    IsExpendThirdLevel = true,
                    IsExpendFourthLevel = true,
                    IsExpendFifthLevel = true
                }, false);

                tempTable = mgr.GetCategoryList("001003%", null, false);
                if (tempTable != null && tempTable.Columns.Contains("IsExpand"))
                    tempTable.Columns.Remove("IsExpand");
                ViewData["bbsCategory-col3"] = ConvertDataTableToJsonTreeData(tempTable, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = "001003",
                    ParentFieldName = "ParentTypeID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Summary",
                    StyleFieldName = "NodeStyle",
                    IconClsFieldName = "NodeIcon",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true,
                    IsExpendThirdLevel = true,
                    IsExpendFourthLevel = true,
                    IsExpendFifthLevel = true
                }, false);

                ViewBag.MoreSelect = moreSelect;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult CircleColumnSetSave(string bbsTypeIdStr, string readOnlyStr)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(bbsTypeIdStr))
                    throw new Exception("请选择栏目后再保存。");

                new CommunityManager(CurrentUserInfo).ModifyCommunityColumn(bbsTypeIdStr, readOnlyStr);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 圈圈话题审批列表

        public ActionResult CircleApprovalTopicList()
        {
            return View();
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult GetApprovalDataList(BbsBaseFilter search)
        {
            try
            {
                search.CheckorTypeID = CurrentUserInfo.TypeID;
                ListAndTotalCount<BbsTopicInfo> dataList = new BBsTopicManager(CurrentUserInfo).GetApprovalList(search);
                return CrmJson(dataList);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region
        public ActionResult CircleTopicDetail(string typeId)
        {
            BBsTopicManager mgr = new BBsTopicManager(CurrentUserInfo);
            ListAndTotalCount<BbsTopicInfo> data = mgr.GetTopicInfo(typeId, true, 1, 10);

            if (data == null || data.List == null || data.List.Count == 0)
                return RedirectToErrorPage("没有找到对应文章，可能被删除。");

            BbsTopicInfo info = data.List.Find(p => p.TypeID == typeId);

            GetModel(mgr, info);

            ViewBag.TopicInfo = info;

            ViewBag.ColumnInfo = new BBsCategoryManager(CurrentUserInfo).GetCategoryInfo(info.ColumnTypeID);

            ViewBag.AnnexList = new ZalvoLio.PubBusiness.CommonBusiness.AnnexManager(CurrentUserInfo).GetList(new AnnexFilter()
            {
                CobjectType = CrmBizObjectType.InterunitTopic,
                CobjectTypeID = typeId,
            });

            return View();
        }

        [HttpGet]
        public ActionResult coCircleTopicDetail(string typeId)
        {
            try
            {
                ViewBag.TypeID = typeId;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
            
        }

        #endregion
    }
}
