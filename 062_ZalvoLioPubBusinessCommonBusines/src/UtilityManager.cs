/*
 * Static helpers for a CRM business layer. Every database access goes through one shared
 * UtilityManagerDAL created in the static constructor. The largest method builds the option list
 * for a field in an advanced-query suggestion box. It switches first on the business object type
 * and then on the field name, and fills the list from fixed enum values, EnumManager dictionaries,
 * TreeCommonManager trees or DynamicOptionManager options. Each resulting item carries an ID and a
 * Name. The other members read database version strings, fetch a serial number or one employee
 * attribute, and read a public model property by reflection, with some EnumInfo-style renames for
 * EmployeeInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.TreeManage;
using System.Reflection;


namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// Holds only static members, so instances carry no state and every caller shares the same DAL
    /// field below.
    /// </summary>
    public class UtilityManager
    {
        /// <summary>
        /// Assigned once by the static constructor and never reassigned. Every static method below
        /// reaches the database only through this instance.
        /// </summary>
        private static UtilityManagerDAL DAL;

        /// <summary>
        /// Runs once, before the first use of the type. If creating the DAL throws, the runtime
        /// raises TypeInitializationException here and again on every later call to any member of
        /// this class.
        /// </summary>
        static UtilityManager()
        {
            DAL = new UtilityManagerDAL();
        }

        /// <summary>
        /// Passes both arguments straight to the DAL and returns its string unchanged. No
        /// validation or caching happens here, so null or unknown arguments behave however the DAL
        /// handles them.
        /// </summary>
        public static string GetSerialNumber(CrmBizObjectType obType, string ownerTypeID)
        {
            return DAL.GetSerialNumberTypeID(obType, ownerTypeID);
        }

        /// <summary>
        /// 获取高级查询中字段联想框-枚举类型选项值 
        /// 需要确定保存在数据库中的ID及名字
        /// 公共枚举取本地中的

        /// </summary>
        /// <param name="CurrentUserInfo"></param>
        /// <param name="fieldName"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public static List<EnumItemInfo<EnumType>> GetAdvancedQueryEnumableList(LoginUserInfo CurrentUserInfo, CrmBizObjectType objectType, string fieldName, int template = 1, bool isDynamic = false, int formID = 0, int rowID = 0)
        {
            // Every path starts from the empty list created below and then either appends fixed
            // items or replaces the list with one from a lookup. The extra parameters matter only
            // in some branches: template goes to tree lookups and to non-dynamic option lookups,
            // while isDynamic, formID and rowID switch several default branches to options stored
            // under CrmBizObjectType.Custom.
            try
            {

                // Starting with a non-null list lets the fixed-item cases call Add directly. It
                // also means an object type or field name with no matching case returns an empty
                // list rather than null.
                List<EnumItemInfo<EnumType>> result = new List<EnumItemInfo<EnumType>>();

                // The outer switch picks the business object. Each inner switch compares the field
                // name by exact, case-sensitive string equality, so a differently cased tag falls
                // to that object's default branch.
                switch (objectType)
                {
                    //*********联系人************
                    case CrmBizObjectType.LinkMan:
                        // Linkman has three named fields. Any other field name goes to dynamic
                        // options.
                        switch (fieldName)
                        {
                            case "TAG_LINKMAN_SEX":
                                // IDs are the enum member names produced by ToString, such as
                                // "Male" and "FeMale", not the numeric enum values. The display
                                // text comes from EnumNameConvert.
                                result.Add(new EnumItemInfo<EnumType>() { Name = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName(SexType.Male), ID = SexType.Male.ToString() });
                                result.Add(new EnumItemInfo<EnumType>() { Name = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName(SexType.FeMale), ID = SexType.FeMale.ToString() });
                                break;
                            case "TAG_LINKMAN_INACTIVE":
                                // A fixed two-item list with the literal IDs "1" and "0" and
                                // literal display names. Nothing is looked up.
                                result.Add(new EnumItemInfo<EnumType>() { Name = "是", ID = "1" });
                                result.Add(new EnumItemInfo<EnumType>() { Name = "否", ID = "0" });
                                break;
                            //联系人类别
                            case "TAG_LINKMAN_CLASSIFICATION1":
                                // Replaces the empty list with the List property of the
                                // EnumManager result for this dictionary type and user.
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Chnl_Linkman_Classification1, CurrentUserInfo).GetList().List;
                                break;
                            default:
                                // The linkman fallback always queries LinkMan options with both
                                // numeric arguments set to 0. As a result, isDynamic, template,
                                // formID and rowID have no effect on linkman fields.
                                Dictionary<string, string> dynamicOption = new DynamicOptionManager(CrmBizObjectType.LinkMan, 0, 0, fieldName, CurrentUserInfo).GetList();
                                if (dynamicOption != null)
                                {
                                    // Keys are dropped and each option's value becomes both ID and
                                    // Name. For example, an entry with key "k1" and value "Gold"
                                    // yields ID "Gold" and Name "Gold". Two keys that share a
                                    // value therefore give two identical items.
                                    result = (from kv in dynamicOption
                                              select new EnumItemInfo<EnumType>() { ID = kv.Value, Name = kv.Value }).ToList();
                                }
                                break;
                        }
                        break;
                    //***********客户**************
                    case CrmBizObjectType.InterUnit:
                        // Customer fields come from three sources: fixed sex values, tree
                        // dictionaries, or dynamic options in the default branch.
                        switch (fieldName)
                        {
                            case "TAG_INTERUNIT_SEX":
                                result.Add(new EnumItemInfo<EnumType>() { Name = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName(SexType.Male), ID = SexType.Male.ToString() });
                                result.Add(new EnumItemInfo<EnumType>() { Name = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName(SexType.FeMale), ID = SexType.FeMale.ToString() });
                                break;
                            case "TAG_INTERUNIT_CLASSIFICATION1":
                                // Tree lookups receive template. A null list leaves the empty
                                // result in place.
                                List<TreeNodeInfo> lstI1 = new TreeCommonManager(TreeType.Chnl_Interunit_Classification1, CurrentUserInfo).GetList(template);
                                if (lstI1 != null)
                                {
                                    // Removes nodes whose Name is null or empty and nodes whose
                                    // ParentID is exactly "000000". The remaining nodes keep their
                                    // tree order, and ToList materialises them at once.
                                    result = (from item in lstI1
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  // ID is the node ID converted to text. The chosen
                                                  // option therefore identifies a node, while Name is
                                                  // what is shown.
                                                  ID = item.ID.ToString(),
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            case "TAG_INTERUNIT_CLASSIFICATION2":
                                // Repeats the filter and node-ID mapping of the first
                                // classification case; only the TreeType differs. The cases for
                                // classifications 3 and 4 follow the same pattern.
                                List<TreeNodeInfo> lstI2 = new TreeCommonManager(TreeType.Chnl_Interunit_Classification2, CurrentUserInfo).GetList(template);
                                if (lstI2 != null)
                                {
                                    result = (from item in lstI2
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  ID = item.ID.ToString(),
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            case "TAG_INTERUNIT_CLASSIFICATION3":
                                List<TreeNodeInfo> lstI3 = new TreeCommonManager(TreeType.Chnl_Interunit_Classification3, CurrentUserInfo).GetList(template);
                                if (lstI3 != null)
                                {
                                    result = (from item in lstI3
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  ID = item.ID.ToString(),
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            case "TAG_INTERUNIT_CLASSIFICATION4":
                                List<TreeNodeInfo> lstI4 = new TreeCommonManager(TreeType.Chnl_Interunit_Classification4, CurrentUserInfo).GetList(template);
                                if (lstI4 != null)
                                {
                                    result = (from item in lstI4
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  ID = item.ID.ToString(),
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            case "TAG_INTERUNIT_EXPANFIELD1":
                                // The three expansion-field trees use the same filter and node-ID
                                // mapping as the classification trees, each with its own TreeType.
                                List<TreeNodeInfo> lstI5 = new TreeCommonManager(TreeType.Chnl_Interunit_ExpanField1, CurrentUserInfo).GetList(template);
                                if (lstI5 != null)
                                {
                                    result = (from item in lstI5
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  ID = item.ID.ToString(),
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            case "TAG_INTERUNIT_EXPANFIELD2":
                                List<TreeNodeInfo> lstI6 = new TreeCommonManager(TreeType.Chnl_Interunit_ExpanField2, CurrentUserInfo).GetList(template);
                                if (lstI6 != null)
                                {
                                    result = (from item in lstI6
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  ID = item.ID.ToString(),
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            case "TAG_INTERUNIT_EXPANFIELD3":
                                List<TreeNodeInfo> lstI7 = new TreeCommonManager(TreeType.Chnl_Interunit_ExpanField3, CurrentUserInfo).GetList(template);
                                if (lstI7 != null)
                                {
                                    result = (from item in lstI7
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  ID = item.ID.ToString(),
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            // Unlike the TAG_ tree cases above, these two user-defined fields use
                            // the node Name as the ID too. The chosen value is therefore the node
                            // text rather than a node ID.
                            case "扩展资料20":
                                List<TreeNodeInfo> lstI8 = new TreeCommonManager(TreeType.BasicInfo_UserDefined20, CurrentUserInfo).GetList(template);
                                if (lstI8 != null)
                                {
                                    result = (from item in lstI8
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  // Because ID equals Name, two nodes with the same
                                                  // text give identical options.
                                                  ID = item.Name,
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            case "扩展资料21":
                                List<TreeNodeInfo> lstI9 = new TreeCommonManager(TreeType.BasicInfo_UserDefined21, CurrentUserInfo).GetList(template);
                                if (lstI9 != null)
                                {
                                    result = (from item in lstI9
                                              where !string.IsNullOrEmpty(item.Name) && item.ParentID != "000000"
                                              select new EnumItemInfo<EnumType>()
                                              {
                                                  ID = item.Name,
                                                  Name = item.Name
                                              }).ToList();
                                }
                                break;
                            default:

                                // Both branches below assign this variable. Only a null result
                                // from the lookup reaches the null check below with nothing to
                                // map.
                                Dictionary<string, string> dynamicOption = null;

                                //增加
                                if (isDynamic)
                                {
                                    // Dynamic form fields read their options by form and row,
                                    // under CrmBizObjectType.Custom, and ignore template.
                                    dynamicOption = new DynamicOptionManager(CrmBizObjectType.Custom, formID, rowID, fieldName, CurrentUserInfo).GetList();
                                }
                                else
                                {
                                    // Otherwise template takes the slot that formID fills in the
                                    // dynamic branch, and 0 fills the row slot.
                                    dynamicOption = new DynamicOptionManager(CrmBizObjectType.InterUnit, template, 0, fieldName, CurrentUserInfo).GetList();
                                }
                                // A null option set keeps the empty list. Otherwise values map to
                                // ID and Name exactly as in the linkman fallback.
                                if (dynamicOption != null)
                                {
                                    result = (from kv in dynamicOption
                                              select new EnumItemInfo<EnumType>() { ID = kv.Value, Name = kv.Value }).ToList();
                                }
                                break;
                        }
                        break;
                    //# PC95--营销任务
                    case CrmBizObjectType.SaleTask:
                        // Sale tasks have two dictionary-backed fields, and dynamic options are
                        // used only for dynamic forms.
                        switch (fieldName)
                        {
                            case "TAG_SALESTASK_STATUS":
                                // These dictionary lookups use only the user; template has no
                                // effect here.
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.SaleTask_Status, CurrentUserInfo).GetList().List;
                                break;
                            case "TAG_SALESTASK_STYLE":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.SaleTask_Style, CurrentUserInfo).GetList().List;
                                break;
                            default:
                                // Without isDynamic the sale-task fallback does nothing, so an
                                // unknown non-dynamic field returns an empty list. No lookup under
                                // CrmBizObjectType.SaleTask happens.
                                if (isDynamic)
                                {
                                    Dictionary<string, string> dynamicOption = null;
                                    //增加
                                    if (isDynamic)
                                    {
                                        dynamicOption = new DynamicOptionManager(CrmBizObjectType.Custom, formID, rowID, fieldName, CurrentUserInfo).GetList();
                                    }
                                    if (dynamicOption != null)
                                    {
                                        result = (from kv in dynamicOption
                                                  select new EnumItemInfo<EnumType>() { ID = kv.Value, Name = kv.Value }).ToList();
                                    }
                                }
                                break;
                        }
                        break;

                    //***********服务**************
                    case CrmBizObjectType.Service:
                        // Eight named service fields map one-to-one onto EnumManager dictionaries.
                        // Any other field goes to dynamic options.
                        switch (fieldName)
                        {
                            //服务分类1
                            case "TAG_Service_Classification1":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Service_Classification1, CurrentUserInfo).GetList().List;
                                break;
                            //费用类型
                            case "TAG_Service_FeeType":
                                // This field reads the shared BasicInfo fee-type dictionary rather
                                // than a Service_ dictionary.
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.BasicInfo_Feetype, CurrentUserInfo).GetList().List;
                                break;
                            //服务质量
                            case "TAG_Service_Quality":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Service_Quality, CurrentUserInfo).GetList().List;
                                break;
                            //服务下拉框1
                            case "TAG_Service_Combox1":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Service_Combox1, CurrentUserInfo).GetList().List;
                                break;
                            //服务下拉框2
                            case "TAG_Service_Combox2":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Service_Combox2, CurrentUserInfo).GetList().List;
                                break;
                            //是否紧急
                            case "TAG_Service_Urgent":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Service_Urgent, CurrentUserInfo).GetList().List;
                                break;
                            //服务类型
                            case "TAG_Service_TypeService":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Service_TypeService, CurrentUserInfo).GetList().List;
                                break;
                            //服务主题
                            case "TAG_Service_Subject":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Service_Subject, CurrentUserInfo).GetList().List;
                                break;
                            default:
                                Dictionary<string, string> dynamicOption = null;
                                //增加
                                if (isDynamic)
                                {
                                    dynamicOption = new DynamicOptionManager(CrmBizObjectType.Custom, formID, rowID, fieldName, CurrentUserInfo).GetList();
                                }
                                else
                                {
                                    // Non-dynamic service fields read options stored under
                                    // CrmBizObjectType.Service, passing template and a row of 0.
                                    dynamicOption = new DynamicOptionManager(CrmBizObjectType.Service, template, 0, fieldName, CurrentUserInfo).GetList();
                                }
                                if (dynamicOption != null)
                                {
                                    result = (from kv in dynamicOption
                                              select new EnumItemInfo<EnumType>() { ID = kv.Value, Name = kv.Value }).ToList();
                                }
                                break;
                        }
                        break;
                    //***********合同**************
                    case CrmBizObjectType.Contract:
                        switch (fieldName)
                        {
                            // This case is matched on a literal field name rather than a TAG_ key,
                            // so the caller must pass exactly that text to reach the contract
                            // status dictionary.
                            case "合同状态":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Contract_Status, CurrentUserInfo).GetList().List;
                                break;
                            case "TAG_CONTRACT_SIGN":
                                // Two fixed CheckMethodType items, with member names as IDs in the
                                // same way as the sex fields.
                                result.Add(new EnumItemInfo<EnumType>() { Name = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName(CheckMethodType.Ksqz), ID = CheckMethodType.Ksqz.ToString() });
                                result.Add(new EnumItemInfo<EnumType>() { Name = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName(CheckMethodType.DzqzBasedCa), ID = CheckMethodType.DzqzBasedCa.ToString() });

                                break;
                            //合同下拉框1
                            case "TAG_Contract_Combox1":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Contract_Combox1, CurrentUserInfo).GetList().List;
                                break;
                            //合同下拉框2
                            case "TAG_Contract_Combox2":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Contract_Combox2, CurrentUserInfo).GetList().List;
                                break;
                            default:
                                // Left unassigned here because both branches below assign it; C#
                                // definite-assignment rules accept the later null check only
                                // because of that.
                                Dictionary<string, string> dynamicOption;

                                if (isDynamic)
                                {
                                    // Dynamic contract forms use the same Custom lookup by form
                                    // and row as the other object types.
                                    dynamicOption = new DynamicOptionManager(CrmBizObjectType.Custom, formID, rowID, fieldName, CurrentUserInfo).GetList();
                                }
                                else
                                {
                                    // Non-dynamic contract fields look up options under
                                    // CrmBizObjectType.Contract.
                                    dynamicOption = new DynamicOptionManager(CrmBizObjectType.Contract, template, 0, fieldName, CurrentUserInfo).GetList();
                                }
                                if (dynamicOption != null)
                                {
                                    result = (from kv in dynamicOption
                                              select new EnumItemInfo<EnumType>() { ID = kv.Value, Name = kv.Value }).ToList();
                                }
                                break;
                        }
                        break;
                    //***********活动**************
                    case CrmBizObjectType.Activity:
                        // There is no default case, so any field other than these five leaves the
                        // list empty, even when isDynamic is set.
                        switch (fieldName)
                        {
                            //活动方式
                            case "TAG_ACTIVITY_STYLE":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Activity_Style, CurrentUserInfo).GetList().List;
                                break;
                            //活动分类1
                            case "TAG_ACTIVITY_CLASSIFICATION1":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Activity_Classification1, CurrentUserInfo).GetList().List;
                                break;
                            //活动分类2
                            case "TAG_ACTIVITY_CLASSIFICATION2":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Activity_Classification2, CurrentUserInfo).GetList().List;
                                break;
                            //活动下拉框A
                            case "TAG_Activity_Commbox1":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Activity_Commbox1, CurrentUserInfo).GetList().List;
                                break;
                            //活动下拉框B
                            case "TAG_Activity_Commbox2":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Activity_Commbox2, CurrentUserInfo).GetList().List;
                                break;
                        }
                        break;
                    //****产品*****
                    case CrmBizObjectType.Product:
                        // Products support only two dictionary-backed fields.
                        switch (fieldName)
                        {
                            //产品下拉框A
                            case "TAG_InterunitProduct_Combox1":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Product_Combox1, CurrentUserInfo).GetList().List;
                                break;
                            //产品下拉框B
                            case "TAG_InterunitProduct_Combox2":
                                result = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.Product_Combox2, CurrentUserInfo).GetList().List;
                                break;
                            // Any other product field returns the empty list, because no dynamic
                            // lookup is made.
                            default:
                                break;
                        }
                        break;
                    //***********报价单暂不考虑自定义*************
                    case CrmBizObjectType.Plan:
                        // The only case is an empty default, so plans always return an empty list
                        // whatever fieldName is.
                        switch (fieldName)
                        {

                            default:
                                break;
                        }
                        break;
                    //***********投标暂不考虑自定义***********
                    case CrmBizObjectType.Tender:
                        // Like plans, tenders always return an empty list.
                        switch (fieldName)
                        {

                            default:
                                break;
                        }
                        break;

                }
                // Object types matched by no case above also arrive here, still holding the
                // initial empty list.
                return result;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                // Custom CRM exceptions propagate unchanged with their original stack, so callers
                // can still catch them by type.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with the UNKNOWN_ERROR resource text, a CRLF, and
                // the full exception text, including its stack trace.
                new CrmLogger().Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                // The new ProgramException carries ex.Message and the code -1. The ex object
                // itself is not passed on, so its type and stack survive only in the log entry.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the value of a public instance property chosen by name, or null when none
        /// matches.
        /// </summary>
        public static object GetModelPropertyValue(object model, string propertyName)
        {
            // Gets the public instance properties, inherited ones included. model must be non-null
            // because GetType is called on it first. Taking the array before the rename below does
            // no harm, because the rename changes only the name searched for.
            PropertyInfo[] properties = model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            // EmployeeInfo lookups are redirected to companion properties; for example, "Gender"
            // reads GenderName and "LeaderTypeID" reads LeaderName. Other names, and all other
            // model types, are searched as given.
            if (model is EmployeeInfo)
            {
                switch (propertyName)
                {
                    case "WFDuty":
                        propertyName = "WorkFllowPostNameString";
                        break;
                    case "Marry":
                        propertyName = "MarryName";
                        break;
                    case "Gender":
                        propertyName = "GenderName";
                        break;
                    case "ResidenceRank":
                        propertyName = "ResidenceRankName";
                        break;
                    case "Department":
                        propertyName = "DepartmentName";
                        break;
                    case "LeaderTypeID":
                        propertyName = "LeaderName";
                        break;
                    case "Style":
                        propertyName = "StyleName";
                        break;
                }
            }

            // A linear, case-sensitive search in which the first property with an exactly equal
            // name wins. Passing "gender" would not match and would return null.
            foreach (var property in properties)
            {
                if (property.Name == propertyName)
                {
                    return property.GetValue(model, null);
                }

            }
            // A missing property returns null, the same as a property whose value is null, so
            // callers cannot tell the two cases apart.
            return null;
        }
        /// <summary>
        /// Either returns true or throws. It never returns false, so callers do not need to branch
        /// on the result.
        /// </summary>
        public static bool CheckCRMDBVersion()
        {
            string dbVer = DAL.GetCRMVer();
            // The database version must equal "9.85" exactly as text. For example, "9.85 " or
            // "9.850" fails this check.
            if ("9.85" != dbVer)
            {
                // The resource format string receives the expected version first and the version
                // found in the database second.
                throw new BusinessException(string.Format(Base.CRMDBVerError, "9.85", dbVer), null, -1);
            }
            return true;
        }

        ///获取当前CRM系统版本
        public static string GetCRMVer()
        {
            // Builds the version text from the base version plus the trimmed pack suffix.
            string dbVer = DAL.GetCRMVer();
            string dbVerPack = DAL.GetCRMVerPack();
            // The pack string must not be null, because Trim is called on it. A blank or
            // whitespace-only pack adds nothing. For example, "9.85" with " SP1 " gives "9.85
            // SP1".
            if (dbVerPack.Trim().Length > 0)
                dbVer = dbVer + " " + dbVerPack.Trim();
            // ProductName is prefixed with no separator, so any space between the name and the
            // version must already be part of the configured ProductName.
            return ZalvoLio.Frame.Configuration.Configuration.Instance.ProductName + dbVer;
        }

        public static string GetProductVer()
        {
            // Returns only the raw database version, without the pack suffix or product name that
            // GetCRMVer adds.
            return DAL.GetCRMVer();
        }

       
        /// <summary>
        /// Reads one attribute of one employee through the DAL and converts it to T.
        /// </summary>
        public static T GetEmployeeProperty<T>(string employee, string property)
        {
            object result = DAL.SelectEmployeeAttr(employee, property);

            // A database NULL arrives as DBNull.Value and maps to default(T), such as null for
            // string or 0 for int.
            if (result == DBNull.Value)
            {
                return default(T);
            }
            else
            {
                // A direct cast, which unboxes value types, so T must match the stored runtime
                // type exactly. A boxed Int32 requested as long throws InvalidCastException, and a
                // plain null result requested as a value type throws NullReferenceException.
                return (T)result;
            }
        }
    }
}
