/*
 * Serves the CRM's related-object screens around a main business object: sales-opportunity demand
 * points and SWOT analyses, object links, annexes, progress records, call-log links, contact work
 * experience, returned-money logs for sales registers, SMS records and workflow selection. GET
 * actions check the main object id, fill ViewBag and render a view; any exception becomes a
 * redirect to the error page with its message. POST actions hand their input to a BLL manager or
 * DAL class and return CrmJson, either with a result or with the caught exception, so ajax callers
 * get one reply format. The two save actions share one order: edit or add by whether ID is set,
 * attach new annexes to the resulting id, then delete the removed annexes. Every action creates
 * its own manager objects, so no state is shared between requests in this part of the class.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 公共操作Controller，包括此系统的大部分关联表的操作
    /// </summary>
    public partial class CommonController : CrmBaseController
    {
        #region 商机的需求点操作
        /// <summary>
        /// 修改或增加商机需求点
        /// </summary>
        /// <param name="id"></param>
        /// <param name="mainObjectType"></param>
        /// <param name="mainObjectId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoDemandOperation(int? id, CrmBizObjectType mainObjectType, string mainObjectId)
        {
            // An exception thrown anywhere below, including by the validation and ViewBag helpers,
            // sends the user to the error page rather than a half-filled view.
            try
            {
                // Runs before any data is loaded, so an exception here skips the ViewBag setup and
                // all the queries below.
                ParameterCheck(mainObjectId);
                // Fills the ViewBag entries shared by the main object's tab views before this
                // view's own data is added.
                SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
                // Annexes are keyed by object type plus record id as a string; for a new demand
                // with no id the key is "0", so the query runs with CobjectTypeID "0".
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter
                {
                    CobjectType = CrmBizObjectType.SalesTaskDemand,
                    CobjectTypeID = id.HasValue ? id.ToString() : "0"
                });
                // Add mode keeps this blank model, and edit mode replaces it with the stored
                // details, so the view always gets a SalesTaskDemandInfo.
                SalesTaskDemandInfo info = new SalesTaskDemandInfo();
                if (id.HasValue)
                {
                    info = new SalesTaskManager().GetDemandDetails(id.Value);
                }
                return View(info);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 修改或增加商机需求点(保存)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="addAnnexLst"></param>
        /// <param name="deletedAnnexLst"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoDemandOperation(SalesTaskDemandInfo model, string addAnnexLst, string deletedAnnexLst)
        {
            try
            {
                // Starts at 0 so that, if nothing sets a positive id, the annex upload below is
                // skipped.
                int id = 0;
                // A set ID means edit; the id for annex linking comes from the posted model,
                // because no value is taken from DemandEdit.
                if (model.ID.HasValue)
                {
                    new SalesTaskManager().DemandEdit(model);
                    id = model.ID.Value;
                }
                else
                {
                    // In add mode the id comes from the return value of DemandAdd.
                    id = new SalesTaskManager().DemandAdd(model);
                }

                // Uploads are tied to the record id, so they run only for a positive id; if
                // DemandAdd returns 0, no annex is uploaded, the deletion still runs and the
                // client receives 0.
                if (id > 0)
                {
                    // The new annexes are passed as one string together with the id as text and
                    // the demand object type.
                    UploadAnnex(addAnnexLst, id.ToString(), CrmBizObjectType.SalesTaskDemand);
                }
                // Deletion does not depend on id, and it is scoped to the demand annex type.
                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.SalesTaskDemand);
                // The id goes back to the client, which for an add is the only place the new
                // record's id appears.
                return CrmJson(id);
            }
            catch (Exception e)
            {
                // Errors are returned as JSON, not as a redirect, because these POST actions are
                // called by script.
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 商机需求点移除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoDemandRemove(string ids)
        {
            try
            {
                // The ids string is passed whole; any splitting into single ids happens inside
                // DemandRemove.
                new SalesTaskManager().DemandRemove(ids);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 商机SWOT分析
        /// <summary>
        /// 客户SWOT分析列表
        /// </summary>
        /// <param name="mainObjectType">客户类型</param>
        /// <param name="mainObjectId">客户类型编号</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoSWOTAnalyze(CrmBizObjectType mainObjectType, String mainObjectId)
        {
            try
            {
                // The permission flag is computed from the raw mainObjectId before ParameterCheck
                // runs on it.
                RightManager rb = new RightManager();
                ViewBag.hasAddCobject = HasCoRelationEdit(rb, mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
                // The list is read straight from the DAL class, not through a BLL manager.
                return View(new SalesTaskManagerDAL().SelectSWOTAnalyzeList(mainObjectId));
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 客户SWOT分析修改或增加
        /// </summary>
        /// <param name="id">编号</param>
        /// <param name="mainObjectType">客户类型</param>
        /// <param name="mainObjectId">客户类型编号</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoSWOTAnalyzeOperation(int? id, CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                // Same setup as the demand form, but annexes are looked up under the SWOT analysis
                // object type.
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter
                {
                    CobjectType = CrmBizObjectType.SalesTaskSWOTAnalyze,
                    CobjectTypeID = id.HasValue ? id.ToString() : "0"
                });
                // A blank model for add mode, replaced by the stored analysis when an id is given.
                SalesTaskSWOTAnalyzeInfo info = new SalesTaskSWOTAnalyzeInfo();
                if (id.HasValue)
                {
                    info = new SalesTaskManager().GetSWOTAnalyzeDetails(id.Value);
                }
                return View(info);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 客户SWOT分析保存
        /// </summary>
        /// <param name="model"></param>
        /// <param name="addAnnexLst"></param>
        /// <param name="deletedAnnexLst"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoSWOTAnalyzeOperation(SalesTaskSWOTAnalyzeInfo model, string addAnnexLst, string deletedAnnexLst)
        {
            try
            {
                // Same edit-or-add flow as the demand save; only the manager methods and the annex
                // object type differ.
                int id = 0;
                if (model.ID.HasValue)
                {
                    new SalesTaskManager().SWOTAnalyzeEdit(model);
                    id = model.ID.Value;
                }
                else
                {
                    id = new SalesTaskManager().SWOTAnalyzeAdd(model);
                }

                // A non-positive id from SWOTAnalyzeAdd skips the upload, while deletion and the
                // JSON reply still happen.
                if (id > 0)
                {
                    UploadAnnex(addAnnexLst, id.ToString(), CrmBizObjectType.SalesTaskSWOTAnalyze);
                }
                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.SalesTaskSWOTAnalyze);
                return CrmJson(id);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 客户SWOT分析详细
        /// </summary>
        /// <param name="cid">编号</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SWOTDetails(int? cid)
        {
            try
            {
                // Without cid, neither ViewBag.Info nor ViewBag.AnnexList is set, so the view
                // renders with both null.
                if (cid.HasValue)
                {
                    ViewBag.Info = new SalesTaskManager().GetSWOTAnalyzeDetails(cid.Value);
                    ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.SalesTaskSWOTAnalyze,
                        CobjectTypeID = cid.ToString()
                    });
                }
                // No model is passed; the view reads the analysis and its annexes from ViewBag.
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }


        /// <summary>
        /// 客户SWOT分析删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoSWOTAnalyzeRemove(string ids)
        {
            try
            {
                // The ids string goes to SWOTAnalyzeRemove as given.
                new SalesTaskManager().SWOTAnalyzeRemove(ids);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 关联操作

        /// <summary>
        /// 添加关联对象
        /// </summary>
        /// <param name="mainCobjectType">主对象类型（当前客户类型）</param>
        /// <param name="mainObjectId">主对象编号（当前客户编号）</param>
        /// <param name="coObjectType">想关联的对象类型</param>
        /// <param name="coObjectTypeIds">想关联的对象类型编号串以','分隔</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoObjectAdd(CrmBizObjectType mainCobjectType, string mainObjectId, CrmBizObjectType coObjectType, string coObjectTypeIds)
        {
            try
            {
                // An empty or whitespace-only id string skips the insert, yet the reply is still
                // true.
                if (!string.IsNullOrWhiteSpace(coObjectTypeIds))
                {
                    // Split(',') keeps empty entries: "12,15" gives "12" and "15", but "12," gives
                    // "12" and an empty string, and both are passed on.
                    new BasicObjectManagerDAL().InsertCoObjectRelations(CoObjectDirection.Both, mainCobjectType, mainObjectId, coObjectType, coObjectTypeIds.Split(','), 0, "");
                }
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 删除关联对象
        /// </summary>
        /// <param name="id">序号</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoObjectRemove(int id)
        {
            try
            {
                // Removes by the relation's own id, passing the Both direction used when links are
                // created in CoObjectAdd.
                new AssociatedObjectManager().DeleteBatchCoObjectRelationById(id, CoObjectDirection.Both);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 问卷与邮件关联删除
        /// <summary>
        /// 删除问卷关联
        /// </summary>
        /// <param name="coid"></param>
        /// <returns></returns>
        [CrmHandleError]
        public ActionResult CoFormRemove(int coid)
        {
            try
            {
                // This action has no HttpGet or HttpPost attribute, so MVC routes a request with
                // any verb to it.
                new AssociatedObjectManager().RemoveCoForm(coid);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }


        /// <summary>
        /// 删除关联邮件
        /// </summary>
        /// <param name="coid"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoMailRemove(int coid)
        {
            try
            {
                // The relation id is passed to OutsideMailManager, not to AssociatedObjectManager.
                new OutsideMailManager().RemoveCoMail(coid);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 删除服务提醒
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult ServiceRemindRemove(string typeid)
        {
            try
            {
                // The type id is passed as a string, with no parse or check in this action.
                new ServiceManager().RemoveRemindMessage(typeid);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 附件操作

        /// <summary>
        /// 附件添加
        /// </summary>
        /// <param name="mainCobjectType">当前页附件所属类型</param>
        /// <param name="mainObjectId">当前页附件所属编号</param>
        /// <param name="addAnnexLst">添加附件列表</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoAnnexAdd(CrmBizObjectType mainCobjectType, string mainObjectId, string addAnnexLst)
        {
            try
            {
                // Unlike the save actions, this passes mainObjectId through with no positive-id
                // guard.
                UploadAnnex(addAnnexLst, mainObjectId, mainCobjectType);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 附件删除
        /// </summary>
        /// <param name="annexIds">附件编号</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoAnnexRemove(string annexIds)
        {
            try
            {
                // A null object type is passed, while the save actions pass the owning type for
                // deletion.
                DeleteAnnex(annexIds, null);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 客户进度操作

        /// <summary>
        /// 客户进度删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoEvolveRemove(string ids)
        {
            try
            {
                // Progress records are removed through SalesTaskManager using the ids string as
                // given.
                new SalesTaskManager().SalesTaskRecordRemove(ids);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }


        #endregion

        #region 通话记录删除

        /// <summary>
        /// 通话记录与往来单位关联删除
        /// </summary>
        /// <param name="logid"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CallLogCoInterunitRemove(int logid)
        {
            try
            {
                // The call-log id is the only key passed, so the interunit link is found through
                // the log.
                new InterunitAnalyzeManager().RemoveCallLogCoInterunit(logid);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }


        #endregion

        #region 联系人工作经验
        /// <summary>
        /// 工作经验详细
        /// </summary>
        /// <param name="id"></param>
        /// <param name="linkmanid"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult WorkExperienceOperation(int? id, string linkmanid)
        {
            try
            {
                // With no id, a new model is built that carries linkmanid and an empty, not null,
                // description, and ID stays null.
                var info = id != null ? new LinkMananager().GetWorkExperience((int)id) : new WorkExperienceInfo { CoLinkManTypeID = linkmanid, Description = string.Empty, ID = null };
                return View(info);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }

        }
        /// <summary>
        /// 工作经验保存
        /// </summary>
        /// <param name="wef"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult WorkExperienceOperation(WorkExperienceInfo wef)
        {
            try
            {
                // The whole posted object goes to SaveWorkExperience; this action does not choose
                // between add and edit.
                new LinkMananager().SaveWorkExperience(wef);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 工作经验删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult WorkExperienceRemove(int id)
        {
            try
            {
                // The work experience record is removed by its own id, not by the contact id.
                new LinkMananager().RemoveWorkExperience(id);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        #endregion

        #region 销售登记回款记录

        /// <summary>
        /// 销售登记回款记录
        /// </summary>
        /// <param name="mainObjectType"></param>
        /// <param name="mainObjectId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoReturnedMoneyLog(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                // Validation runs before the register's money logs and details are loaded.
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
                var bll = new SalesRegisterManager();
                var returnedMoneyLogs = bll.GetGatherMoneyLogList(mainObjectId);
                var detail = bll.GetDetailBy(mainObjectId);
                // Audit rights are checked only when the sales configuration turns auditing on.
                var config = ConfigBuilder.Create<SalesConfigInfo>(true);
                bool IsAudit = config.SalesRegisterIsAudit;
                // Defaults to false, so when auditing is off the view never offers audit controls.
                ViewBag.CanAudit = false;
                if (IsAudit)
                {
                    OperationRightType do_RightType = new RightManager().GetOperationRight(RightModuleOpType.SalesRegister, "");
                    // Operation rights are bit flags, and CanAudit is true only when the Audit bit
                    // is set among the user's rights.
                    ViewBag.CanAudit = (do_RightType & OperationRightType.Audit) == OperationRightType.Audit;
                }
                // The add button depends on the register's ArMoney: null or 0 gives false, and a
                // value such as 150 gives true.
                ViewBag.CanAdd = detail.ArMoney.HasValue && detail.ArMoney > 0;
                return View(returnedMoneyLogs);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 销售登记回款记录操作
        /// </summary>
        /// <param name="mainObjectId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoReturnedMoneyLogOperation(string mainObjectId)
        {
            try
            {
                ParameterCheck(mainObjectId);
                // The form's model is the register detail, an ExchangeLogInfo, while the matching
                // POST binds a GatherMoneyLogInfo.
                ExchangeLogInfo detail = new SalesRegisterManager().GetDetailBy(mainObjectId);
                return View(detail);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 销售登记回款记录操作
        /// </summary>
        /// <param name="returnedMoneyLog"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoReturnedMoneyLogOperation(GatherMoneyLogInfo returnedMoneyLog)
        {
            try
            {
                // The posted log is passed to GatherMoneyAdd together with a false flag.
                new SalesRegisterManager().GatherMoneyAdd(returnedMoneyLog, false);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 删除销售登记回款
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        public CrmJsonResult RemoveGatherMoney(int id)
        {
            // Returns CrmJsonResult and has no CrmHandleError, but its own try/catch still turns
            // errors into JSON.
            try
            {
                new SalesRegisterManager().RemoveGatherMoney(id);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// Approves or rejects a returned-money entry; the Audit right is checked again on the
        /// server, so a forged request cannot skip the check done for the view.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ReturnedMoneyAudit(bool audit, int id, string salesRegisterID, double money)
        {
            try
            {
                OperationRightType do_RightType = new RightManager().GetOperationRight(RightModuleOpType.SalesRegister, "");
                if ((do_RightType & OperationRightType.Audit) != OperationRightType.Audit)
                {
                    // The "no audit permission" exception is caught below and returned as JSON, so
                    // the DAL call runs only when the Audit bit is set.
                    throw new Exception("没有审核权限");
                }
                // The audit flag, ids and amount come from the client and go straight to the DAL
                // class.
                new ZalvoLio.DAL.SalesLogManagerDAL().GatherMoneyAudit(audit, id, salesRegisterID, money);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 客户相关短信记录
        /// <summary>
        /// Lists SMS records linked to the main object; unlike the other tab views, SetViewBag is
        /// not called here.
        /// </summary>
        [HttpGet]
        public ActionResult CoSMS(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                RightManager rb = new RightManager();
                // The delete flag uses the same HasCoRelationEdit check that the SWOT list uses
                // for adding.
                ViewBag.hasDelCobject = HasCoRelationEdit(rb, mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                SmsDefaultManager sdb = new SmsDefaultManager();
                // The SMS list is loaded by mainObjectId alone; mainObjectType is used only for
                // the permission check.
                return View(sdb.GetCoSmsList(mainObjectId));
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 删除关系
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoSmsRemove(string ids)
        {
            try
            {
                // The ids string goes to RemoveCoSms unchanged.
                new SmsDefaultManager().RemoveCoSms(ids);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        #endregion

        #region 待选节点获取
        /// <summary>
        /// 待选工作流列表
        /// </summary>
        /// <param name="ObjectA">主对象</param>
        /// <param name="ObjectATypeID">主对象类型编号</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoWorkFlowSelectIndex(string ObjectA, string ObjectATypeID)
        {
            try
            {
                //获取工作流列表
                ViewBag.ObjectA = ObjectA;
                // The main object's ids are carried through ViewBag so the view can send them back
                // with the WorkFlowSelectData queries.
                ViewBag.ObjectATypeID = ObjectATypeID;
                // Loads the workflow list that the view offers for selection.
                ViewBag.workFlowList = new ZalvoLio.BLL.WorkFlowManager().GetWorkFlowList();
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        #region 待选工作列表查询
        /// <summary>
        /// 待选工作列表查询
        /// </summary>
        /// <param name="pageIndex">表示开始值</param>
        /// <param name="ObjectA">主对象</param>
        /// <param name="ObjectATypeId">主对象类型编号</param>
        /// <param name="Keywords">关键字</param>
        /// <param name="DepartmentTypeId">部门编号</param>
        /// <param name="BeginDate">开始时间</param>
        /// <param name="EndDate">结束时间</param>
        /// <param name="FlowId">工作流编号</param>
        /// <param name="CoInterunitID">临时单位编号</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult WorkFlowSelectData(int pageIndex, string ObjectA, string ObjectATypeId, string Keywords, string DepartmentTypeId, string CoInterunitID, int? FlowId, DateTime? BeginDate, DateTime? EndDate, string excelueds)
        {
            try
            {
                // Paging, keyword, department, interunit, flow and date filters, plus excelueds,
                // are all passed unchanged to GetWorkFlowSelect, which returns one page of
                // instances with the total count.
                ListAndTotalCount<WorkFlowInstanceInfo> list = new ZalvoLio.BLL.WorkFlowManager().GetWorkFlowSelect(pageIndex, ObjectA, ObjectATypeId, Keywords, DepartmentTypeId, CoInterunitID, FlowId, BeginDate, EndDate, excelueds);
                // The list and its total count are serialized together for the client's paged
                // selection list.
                return CrmJson(list);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion
        #endregion
    }
}
