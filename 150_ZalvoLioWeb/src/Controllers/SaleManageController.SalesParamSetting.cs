/*
 * Serves the sales-task screens and their Ajax endpoints: printing a task, batch removal,
 * comments, the field template, parameter settings, and the change, move-log and progress lists.
 * Several actions look up which software modules the current user's TypeID has rights to and hide
 * related object types the user lacks. Page actions turn exceptions into RedirectToErrorPage with
 * the message. The Ajax actions return CrmJson(ex) instead. Parameter settings are a GET/POST
 * pair: the GET filters and serialises the related-object list for the view, and the POST parses
 * ordering lists from the raw request, saves, then reloads the user's config.
 */
using ZalvoLio.BLL;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.Model;
using System.Data;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Comment;
using ZalvoLio.Common.Resources;
using Newtonsoft.Json;
using System.IO;


namespace ZalvoLio.Web.Controllers
{
    public partial class SaleManageController : SaleManageBaseController
    {
        /// <summary>
        /// Loads one page of recent-change rows for the task and deletes, in place, every row whose
        /// objectb column names an object type tied to a module the user has no right to. The same
        /// DataTable is returned, so callers get fewer rows than pageSize when rows are hidden.
        /// </summary>
        private DataTable FilterRecentChangeOfAvailModules(HashSet<SoftWareMoudle> modulesOfHasRight, string typeId, int pageIndex, int pageSize)
        {
            DataTable list = new SalesTaskManagerDAL().SelectSalesTaskRecentChangeList(typeId, pageIndex, pageSize);

            // A null set means the caller did not pre-compute rights, so they are looked up for
            // the current user's TypeID.
            if (modulesOfHasRight == null)
                modulesOfHasRight = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);

            // Matches are only collected here and removed after all checks, so no query enumerates
            // Rows while rows are being removed.
            List<DataRow> hideRows = new List<DataRow>();

