/*
 * Static helpers that turn enum data into id/name lists for the mobile layer and fill avatar paths
 * on schedule and to-do items. Dynamic enums come from the shared CRMGetEnum provider and accept
 * either an EnumType value or its member name. Named enums are read from their .NET type, filtered
 * by the user's licensed modules, the Essence CRM flag and task settings, and labelled through
 * EnumNameConvert. GetNamedFieldValueRange reuses GetNamedEnumList, so both apply the same
 * exclusions. The head-icon methods look up each distinct creator's photo once per call and fall
 * back to a fixed default image.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using System.Collections;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using ZalvoLio.Mobile.Model;

namespace LorneDor.Bll
{
    /// <summary>
    /// 系统Util类 
    /// 提供通用的common处理
    /// </summary>
	public class Utility
    {
        /// <summary>
        /// One static provider serves all three dynamic-enum methods; it is created when the class
        /// is first used.
        /// </summary>
        public static readonly CRMGetEnum DynamicEnumManagerProvider = new CRMGetEnum();
        /// <summary>
        /// 获取动态枚举列表
        /// </summary>
        public static List<EnumInfo> GetDynamicEnumList(object enumType, LoginUserInfo user)
        {
            // enumType may be an EnumType value or its member name as a string; any other type
            // fails the string cast, and an unknown name makes Enum.Parse throw ArgumentException,
            // since this overload is case-sensitive.
            List<EnumItemInfo<EnumType>> li;
            if (enumType is EnumType)
            {
                li = DynamicEnumManagerProvider.GetList(user, (EnumType)enumType).List;
            }
            else
            {
                EnumType et = (EnumType)Enum.Parse(typeof(EnumType), (string)enumType);
                li = DynamicEnumManagerProvider.GetList(user, et).List;
            }
            List<EnumInfo> returnLst = new List<EnumInfo>();
            // A null or empty provider list yields an empty result, never null.
            if (li != null && li.Count > 0)
            {
                foreach (EnumItemInfo<EnumType> L in li)
                {
                    returnLst.Add(new EnumInfo { Id = L.ID, Name = L.Name });
                }
            }
            return returnLst;
        }


        /// <summary>
        /// Same lookup and parsing rules as GetDynamicEnumList, but each item becomes a
        /// KeyValuePair of ID and Name instead of an EnumInfo.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetEnumListWithKeyValue(object enumType, LoginUserInfo user)
        {
            List<EnumItemInfo<EnumType>> li;
            if (enumType is EnumType)
            {
                li = DynamicEnumManagerProvider.GetList(user, (EnumType)enumType).List;
            }
            else
            {
                EnumType et = (EnumType)Enum.Parse(typeof(EnumType), (string)enumType);
                li = DynamicEnumManagerProvider.GetList(user, et).List;
            }
            List<KeyValuePair<string, string>> returnLst = new List<KeyValuePair<string, string>>();
            if (li != null && li.Count > 0)
            {
                foreach (EnumItemInfo<EnumType> L in li)
                {
                    // ID is a string here, as GetDynamicFieldValueRange passes it directly as a
                    // key, so ToString yields the same text.
                    returnLst.Add(new KeyValuePair<string, string>(L.ID.ToString(), L.Name));
                }
            }
            return returnLst;
        }

        /// <summary>
        /// 获取Named枚举列表
        /// </summary>
        public static List<EnumInfo> GetNamedEnumList(Type enumType, LoginUserInfo user)
        {
            // GetValues and GetNames both return members ordered by their unsigned value, so index
            // i refers to the same member in both arrays used below.
            Array itemVals = Enum.GetValues(enumType);
            //过滤某些枚举项
            List<Enum> exList = new List<Enum>();
            if (enumType == typeof(FormType))
            {
                exList.Add(FormType.Mobile);
            }
            if (enumType == typeof(FormFieldShowType))
            {
                exList.Add(FormFieldShowType.RelatedInfo);
                exList.Add(FormFieldShowType.BusinessLog);
                exList.Add(FormFieldShowType.ExpandSpaceLine);
            }
            //临时替代方案
            if (enumType == typeof(CommonPersonalGroupType) || enumType == typeof(FavoriteType)
                || enumType == typeof(ContentTemplateType) || enumType == typeof(TaskTempletType))
            {
                // For these four types visibility depends on the modules the user has rights to
                // and on the Essence edition, both read once here and shared by all four branches.
                HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(user.TypeID);
                bool isESCRM = ModuleValidateManager.Instance.IsEssenceCRM;
                if (enumType == typeof(TaskTempletType))
                {
                    // Each task period is hidden in the Essence edition or when its switch in the
                    // action config is off; day is tied to EventTaskEnable rather than a day-named
                    // switch.
                    ActionConfigInfo config = SystemConfigManager.Create<ZalvoLio.Model.ActionConfigInfo>(true);
                    foreach (TaskTempletType ctt in itemVals)
                    {
                        
                        switch (ctt)
                        {
                            case TaskTempletType.day:
                                if (isESCRM || !config.EventTaskEnable)
                                {
                                    exList.Add(ctt);
                                }
                                break;
                            case TaskTempletType.month:
                                if (isESCRM || !config.MonthTaskEnable)
                                {
                                    exList.Add(ctt);
                                }
                                break;
                            case TaskTempletType.quarter:
                                if (isESCRM || !config.QuarterTaskEnable)
                                {
                                    exList.Add(ctt);
                                }
                                break;
                            case TaskTempletType.year:
                                if (isESCRM || !config.YearTaskEnable)
                                {
                                    exList.Add(ctt);
                                }
                                break;
                        }
                    }
                }
                if (enumType == typeof(CommonPersonalGroupType))
                {
                    foreach (CommonPersonalGroupType cp in itemVals)
                    {
                        switch (cp)
                        {
                            // Log and group members belonging to one module are hidden together
                            // when the user lacks that module, and some pairs are hidden in the
                            // Essence edition as well. Example: without KH_Moudle both
                            // LogOfCustomer and Customer are dropped.
                            case CommonPersonalGroupType.LogOfCustomer:
                            case CommonPersonalGroupType.Customer:
                                if (!modules.Contains(SoftWareMoudle.KH_Moudle))
                                {
                                    exList.Add(cp);
                                }
                                break;
                            case CommonPersonalGroupType.LogOfActivity:
                            case CommonPersonalGroupType.活动组:
                                if (isESCRM || !modules.Contains(SoftWareMoudle.HD_Moudle))
                                {
                                    exList.Add(cp);
                                }
                                break;
                            case CommonPersonalGroupType.LogOfOpportunity:
                            case CommonPersonalGroupType.跟单组:
                                if (!modules.Contains(SoftWareMoudle.XS_Moudle))
                                {
                                    exList.Add(cp);
                                }
                                break;
                            case CommonPersonalGroupType.LogOfContact:
                            case CommonPersonalGroupType.Contact:
                                if (isESCRM || !modules.Contains(SoftWareMoudle.Contacts))
                                {
                                    exList.Add(cp);
                                }
                                break;
                            case CommonPersonalGroupType.LogOfClue:
                                if (!modules.Contains(SoftWareMoudle.Clue))
                                {
                                    exList.Add(cp);
                                }
                                break;
                            case CommonPersonalGroupType.LogOfClaim:
                                if (!modules.Contains(SoftWareMoudle.FW_Moudle))
                                {
                                    exList.Add(cp);
                                }
                                break;
                            case CommonPersonalGroupType.WorkFlowApprovalConfig:
                                if (isESCRM || !modules.Contains(SoftWareMoudle.GZL_Moudle))
                                {
                                    exList.Add(cp);
                                }
                                break;
                            case CommonPersonalGroupType.UserGroup:
                                if (!modules.Contains(SoftWareMoudle.USER_GROUP_MANAGE))
                                {
                                    exList.Add(cp);
                                }

                                break;
                            case CommonPersonalGroupType.ProdOfCouponType:
                            case CommonPersonalGroupType.ProdOfVolume:
                                if (isESCRM || !modules.Contains(SoftWareMoudle.Intergral))
                                {
                                    exList.Add(cp);
                                }
                                break;
                        }
                    }
                    // LogOfPricingRequest is hidden in every case, whatever modules the user has.
                    exList.Add(CommonPersonalGroupType.LogOfPricingRequest);
                }
                if (enumType == typeof(FavoriteType))
                {
                    foreach (FavoriteType ft in itemVals)
                    {
                        switch (ft)
                        {
                            // KnowledgeCenter and product both depend on the Knowledge module;
                            // WebSite depends on GSPT_Moudle.
                            case FavoriteType.KnowledgeCenter:
                            case FavoriteType.product:
                                if (!modules.Contains(SoftWareMoudle.Knowledge))
                                {
                                    exList.Add(ft);
                                }
                                break;
                            case FavoriteType.WebSite:
                                if (!modules.Contains(SoftWareMoudle.GSPT_Moudle))
                                {
                                    exList.Add(ft);
                                }
                                break;
                        }
                    }

                }
                if (enumType == typeof(ContentTemplateType))
                {
                    foreach (ContentTemplateType ctt in itemVals)
                    {
                        switch (ctt)
                        {
                            // Each content template depends on one module; EMailMarketing is also
                            // hidden in the Essence edition.
                            case ContentTemplateType.Mail:
                                if (!modules.Contains(SoftWareMoudle.KH_Moudle))
                                {
                                    exList.Add(ctt);
                                }
                                break;
                            case ContentTemplateType.SMS:
                                if (!modules.Contains(SoftWareMoudle.XS_Moudle))
                                {
                                    exList.Add(ctt);
                                }
                                break;
                            case ContentTemplateType.BBS:
                                if (!modules.Contains(SoftWareMoudle.GSPT_Moudle))
                                {
                                    exList.Add(ctt);
                                }
                                break;
                            case ContentTemplateType.EMailMarketing:
                                if (isESCRM || !modules.Contains(SoftWareMoudle.FW_Moudle))
                                {
                                    exList.Add(ctt);
                                }
                                break;
                            case ContentTemplateType.InstanceClaim:
                                if (!modules.Contains(SoftWareMoudle.USER_GROUP_MANAGE))
                                {
                                    exList.Add(ctt);
                                }
                                break;
                        }
                    }

                }
            }
            // If the type has no display-name table, or the table is empty, the method returns an
            // empty list even though the enum has members.
            Hashtable htEnumDisplayName = EnumNameConvert.GetNamedEnumNameDict(enumType);
            List<EnumInfo> returnLst = new List<EnumInfo>();
            if (htEnumDisplayName != null && htEnumDisplayName.Count > 0)
            {
                var itemNames = Enum.GetNames(enumType);
                // The cast works only for enums whose underlying type is int: the runtime lets an
                // int-backed enum array be viewed as int[], while other underlying types throw
                // InvalidCastException.
                var intVals = (int[])itemVals;
                string itemName = string.Empty;
                for (var i = 0; i < itemNames.Length; i++)
                {
                    // A member is kept unless some excluded value's ToString equals its name.
                    // Example: for FormType, Mobile is dropped and each other member is added with
                    // its display name and its integer value as text for Id.
                    if (!(exList != null && exList.Count > 0
                        && exList.FindAll((Enum item) => { return item.ToString() == itemNames[i]; }).Count > 0))
                    {
                        itemName = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, itemNames[i]), htEnumDisplayName);
                        returnLst.Add(new EnumInfo { Name = itemName, Id = intVals[i].ToString() });
                    }
                }
            }
            return returnLst;
        }

        /// <summary>
        /// 赋值日程头像图片地址
        /// </summary>
        public static void SetScheduleHeadIcon(List<object> items, LoginUserInfo user)
        {
            //帐户信息提示头像信息（改为每个对象只取1条，第一位的头像）
            AnnexManager annexManager = new AnnexManager(user);
            // One AnnexManager and one filter serve all items; the filter's CobjectTypeID is
            // overwritten before each lookup.
            AnnexFilter annexFilter = new AnnexFilter()
            {
                CobjectType = ZalvoLio.Model.CrmBizObjectType.EmployeePhoto
            };
            // Cache from creator TypeID to picture path, local to this call, so each creator's
            // photos are queried once; items by creators A, A and B cause two GetList calls.
            // CreatorTypeID must not be null, as Dictionary rejects null keys.
            Dictionary<string, string> dicfilepath = new Dictionary<string, string>();
            // Every element must be a LightScheduleBaseTdInfo; the foreach cast throws
            // InvalidCastException for any other object.
            foreach (LightScheduleBaseTdInfo scheduleInfo in items)
            {
                if (dicfilepath.ContainsKey(scheduleInfo.CreatorTypeID))
                {
                    scheduleInfo.HeadPicture = dicfilepath[scheduleInfo.CreatorTypeID];
                }
                else
                {
                    annexFilter.CobjectTypeID = scheduleInfo.CreatorTypeID;
                    List<AnnexInfo> annexInfos = annexManager.GetList(annexFilter, true);
                    // The first returned annex's path is used when it is non-blank; otherwise,
                    // including when nothing is found, the fixed default image path is stored and
                    // cached like a real one.
                    scheduleInfo.HeadPicture = annexInfos != null && annexInfos.Count > 0 && !string.IsNullOrWhiteSpace(annexInfos[0].FilePath) ? annexInfos[0].FilePath : "/Resources/imgs/nophoto_weixin_single.png";
                    dicfilepath.Add(scheduleInfo.CreatorTypeID, scheduleInfo.HeadPicture);
                }
            }
        }


        /// <summary>
        /// 赋值ToDoInfo头像图片地址
        /// </summary>
        public static void SetToDoInfoHeadIcon(List<object> items, LoginUserInfo user)
        {
            //帐户信息提示头像信息（改为每个对象只取1条，第一位的头像）
            AnnexManager annexManager = new AnnexManager(user);
            AnnexFilter annexFilter = new AnnexFilter()
            {
                CobjectType = ZalvoLio.Model.CrmBizObjectType.EmployeePhoto
            };
            Dictionary<string, string> dicfilepath = new Dictionary<string, string>();
            foreach (ToDoInfo toDoInfo in items)
            {
                if (dicfilepath.ContainsKey(toDoInfo.CreatorTypeID))
                {
                    toDoInfo.HeadPicture = dicfilepath[toDoInfo.CreatorTypeID];
                }
                else
                {
                    annexFilter.CobjectTypeID = toDoInfo.CreatorTypeID;
                    List<AnnexInfo> annexInfos = annexManager.GetList(annexFilter, true);
                    toDoInfo.HeadPicture = annexInfos != null && annexInfos.Count > 0 && !string.IsNullOrWhiteSpace(annexInfos[0].FilePath) ? annexInfos[0].FilePath : "/Resources/imgs/nophoto_weixin_single.png";
                    dicfilepath.Add(toDoInfo.CreatorTypeID, toDoInfo.HeadPicture);
                }
            }
        }

        /// <summary>
        /// 获取动态枚举列表
        /// </summary>
        public static List<KeyValuePair<string, string>> GetDynamicFieldValueRange(object enumType, LoginUserInfo user)
        {
            // Same parsing rules as GetDynamicEnumList; the pairs equal those of
            // GetEnumListWithKeyValue because ID is already a string.
            List<EnumItemInfo<EnumType>> li;
            if (enumType is EnumType)
            {
                li = DynamicEnumManagerProvider.GetList(user, (EnumType)enumType).List;
            }
            else
            {
                EnumType et = (EnumType)Enum.Parse(typeof(EnumType), (string)enumType);
                li = DynamicEnumManagerProvider.GetList(user, et).List;
            }
            List<KeyValuePair<string, string>> returnLst = new List<KeyValuePair<string, string>>();
            if (li != null && li.Count > 0)
            {
                foreach (EnumItemInfo<EnumType> L in li)
                {
                    returnLst.Add(new KeyValuePair<string, string>(L.ID, L.Name));
                }
            }
            return returnLst;
        }

        /// <summary>
        /// 获取Named枚举列表
        /// </summary>
        public static List<KeyValuePair<string, string>> GetNamedFieldValueRange(Type enumType, LoginUserInfo user)
        {
            // Inherits every exclusion of GetNamedEnumList and its empty result when the type has
            // no display names; each key is the member's integer value as text.
            List<EnumInfo> li = GetNamedEnumList(enumType, user);
            List<KeyValuePair<string, string>> returnLst = new List<KeyValuePair<string, string>>();
            if (li != null && li.Count > 0)
            {
                foreach (EnumInfo L in li)
                {
                    returnLst.Add(new KeyValuePair<string, string>(L.Id, L.Name));
                }
            }
            return returnLst;
        }
    }
}
