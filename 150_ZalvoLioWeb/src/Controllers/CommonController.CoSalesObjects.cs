/*
 * Serves the HTTP GET pages that list records related to one main CRM object, identified by
 * mainObjectType and mainObjectId, such as contracts, linkmen, tasks, services, quotations, sales
 * logs, interunits, progress records and notes. Most actions follow one path: check the module
 * rights for the related object, validate mainObjectId with ParameterCheck, load one page of rows
 * from a DAL as a DataTable, and pass the paging values and total count to SetViewBag before
 * rendering the default view. The total is read from the RowCount column of the first row. Every
 * action catches any exception and redirects to the error page with its message. The last two
 * actions load their data through BLL managers and pass a fixed page of 1 and size of 30.
 */
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Web.Mvc;
using System.Transactions;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// Lists contracts linked to the main object, one page at a time; pageIndex and pageSize
        /// reach the DAL unchanged, so the defaults ask for page 1 of 20 rows.
        /// </summary>
        [HttpGet]
        public ActionResult CoContract(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                // Rights are checked before the id is validated here and in the task, service,
                // price and sales-log actions; CoInterunit does the two steps in the opposite
                // order.
                GetCoObjectRight(RightModuleOpType.Contract, RightModuleViewType.Contract, mainObjectType, mainObjectId);
                this.ParameterCheck(mainObjectId);

                ContractManagerDAL dal = new ContractManagerDAL();

                DataTable result = dal.SelectCoContractList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);

                // Each row carries the overall RowCount, so the first row is enough: if it holds
                // 57 and pageSize is 20, SetViewBag gets 57. A null table or one with no rows
                // gives 0 instead of indexing a missing row.
                this.SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, (result != null && result.Rows.Count > 0) ? result.Rows[0]["RowCount"] : 0);

                return View(result);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page; the stack trace is not passed
                // on.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other paged actions, this one does not call GetCoObjectRight; it builds its
        /// own permission flags for the view from RightManager and RightHelper.
        /// </summary>
        [HttpGet]
        public ActionResult CoLinkman(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                RightManager rBLL = new RightManager();
                ViewBag.hasSms = RightHelper.SmsEnable();
                // Mail is offered only when the special mail right is exactly Enable.
                ViewBag.hasMail = rBLL.GetSpecialRight(RightModuleSpecialType.Mail) == SpecialRightType.Enable;
                ViewBag.Right = rBLL.GetOperationRight(RightModuleOpType.Edit);

                // The current user's TypeID goes to the view, next to the edit right read above.
                ViewBag.CurUserID = CurrentUserInfo.TypeID;
                ParameterCheck(mainObjectId);

                TemplateFieldManager fieldBLL = new TemplateFieldManager();
                // The columns come from field template 1 for linkmen, limited to list-type fields,
                // so the view can build its table headers from them.
                ViewBag.Colunms = fieldBLL.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.CoLinkMan,
                    TemplateId = 1,
                    FieldType = FieldTemplateFieldType.List
                });

                LinkManManageDAL dal = new LinkManManageDAL();
                // This DAL call takes no extra 0 argument, unlike the other list queries in this
                // class.
                DataTable result = dal.SelectCoLinkManList(mainObjectType, mainObjectId, pageIndex, pageSize);

                this.SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, (result != null && result.Rows.Count > 0) ? result.Rows[0]["RowCount"] : 0);

                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Lists sales tasks linked to the main object, using the Task rights and the same paging
        /// and RowCount handling as CoContract.
        /// </summary>
        [HttpGet]
        public ActionResult CoSalesTask(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                GetCoObjectRight(RightModuleOpType.Task, RightModuleViewType.Task, mainObjectType, mainObjectId);
                this.ParameterCheck(mainObjectId);
                SalesTaskManagerDAL dal = new SalesTaskManagerDAL();
                DataTable result = dal.SelectCoSalesTaskList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);

                this.SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, (result != null && result.Rows.Count > 0) ? result.Rows[0]["RowCount"] : 0);

                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Lists service records for the main object under the Service rights, with the same paging
        /// flow.
        /// </summary>
        [HttpGet]
        public ActionResult CoService(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                GetCoObjectRight(RightModuleOpType.Service, RightModuleViewType.Service, mainObjectType, mainObjectId);
                this.ParameterCheck(mainObjectId);

                ServiceManagerDAL dal = new ServiceManagerDAL();

                DataTable result = dal.SelectCoService(mainObjectType, mainObjectId, 0, pageIndex, pageSize);

                this.SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, (result != null && result.Rows.Count > 0) ? result.Rows[0]["RowCount"] : 0);

                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoPrice(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                GetCoObjectRight(RightModuleOpType.Price, RightModuleViewType.Price, mainObjectType, mainObjectId);
                this.ParameterCheck(mainObjectId);

                PriceManagerDAL dal = new PriceManagerDAL();

                // The view receives a dictionary built from quotation field template 1 and three
                // field keys, one of them a tag name, so it can show column captions.
                ViewBag.ColumnDict = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Quotation,
                    TemplateId = 1
                }, new List<string>() { "报价主题", "报价日期", "TAG_Price_CreatorName" });

                DataTable result = dal.SelectCoPriceList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);

                this.SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, (result != null && result.Rows.Count > 0) ? result.Rows[0]["RowCount"] : 0);

                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// Lists sales log entries for the main object, checked against the Log rights.
        /// </summary>
        [HttpGet]
        public ActionResult CoSalesRegister(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                GetCoObjectRight(RightModuleOpType.Log, RightModuleViewType.Log, mainObjectType, mainObjectId);
                this.ParameterCheck(mainObjectId);

                SalesLogManagerDAL dal = new SalesLogManagerDAL();

                DataTable result = dal.SelectCoSalesRegisterList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);

                this.SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, (result != null && result.Rows.Count > 0) ? result.Rows[0]["RowCount"] : 0);

                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoInterunit(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                this.ParameterCheck(mainObjectId);
                // Here the id is validated first, so an invalid id fails before any rights lookup;
                // the rights use the View operation with the Interunit view type.
                GetCoObjectRight(RightModuleOpType.View, RightModuleViewType.Interunit, mainObjectType, mainObjectId);

                // The column dictionary uses the interunit template with three tag keys, in the
                // same way as CoPrice.
                ViewBag.ColumnDict = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.CoInterunit,
                    TemplateId = 1
                }, new List<string>() { "TAG_INTERUNIT_NAME", "TAG_INTERUNIT_STYLE", "TAG_INTERUNIT_CREATEDATE" });

                InterunitManageDAL dal = new InterunitManageDAL();

                DataTable result = dal.SelectCoInterunitList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);

                this.SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, (result != null && result.Rows.Count > 0) ? result.Rows[0]["RowCount"] : 0);

                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoEvolve(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {

                // The add flag is computed from relation-edit rights before mainObjectId is
                // validated.
                ViewBag.hasAddCobject = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);

                ParameterCheck(mainObjectId);
                // No row count is passed here, and paging is fixed at page 1 with 30 rows.
                SetViewBag(mainObjectType, mainObjectId, 1, 30);

                SalesTaskManager stBLL = new SalesTaskManager();
                // The task's Style is kept in ViewBag for the view and reused in the next call. If
                // the detail lookup throws, the catch below redirects to the error page.
                ViewBag.SalesTaskStyleID = stBLL.GetSalesTaskDetail(mainObjectId).Style;

                // ViewBag is dynamic, so the cast to string gives the record query a typed
                // argument.
                return View(stBLL.GetSalesTaskRecord(mainObjectId, (string)ViewBag.SalesTaskStyleID));
            }

            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoNotepaper(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                // One relation-edit check drives both the add and delete flags, so the view shows
                // or hides both actions together.
                bool hasAddCobject = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);
                ViewBag.hasDelCoRelation = hasAddCobject;
                ViewBag.hasAddCobject = hasAddCobject;
                ViewBag.UserTypeID = CurrentUserInfo.TypeID;
                ParameterCheck(mainObjectId);
                SetViewBag(mainObjectType, mainObjectId, 1, 30);
                NotepadManager bll = new NotepadManager();

                // The notes list is returned unpaged; SetViewBag above only records the fixed page
                // values.
                return View(bll.GetCoNotepadList(mainObjectType, mainObjectId));
            }

            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }



    }
}
