/*
 * Controller actions that render tabs and dialogs for objects linked to a CRM main object: ERP
 * bill views, work history, relation descriptions, notepads, competitors, customer demands and
 * related mail. GET actions put data in ViewBag or pass a model to the view, and any exception
 * becomes a redirect to the error page with its message. POST actions return CrmJson of the result
 * on success and CrmJson of the exception on failure, so the client always gets JSON back. Tab
 * actions first put the relation-edit right in ViewBag.hasAddCobject, then call ParameterCheck and
 * SetViewBag, then load their list.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Web.Mvc;
using DoddleReport;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        ///ERP收入信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoErpCourseDetailK3Income(string billType, string billNumberId)
        {
            // Both ViewBag values are looked up by billNumberId alone; the view reads Info and
            // DataGrid from ViewBag instead of a typed model.
            try
            {
                var bll = new ZalvoLio.BLL.K3DataManager();

                ViewBag.Info = bll.SelectBillIncomeInfo(billNumberId);
                ViewBag.DataGrid = bll.SelectListGridIncome(billNumberId);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        ///ERP付款信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoErpCourseDetailK3Payment(string billType, string billNumberId)
        {
            try
            {
                // Same layout as the income view, with the payment lookups of K3DataManager
                // filling Info and DataGrid.
                var bll = new ZalvoLio.BLL.K3DataManager();

                ViewBag.Info = bll.SelectBillPaymentInfo(billNumberId);
                ViewBag.DataGrid = bll.SelectListGridPayment(billNumberId);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        ///ERP销售信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoErpCourseDetailK3Sell(string billType, string billNumberId)
        {
            try
            {
                // Same layout as the income view, with the sell lookups of K3DataManager filling
                // Info and DataGrid.
                var bll = new ZalvoLio.BLL.K3DataManager();

                ViewBag.Info = bll.SelectBillSellInfo(billNumberId);
                ViewBag.DataGrid = bll.SelectListGridSell(billNumberId);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        ///ERP采购信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoErpCourseDetailK3Purchase(string billType, string billNumberId)
        {
            try
            {
                // Same layout as the income view, with the purchase lookups of K3DataManager
                // filling Info and DataGrid.
                var bll = new ZalvoLio.BLL.K3DataManager();

                ViewBag.Info = bll.SelectBillPurchaseInfo(billNumberId);
                ViewBag.DataGrid = bll.SelectListGridPurchase(billNumberId);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 学习、工作历程
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoWorkExperience(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                // The edit right is worked out before ParameterCheck runs, and all of these calls
                // sit inside the try, so a failure in any of them ends on the error page.
                ViewBag.hasAddCobject = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId);
                LinkMananager bll = new LinkMananager();

                // The work experience list for mainObjectId is the view's model.
                return View(bll.GetWorkExperienceList(mainObjectId));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 编辑关联信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoRelationOperation(int coid)
        {
            try
            {
                var manager = new AssociatedObjectManager();
                // Loads the relation record by its id so the edit dialog can show it; the POST
                // overload below saves only the description.
                var model = manager.GetCoObjectRelation(coid);

                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 编辑关联信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoRelationOperation(int coid, string desc)
        {
            try
            {
                var manager = new AssociatedObjectManager();

                // Only ID and Description are set on the new info object, so the update is given
                // just the relation id and the new text.
                manager.UpdateCoObjectRelationDescription(new CoObjectRelationInfo { ID = coid, Description = desc });

                // The client gets true on success; the catch returns the exception as JSON instead
                // of redirecting, because this action is called from script.
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除备忘录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult NotepaperRemove(int notepaperid)
        {
            try
            {
                var manager = new NotepadManager();

                // Remove takes an array of ids, so the single notepad id is wrapped in a one-item
                // array.
                manager.Remove(new int[] { notepaperid });

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 竞争对手
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoCorrival(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                ViewBag.hasAddCobject = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId);

                // The competitor list is read through SalesTaskManagerDAL directly, not through a
                // business manager.
                var dal = new ZalvoLio.DAL.SalesTaskManagerDAL();

                return View(dal.SelectCorrivalList(mainObjectId)); 
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 竞争对手详细信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult COCorrivalDetails(int? cid, CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                // Without cid the view is rendered with ViewBag.Model and ViewBag.AnnexList left
                // unset, so the view must cope with both being missing.
                if (cid.HasValue)
                {
                    var bll = new SalesTaskManager();

                    var model = bll.GetCorrivalDetails(cid.Value);
                    ViewBag.Model = model;

                    var annexManager = new AnnexManager();
                    // Attachments are keyed by the Corrival object type plus the competitor id as
                    // a string.
                    ViewBag.AnnexList = annexManager.GetList(new AnnexFilter { CobjectType = CrmBizObjectType.Corrival, CobjectTypeID = cid.ToString() });
                }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 竞争对手查看/添加
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoCorrivalOperation(int? id, CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId);

                var annexManager = new AnnexManager();
                // For a new competitor (id is null) the attachment lookup uses the key "0", so the
                // add form still gets a list from GetList.
                ViewBag.AnnexList = annexManager.GetList(new AnnexFilter { CobjectType = CrmBizObjectType.Corrival, CobjectTypeID = id.HasValue ? id.ToString() : "0" });

                // An empty model serves the add case; it is replaced by the stored record only
                // when id is given.
                var model = new SalesTaskCorrivalInfo();

                if (id.HasValue)
                {
                    var bll = new SalesTaskManager();
                    model = bll.GetCorrivalDetails(id.Value);
                }

                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        [CrmHandleError]
        [HttpPost]
        public ActionResult CoCorrivalOperation(SalesTaskCorrivalInfo model, string addAnnexLst, string deletedAnnexLst)
        {
            try
            {
                int id = 0;
                // A nullable ID decides the path: with a value the record is edited and keeps its
                // id, without one CoCorrivalAdd creates it and returns the id.
                if (model.ID != null)
                {
                    var bll = new SalesTaskManager();
                    bll.CoCorrivalEdit(model);
                    id = model.ID.Value;
                }
                else
                {
                    var bll = new SalesTaskManager();
                    id = bll.CoCorrivalAdd(model);
                }
                //完成文件上传
                if (id > 0)
                {
                    // Added files are attached only when id is above zero; for example, if
                    // CoCorrivalAdd returned 0, the files in addAnnexLst would not be linked to
                    // any record.
                    UploadAnnex(addAnnexLst, id.ToString(), CrmBizObjectType.Corrival);
                }
                //删除需要删除的文件
                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.Corrival);

                // Deletion of the files in deletedAnnexLst runs whatever id is, and the id is sent
                // back so the client learns the key of a newly added competitor.
                return CrmJson(id);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult CoCorrivalRemove(string ids)
        {
            try
            {
                var bll = new SalesTaskManager();

                // The ids arrive as one string and are passed on unchanged; CorravalRemove works
                // out the separate ids from it.
                bll.CorravalRemove(ids);

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 客户需求
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoDemand(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                ViewBag.hasAddCobject = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId);

                var dal = new ZalvoLio.DAL.SalesTaskManagerDAL();

                // Same tab pattern as the competitor list, loading the customer demand list for
                // mainObjectId from the DAL.
                return View(dal.SelectDemandList(mainObjectId));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 客户需求详细信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoDemandDetails(int? cid)
        {
             try
             {
                 // As with competitor details, without cid neither the model nor the attachment
                 // list is put in ViewBag.
                 if (cid.HasValue)
                 {
                     var bll = new SalesTaskManager();
                     var model = bll.GetDemandDetails(cid.Value);
                     ViewBag.Model = model;

                     var annexManager = new AnnexManager();
                     // Demand attachments use the SalesTaskDemand object type, so they are kept
                     // apart from competitor attachments that share the same numeric id.
                     ViewBag.AnnexList = annexManager.GetList(new AnnexFilter { CobjectType = CrmBizObjectType.SalesTaskDemand, CobjectTypeID = cid.ToString() });
                 }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 相关邮件
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoEmail(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                ViewBag.hasAddCobject = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId);
                new OutsideMailManager().GetCoMails(mainObjectId);
                OutsideMailManager bll = new OutsideMailManager();
                // The mails returned by GetCoMails for mainObjectId become the view's model.
                return View(bll.GetCoMails(mainObjectId));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
