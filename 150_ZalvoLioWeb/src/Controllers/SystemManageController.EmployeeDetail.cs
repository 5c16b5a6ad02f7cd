/*
 * Serves three employee pages in system management: the detail view, the print view and the
 * list-column template settings. Each action gathers data through manager classes, fills ViewBag
 * entries for the view and returns the view. The two employee actions take a typeId, pass it
 * through ReplaceSqlInjectChar and load that employee's photo annexes and record. The detail
 * action also works out per-record permission flags. The print action splits the custom detail
 * fields into groups. Any exception in any action redirects to the error page with the exception
 * message.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Data;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Const;
using DoddleReport;
using System.Web.Routing;
using ZalvoLio.DAL;
using ZalvoLio.OA;
using ZalvoLio.Common.Resources;
using System.Data.SqlClient;
namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {
        #region 员工

        [HttpGet]
        public ActionResult GetEmployeeDetail(string typeId)
        {
            try
            {
                // True when the workflow module is valid for the current user's TypeID.
                ViewBag.WorkFlowEnabled = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.WorkFlow, CurrentUserInfo.TypeID);
                var bll = new RightManager();
                var rightValue = 0;
                var message = "";
                // The rights check reports its result through the out parameter rightValue as a
                // bit mask; the out message is not read afterwards.
                bll.GetSingleRecordRight(CrmBizObjectType.Employee, RightModuleOpType.Select, RightModuleViewType.EmployeeDetail,  typeId, out rightValue, out message);
                var employeeRight = (OperationRightType)rightValue;
                // Edit holds whenever the mask contains every EditAll bit; the second clause adds
                // no further case.
                ViewBag.Edit = (employeeRight & OperationRightType.EditAll) == OperationRightType.EditAll || ((employeeRight & OperationRightType.EditAll) == OperationRightType.EditAll && typeId == CurrentUserInfo.TypeID);
                // Inactive and Delete are false whenever typeId equals the current user's TypeID,
                // whatever the mask holds.
                ViewBag.Inactive = (employeeRight & OperationRightType.EditAll) == OperationRightType.EditAll && typeId != CurrentUserInfo.TypeID;
                ViewBag.Delete = (employeeRight & OperationRightType.DelAll) == OperationRightType.DelAll && typeId != CurrentUserInfo.TypeID;
                // Export and Print each test a single flag: a mask with the Export bit but no
                // Print bit gives Export true and Print false.
                ViewBag.Export = (employeeRight & OperationRightType.Export) == OperationRightType.Export;
                ViewBag.Print = (employeeRight & OperationRightType.Print) == OperationRightType.Print;
                // The rights check above uses typeId as received; only the annex, employee,
                // concern and favorite lookups below use the result of ReplaceSqlInjectChar.
                typeId = typeId.ReplaceSqlInjectChar();
                ViewBag.EmployeePhoto = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.EmployeePhoto, CobjectTypeID = typeId });
                EmployeeManager employeemanager = new EmployeeManager();
                EmployeeInfo employeeInfo = employeemanager.GetEmployeeInfoByTypeId(typeId);
                // Loads the detail-screen column settings into ViewBag for the view.
                SetColumnsViewBag(FieldTemplateUsedType.DetailsUiUsed);
                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Employee, typeId);
                ViewBag.IsFavorite = new FavoriteManager().CheckFavoriteExists(FavoriteType.Employee, typeId);
                return View(employeeInfo);
            }
            catch (Exception ex)
            {
                // Failures from the rights check, the lookups or the view data all end here, so
                // the user sees the message on the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 打印员工
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PrintEmployee(string typeId)
        {
            try
            {
                typeId = typeId.ReplaceSqlInjectChar();
                ViewBag.EmployeePhoto = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.EmployeePhoto, CobjectTypeID = typeId });
                EmployeeManager employeemanager = new EmployeeManager();
                EmployeeInfo employeeInfo = employeemanager.GetEmployeeInfoByTypeId(typeId);                

                TemplateFieldManager bll = new TemplateFieldManager();
                FieldTemplateListQueryFilter ft = new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Employee,   
                    FieldType = FieldTemplateFieldType.自定义的,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
                };
                // Asks template 1 for the custom detail-screen fields, passing the creation and
                // modification date tags as a second list.
                var defineList = bll.GetFieldList(ft,new List<string>() { "TAG_EMPLOYEE_CREATEDATE", "TAG_EMPLOYEE_MODIFYDATE" });

                // Find yields null when no field carries the description tag, so the view must
                // allow an empty DescriptionColunm.
                ViewBag.DescriptionColunm = defineList.Find(item => item.TagObjectName == "TAG_EMPLOYEE_DESCRIPTION");
                ViewBag.ExtColumns = defineList.FindAll(item => item.TagObjectName.Contains("扩展资料"));
                // A field whose CoTableField contains any of the five experience names goes into
                // this list. A field that also matches the extension test appears in both lists.
                ViewBag.ExperienceColumns = defineList.FindAll(item => item.CoTableField.Contains("InRecordExperience") || item.CoTableField.Contains("FimalExperience") || item.CoTableField.Contains("TranExperience") || item.CoTableField.Contains("EduExperience") || item.CoTableField.Contains("WorkExperience"));
                // Uses the same tests as the three lookups above, so BaseColumns keeps only the
                // fields that none of them claimed.
                defineList.RemoveAll(item => item.TagObjectName == "TAG_EMPLOYEE_DESCRIPTION" || item.TagObjectName.Contains("扩展资料") || item.CoTableField.Contains("InRecordExperience") || item.CoTableField.Contains("FimalExperience") || item.CoTableField.Contains("TranExperience") || item.CoTableField.Contains("EduExperience") || item.CoTableField.Contains("WorkExperience"));
                ViewBag.BaseColumns = defineList;

                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Employee, typeId);
                return View(employeeInfo);
            }
            catch (Exception ex)
            {

                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion
       
 
       /// <summary>
        /// 系统设置--员工列表模块欄位设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult EmployeeTemplateIndex()
        {
            try
            {
                // Matches the TemplateId in the filter below, so the view and the field query
                // refer to the same template.
                ViewBag.TemplateId = 1;
                ViewBag.CoObject = CrmBizObjectType.Employee;
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CustomerAnalysis, CurrentUserInfo.TypeID);
                var temname = "ObjectTemplateSetting";
                TemplateFieldManager ccf = new TemplateFieldManager();
                FieldTemplateListQueryFilter ft = new FieldTemplateListQueryFilter()
                                                      {
                                                          CobjectType = CrmBizObjectType.Employee,
                                                          FieldType = FieldTemplateFieldType.自定义的,
                                                          TemplateId = 1,
                                                          TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                                                      };
                // Renders the shared ObjectTemplateSetting view with the list-screen fields. Three
                // tag names are passed as the second argument, in the same way as in the print
                // action.
                return View(temname,ccf.GetFieldList(ft, new List<string>() { "阴历", "归属部门","申请入职日期" }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }
    }




}
