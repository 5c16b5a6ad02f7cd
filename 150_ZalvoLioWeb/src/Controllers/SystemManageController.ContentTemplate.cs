/*
 * Partial controller actions for system management, covering content templates, the
 * sales-opportunity field template page and the setup pages for online import. The template index
 * filters the content template types by the current user's module rights and passes them to the
 * view as JSON. The edit, save, list and remove actions each assign a new TemplateManager to the
 * shared tm field before calling it. The import setting actions turn a client-supplied file path
 * into a physical server path and list the workbook's sheets. Most actions catch exceptions and
 * either redirect to an error page or return the exception through CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using System.IO;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Model;

namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {

        #region 内容模版相关

        /// <summary>
        /// 内容模版分类显示
        /// </summary>
        [HttpGet]
        public ActionResult ContentTemplateIndex(ContentTemplateType? type)
        {
            try
            {
                //加载关联类型

                //1-获取所有添加的类型
                List<ListItem> lsApplyList = new List<ListItem>();
                List<ListItem> lsbind = new List<ListItem>();

                //获取权限模块
                var rights = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

                // Starts from every value of the ContentTemplateType enum as list items;
                // unavailable types are removed below.
                lsApplyList = EnumConvert.ToList(typeof(ContentTemplateType));

                // Items to drop are collected in lsbind and removed after the loop, because
                // removing inside this indexed loop would shift the indexes and skip items.
                for (int i = 0; i < lsApplyList.Count; i++)
                {
                    // A type tied to a module is dropped when the user lacks that module, so a
                    // user without the Fax right gets no Fax item. Types not named in this switch
                    // are always kept.
                    switch ((int)lsApplyList[i].Value)
                    {
                        case (int)ContentTemplateType.AppointmentSMS:
                            if (!rights.Contains(SoftWareMoudle.Appointment))
                            {
                                lsbind.Add(lsApplyList[i]);
                            }
                            break;
                        case (int)ContentTemplateType.Fax:
                            if (!rights.Contains(SoftWareMoudle.Fax))
                            {
                                lsbind.Add(lsApplyList[i]);
                            }
                            break;
                        case (int)ContentTemplateType.SendEmail:
                            if (!rights.Contains(SoftWareMoudle.SendEamil))
                            {
                                lsbind.Add(lsApplyList[i]);
                            }
                            break;
                        case (int)ContentTemplateType.TaskSMS:
                            if (!rights.Contains(SoftWareMoudle.TaskSMS))
                            {
                                lsbind.Add(lsApplyList[i]);
                            }
                            break;
                        case (int)ContentTemplateType.SMS:
                            if (!rights.Contains(SoftWareMoudle.SMS))
                            {
                                lsbind.Add(lsApplyList[i]);
                            }
                            break;
                    }
                }

                if (lsbind.Count > 0)
                {
                    foreach (ListItem item in lsbind)
                    {
                        // The items in lsbind are the same instances taken from lsApplyList, so
                        // Remove finds each of them.
                        lsApplyList.Remove(item);
                    }
                }

                ViewBag.TemplateTypeArrayString = lsApplyList.ToJsonString();

                // With no type in the query string, DefaultType is 0.
                if (type.HasValue)
                {
                    ViewBag.DefaultType = ((int)type.Value);
                }
                else
                {
                    ViewBag.DefaultType = 0;
                }
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取并初始化页面
        /// </summary>
        [HttpGet]
        public ActionResult ContentTemplateOperation(String opaction, String templateTypeName, Int32 templateType, Int32? id)
        {
            try
            {
                // Both strings pass through ReplaceSqlInjectChar before they reach ViewBag.
                opaction = StringExt.ReplaceSqlInjectChar(opaction);
                templateTypeName = StringExt.ReplaceSqlInjectChar(templateTypeName);
                ViewBag.Action = opaction;
                if (id != null)
                    ViewBag.ID = id;
                ViewBag.TemplateTypeName = templateTypeName;
                ViewBag.TemplateId = templateType;
                ContentTemplateDetail m = new ContentTemplateDetail();
                // The stored template is loaded only when the action is "edit" (compared
                // case-insensitively) and an id is given. Any other case gets a blank model with
                // empty Name and Content.
                if (opaction.ToLower() == "edit" && id.HasValue)
                {
                    tm = new TemplateManager();
                    m = tm.GetById(id.Value);
                }
                else
                {
                    m.Name = "";
                    m.Content = "";
                }
                return View(m);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// ValidateInput(false) lets HTML in the template content pass request validation. The
        /// content is run through LocalImageEncode before Save.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        [CrmHandleError]
        public ActionResult ContentTemplateOperation(int? id, ContentTemplateDetail model)
        {
            try
            {
                model.Content = ViewHelper.LocalImageEncode(model.Content);
                tm = new TemplateManager();
                tm.Save(model);
                // Success returns "OK". Any exception is returned through CrmJson instead of a
                // page.
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Has no try block and no paging. It returns every template of the type, with TotalCount
        /// equal to the list size.
        /// </summary>
        public ActionResult ContentTemplateList(ContentTemplateType type)
        {
            tm = new TemplateManager();
            List<ContentTemplateInfo> Data = tm.GetListByType(type);
            return CrmJson(new ListAndTotalCount<ContentTemplateInfo>() { List = Data, TotalCount = Data.Count });
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult ContentTemplateRemove(string ids)
        {
            try
            {
                // ids is a comma-separated list, so "3,7" becomes [3, 7]. A blank or non-numeric
                // piece, such as the empty one after a trailing comma in "3,7,", makes
                // Convert.ToInt32 throw. Because the whole list is built before RemoveById runs,
                // nothing is removed in that case and the error goes back through CrmJson.
                ids = StringExt.ReplaceSqlInjectChar(ids);
                var arr = ids.Split(',');
                List<int> sids = new List<int>();
                foreach (var item in arr)
                {
                    sids.Add(Convert.ToInt32(item));
                }
                tm = new TemplateManager();
                tm.RemoveById(sids);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        #endregion

        #region 模版配置

        /// <summary>
        /// 模版配置-首页
        /// </summary>
        [HttpGet]
        public ActionResult PriceTemplateIndex()
        {
            try
            {
                // Fixes the page to the custom fields of the sales-opportunity new/edit template.
                // EnabledKH tells the view whether the Inventory module is valid for the user's
                // type.
                ViewBag.TemplateId = (int)FieldTemplateUsedType.NewOrEditUiUsed;
                ViewBag.CoObject = CrmBizObjectType.SalesOpportunity;
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Inventory, CurrentUserInfo.TypeID);
                var filter = new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.SalesOpportunity,
                    
                    FieldType = FieldTemplateFieldType.自定义的,
                    TemplateId = (int)FieldTemplateUsedType.NewOrEditUiUsed,
                    TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                };
                // The field list is rendered with the shared ObjectTemplateSetting view rather
                // than a view named after this action.
                var model = new TemplateFieldManager().GetFieldList(filter, null, null, null);
                return View("ObjectTemplateSetting", model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 在线导入

        /// <summary>
        /// Import landing page. When no object type is given it falls back to Customer, and it
        /// exposes the configured maximum upload size to the view.
        /// </summary>
        [HttpGet]
        public ActionResult OnlineImportIndex(CrmBizObjectType? type)
        {
            try
            {
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Inventory, CurrentUserInfo.TypeID);
                if (!type.HasValue)
                {
                    type = CrmBizObjectType.Customer;
                }
                ViewBag.ImportType = type;

                ViewBag.AnnexFileSizeLimit = ConfigBuilder.Create<AnnexConfigInfo>(true).UploadFileMaxSize;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult OnlineImportProductSetting(string xlsFilePath)
        {
            try
            {
                // GetServerPath converts the client path to a server path and MapPath turns that
                // into a physical file, whose sheet names go to the view. The original xlsFilePath
                // is kept so the view can refer to the same file later.
                ViewBag.xlsList = new DataImportManager().SelectSheetList(System.Web.HttpContext.Current.Server.MapPath(GetServerPath(xlsFilePath)));
                ViewBag.xlsFilePath = xlsFilePath;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult OnlineImportEmployeeSetting(string xlsFilePath)
        {
            try
            {
                // Same sheet lookup as the product setting. Only the view differs, because it is
                // resolved by this action's name.
                ViewBag.xlsList = new DataImportManager().SelectSheetList(System.Web.HttpContext.Current.Server.MapPath(GetServerPath(xlsFilePath)));
                ViewBag.xlsFilePath = xlsFilePath;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult OnlineImportCustomerSetting(string xlsFilePath)
        {
            try
            {
                // Same sheet lookup again, rendered with the customer import setting view.
                ViewBag.xlsList = new DataImportManager().SelectSheetList(System.Web.HttpContext.Current.Server.MapPath(GetServerPath(xlsFilePath)));
                ViewBag.xlsFilePath = xlsFilePath;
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
