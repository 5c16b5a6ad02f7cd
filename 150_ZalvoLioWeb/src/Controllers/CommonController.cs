/*
 * Serves the CRM's shared pages and AJAX endpoints: following and unfollowing objects,
 * permission-group selection, several sort screens, data export, attachments, stored pictures and
 * the module leader page. Most actions wrap their work in try/catch. JSON endpoints return the
 * exception through CrmJson, and page actions send the message to RedirectToErrorPage. Export runs
 * as a chain: DataExport shows the column choices, and ExecExport writes a CSV to a temp file and
 * then redirects to a success URL that carries that file's name. DataExportFileDownload reads the
 * name back from the query string, checks it, and streams the file. The success and failure pages
 * copy the query values into ViewData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Text;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using EnumManager = ZalvoLio.PubBusiness.Dict.EnumManager;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 通用控制器
    /// </summary>
    public partial class CommonController : Controllers.CrmBaseController
    {
        #region 客户关注

        /// <summary>
        /// 添加关注对象
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult AttentionAdd(CrmBizObjectType crmObjectType, string typeId)
        {
            try
            {
                // typeId goes through ReplaceSqlInjectChar before it reaches the DAL. The follow
                // record is keyed by both the object type and this id.
                new BasicObjectManagerDAL().InsertConcern(crmObjectType, typeId.ReplaceSqlInjectChar());

                // On success this returns true, while AttentionRemove returns the string "OK", so
                // client script sees a different success payload from each action.
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                // Exceptions are passed to CrmJson, so an AJAX caller gets the failure back as
                // JSON instead of being redirected to an error page.
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 移出关注对象
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult AttentionRemove(CrmBizObjectType crmObjectType, string typeId)
        {
            try
            {
                new BasicObjectManagerDAL().DeleteConcern(crmObjectType, typeId.ReplaceSqlInjectChar());

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 权限组选择
        /// <summary>
        /// 组选择页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult UserGroupSelectIndex()
        {
            try
            {
                // The group list is serialized to a JSON string with Newtonsoft, so the view can
                // embed it directly as script data.
                var sb = new StringWriter();
                var js = new JsonSerializer();
                js.Serialize(sb, new UserGroupManager().GetGroups().List);
                // The cast to object is required because View(string) treats a string argument as
                // a view name rather than as the model.
                return View((object)sb.ToString()); 
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 字段排序
        /// <summary>
        /// 显式字段排序
        /// </summary>
        /// <param name="resourceType">资源类型</param>
        /// <param name="templateId">模板ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ColumnSort(CrmBizObjectType resourceType,int templateId)
        {
            try
            {
                // The type is stored as its int value for the view. The POST ColumnSort receives
                // ResourceType and TemplateId back from the form and rebuilds the same
                // ColumnSortManager.
                ViewBag.ResourceType = (int)resourceType;
                ViewBag.TemplateId = templateId;
                return View(new ColumnSortManager(resourceType,templateId).GetColumns());
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 显式字段排序提交
        /// </summary>
        /// <param name="ResourceType">资源类型</param>
        /// <param name="orderSetting">排序字符串</param>
        /// <param name="TemplateId">模板ID</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult ColumnSort(CrmBizObjectType ResourceType,int TemplateId, string orderSetting)
        {
            try
            {
                // orderSetting is passed on without any check here, so its format is whatever
                // ModifyOrderSetting parses. A bad string fails inside the manager and comes back
                // through CrmJson(ex).
                new ColumnSortManager(ResourceType, TemplateId).ModifyOrderSetting(orderSetting);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 树结构排序
        /// <summary>
        /// 树数据搜索
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="parentid">树形父ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TreeSort(TreeType type, string parentid, int cotempid = 1)
        {
            try
            {
                // When the request omits cotempid it defaults to 1. Both the tree type and the
                // template id go to the view, and only the direct children of parentid are loaded.
                ViewBag.treeType = type;
                ViewBag.TempletId = cotempid;
                return View(new TreeCommonManager(type).GetChildren(parentid, cotempid));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 职位排序
        /// <summary>
        /// 职位排序
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PostSort()
        {
            try
            {
                // Only the List part of the GetPosts result becomes the model.
                return View(new EmployeePostManager().GetPosts().List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 数据枚举排序
        /// <summary>
        /// 数据枚举排序
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult EnumSort(EnumType enumtype)
        {
            try
            {
                // EnumManager here is the alias declared in the usings,
                // ZalvoLio.PubBusiness.Dict.EnumManager. The enum type is kept in ViewBag so the
                // view knows which enum it is sorting.
                ViewBag.EType = enumtype;
                return View(new EnumManager(enumtype).GetList().List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 

        #region 下拉选项排序
        /// <summary>
        /// 下拉选项排序
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DynamicOptionSort()
        {
            try
            {
               
                // No data is loaded, so the catch can only see failures raised while creating the
                // view result.
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 数据导出
        /// <summary>
        /// 数据导出
        /// </summary>
        /// <param name="resourceType">模板类型</param>
        /// <param name="customerTemplate">客户显式字段模板ID</param>
        /// <param name="onlyTargetIds">要导出的ID列表（逗号分隔）</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DataExport(CrmBizObjectType resourceType, int? customerTemplate, string onlyTargetIds)
        {
            try
            {
                // The ViewBag defaults are set before the switch. IsCustomer is false unless the
                // INTERUNITEMPLOYEE branch sets it.
                DataExportManager bll = new DataExportManager();
                ViewBag.ResourecType = (int)resourceType;
                ViewBag.onlyTargetIds = onlyTargetIds;
                ViewBag.IsCustomer = false;
                switch (resourceType)
                {
                    case CrmBizObjectType.INTERUNITEMPLOYEE://单位外联人
                        ViewBag.ResourecTypeName = "客户";
                        ViewBag.IsCustomer = true;
                        if (customerTemplate.HasValue)
                        {
                            // The template returns columns for several objects, and the two
                            // filters below split them by CoObject. A column whose CoObject is
                            // neither ContactInfo nor the resource type name is dropped.
                            List<ExportColumnInfo> ecis = bll.GetCustomerColumns(customerTemplate.Value);
                            // This match ignores case, so both "contactinfo" and "ContactInfo" go
                            // to ViewBag.ContactCols, which feeds the ContactColumnName list
                            // posted to ExecExport.
                            ViewBag.ContactCols = ecis.FindAll(item => item.CoObject.ToLower() == CrmBizObjectType.ContactInfo.ToString().ToLower());
                            // Unlike the filter above, this comparison is case-sensitive. CoObject
                            // must equal "INTERUNITEMPLOYEE" exactly for the column to be offered
                            // as a main column.
                            return View(ecis.FindAll(item => item.CoObject == resourceType.ToString())); 
                        }
                        else
                        {
                            // Without a customer template no main columns can be offered, so the
                            // view gets an empty list.
                            return View(new List<ExportColumnInfo>());
                        }
                    case CrmBizObjectType.EMPLOYEE://员工
                    // EMPLOYEE and every other type not listed above share the employee column
                    // set.
                    default:
                        ViewBag.ResourecTypeName = "员工";
                        return View(bll.GetEmployeeColumns());
                }
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 执行数据导出
        /// </summary>
        /// <param name="resourceType">模板类型</param>
        /// <param name="ColumnName">客户关键字排序列（无单位外联人时提交的列）</param>
        /// <param name="ContactColumnName">单位外联人关键字排序（客户模板存在单位外联人时提交的列）</param>
        /// <param name="onlyTargetIds">要导出的ID列表（逗号分隔）</param>
        [HttpPost]
        [CrmHandleError]
        public void ExecExport(CrmBizObjectType resourceType, List<int> ColumnName, List<int> ContactColumnName, string onlyTargetIds)
        {
            try
            {
                // ColumnName is null when the form posted no column ids. The BusinessException
                // thrown here is caught below and sent to the failure page with its message.
                if (ColumnName == null)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.CrmCommonWidgets.NO_SELECT_EXPORTCOLUMN);
                }
                DataExportManagerDAL dal = new DataExportManagerDAL();
                DataTable dt = null;
                string exportFileDisplayName = string.Empty;
                switch (resourceType)
                {
                    case CrmBizObjectType.INTERUNITEMPLOYEE://单位外联人
                        exportFileDisplayName= ZalvoLio.Common.Resources.UILang.CrmCommonWidgets.INTERUNITEMPLOYEE_EXPORT_FILENAME;
                        // No contact columns means the two-argument overload is used, so only the
                        // main columns are queried.
                        if (ContactColumnName == null)
                        {
                            dt = dal.SelectInterunitExportData(onlyTargetIds, ColumnName);
                        }
                        else
                        {
                            dt = dal.SelectInterunitExportData(onlyTargetIds, ColumnName, ContactColumnName);
                        }
                        break;
                    case CrmBizObjectType.EMPLOYEE://员工
                    // Like DataExport, any type other than INTERUNITEMPLOYEE is exported as
                    // employee data.
                    default:
                        exportFileDisplayName = ZalvoLio.Common.Resources.UILang.CrmCommonWidgets.EMPLOYEE_EXPORT_FILENAME;
                        dt = dal.SelectEmployeeExportData(onlyTargetIds, ColumnName);
                        break;
                }

                // Only the short name fn travels in the success URL. The full path is rebuilt from
                // it on download, and IsRelativeTempFileName checks it at that point.
                string fn = IOHelper.GetTempFileName();
                string tempFileFullName = IOHelper.GetTempFileFullName(fn);
                // The folder is created from the file path before writing, so the StreamWriter
                // does not fail on a missing directory.
                IOHelper.CreateFolderFormFilePath(tempFileFullName);

                // The false argument overwrites rather than appends, and the CSV is encoded as
                // GB2312. Disposing the writer at the end of the using block flushes the file
                // before the redirect points the browser at it.
                using (var sw = new StreamWriter(tempFileFullName, false, Encoding.GetEncoding("GB2312")))
                {
                    FileHelper.DataTableToCSV(dt, sw);
                }
                // Response.Redirect is called without ending the response, so no abort exception
                // reaches the catch below. Keep the success redirect as the last step.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(exportFileDisplayName+".csv", fn), false);
            }
            catch (Exception ex)
            {
                // The exception message and the referring page's path and query are packed into
                // the failure URL. This overload of Redirect ends the response.
                Response.Redirect(DataExportHelper.FailedUrlWrapin(ex.Message,Request.UrlReferrer.PathAndQuery));
            }
        }

        /// <summary>
        /// 文件下载
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DataExportFileDownload()
        {
            try
            {
                // UrlDataWrapout parses the query that SuccessUrlWrapin built, giving the
                // tempFileName and displayFileName keys.
                string queryString = Request.Url.Query;
                Hashtable ht =DataExportHelper.UrlDataWrapout(queryString);

                // If the key is missing, ToString on null throws, and the catch redirects to the
                // error page.
                string requestedTempFileName = ht["tempFileName"].ToString();
                // The name comes from the query string and can be edited by the user, so it is
                // checked before it is joined to the temp directory.
                if (!IsRelativeTempFileName(requestedTempFileName))
                {
                    throw new ArgumentException("Invalid file name.");
                }
                string tempFileFullName= IOHelper.GetTempFileFullName(requestedTempFileName);
                // The file is streamed from disk, not read into memory, and is not marked for
                // deletion.
                var fdr = 
                    new FileDownResult()
                        {
                            FileFullPath = tempFileFullName,
                            FileDisplayName = ht["displayFileName"].ToString(),
                            ReadIntoMemory = false,
                            IsDeleteFile = false
                        };
                return fdr;
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 判断临时文件名是否为临时目录下的相对路径
        /// </summary>
        private static bool IsRelativeTempFileName(string name)
        {
            // Rejects empty names, names with invalid path characters, rooted paths such as
            // "\\x\y", and any colon, which covers drive forms like "C:x" that are not always seen
            // as rooted.
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(name) || name.Contains(":"))
            {
                return false;
            }
            // Both separators are split so mixed forms are caught. "a/../b" and "a\ ..\b" return
            // false, while "a/..b" passes because its segment is "..b", not "..".
            foreach (string segment in name.Split('/', '\\'))
            {
                if (segment.Trim() == "..")
                {
                    return false;
                }
            }
            // Any name that passes is a relative path, with no parent-directory steps, under the
            // temp root.
            return true;
        }

        /// <summary>
        /// 数据导出成功页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DataExportSuccess()
        {
            try
            {
                //传递url参数片段
                //传递的可能的url片段名字
                Hashtable ht = DataExportHelper.UrlDataWrapout(Request.Url.Query);

                // Every key from the query is copied into ViewData, so the view reads exactly the
                // fields that SuccessUrlWrapin put into the URL.
                foreach (string key in ht.Keys)
                {
                    ViewData[key] = ht[key];
                }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 数据导出失败页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DataExportFailed()
        {
            try
            {
                //传递url参数片段
                //传递的可能的url片段名字
                Hashtable ht = DataExportHelper.UrlDataWrapout(Request.Url.Query);

                // Same copy as on the success page. The values come from FailedUrlWrapin: the
                // error message and the referrer to go back to.
                foreach (string key in ht.Keys)
                {
                    ViewData[key] = ht[key];
                }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 额外显示字段拖动排序
        /// <summary>
        /// 额外显示字段拖动排序
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ExtColumnViewIndex(CrmBizObjectType resourceType,int templateId=1)
        {
            try
            {
                ViewBag.ResourceType = resourceType;
                ViewBag.Template = templateId;
                // Only extension fields used by the grid view are listed, for the given object
                // type and template. The template defaults to 1 when the request omits it.
                var fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                {
                    TemplateUsedType = FieldTemplateUsedType.GridView,
                    FieldType = FieldTemplateFieldType.ExtendField,
                    CobjectType = resourceType,
                    TemplateId = templateId
                });
                return View(fields);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 附件管理
        /// <summary>
        /// 附件操作界面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AnnexOperation()
        {
            // No model is passed. The view loads whatever it needs on its own.
            return View();
        }

        /// <summary>
        /// 附件单个下载
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isDirectOpen"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AnnexDownload(int id, bool isDirectOpen = false)
        {
            try
            {
                // If GetDetails yields null, the property reads below throw, and the catch sends
                // the user to the error page.
                AnnexInfo ann = new AnnexManager().GetDetails(id);
                var fdr =
                    new FileDownResult()
                        {
                            FileDisplayName = ann.FileName,
                            FileFullPath = Server.MapPath("~" + ann.FilePath),
                            ContentType = ContentType.GetType(ann.ExtName),
                            IsDirectOpen = isDirectOpen,
                            IsDeleteFile=false
                        };
                return fdr;
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
        #region 删除附件
        /// <summary>
        /// 删除附件
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult AnnexRemove(string ids, CrmBizObjectType? biztype = null)
        {
            try
            {
                // The comma-style ids string and the optional business type are passed unchanged
                // to DeleteAnnex. Any failure goes back to the client through CrmJson(ex).
                DeleteAnnex(ids, biztype);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 获取图片
        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="biztype"></param>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [HttpGet]
        public FileResult PictureView(CrmBizObjectType biztype, string typeid)
        {
            // This action has no try/catch, so a DAL exception escapes to the framework instead of
            // reaching an error page.
            DataRow dr = new AnnexManagerDAL().SelectCRM84Picture(biztype, typeid);
            // The response is cleared before the checks, so the null returns below also send an
            // empty body.
            Response.Clear();
            if (dr == null)
            {
                return null;
            }
            // A null result is returned when the row is missing or when either the content or the
            // content type column is DBNull.
            if (dr["Content"] == DBNull.Value || dr["ContentType"]==DBNull.Value)
            {
                return null;
            }

            // The as cast yields null if the column holds something other than a byte array.
            byte[] content = dr["Content"] as byte[];
            string contentType = dr["ContentType"].ToString();

            // The content type is set here as a header and is also passed to File.
            Response.AddHeader("Content-Type", contentType);

            return File(content, contentType);
        }
        #endregion

        #region ================模块领导导航页================

        /// <summary>
        /// 模块领导导航页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InspectOperation(CrmBizObjectType objecttype, string objecttypeid)
        {
            try
            {
                // When no inspect record exists, a blank InspectInfo is built and given the
                // requested type and id, so the view always knows which object it belongs to.
                var inspectmodel = new InspectManager().GetInspectInfo(objecttype, objecttypeid);
                if (inspectmodel == null)
                {
                    inspectmodel = new InspectInfo();
                    inspectmodel.TaskType = objecttype;
                    inspectmodel.TaskTypeID = objecttypeid;
                }
                return View(inspectmodel);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        #endregion
    }
}
