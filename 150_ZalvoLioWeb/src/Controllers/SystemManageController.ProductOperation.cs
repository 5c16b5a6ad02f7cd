/*
 * Serves the product screens: a detail view, a print view, an edit form, the save action and bulk
 * removal. Each action gets its data from manager classes and passes it to the view through
 * ViewBag, or calls a manager and answers with CrmJson. Rights, templates and favorites use
 * CrmBizObjectType.Commodity, but photos are stored and read as annexes under
 * CrmBizObjectType.Product. The edit form and the save action both treat an empty TypeId as a new
 * product. GET actions send exceptions to the error page, while POST actions return the exception
 * through CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using System.Web;
using System.Web.UI;

namespace ZalvoLio.Web.Controllers
{ 
    ///<summary>
    ///  系统管理
    ///</summary>
    public partial class SystemManageController : CrmBaseController
    {
        #region 产品管理

        /// <summary>
        /// 产品详情
        /// </summary>
        /// <param name="TypeId">产品Id</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetProductDetailUI(string TypeId)
        {
            try
            {
                RightManager rightManager = new RightManager();
                int opValue = 0;
                string strRightObjects = "";
                // Returns the permission bits in opValue and, in strRightObjects, the value that
                // the "self" rights below compare with the current user's TypeID.
                rightManager.GetSingleRecordRight(CrmBizObjectType.Commodity, RightModuleOpType.View, RightModuleViewType.Commodity, TypeId, out opValue, out strRightObjects);
                OperationRightType rightValue = (OperationRightType)opValue;
                // && binds tighter than ||, so this reads EditAll || (EditSelf && owner match).
                // For example, flags holding only EditSelf with strRightObjects not equal to
                // CurrentUserInfo.TypeID give false.
                this.ViewBag.Edit = (OperationRightType.EditAll & rightValue) == OperationRightType.EditAll || (OperationRightType.EditSelf & rightValue) == OperationRightType.EditSelf && strRightObjects == CurrentUserInfo.TypeID;
                this.ViewBag.Delete = (OperationRightType.DelAll & rightValue) == OperationRightType.DelAll || (OperationRightType.DelSelf & rightValue) == OperationRightType.DelSelf && strRightObjects == CurrentUserInfo.TypeID;
                // Export and Print depend only on their bits and have no owner condition.
                this.ViewBag.Export = (OperationRightType.Export & rightValue) == OperationRightType.Export;
                this.ViewBag.Print = (OperationRightType.Print & rightValue) == OperationRightType.Print;
                this.ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Commodity, TypeId);
                // Custom fields of template 1 as configured for the details UI. The view builds
                // the product's extra fields from these.
                this.ViewBag.ProdcutField = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Commodity,
                    TemplateId = 1,
                    FieldType = FieldTemplateFieldType.自定义的,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
                });
                this.ViewBag.ProductInfo = new ProductManager().GetProductInfo(TypeId);
                this.ViewBag.IsFavorite = new FavoriteManager().CheckFavoriteExists(FavoriteType.Commodity, TypeId);
                // Queried under Product rather than Commodity, the same type the save action
                // stamps on new annexes. Both places must change together.
                this.ViewBag.ProductPhoto = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Product, CobjectTypeID = TypeId });
                //进销存
                SystemConfigInfo SysConfig = ConfigBuilder.Create<SystemConfigInfo>();
                // Both conditions must hold: the user has the Jxc bit and the system config sets
                // GraspProductType to Jxc or JxcErp.
                this.ViewBag.Jxc = ((OperationRightType.Jxc & rightValue) == OperationRightType.Jxc && (SysConfig.GraspProductType == GraspProductType.Jxc || SysConfig.GraspProductType == GraspProductType.JxcErp));
                return View("ProductDetailUI");
            }
            catch (Exception ex)
            {
                // Only the message text reaches the error page.
                return RedirectToErrorPage(ex.Message); ;
            }
        }

        /// <summary>
        /// 打印产品详情
        /// </summary>
        /// <param name="TypeId">产品ID</param>
        [HttpGet]
        public ActionResult PrintProduct(string TypeId)
        {
            try
            {
                // Gathers much the same data as the detail view, but reads the favorite flag from
                // BasicObjectManagerDAL into FavoriteIsExists and computes no rights flags.
                this.ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Commodity, TypeId);
                this.ViewBag.ProdcutField = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Commodity, TemplateId = 1, FieldType = FieldTemplateFieldType.自定义的, TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed });
                this.ViewBag.ProductInfo = new ProductManager().GetProductInfo(TypeId);
                this.ViewBag.FavoriteIsExists = new BasicObjectManagerDAL().SelectFavoriteIsExists(FavoriteType.Commodity, TypeId);
                this.ViewBag.ProductPhoto = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Product, CobjectTypeID = TypeId });
                // With no name given, MVC uses the view named after the action, PrintProduct.
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message); ;
            }
        }

        /// <summary>
        /// 产品操作面板
        /// </summary>
        /// <param name="typeId">类型Id</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ProductOperation(string typeId)
        {
            try
            {
                // Gets the configurable custom fields of template 1, with the two listed field
                // tags passed as a second argument.
                var fieldValues = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Commodity, FieldType = FieldTemplateFieldType.自定义的, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.Configurable }, new List<string> { "TAG_COMMODITY_CREATEDATE", "TAG_COMMODITY_MODIFYDATE" });
                this.ViewBag.BaseColumns = fieldValues;

                this.ViewBag.AnnexConfig = ConfigBuilder.Create<AnnexConfigInfo>();
                // Runs before the empty-id check, so a new product form queries annexes with an
                // empty CobjectTypeID.
                this.ViewBag.PhotoInfo = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Product, CobjectTypeID = typeId });

                RightManager rm = new RightManager();
                ProductInfo model;
                // A null or whitespace typeId opens the form for a new product. Otherwise the
                // existing record is loaded.
                if (!String.IsNullOrWhiteSpace(typeId))
                {
                    // Its result is not read here, so only an exception from this call stops the
                    // form from loading.
                    rm.HasSingleRecordEditRight(CrmBizObjectType.Commodity, RightModuleOpType.View, RightModuleViewType.Commodity, typeId);
                    model = new ProductManager().GetProductInfo(typeId);
                }
                else
                {
                    rm.HasOperationRight(RightModuleOpType.View, OperationRightType.Add);
                    // A new product starts with a serial number generated for the current user,
                    // Style "00001", and the user's department.
                    model = new ProductInfo
                    {
                        //生成序列号
                        SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Commodity, CurrentUserInfo.TypeID),
                        Style = "00001"
                    };
                    model.Department = CurrentUserInfo.DepartmentTypeId;
                }
                return View(model);
            }
            catch (Exception ex)
            {
                // Unlike the other GET actions, this passes ex.ToString(), the full exception
                // text, to the error page.
                return RedirectToErrorPage(ex.ToString());
            }
        }
        /// <summary>
        /// 产品编辑
        /// </summary>
        /// <param name="model">产品信息</param>
        /// <param name="photoInfo">产品图片</param>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult ProductOperation(ProductInfo model, string photoInfo)
        {
            try
            {
                RightManager rm = new RightManager();
                // Uses the same empty-id rule as the GET form to choose between edit and add.
                if (!String.IsNullOrWhiteSpace(model.TypeId))
                {
                    rm.HasSingleRecordEditRight(CrmBizObjectType.Commodity, RightModuleOpType.View, RightModuleViewType.Commodity, model.TypeId);
                    new ProductManager().ProductEdit(model);
                }
                else
                {
                    rm.HasOperationRight(RightModuleOpType.View, OperationRightType.Add);
                    // Photos below are attached only if model.TypeId is non-empty once ProductAdd
                    // returns.
                    new ProductManager().ProductAdd(model);
                }
                if (!String.IsNullOrWhiteSpace(photoInfo) && !String.IsNullOrWhiteSpace(model.TypeId))
                {
                    // photoInfo must be a JSON array of AnnexInfo. Bad JSON throws into the catch,
                    // but the product save above has already run by then.
                    var annexList = (List<AnnexInfo>)JsonConvert.DeserializeObject(photoInfo, typeof(List<AnnexInfo>));
                    if (annexList != null && annexList.Count > 0)
                    {
                        // Every annex is tied to this product under the Product type and credited
                        // to the current user before one batch Add.
                        annexList.ForEach(item =>
                        {
                            item.CoObject = CrmBizObjectType.Product;
                            item.CoObjectTypeID = model.TypeId;
                            item.CreatorTypeID = CurrentUserInfo.TypeID;
                        });
                        new AnnexManager().Add(annexList);
                    }
                }
                // The client receives plain success with no product data.
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 产品删除
        /// </summary>
        /// <param name="typeIdsStr">类型Id字符串</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult ProductRemove(string typeIdsStr)
        {
            try
            {
                List<string> noRightTypes;
                // For example, "a,b,c" becomes three ids. The rights manager returns the permitted
                // ones and puts the rest in noRightTypes. A null typeIdsStr throws and reaches the
                // catch.
                var hasRightids = new RightManager().GetHasRemoveRightObjects(CrmBizObjectType.Commodity, typeIdsStr.Split(',').ToList(), out noRightTypes);
                if (hasRightids.Count > 0)
                {
                    // The permitted ids are joined back into one comma string, so a single manager
                    // call removes them all.
                    new ProductManager().ProductRemove(string.Join(",", hasRightids));
                }
                string msgTip = string.Empty;
                if (noRightTypes.Count > 0)
                {
                    // The tip names the records that were not removed. result stays true even when
                    // every id was refused.
                    msgTip = ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.Commodity, noRightTypes);
                }
                return CrmJson(new { result = true, msg = msgTip });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion
    }
}
