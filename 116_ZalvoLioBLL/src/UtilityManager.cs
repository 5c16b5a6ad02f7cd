/*
 * Static helpers for a CRM business layer. They resolve serial-number type IDs, build option lists
 * for advanced-query conditions on enumerable fields, read a model property by name through
 * reflection, check the database version and build a version display string. Query options come
 * from one of four sources, depending on object type and field name: fixed enum values, dictionary
 * enum lists, classification tree nodes, or dynamic field options. Each method that calls
 * UtilityManagerDAL creates its own instance, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;


namespace ZalvoLio.BLL
{
    /// <summary>
    /// 通用业务功能管理
    /// </summary>
    public class UtilityManager:CrmBllBase
    {
        /// <summary>
        /// 获取对象的流水号类型ID
        /// </summary>
        /// <param name="obType">对象类型</param>
        /// <param name="ownerTypeID">对象类型ID（如果不是对象本身就是类型ID,传入空）</param>
        /// <returns>流水号类型ID</returns>
        public static string GetSerialNumber(CrmBizObjectType obType, string ownerTypeID)
        {
            // A new DAL is created per call. The whole mapping from object type and owner type ID
            // to a serial-number type ID happens in the DAL.
            UtilityManagerDAL dal = new UtilityManagerDAL();
            return dal.GetSerialNumberTypeID(obType, ownerTypeID);
        }


        /// <summary>
        /// 取数据字典（110 的 CRMGetEnum）中某类枚举的选项，转成高级查询用的 EnumItemInfo
        /// </summary>
        private static List<EnumItemInfo> GetDictEnumItems(EnumType type, LoginUserInfo curUser)
        {
            // Copies ID, Name, Type, OrderIndex and Params from each dictionary entry into a new
            // EnumItemInfo, keeping the dictionary's order.
            return new ZalvoLio.PubBusiness.Dict.CRMGetEnum().GetList(curUser, type).List
                .Select(o => new EnumItemInfo { ID = o.ID, Name = o.Name, Type = o.Type, OrderIndex = o.OrderIndex, Params = o.Params }).ToList();
        }

        #region 获取可供高级查询方案条件设置的可枚举字段选项集
        /// <summary>
        /// 获取可供高级查询方案条件设置的可枚举字段选项集
        /// </summary>
        public static List<EnumItemInfo> GetAdvancedQueryEnumableList(CrmBizObjectType objectType, string fieldName, LoginUserInfo curUser,int template=1)
        {
            // Starts empty, so an unmatched object type or field name returns an empty list rather
            // than null. For example, SalesTask with any field other than STATUS or STYLE returns
            // empty.
            List<EnumItemInfo> list = new List<EnumItemInfo>();
            try
            {
                switch (objectType)
                {
                    case CrmBizObjectType.Linkman://TAG_LINKMAN_SEX,TAG_LINKMAN_CLASSIFICATION1
                        switch (fieldName)
                        {
                            // Options come from the SexType enum in the fixed order Male, then
                            // FeMale. ID is the enum member name as a string, and Name is its
                            // display name.
                            case "TAG_LINKMAN_SEX":
                                list.Add(
                                    new EnumItemInfo()
                                    {
                                        Name = EnumNameConvert.GetNamedEnumItemDisplayName(
                                            SexType.Male),
                                        ID = SexType.Male.ToString()
                                    });
                                list.Add(
                                    new EnumItemInfo()
                                    {
                                        Name = EnumNameConvert.GetNamedEnumItemDisplayName(
                                            SexType.FeMale),
                                        ID = SexType.FeMale.ToString()
                                    });
                                break;
                            case "TAG_LINKMAN_CLASSIFICATION1":
                                list = GetDictEnumItems(EnumType.LinkManClassification1, curUser);
                                break;
                            default:
                                // Any other linkman field is treated as a dynamic custom field. It
                                // passes 0 in the position where the Interunit branch passes the
                                // template.
                                DynamicOptionManager optionManager = new DynamicOptionManager(CrmBizObjectType.Linkman, 0, 0, fieldName);
                                Dictionary<string, string> values = optionManager.GetList();
                                if (values != null)
                                {
                                    // Only the dictionary values are used: each value becomes both
                                    // ID and Name and the keys are dropped. A condition therefore
                                    // matches on the option text itself.
                                    list = values.Select(kv => new EnumItemInfo {ID = kv.Value, Name = kv.Value}).ToList();                                

                                }
                                break;
                        }
                        
                        break;
                    case CrmBizObjectType.Interunit://TAG_INTERUNIT_CLASSIFICATION1-4,TAG_INTERUNIT_EXPANFIELD1-3
                        switch (fieldName)
                        {
                            case "TAG_INTERUNIT_CLASSIFICATION1":
                            case "TAG_INTERUNIT_CLASSIFICATION2":
                            case "TAG_INTERUNIT_CLASSIFICATION3":
                            case "TAG_INTERUNIT_CLASSIFICATION4":
                            case "TAG_INTERUNIT_EXPANFIELD1":
                            case "TAG_INTERUNIT_EXPANFIELD2":
                            case "TAG_INTERUNIT_EXPANFIELD3":
                                // Defaults to Classification1, and the inner switch overrides it
                                // for the other six field names. CLASSIFICATION1 has no inner case
                                // and keeps this default.
                                TreeType treeType = TreeType.Interunit_Classification1Name;
                                switch (fieldName)
                                {
                                    case "TAG_INTERUNIT_CLASSIFICATION2":
                                        treeType = TreeType.Interunit_Classification2Name;
                                        break;
                                    case "TAG_INTERUNIT_CLASSIFICATION3":
                                        treeType = TreeType.Interunit_Classification3Name;
                                        break;
                                    case "TAG_INTERUNIT_CLASSIFICATION4":
                                        treeType = TreeType.Interunit_Classification4Name;
                                        break;
                                    case "TAG_INTERUNIT_EXPANFIELD1":
                                        treeType = TreeType.CustomerExpanField1;
                                        break;
                                    case "TAG_INTERUNIT_EXPANFIELD2":
                                        treeType = TreeType.CustomerExpanField2;
                                        break;
                                    case "TAG_INTERUNIT_EXPANFIELD3":
                                        treeType = TreeType.CustomerExpanField3;
                                        break;
                                }
                                // The template argument is passed through to the tree lookup, so
                                // different templates can yield different node sets.
                                List<TreeNodeInfo> treeNodes = new TreeCommonManager(treeType).GetList(curUser, template);
                                if (treeNodes != null)
                                {
                                    // Skips nodes with an empty or null Name and nodes whose
                                    // ParentID is exactly "000000". Each surviving node
                                    // contributes its TypeID as ID and its Name as Name.
                                    list =
                                        treeNodes.Where(item => !string.IsNullOrEmpty(item.Name) && item.ParentID!="000000").Select(item => new EnumItemInfo() {ID = item.TypeID,Name = item.Name})
                                            .ToList();
                                }
                                break;
                            default:
                                // Unlike the Linkman branch, this one passes the caller's template
                                // to the dynamic option manager.
                                DynamicOptionManager optionManager = new DynamicOptionManager(CrmBizObjectType.Interunit, template, 0, fieldName);
                                Dictionary<string, string> values = optionManager.GetList();
                                if (values != null)
                                {
                                    list = values.Select(kv => new EnumItemInfo { ID = kv.Value, Name = kv.Value }).ToList();

                                }
                                break;
                        }         
                        break;
                    case CrmBizObjectType.SalesTask://TAG_SALESTASK_STATUS,TAG_SALESTASK_STYLE
                        switch(fieldName)
                        {
                            case "TAG_SALESTASK_STATUS":
                                list = GetDictEnumItems(EnumType.SaleTaskState, curUser);
                                break;
                            case "TAG_SALESTASK_STYLE":
                                list = GetDictEnumItems(EnumType.SalesTaskStyle, curUser);
                                break;
                        }
                        break;
                }

            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown with a bare throw, which keeps their original
                // stack trace and skips the logging below.
                throw;
            }
            catch (Exception e)
            {
                // Any other exception is logged with its full text and then replaced by a
                // ProgramException that carries only the message. The original exception is not
                // attached to the new one.
                new CrmLogger().Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
            
            // Reached only when no exception occurred. The list may be empty but is never null
            // here.
            return list;
        }


        #endregion

        #region 获取业务模型对象的某个属性的值

        /// <summary>
        /// 获取业务模型对象的某个属性的值
        /// </summary>
        /// <param name="model">业务模型</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>值</returns>
        public static object GetModelPropertyValue(object model, string propertyName)
        {
            // A null model fails on GetType before any lookup happens.
            Type type = model.GetType();
            // Only public instance properties are searched, so static or non-public properties are
            // never matched.
            System.Reflection.PropertyInfo[] ps = type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            // For EmployeeInfo, some raw field names are redirected to their display-name
            // properties. For example, "Gender" reads GenderName and "LeaderTypeID" reads
            // LeaderName. Other model types use the name exactly as passed.
            if(model is EmployeeInfo)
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
                    case "Style":
                        propertyName = "StyleName";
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
                    default:
                        break;
                }
            }

            foreach(System.Reflection.PropertyInfo p in ps)
            {
                // Uses ordinal, case-sensitive equality, so "gender" does not match "Gender". The
                // first property whose name matches is returned.
                if(p.Name==propertyName)
                {
                    return p.GetValue(model, null);
                }
            }
            // Returned when no property matches, which a caller cannot tell apart from a property
            // whose value is null.
            return null;
        }
        #endregion

        #region 检验CRM数据库版本是否正确
        /// <summary>
        /// 检验CRM数据库版本是否正确
        /// </summary>
        public static bool CheckCRMDBVersion()
        {
            UtilityManagerDAL dal = new UtilityManagerDAL();
            // Uses the same DAL call that GetCRMVer uses for its version number.
            string dbVer = dal.GetCRMVer();

            // Exact string comparison: any difference, including padding whitespace, fails. A
            // mismatch throws rather than returning false, so the method only ever returns true.
            if("9.041"!=dbVer)
            {
                // The message is formatted with the expected version first and the database
                // version second.
                throw new BusinessException(string.Format(UILang.Base.CRMDBVerError, "9.041", dbVer));
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 获取CRM程序版本信息
        /// </summary>
        public static string GetCRMVer()
        {
            UtilityManagerDAL dal = new UtilityManagerDAL();
            string ver = dal.GetCRMVer();
            // Reads the pack text separately. It is trimmed and appended after one space only when
            // non-blank. For example, version "A" with pack " B " becomes "A B", and a
            // whitespace-only pack leaves "A" unchanged.
            string pack = dal.GetCRMVerPack();
            if (pack.Trim().Length > 0)
            {
                ver += " " + pack.Trim();
            }
            // Fallback label used when ProductType matches none of the cases below.
            string type = "未知版本";
            // Every label ends with a space so it stays separated from the version text in the
            // final concatenation.
            switch (ZalvoLio.Frame.Configuration.Configuration.Instance.ProductType)
            {
                case ZalvoLio.Frame.Const.ProductType.CRMCooperation:
                    type = "星途CRM 协同版 ";
                    break;
                case ZalvoLio.Frame.Const.ProductType.CRMFront:
                    type = "星途CRM SAAS版 ";
                    break;
                case ZalvoLio.Frame.Const.ProductType.CRMModules:
                    type = "星途CRM 分模块版 ";
                    break;
                case ZalvoLio.Frame.Const.ProductType.CRMTraining:
                    type = "星途CRM 培训行业版 ";
                    break;
                case ZalvoLio.Frame.Const.ProductType.CRM_Grasp_Mass:
                    type = "云帆CRM 大众版 ";
                    break;
                case ZalvoLio.Frame.Const.ProductType.CRM_Grasp_Standard:
                    type = "云帆CRM 标准版 ";
                    break;
                case ZalvoLio.Frame.Const.ProductType.OA_Collaboration:
                    type = "星途协同OA ";
                    break;
                case ZalvoLio.Frame.Const.ProductType.CRM_Grasp_Mass_Advanced:
                    type = "云帆CRM 大众增强版 ";
                    break;
            }

            // Result is the product label followed by the version and any pack suffix.
            return type+ver;
        }
    }
}
