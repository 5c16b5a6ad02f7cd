/*
 * Serves back-office admin pages and the JSON calls behind them: security-parameter settings, a
 * paged list of security keys with binding and status changes, an IP address range library, a
 * famous-quotes list and a product configuration page. Actions that render a view send any
 * exception to the error page through RedirectToErrorPage. Actions that answer with data or
 * perform a change return CrmJson with either the result, the string "OK", or the caught
 * exception. Bulk operations take their ids as one comma-separated string, split and convert it
 * with Convert.ToInt32, and pass an int list to a manager object. Text filters usually go through
 * StringExt.ReplaceSqlInjectChar before they reach a manager.
 */
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Common.Model;

namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {
        #region 用户管理

        /// <summary>
        /// 用户组多部门分配模板编辑
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult UserGroupMoreDepartmentTemp()
        {
            // A failure while the view is being produced sends the user to the error page with the
            // exception message instead of returning JSON, because this is a page request.
            try
            {
                return View();

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 密保参数设置
        /// <summary>
        /// 密保参数设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SecuryParameterSetting()
        {
            try
            {
                // The stored settings are loaded and passed as the view model, so the form opens
                // showing the values saved last.
                var modelConfig = ConfigBuilder.Create<KeySecuryConfigInfo>(true);

                return View(modelConfig);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 密保参数设置保存
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SecuryParameterSettingSave(int PasswordDay, bool LoginValidateGif, bool IsUpdatePassword)
        {
            try
            {
                // Parameter names differ from the property names (PasswordDay to
                // PasswordValidDayCount, IsUpdatePassword to IsRegularEditPassword,
                // LoginValidateGif to LoginShowValidateCode), so posted form fields must use the
                // parameter names. Only these three values are set on the object that is saved.
                var modelconfig = new KeySecuryConfigInfo()
                {
                    PasswordValidDayCount = PasswordDay,
                    IsRegularEditPassword = IsUpdatePassword,
                    LoginShowValidateCode = LoginValidateGif
                };
                ConfigUpdater.SaveToDatabase(modelconfig);
                // The literal "OK" is the success payload; failures go to the catch branch and
                // return the exception through CrmJson instead.
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 密保列表

        /// <summary>
        /// 密保列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SecuryKeyList()
        {

            return View();
        }

        /// <summary>
        /// 密保列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keywords"></param>
        /// <param name="classID"></param>
        /// <param name="departmentTypeId"></param>
        /// <returns></returns>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetSecuryKeyList(int pageIndex, int pageSize, string keywords, int? classID, string departmentTypeId)
        {
            try
            {
                // Keywords are cleaned before decoding and cleaned again after it, because URL
                // decoding can turn encoded text such as "%27" into the quote character that the
                // first pass would otherwise have removed.
                keywords = StringExt.ReplaceSqlInjectChar(keywords);
                if (!string.IsNullOrWhiteSpace(keywords))
                {
                    keywords = StringExt.ReplaceSqlInjectChar(Server.UrlDecode(keywords));
                }

                // classID may be null and departmentTypeId is passed on as received; paging values
                // are not defaulted here, unlike GetIPAddressSourceDataList.
                var vwList = ks.GetSecuryKey(pageIndex, pageSize, keywords, classID, departmentTypeId);

                return CrmJson(vwList);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }



        /// <summary>
        /// 绑定key
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lockNum"></param>
        /// <param name="lockRank">等级 1 全部功能, 2 只读, 3 没有权限</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult BindKey(int id, string lockNum, int lockRank)
        {

            try
            {
                // lockNum and lockRank are passed on without any range or format check in this
                // action.
                ks.BindKey(id, lockNum, lockRank);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Unbinds the keys listed in ids; for example "4,7," is split into "4", "7" and "", and
        /// the empty part is skipped, giving the list [4, 7].
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult UnbindKey(string ids)
        {
            try
            {
                // A null ids throws on Split and a non-numeric part makes Convert.ToInt32 throw
                // FormatException; both are caught and returned through CrmJson(ex).
                string[] array = ids.Split(',');
                List<int> list = (from p in array where p != "" select Convert.ToInt32(p)).ToList();

                // The second argument selects the operation: this action passes 2, EnableSecuryKey
                // passes 1 and DisableSecuryKey passes 0 to the same method.
                ks.OPSecuryKey(list, 2);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        [CrmHandleError]
        [HttpPost]
        public ActionResult EnableSecuryKey(string ids)
        {
            try
            {
                // An empty string is treated as nothing to do and still returns "OK". Empty parts
                // are not filtered here, so "1,,2" makes Convert.ToInt32("") throw
                // FormatException.
                if (!string.IsNullOrEmpty(ids))
                {
                    string[] arryids = ids.Split(',');

                    ks.OPSecuryKey((from id in arryids select Convert.ToInt32(id)).ToList(), 1);
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Sets the keys listed in ids to the state selected by operation code 0.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult DisableSecuryKey(string ids)
        {
            try
            {
                // This action checks with IsNullOrWhiteSpace, so an input of only spaces returns
                // "OK" with no call. In EnableSecuryKey the same input would reach Convert.ToInt32
                // and fail.
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    string[] arryids = ids.Split(',');

                    ks.OPSecuryKey((from id in arryids select Convert.ToInt32(id)).ToList(), 0);

                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region IP地址库

        /// <summary>
        /// IP地址库列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult IPAddressSourceList()
        {
            return View();
        }
        /// <summary>
        /// IP地址库列表数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetIPAddressSourceDataList(int? pageIndex, int? pageSize, string keywords)
        {
            try
            {
                // Keywords are cleaned here but never URL-decoded, unlike GetSecuryKeyList.
                keywords = StringExt.ReplaceSqlInjectChar(keywords);
                //有默认值
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);

                var options = new List<ListItem>();

                // Filters are handed over as name-value pairs. Here there is only one pair, stored
                // under the name "keywords".
                options.Add(new ListItem("keywords", keywords));

                // The .Value reads rely on SetDefaultPageIndex_Size having filled both nullable
                // paging arguments.
                var result = ipm.GetList(options, pageIndex.Value, pageSize.Value);

                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 操作
        /// </summary>
        /// <param name="opaction"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult IPAddressSourceOpeartion(string opaction, int? id)
        {
            try
            {
                // The action name is cleaned before it is stored in ViewBag for the view. The
                // check below lowercases it, so "Edit" and "EDIT" also load the existing record.
                opaction = StringExt.ReplaceSqlInjectChar(opaction);
                ViewBag.Action = opaction;
                if (id != null)
                {
                    ViewBag.ID = id;
                }
                var result = new IPAddressInfo();
                // A record is loaded only for "edit" with an id. Any other action, or "edit"
                // without an id, gets a new record whose text fields are set to empty strings, so
                // the form shows blanks.
                if (opaction.ToLower() == "edit" && (id != null))
                {
                    result = ipm.GetById(id.Value);
                }
                else
                {
                    result.StartIP = "";
                    result.EndIP = "";
                    result.Country = "";
                    result.Local = "";

                }
                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 保存操作
        /// </summary>
        /// <param name="vwmodel"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult IPAddressSourceSave(IPAddressModel vwmodel)
        {
            try
            {
                var ipmodel = new IPAddressInfo();
                ipmodel.Country = vwmodel.Country;
                ipmodel.EndIP = vwmodel.EndIP;
                // A missing integer form of an address becomes 0 through GetValueOrDefault and is
                // then cast to uint. Under default unchecked arithmetic a posted -1 would become
                // 4294967295.
                ipmodel.EndIPINT = (uint)vwmodel.EndIPINT.GetValueOrDefault();
                // The same action serves both adding and editing; the posted ID goes into the
                // record unchanged and is handed to Save.
                ipmodel.ID = vwmodel.ID;
                ipmodel.Local = vwmodel.Local;
                ipmodel.StartIP = vwmodel.StartIP;
                ipmodel.StartIPINT = (uint)vwmodel.StartIPINT.GetValueOrDefault();
                ipm.Save(ipmodel);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Removes the IP ranges whose ids are listed in the comma-separated string.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult IPAddressSourceRemove(string ids)
        {
            try
            {
                // Every part is converted with no empty-part filter, so a trailing comma such as
                // "3,5," throws FormatException, which is reported through CrmJson.
                ids = ids.ReplaceSqlInjectChar();
                var idsArrary = ids.Split(',');
                var list = new List<int>();
                foreach (var item in idsArrary)
                {
                    list.Add(Convert.ToInt32(item));
                }
                ipm.RemoveById(list);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 名人警句
        /// <summary>
        /// Returns the page that loads its quote rows from GetFamousWordsDataList.
        /// </summary>
        [HttpGet]
        public ActionResult FamousWordsList()
        {
            return View();
        }
        /// <summary>
        /// 名人警句数据
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpGet]
        public ActionResult GetFamousWordsDataList(string keywords, int pageIndex, int pageSize)
        {
            try
            {
                keywords = StringExt.ReplaceSqlInjectChar(keywords);
                // A new FamousWordsManager is created for each call in this region; no instance is
                // shared between actions.
                var result = new FamousWordsManager().GetFamousWordsList(keywords, pageIndex, pageSize);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 名人警句操作
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FamousWordsOperation(int? id)
        {
            try
            {
                // With an id, the form opens in edit mode holding the stored content and the id.
                // Without one, it opens in add mode with empty content and no ViewBag.ID.
                if (id != null)
                {
                    ViewBag.Content = new FamousWordsManager().GetFamousWordsInfo(id.Value).Content;
                    ViewBag.Action = "edit";
                    ViewBag.ID = id.Value;
                }
                else
                {
                    ViewBag.Content = "";
                    ViewBag.Action = "add";
                }
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存操作
        /// </summary>
        /// <param name="id"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult FamousWordsSave(int? id, string content)
        {
            try
            {
                // Whether an id is present decides between Edit and Add. Content is passed on as
                // posted, without the injection-character cleaning used on search keywords.
                if (id != null)
                {
                    new FamousWordsManager().Edit(new FamousWordsInfo
                    {
                        ID = id,
                        Content = content
                    });
                }
                else
                {
                    new FamousWordsManager().Add(new FamousWordsInfo
                    {
                        Content = content
                    });
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// Deletes the quotes whose ids are listed in the comma-separated string.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult FamousWordsRemove(string ids)
        {
            try
            {
                // As in IPAddressSourceRemove, every part is converted, so empty parts or a null
                // ids end in the catch branch.
                string[] idsArrary = ids.Split(',');
                var idsList = new List<int>();
                foreach (var item in idsArrary)
                {
                    idsList.Add(Convert.ToInt32(item));
                }
                new FamousWordsManager().Remove(idsList);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion  名人警句

        #region 产品配置

        /// <summary>
        /// Builds the product page entirely through ViewBag: operation rights, field names, grid
        /// column bindings and the product type tree as JSON.
        /// </summary>
        [HttpGet]
        public ActionResult ProductIndex()
        {
            try
            {
                var rightMag = new RightManager();
                // The returned rights are flags, and each one is tested by masking. For example, a
                // value that holds Add but not Export sets ViewBag.Add to true and ViewBag.Export
                // to false.
                var op = rightMag.GetOperationRight(RightModuleOpType.Product, "");
                ViewBag.Add = (op & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = (op & OperationRightType.Export) == OperationRightType.Export;

                var ftm = new TemplateFieldManager();
                // Template 1 is fixed here for both the field-name dictionary and the column list,
                // so the two always describe the same template.
                ViewBag.FiledNameDicts = ftm.GetFieldNameDicts(new FieldTemplateFilterBase
                {
                    CobjectType = CrmBizObjectType.Product,
                    TemplateId = 1
                });
                var cmm = new ProductManager();
                var columnList = ftm.GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Product,
                    FieldType = FieldTemplateFieldType.Field,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.UsedList
                });


                // Only fields of type Field marked for list use are turned into the grid's column
                // binding string.
                ViewBag.BindFields = DataViewHelper.GetProductColumnBindString(columnList);

                var productType = cmm.ProductTreeList();
                // The root id from the current user's ProductPrice tree info is given as the
                // parent value for top-level nodes. Rows are linked through ParentTypeID and
                // TypeID and labelled with Name.
                var treeTypeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.ProductPrice, 1);
                ViewBag.value = ConvertDataTableToJsonTreeData(productType, new DataTableToJsonTreeOption
                {
                    RootNodeParentValue = treeTypeInfo.RootID,
                    ParentFieldName = "ParentTypeID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                });
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取产品数据列表
        /// </summary>
        /// <param name="searchFilter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet]
        [CrmHandleError]
        public CrmJsonResult GetProductDataList(ProductSearchFilter searchFilter, int pageIndex, int pageSize)
        {
            try
            {


                // Only Keywords is URL-decoded, and it is not passed through ReplaceSqlInjectChar
                // here, unlike the other list actions in this file.
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = Server.UrlDecode(searchFilter.Keywords);
                }
                // The last argument is always 0 from this action; the other filter values go to
                // GetProductList as bound from the request.
                var result = new ProductManager().GetProductList(searchFilter, pageIndex, pageSize, 0);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
