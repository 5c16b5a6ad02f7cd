/*
 * Serves the admin pages and JSON endpoints for custom forms: listing forms, creating or updating
 * a form with its master and detail fields, designing and saving its HTML templates, previewing
 * them, deleting forms and showing where a form is used. Each action creates its own FormManage
 * and hands the storage work to it, so the controller only turns request data into models and
 * results into view data. Page actions put results in ViewBag and send failures to the error page.
 * Ajax actions wrap both results and exceptions in CrmJson. All template HTML comes through
 * GetHtml, where isDesign picks designer markup or display markup.
 */
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Holds no fields of its own; CurrentUserInfo, CrmJson, RedirectToErrorPage and
    /// SetDefaultPageIndex_Size come from its base classes, and each request builds fresh
    /// FormManage instances.
    /// </summary>
    public class FormManageController : CrmBaseController
    {
        [HttpGet]
        public ActionResult Index(FormFieldType? fieldtype)
        {
            // The nullable field type is passed through unchanged, so the view receives null when
            // the query has no fieldtype value.
            ViewBag.fieldType = fieldtype;
            return View();
        }

        [CrmHandleError]
        [HttpGet]
        public ActionResult GetFormList(int? pageIndex, int? pageSize, FormType? formType, FormFieldType? filedType, string FormName)
        {
            // The pageIndex.Value and pageSize.Value reads below depend on this call having filled
            // in both paging values.
            SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
            try
            {
                ListAndTotalCount<FormInfo> formInfos = new FormManage().GetFormList(formType, filedType, FormName, pageIndex.Value, pageSize.Value);
                // Only forms whose CoObject is Business can be removed below; every other form
                // stays in the page whatever the user's module rights are.
                List<FormInfo> BusinessFroms = formInfos.List.Where(p => p.CoObject == FormType.Business).ToList();
                if (BusinessFroms.Count > 0)
                {
                    // The rights set is fetched once, and only when the page holds at least one
                    // business form, so pages without one skip this lookup.
                    HashSet<SoftWareMoudle> s = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                    // The loop walks the BusinessFroms copy made by ToList, so removing items from
                    // formInfos.List inside it doesn't break the enumeration. Example: a page with
                    // a Client form and a Chance form, for a user whose type has KH_Moudle but not
                    // Chance, returns only the Client form.
                    foreach (var item in BusinessFroms)
                    {
                        // Business forms with any field type other than these three cases are kept
                        // without a rights check.
                        switch (item.FieldType)
                        {
                            case FormFieldType.Client:
                                if (!s.Contains(SoftWareMoudle.KH_Moudle))
                                {
                                    formInfos.List.Remove(item);
                                }
                                break;
                            case FormFieldType.Chance:
                                if (!s.Contains(SoftWareMoudle.Chance))
                                {
                                    formInfos.List.Remove(item);
                                }
                                break;
                            case FormFieldType.ContractField:
                                if (!s.Contains(SoftWareMoudle.Contract))
                                {
                                    formInfos.List.Remove(item);
                                }
                                break;
                        }
                    }
                }
                return CrmJson(formInfos);
            }
            catch (Exception ex)
            {                
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 操作表单 
        /// </summary>
        /// <param name="FormID">null新增|表单ID更新</param>        
        /// <param name="IsForWF">是否来自工作流</param>
        [HttpGet]
        public ActionResult FormOperation(int? FormID, int IsForWF = 0)
        {
            // IsForWF is stored as given and defaults to 0 when the query omits it.
            ViewBag.IsForWorkFlow = IsForWF;           
            // A missing FormID becomes 0, so the single check below decides between editing an
            // existing form and building a blank one.
            if (FormID == null)
            {
                FormID = 0;
            }          
            try
            {
                // Stored as a bool for the view, computed for the IM module against the current
                // user's type ID.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.IM, CurrentUserInfo.TypeID);
                FormManage dal = new FormManage();
                if (FormID.Value != 0)
                {
                    // The second argument selects master fields (0) or detail fields (1), matching
                    // the isDetail values that FormSave writes.
                    ViewBag.MasterFields = dal.GetFormFields(FormID.Value, 0);
                    ViewBag.DetailFields = dal.GetFormFields(FormID.Value, 1);
                    return View(dal.GetForm(FormID.Value));
                }
                else
                {
                    // Empty lists instead of null let the view iterate both collections the same
                    // way for a new form as for an existing one.
                    ViewBag.MasterFields = new List<FormField>();  
                    ViewBag.DetailFields = new List<FormField>(); 
                    return View(new FormInfo());
                }              
            }
            catch (Exception ex)
            {                
                // Page actions report failures by redirecting with the exception message rather
                // than returning JSON.
                return RedirectToErrorPage(ex.Message);
            }
        }
        
        /// <summary>
        /// Shared by the preview, chooser and designer actions. Flag passes the template kind
        /// through unchanged, and isDesign true asks FormManage for designer markup while false
        /// asks for display markup.
        /// </summary>
        [NonAction]
        private string GetHtml(int FormID,int Flag,bool isDesign)
        {
          return new FormManage().GetFormTemplate(FormID,Flag,isDesign);           
        }
        /// <summary>
        ///获取被选择模板字段
        /// </summary>
        /// <param name="FormID">表单ID</param>
        /// <param name="Flag">模板类型</param>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetFormShowTemplate(int FormID,int Flag)
        {
            try
            {
                // A ContentResult sends the template HTML to the client as-is rather than
                // JSON-encoded; only failures go through CrmJson.
                ContentResult all = new ContentResult();
                //加载表单数据宏替换
                all.Content = GetHtml(FormID, Flag,false);
                // An empty template is replaced by a red notice, so the caller gets visible markup
                // instead of a blank area.
                if (all.Content.Length == 0)
                {
                   all.Content = "<font color=red style='font-weight:bold'>模板为空，请设置模板</font>";
                }
                return all;
            }
            catch (Exception ex)
            {                
                return CrmJson(ex);
            }
        }
        
        /// <summary>
        ///表单模板操作Init
        /// </summary>
        /// <param name="FieldType">表单字段类型</param>
        /// <param name="FormID">表单ID</param>
        /// <param name="Flag">用于判断详情和查询操作Flag=1(详情模板);Flag=2(查询模板);Flag=3(浏览器简易查询)</param>
        [HttpGet]
        public ActionResult FormTemplateOperation(int FormID,int Flag, FormFieldType FieldType)
        {
            try
            {
                FormTemplateDesignModel model = new FormTemplateDesignModel();
                model.FormFieldsList = new List<FormField>();
                FormManage dal = new FormManage();
                //获取设计器需要显示的表单
                System.Data.DataTable dt = dal.FormTemplateDesignFieldInfo(FormID);
                foreach (System.Data.DataRow r in dt.Rows)
                {
                    model.FormFieldsList.Add(new FormField(r));
                }  
                // Design markup is loaded so that the designer edits the same HTML that
                // SaveFormTemplateHtml later stores as DesignHtml.
                model.DesignHtml = GetHtml(FormID, Flag, true);
                // The whole model is serialised to JSON for the page script, while FormID, Flag
                // and FieldType are set separately so the page can post them back when saving.
                ViewBag.TemplateInfo = model.ToJsonString();
                ViewBag.FormID = FormID;
                ViewBag.Flag = Flag;
                ViewBag.FieldType = FieldType;
                return View();
            }
            catch (Exception ex)
            {                
                return RedirectToErrorPage(ex.Message);
            }
        }
      
        /// <summary>
        /// 表单模板保存
        /// </summary>
        /// <param name="FormID">表单ID</param>
        /// <param name="Flag">操作Flag=1(详情模板);Flag=2(查询模板);Flag=3(浏览器简易查询)</param>
        ///<param name="DesignHtml">设计器Html</param>
        ///<param name="showHtml">显示模板Html</param>
        [HttpPost]
        [CrmHandleError]
        [ValidateInput(false)]
        public ActionResult SaveFormTemplateHtml(int FormID, int Flag, string DesignHtml, string showHtml)
        {
            try
            {
                // ValidateInput(false) turns off ASP.NET request validation for this action so
                // both HTML strings can be posted. The designer and display markup are saved
                // together for the given form and Flag.
                return CrmJson(new FormManage().SaveFormTemplateHtml(FormID,Flag, DesignHtml, showHtml)); 
            }
            catch (Exception ex)
            {               
                return CrmJson(ex);
            }
          
        }

        /// <summary>
        /// 保存表单
        /// </summary>
        /// <param name="masterFieldIds">主字段列表(ID以逗号分隔，ID用于排序)</param>
        /// <param name="subFieldIds">子表字段列表(ID以逗号分隔，ID用于排序)</param>
        [CrmHandleError]
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult FormSave(FormInfo model, string masterFieldIds, string subFieldIds)
        {            
            try
            {
                // The client sends Explain URL-encoded, so it is decoded before saving; a null,
                // empty or whitespace Explain is left as it is.
                if (!string.IsNullOrWhiteSpace(model.Explain))
                {
                    model.Explain = base.Server.UrlDecode(model.Explain);
                }

                List<FormField> masterFields = new List<FormField>();
                List<FormField> detailFields = new List<FormField>();

                #region 主字段
                if (!string.IsNullOrWhiteSpace(masterFieldIds))
                {
                    // Split drops empty entries, so "3,,7," yields ids 3 and 7. Fields are added
                    // in the listed order, and this order is what the ids are sent for.
                    string[] temp = masterFieldIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);                    
                    foreach (string item in temp)
                    {
                        // Each field's values are read from form keys built by appending its id,
                        // e.g. for id 7: ShowType7, DbName7, DefaultValue7, DisplayName7,
                        // FieldId7, OldShowType7 and OldDbName7. Convert.ToInt32 turns a missing
                        // key into 0, and a non-numeric value throws and comes back through
                        // CrmJson(ex).
                        FormFieldShowType ShowType = (FormFieldShowType)Convert.ToInt32(Request.Form["ShowType" + item]);
                        // ID is always 0 here; the Old values carry the stored field's ID, show
                        // type and name so the save can relate each posted field to the existing
                        // one. The five choice-style show types get the SelectOne click function,
                        // and every other type gets none.
                        masterFields.Add(new FormField()
                        {
                            ID = 0,
                            FormID = model.ID,
                            FieldName = Request.Form["DbName" + item],
                            ShowType = ShowType,
                            DefaultValueArray = Request.Form["DefaultValue" + item],
                            isDetail = 0,
                            DisplayName = Request.Form["DisplayName" + item],
                            Digital = -1,
                            StyleClass = string.Empty,
                            GetValueFlag = 0,
                            ClickFunction = (ShowType == FormFieldShowType.PopupTextBox ||
                               ShowType == FormFieldShowType.DropDownList ||
                               ShowType == FormFieldShowType.IconDropdownList ||
                               ShowType == FormFieldShowType.Radio ||
                               ShowType == FormFieldShowType.Checkbox) ? "SelectOne" : string.Empty,    // 目前只支持一选项
                            ValueChangeFunction = string.Empty,   // 预留
                            FieldType = model.FieldType,   // 表单字段类型
                            OldID = Convert.ToInt32(Request.Form["FieldId" + item]),
                            OldShowType = (FormFieldShowType)Convert.ToInt32(Request.Form["OldShowType" + item]),
                            OldFieldName = Request.Form["OldDbName" + item],
                            IsShow = true,  // 默认显示
                            IsShowInAdd = true, //新增默认显示 
                            IsSecrecy = false,   // 默认非保密
                            IsAllowNull = true //字段是否允许为空
                        });
                
                    }
                }
                #endregion

                #region 子表字段
                if (!string.IsNullOrWhiteSpace(subFieldIds))
                {

                    string[] temp = subFieldIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in temp)
                    {
                        // Detail fields use the same scheme with a Detail prefix on every key,
                        // e.g. DetailShowType7 and DetailFieldId7, and are marked with isDetail 1.
                        FormFieldShowType ShowType = (FormFieldShowType)Convert.ToInt32(Request.Form["DetailShowType" + item]);
                        detailFields.Add(new FormField()
                        {
                            ID = 0,
                            FormID = model.ID,
                            FieldName = Request.Form["DetailDbName" + item],
                            ShowType = ShowType,
                            DefaultValueArray = Request.Form["DetailDefaultValue" + item],
                            isDetail = 1,   // 详细字段
                            DisplayName = Request.Form["DetailDisplayName" + item],
                            Digital = -1,
                            StyleClass = string.Empty,
                            GetValueFlag = 0,
                            ClickFunction = (ShowType == FormFieldShowType.PopupTextBox ||
                               ShowType == FormFieldShowType.DropDownList ||
                               ShowType == FormFieldShowType.IconDropdownList ||
                               ShowType == FormFieldShowType.Radio ||
                               ShowType == FormFieldShowType.Checkbox) ? "SelectOne" : string.Empty,     // 目前只支持一选项
                            ValueChangeFunction = string.Empty,   // 预留
                            FieldType = model.FieldType,   // 表单字段类型
                            OldID= Convert.ToInt32( Request.Form["DetailFieldId" + item]), // 旧的子表字段主键                           
                            OldShowType = (FormFieldShowType)Convert.ToInt32(Request.Form["DetailOldShowType" + item]),  // 旧的字段类型
                            OldFieldName = Request.Form["DetailOldDbName" + item], // 旧的子表字段名
                            IsShow = true,  // 默认显示
                            IsShowInAdd = true, //新增默认显示 
                            IsSecrecy = false,   // 默认非保密
                            IsAllowNull = true //字段是否允许为空
                        });

                    }
                }

                #endregion

                // Both lists are empty when no ids are posted. SaveForm receives the form and its
                // fields in one call, and its result is returned as JSON.
                return CrmJson(new FormManage().SaveForm(model, masterFields, detailFields));
            }
            catch (Exception ex)
            {                
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 浏览模板页面
        /// </summary>
        /// <param name="FormID">表单ID</param>
        /// <param name="Flag">模板类型（详情模板、浏览器简易模板、高级查询模板）</param>
        [HttpGet]
        public ActionResult ShowTemplate(int? FormID, int? Flag)
        {
            try
            {
                // A template is loaded only when both values are present; otherwise the view gets
                // null HTML and Flag 0.
                if (FormID != null && Flag != null)
                {
                    string html = GetHtml(FormID.Value, Flag.Value, false);
                    if (html.Length == 0)
                    {
                        html = "<font color=red style='font-weight:bold'>模板为空，请设置模板</font>";
                    }
                    ViewBag.TemplateHtml = html;
                    ViewBag.FormID = FormID;
                    // Loads the form only to read its FieldType for the view.
                    ViewBag.FieldType = new FormManage().GetForm(FormID.Value).FieldType;
                    ViewBag.Flag = Flag;
                }
                else
                {
                    ViewBag.TemplateHtml = null;
                    ViewBag.Flag = 0;
                }
                // The annex configuration is set on both paths, so the view has it even when no
                // template was loaded.
                ViewBag.AnnexConfig = (ConfigBuilder.Create<AnnexConfigInfo>(true));
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 根据自定范围显示字段
        /// </summary>
        /// <param name="FormID">表单ID</param>
        /// <param name="FieldRange">字段范围</param>
        /// <param name="AllowAll">是否允许全选</param>
        [HttpGet]
        public ActionResult ShowFormForChooseFieldByRange(int? FormID,string FieldRange, int AllowAll)
        {
            try
            {
                ViewBag.FieldRange = FieldRange;
                ViewBag.AllowAll = AllowAll;
                if (FormID != null)
                {
                    // Flag 0 with designer markup is requested here, unlike ShowTemplate, which
                    // loads display markup; FieldRange and AllowAll reach the view exactly as
                    // received.
                    string html = GetHtml(FormID.Value, 0, true);
                    if (html.Length == 0)
                    {
                        html = "<font color=red style='font-weight:bold'>模板为空，请设置模板</font>";
                    }
                    ViewBag.TemplateHtml = html;                    
                }
                else
                {
                    ViewBag.TemplateHtml = null;                    
                }    
                return View();
            }
            catch (Exception ex)
            {                
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 删除表单信息
        /// </summary>
        /// <param name="FormID">表单ID</param>
        [HttpPost]
        [CrmHandleError]
        [ValidateInput(false)]
        public ActionResult FormDel(int FormID)
        {
            try
            {
                // The value returned by RemoveForm is sent back as JSON, and an exception is
                // returned as a JSON error in the same way.
                return CrmJson(new FormManage().RemoveForm(FormID));
            }
            catch (Exception ex)
            {                
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 表单使用信息
        /// </summary>
        /// <param name="formid">表单ID</param>
        [HttpGet]
        public ActionResult FormUseInfo(int formid)
        {
            try
            {
                System.Data.DataTable dt = new FormManage().GetFormUseInfo(formid);
                if (dt != null)
                {
                    // The cast to object selects the View(object model) overload; passing the
                    // string directly would make MVC treat the JSON as a view name. When
                    // GetFormUseInfo returns null, the view renders with no model.
                    return View((object)dt.ToJsonString());
                }

                return View();

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Returns one form's master fields (0) and detail fields (1) together in a single JSON
        /// object with FormFields and DetailFormFields properties.
        /// </summary>
        [HttpPost]
        public CrmJsonResult GetFormFields(int formid)
        {
            try
            {
                FormManage m = new FormManage();
                return CrmJson(new { FormFields = m.GetFormFields(formid, 0), DetailFormFields = m.GetFormFields(formid, 1) });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