            if (!modulesOfHasRight.Contains(SoftWareMoudle.FY_Moudle))
            {
                // objectb is lowercased and trimmed before comparing, so values such as "Fee" or "
                // FEE " also match "fee".
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "fee"));
            }

            if (!modulesOfHasRight.Contains(SoftWareMoudle.FW_Moudle))
            {
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "service"));
            }

            if (!modulesOfHasRight.Contains(SoftWareMoudle.HT_Moudle))
            {
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "contract"));
            }

            if (!modulesOfHasRight.Contains(SoftWareMoudle.BJ_Moudle))
            {
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "price"));
            }

            if (!modulesOfHasRight.Contains(SoftWareMoudle.KH_Moudle))
            {
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "mytask"));
            }

            if (!modulesOfHasRight.Contains(SoftWareMoudle.BBS))
            {
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "bbs"));
            }

            if (!modulesOfHasRight.Contains(SoftWareMoudle.AllCanReport))
            {
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "allcanreport"));
            }

            if (!modulesOfHasRight.Contains(SoftWareMoudle.HD_Moudle))
            {
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "activity"));
            }

            if (!modulesOfHasRight.Contains(SoftWareMoudle.RC_Moudle))
            {
                hideRows.AddRange(list.Rows.Cast<DataRow>().Where(row => row["objectb"].ToString().ToLower().Trim() == "schedule"));
            }

            // A row has one objectb value and so matches at most one key, which means no row is
            // queued twice.
            foreach (DataRow row in hideRows)
            {
                list.Rows.Remove(row);
            }


            return list;
        }

        [HttpGet]
        public ActionResult PrintSale(string typeId)
        {
            try
            {
                SalesTaskManager salesTaskManager = new SalesTaskManager();
                SalesTaskInfo info = salesTaskManager.GetSalesTaskDetail(typeId);
                // Loads all fields of template 1 for the MyTask object type so the print view can
                // lay out the task detail with them.
                this.ViewBag.template = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.MyTask, FieldType = FieldTemplateFieldType.All, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.Template });
                return View(info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 根据销售任务ID批量删除销售任务
        /// </summary>
        /// <returns></returns>
        [CrmHandleError()]
        [HttpPost]
        public ActionResult SalesTaskRemove(string typeId)
        {
            try
            {
                List<string> noRightTypeIds = new List<string>();
                // typeId is a comma-separated id list, and empty entries are dropped, so "a,,b,"
                // yields ["a","b"].
                var typeIdList = typeId.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Splits the ids into those the user may remove, which are returned, and those
                // denied, which go to noRightTypeIds.
                typeIdList = new RightManager().GetHasRemoveRightObjects(ZalvoLio.Model.CrmBizObjectType.MyTask, typeIdList, out noRightTypeIds);
                // Permitted ids are removed before the denial check, so a mixed request partly
                // succeeds: with three ids and one denied, two are removed and the call still
                // reports an error naming the denied one.
                if (typeIdList != null && typeIdList.Count > 0) new SalesTaskManager().SalesTaskRemove(typeIdList);
                // The thrown CrmRightException is caught below and returned through CrmJson
                // instead of "OK".
                if (noRightTypeIds != null && noRightTypeIds.Count > 0)
                    throw new CrmRightException(ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.MyTask, noRightTypeIds));
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 销售任务点评 
        /// </summary>
        /// <param name="typeId">ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesTaskComment(string typeId)
        {
            // A null or empty id shows the error page rather than an empty comment form.
            if (!string.IsNullOrEmpty(typeId))
            {
                this.ViewBag.typeId = typeId;
                return View();
            }
            else
            {
                return RedirectToErrorPage(UILang.ServiceManage.SERVICETYPEID_ISNOTEXIST);
            }
        }


        [HttpGet]
        public ActionResult SalesOrderTemplate()
        {
            try
            {
                this.ViewBag.TemplateId = 1;
                this.ViewBag.CoObject = CrmBizObjectType.MyTask;
                // Lets the shared template view know whether the KH module is enabled for this
                // user.
                this.ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, this.CurrentUserInfo.TypeID);
                // Reuses the generic ObjectTemplateSetting view with the same MyTask template 1
                // field list that PrintSale reads.
                return View("ObjectTemplateSetting", new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.MyTask, FieldType = FieldTemplateFieldType.All, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.Template }));

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 销售任务参数设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesParamSetting()
        {
            try
            {
                var config = ConfigBuilder.Create<SalesConfigInfo>(true);
                // Rights are read once and then checked against every related-object entry in the
                // loop.
                var moduleRights = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);
                //确定当前用户无权访问的类型并去除
                var unUsedTypes = new List<CoObjectConfigItemInfo>();
                // Entries to drop are gathered first and removed after the loop, so the list is
                // not changed while it is being enumerated.
                foreach (var item in config.CoObjectList)
                {
                    switch (item.Type)
                    {
                        case CrmBizObjectType.AllCanReport:
                            if (!moduleRights.Contains(SoftWareMoudle.AllCanReport))
                                unUsedTypes.Add(item);
                            break;
                        case CrmBizObjectType.Fee:
                            if (!moduleRights.Contains(SoftWareMoudle.FY_Moudle))
                                unUsedTypes.Add(item);
                            break;
                        case CrmBizObjectType.Schedule:
                            if (!moduleRights.Contains(SoftWareMoudle.RC_Moudle))
                                unUsedTypes.Add(item);
                            break;
                        case CrmBizObjectType.Contract:
                            if (!moduleRights.Contains(SoftWareMoudle.HT_Moudle))
                                unUsedTypes.Add(item);
                            break;
                        case CrmBizObjectType.Price:
                            if (!moduleRights.Contains(SoftWareMoudle.BJ_Moudle))
                                unUsedTypes.Add(item);
                            break;
                        case CrmBizObjectType.Service:
                            if (!moduleRights.Contains(SoftWareMoudle.FW_Moudle))
                                unUsedTypes.Add(item);
                            break;
                        case CrmBizObjectType.Activity:
                            if (!moduleRights.Contains(SoftWareMoudle.HD_Moudle))
                                unUsedTypes.Add(item);
                            break;
                        // BBS, MyTask and any unlisted type stay visible whatever the user's
                        // rights, unlike the recent-change filter, which does hide "bbs" rows.
                        case CrmBizObjectType.BBS:
                        case CrmBizObjectType.MyTask:
                        default:
                            break;
                    }
                }
                foreach (var item in unUsedTypes)
                {
                    config.CoObjectList.Remove(item);
                }
                // The filtered list is serialised with Newtonsoft's JsonSerializer into a string
                // for client script. The same filtered config is also passed as the view model.
                StringWriter strWriter = new StringWriter();
                var json = new JsonSerializer();
                json.Serialize(strWriter, config.CoObjectList);
                this.ViewBag.CoObjectList = strWriter.ToString();
                return View(config);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 销售任务参数设置
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        [CrmHandleError()]
        [HttpPost]
        public ActionResult SalesParamSetting(SalesConfigInfo config)
        {
            try
            {
                //生成自定义的销售任务关联对象选择列表设置
                if (!String.IsNullOrEmpty(this.Request["SalesTaskCoOjectOrderSelect"]))
                {
                    // "3,1,2" becomes [3,1,2]. Split keeps empty entries, so a value such as
                    // "3,,2" makes Convert.ToInt32 throw, and that error is returned through
                    // CrmJson.
                    config.SalesTaskCoOjectOrderSelect = this.Request["SalesTaskCoOjectOrderSelect"].Split(',').Select(id => Convert.ToInt32(id)).ToArray();
                }

                //生成自定义的销售任务关联对象切换收缩按钮顺序设置
                if (!String.IsNullOrEmpty(this.Request["SalesTaskCoOjectOrder"]))
                {
                    // Parsed the same way as the select order: comma-separated integers in the
                    // order the client sent them.
                    config.SalesTaskCoOjectOrder = this.Request["SalesTaskCoOjectOrder"].Split(',').Select(id => Convert.ToInt32(id)).ToArray();
                }
                // Saving comes first so that the LoadConfig call after it reads the new settings
                // for the current user's TypeID.
                ConfigUpdater.SaveToDatabase(config);
                PersonalManager.LoadConfig(this.CurrentUserInfo.TypeID);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #region 销售任务
        /// <summary>
        /// 销售任务过程变更时间列表
        /// </summary>
        [HttpGet]
        public ActionResult SalesTaskRecentChangeList(string id)
        {
            ViewBag.ID = id;
            return View();
        }

        /// <summary>
        /// 根据销售任务关联对象的ID列表
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SalesTaskRecentChangeDataList(string id, int pageIndex, int pageSize)
        {
            try
            {
                // Paging values are passed through unchanged, since these parameters are not
                // nullable and model binding has to supply them.
                var data = new SalesTaskManager().GetSalesTaskRecentChangeList(id, pageIndex, pageSize);

                return CrmJson(data);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }



        /// <summary>
        /// 销售任务转移日志列表
        /// </summary>
        [HttpGet]
        public ActionResult SalesTaskMoveLogList(string id)
        {
            ViewBag.ID = id;
            return View();
        }

        /// <summary>
        /// 根据销售任务的ID列表
        /// </summary>
        [CrmHandleError]
        [HttpGet]
        public ActionResult SalesTaskMoveLogDataList(string id, int? pageIndex, int? pageSize)
        {
            try
            {
                // Both nullable paging arguments are passed by ref so this call can replace them
                // before the .Value reads below.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                return CrmJson(new SalesTaskManager().GetSalesTaskMoveLogList(id, pageIndex.Value, pageSize.Value));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 销售任务进展列表
        /// </summary>
        [HttpGet]
        public ActionResult SalesTaskProcessNote(string id)
        {
            try
            {
                // Tells the view whether the RC module is valid for this user, so it knows whether
                // schedule options can be offered.
                this.ViewBag.EnableSchedule = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.RC_Moudle, this.CurrentUserInfo.TypeID);
                var saleTaskInfo = new SalesTaskManager().GetSalesTaskDetail(id);
                var config = ConfigBuilder.Create<SalesConfigInfo>(true);
                // Progress notes are refused for a task in FailFinished status unless
                // IfCanDelSaleTaskAt9 is set in the sales config; the BusinessException sends its
                // message to the error page.
                if (saleTaskInfo.StatusID == (int)SalesTaskStatus.FailFinished && !config.IfCanDelSaleTaskAt9) { throw new BusinessException("跟单完成，不允许添加新的进展记录"); }
                // The loaded task detail goes to the view through ViewBag, since the view is
                // rendered without a model.
                this.ViewBag.SalesTaskInfo = saleTaskInfo;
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
