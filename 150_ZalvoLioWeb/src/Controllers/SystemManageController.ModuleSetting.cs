/*
 * Provides the pages and JSON endpoints that control which operators may use which software
 * modules. GET actions render a view and pass the user id or module number through ViewBag. POST
 * actions create an OperatorAndModulesManager for each request, hand it the query or change, and
 * pass the result, or any caught exception, to CrmJson. Comma-separated id strings from the client
 * are split before they reach the manager, and ValidateModuleUserCount checks a planned addition
 * against a module's user limit. A group of static predicates sorts custom field settings by table
 * field or tag name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {
        public SystemManageController()
        {

        }

        /// <summary>
        /// Field initializers run on every construction, so each controller instance creates its
        /// own managers.
        /// </summary>
        BLL.KeySecuryManager ks = new KeySecuryManager();
        BLL.IPAddressManager ipm = new IPAddressManager();

        [HttpGet]
        public ActionResult ModuleEnabledList(string userid)
        {
            try
            {
                // A null userid becomes an empty string, so the view receives a non-null value.
                ViewBag.UserID = string.IsNullOrEmpty(userid) ? "" : userid;
                return View();
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page, not the exception itself.
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        public CrmJsonResult EnabledDataModuleList(string userid)
        {
            try
            {
                var result = new ListAndTotalCount<ModuleInfo>();
                var manager = new OperatorAndModulesManager();
                // Whitespace counts as missing here, unlike the IsNullOrEmpty test in
                // ModuleEnabledList; for "  " the list comes from GetModulesFromDog rather than
                // from an operator lookup.
                result.List = string.IsNullOrWhiteSpace(userid) ? manager.GetModulesFromDog() : manager.GetModulesListByOperatorId(userid);
                // No paging is applied, so the total equals the number of items returned.
                result.TotalCount = result.List.Count;
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                // The exception is wrapped as a JSON result, so the client receives an error
                // payload instead of an HTTP failure.
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult ModulesSelect(string userid)
        {
            try
            {
                // The value goes to the view unchanged, including null.
                ViewBag.UserID = userid;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        public CrmJsonResult ModulesSelectDataList(string userid)
        {
            try
            {
                var result = new ListAndTotalCount<ModuleInfo>();
                var manager = new OperatorAndModulesManager();
                result.List = manager.GetModulesListOutOfOwn(userid);
                result.TotalCount = result.List.Count;
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult ModuleSetting(SoftWareMoudle module)
        {
            // The enum is passed as its integer value so the view receives a plain number.
            ViewBag.Module = Convert.ToInt32(module);
            return View();
        }

        [HttpPost]
        public CrmJsonResult ModuleSettingDataList(SoftWareMoudle module, ModuleFilter filter)
        {
            try
            {
                var manager = new OperatorAndModulesManager();
                return CrmJson(manager.GetOperatorList(module, filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        public CrmJsonResult ModuleUserOperation(string action, SoftWareMoudle module, string userstr)
        {
            try
            {
                var manager = new OperatorAndModulesManager();

                // Upper-casing lets "add", "Add" and "ADD" all match; a null action throws here
                // and is returned through the catch block as error JSON.
                switch (action.ToUpper())
                {
                    case "ADD":
                        // A blank userstr skips the call; "u1,u2" splits into two ids, and
                        // "u1,,u2" keeps an empty middle entry because Split does not drop blanks.
                        if (!string.IsNullOrWhiteSpace(userstr))
                        {
                            manager.AddOperatorToModule(module, userstr.Split(','));
                        }
                        break;

                    case "REMOVE":
                        if (!string.IsNullOrWhiteSpace(userstr))
                        {
                            manager.RemoveOperatorFromModule(module, userstr.Split(','));
                        }
                        break;

                    case "REMOVEALL":
                        // REMOVEALL ignores userstr and acts on the module alone.
                        manager.RemoveAllFromModule(module);
                        break;
                }

                // True is returned for any action string, including one that matches no case.
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        public CrmJsonResult UserModulesOperation(string action, string userstr, string moduleIds)
        {
            try
            {
                // A null moduleIds throws before the switch is reached, and the catch block
                // reports it.
                var ids = moduleIds.Split(',');
                // Blank entries are dropped before conversion, so "1,,3," yields modules 1 and 3;
                // a non-numeric id throws a FormatException.
                var moduleList = ids.Where((id) => { return !string.IsNullOrWhiteSpace(id); })
                    .Select((id) => { return (SoftWareMoudle)Convert.ToInt32(id); }).ToList();
                var manager = new OperatorAndModulesManager();
                switch (action.ToUpper())
                {
                    case "ADD":
                        if (!string.IsNullOrWhiteSpace(userstr))
                        {
                            // Unlike ModuleUserOperation, userstr is passed whole and is not split
                            // here.
                            manager.AddModulesToOperator(userstr, moduleList);
                        }
                        break;

                    case "REMOVE":
                        if (!string.IsNullOrWhiteSpace(userstr))
                        {
                            manager.RemoveModulesFromOperator(userstr, moduleList);
                        }
                        break;
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        public CrmJsonResult GetModuleUsers(SoftWareMoudle module)
        {
            try
            {
                var manager = new OperatorAndModulesManager();
                return CrmJson(manager.GetOperatorIdsByModule(module));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        public CrmJsonResult ValidateModuleUserCount(SoftWareMoudle module, int newAddCount)
        {
            try
            {
                var manager = new OperatorAndModulesManager();
                var moduleInfo = manager.GetModuleById(module);
                // With MaxUserCount 10, UserCount 8 and newAddCount 3, the sum of 11 exceeds 10
                // and the request fails; a newAddCount of 2 reaches exactly 10 and passes.
                if (moduleInfo.UserCount + newAddCount > moduleInfo.MaxUserCount)
                {
                    // The message reports the remaining capacity (10 - 8 = 2 in the example). The
                    // throw is caught below, so the client receives it as error JSON.
                    throw new ZalvoLio.Common.Exception.BusinessException("所选操作员数已超过限制，当前模块还能增加用户数：" + (moduleInfo.MaxUserCount - moduleInfo.UserCount) + "。");
                }
                // The string "ok" tells the client the addition fits within the limit.
                return CrmJson("ok");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #region "对公共类定义的自定义字段进行操作"

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null string and throws on non-numeric text.
        /// </summary>
        private static int ParseId(string id)
        {
            return Convert.ToInt32(id);

        }

        /// <summary>
        /// Matches when CoTableField contains any of the five case-sensitive substrings; a null
        /// CoTableField throws.
        /// </summary>
        private static bool IsExperienceField(ConstDefineCustomSettingInfo item)
        {
            return (item.CoTableField.Contains("InRecordExperience")
                                                  || item.CoTableField.Contains("FimalExperience")
                                                  || item.CoTableField.Contains("TranExperience")
                                                  || item.CoTableField.Contains("EduExperience")
                                                  || item.CoTableField.Contains("WorkExperience"));
        }

        /// <summary>
        /// Applies the same five substring tests as IsExperienceField, so both return the same
        /// result for any item.
        /// </summary>
        private static bool IsExperienceFieldItem(ConstDefineCustomSettingInfo item)
        {
            return (item.CoTableField.Contains("InRecordExperience")
                                                  || item.CoTableField.Contains("FimalExperience")
                                                  || item.CoTableField.Contains("TranExperience")
                                                  || item.CoTableField.Contains("EduExperience")
                                                  || item.CoTableField.Contains("WorkExperience"));
        }

        /// <summary>
        /// Requires an exact, case-sensitive match on the whole tag name.
        /// </summary>
        private static bool IsEmployeeDescriptionTag(ConstDefineCustomSettingInfo item)
        {
            return (item.TagObjectName == "TAG_EMPLOYEE_DESCRIPTION");
        }

        /// <summary>
        /// A substring test, so any tag name that contains the literal anywhere matches.
        /// </summary>
        private static bool IsExtendedInfoTag(ConstDefineCustomSettingInfo item)
        {
            return item.TagObjectName.Contains("扩展资料");
        }

        /// <summary>
        /// Uses the same five CoTableField substrings as the two predicates above.
        /// </summary>
        private static bool IsExperienceSettingField(ConstDefineCustomSettingInfo item)
        {
            return (item.CoTableField.Contains("InRecordExperience")
                                             || item.CoTableField.Contains("FimalExperience")
                                             || item.CoTableField.Contains("TranExperience")
                                             || item.CoTableField.Contains("EduExperience")
                                             || item.CoTableField.Contains("WorkExperience"));
        }
        
        /// <summary>
        /// Combines the description-tag, extended-tag and experience-field tests, evaluated left to
        /// right with short-circuiting. A null TagObjectName passes the equality test as false and
        /// then throws at Contains.
        /// </summary>
        private static bool IsPersonalizedSetting(ConstDefineCustomSettingInfo item)
        {
            return (item.TagObjectName == "TAG_EMPLOYEE_DESCRIPTION" || item.TagObjectName.Contains("扩展资料") || item.CoTableField.Contains("InRecordExperience")
                                || item.CoTableField.Contains("FimalExperience") || item.CoTableField.Contains("TranExperience") || item.CoTableField.Contains("EduExperience") || item.CoTableField.Contains("WorkExperience"));
        }

        #endregion
    }
}
