/*
 * Two actions prepare a stored form template for display: an editable version and a read-only or
 * print version. Each copies its query parameters into ViewBag, resolves the form with GetFormInfo
 * from the field type, form id and template id, and asks FormManage for the template HTML only
 * when a form is found. Any exception becomes a redirect to the error page carrying the exception
 * message.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using System.IO;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 公用Controller
    /// </summary>
    public partial class CommonController : CrmBaseController
    {
        #region ActionResult FormModeObjectOperation Action
        /// <summary>
        /// 公用的表单编辑视图加载
        /// </summary>
        [HttpGet]
        public ActionResult FormModeObjectOperation(string objecttypeid, FormFieldType fieldtype, FormDataType? datatype = null, int cotemplateid = 1, int? formid = null, CrmBizObjectType? coobjecttype = null, string coobjecttypeid = "", Boolean isCoForm = false, int valueid = 0, string styleid="")
        {
            try
            {
                ViewBag.ObjectTypeid = objecttypeid;
                ViewBag.StyleId = styleid;
                ViewBag.FieldType = fieldtype;
                ViewBag.Datatype = datatype;
                ViewBag.CoTemplateId = cotemplateid;
                ViewBag.CoobjectType = coobjecttype;
                ViewBag.IsCoForm = isCoForm;
                ViewBag.ValueId = valueid;
                ViewBag.CoObjectTypeid = coobjecttypeid;
                ViewBag.AnnexConfig = ConfigBuilder.Create<AnnexConfigInfo>(true);

                // A null datatype compares unequal to Flow, so IsWorkFlow is false when datatype
                // is omitted.
                ViewBag.IsWorkFlow = (datatype == FormDataType.Flow);


                // Starts empty so the view gets an empty string rather than null when GetFormInfo
                // finds no form.
                string formhtml = string.Empty;
                FormInfo fm = GetFormInfo(fieldtype, formid, cotemplateid);
                FormManage bll = new FormManage();
                if (fm != null)
                {
                    ViewBag.FormName = fm.Name;
                    ViewBag.Formid = fm.ID;
                    // The edit view always requests mode 0 with true as the third argument; the
                    // detail action passes false there instead.
                    formhtml = bll.GetFormTemplate(fm.ID, 0, true);
                }

                ViewBag.HTML = formhtml;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
        #region ActionResult FormModeObjectDetail Action

        /// <summary>
        /// 公用的表单只读
        /// </summary>
        public ActionResult FormModeObjectDetail(string objecttypeid, FormFieldType fieldtype, FormDataType? datatype = null, int? cotemplateid = null, int? formid = null, Boolean isCoForm = false, int valueid = 0, Boolean isprint = false)
        {
            // The print-right check runs inside the try, so a failure there also leads to the
            // error page.
            try
            {
                //判断是否拥有打印权限
                ViewBag.CanPrint = new RightManager().HasOperationRight(RightModuleSpecialType.BIZOBJ_PRINT);

                ViewBag.ObjectTypeid = objecttypeid;
                ViewBag.FieldType = fieldtype;
                ViewBag.Datatype = datatype;
                ViewBag.CoTemplateId = cotemplateid;
                ViewBag.IsCoForm = isCoForm;
                ViewBag.ValueId = valueid;

                FormManage bll = new FormManage();
                // Here cotemplateid defaults to null, whereas the edit action defaults it to 1.
                FormInfo fm = GetFormInfo(fieldtype, formid, cotemplateid);
                string formhtml = string.Empty;
                if (fm != null)
                {
                    ViewBag.Formid = fm.ID;
                    // For example, isprint=true calls GetFormTemplate(fm.ID, 1, false), and
                    // isprint=false uses 0.
                    formhtml = bll.GetFormTemplate(fm.ID, isprint ? 1 : 0, false);
                }

                // The cast makes MVC use the HTML string as the view model instead of treating it
                // as a view name.
                return View((object)formhtml);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

    }
}
