/*
 * Serves two mobile actions. A GET action fills the ViewBag with navigation values, record
 * permissions, mobile form fields, product lines and comments, then renders an outbound storage
 * bill. A POST action saves a new forum topic, awards points, applies attachment changes and
 * answers with JSON.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using System.Data.SqlClient;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.OA;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Comment;
using ZalvoLio.ProductModules;
namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        /// <summary>
        /// 出库单详细信息
        /// </summary>
        [HttpGet]
        public ActionResult StorageOutBillDetail(int typeid, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            try
            {
                //返回URl
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;

                // Runs before the permission block, which then reads ViewBag.IsCheckor and
                // ViewBag.IsSignPerson.
                BuildCoObjects(CrmBizObjectType.OfficeProductStorageOutBill, typeid);

                #region 根据当前登录用户来修改页面权限
                RightManager rightBll = new RightManager();
                int intRight = 0;
                string creatorTypeId = "";

                // Returns the user's right on this one bill as an integer bitmask through
                // intRight; the next line casts it to OperationRightType flags so single bits can
                // be tested.
                rightBll.GetSingleRecordRight(CrmBizObjectType.OfficeProductStorageOutBill, RightModuleOpType.Query, RightModuleViewType.OATab7, typeid.ToString(), out intRight, out creatorTypeId);
                OperationRightType opRight = (OperationRightType)intRight;
                //如果库单的检查人是当前用户，那也有审核权限
                ViewBag.isCheck = true;
                // The dynamic comparison only matches an explicit false, so a null or unset
                // IsCheckor leaves approval allowed.
                if (ViewBag.IsCheckor == false)
                {
                    // The user keeps approval only when the record right includes the Audit
                    // bit.
                    ViewBag.isCheck = ViewBag.isCheck && ((opRight & OperationRightType.Audit) == OperationRightType.Audit);
                }
                //如果库单上是当前用户，那也有签收权限
                ViewBag.isSign = true;
                // Same rule as approval: only an explicit false falls back to the SignPerson bit,
                // and a missing value leaves signing allowed.
                if (ViewBag.IsSignPerson == false)
                {
                    ViewBag.isSign = ViewBag.isSign && ((opRight & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                }
                #endregion

                #region 获取手机端的自定义表单数据
                // Asks for the field-name dictionary of mobile template 1 for this bill type,
                // passing the serial number, name and unit tags with the filter.
                ViewBag.DetailFields = (new TemplateFieldManager()).GetFieldNameDicts(new FieldTemplateFilterBase
                {
                    CobjectType = Model.CrmBizObjectType.OfficeProductStorageOutBill,
                    FieldTemplateKeyType = FieldTemplateKeyType.MobileTemplate,
                    TemplateId = 1
                }, new List<string> { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_UNIT" });
                #endregion

                #region 获取出库的明细信息

                OfficeProductStorageOutBillManager storageBLL = new OfficeProductStorageOutBillManager();
                // The product lines of the bill go to the view separately from the bill model
                // returned below.
                ViewBag.ProductList = storageBLL.GetProductList(typeid);

                #endregion

                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;

                ViewBag.CommentList = GetOACommentList(CrmBizObjectType.OfficeProductStorageOutBill, typeid.ToString());

                OfficeProductStorageOutBillManager BLL = new OfficeProductStorageOutBillManager();

                // The bill fetched by typeid is the view model; the ViewBag values above support
                // it.
                return View(BLL.GetBillInfo(typeid));
            }
            catch (Exception ex)
            {
                // Any failure in the steps above, including permission or data lookups, sends the
                // user to the error page with the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }


        [CrmHandleError]
        [HttpPost]
        public ActionResult AddNews(BbsTopicInfo content, BbsVotoInfo bbsVoto = null, String addAnnexLst = "[]", String deletedAnnexLst = "[]", String reciverlist = "", String detailFieldsStr = "", String detailValueXML = "")
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(content.Description))
                {
                    // Converts Windows line breaks to HTML breaks so they show when rendered; for
                    // example "a\r\nb" becomes "a<br />b", while a bare "\n" is left as is.
                    content.Description = content.Description.Replace("\r\n", "<br />");
                }

                content.CreatorIP = UserHelper.GetClientIP();
                Dictionary<string, object> outParams = new Dictionary<string, object>();
                string[] bbsSorts = new string[] { };
                BBsTopicManager manager = new BBsTopicManager();
                // The later steps use content.TypeID in whatever state it has after this call.
                manager.Add(content, bbsVoto, reciverlist, outParams, bbsSorts, detailValueXML);
                EmployeeIntegral(content.ColumnTypeID, content.TypeID, "", false, "");
                //附件处理
                this.UploadAnnex(addAnnexLst, content.TypeID, CrmBizObjectType.NewsAndArticle);
                // Runs after the upload; both lists are JSON array strings that default to an
                // empty array "[]".
                this.DeleteAnnex(deletedAnnexLst, CrmBizObjectType.NewsAndArticle);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                // Errors come back to the mobile client as a JSON result instead of propagating.
                return CrmJson(ex);
            }
        }
    }
}
