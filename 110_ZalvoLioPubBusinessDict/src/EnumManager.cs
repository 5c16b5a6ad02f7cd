/*
 * Manages the items of one configurable dictionary list at a time, selected by an EnumType value,
 * on top of the generic EnumManagerGenerics base. Every read and write first asks
 * SelectEnumDatabaseInfo for a DynamicEnumDatabaseInfo that describes the table, key, name and
 * sort columns and any row filter for the current type. That descriptor then goes to the data
 * layer _dal. After their data change, Add, Edit, Remove and SaveSortData write an operation log
 * through GetBizObjectType and the Get*LogAction mappers, but only for types WriteLog accepts.
 * ChangeEnumType switches the active type, and a type name that does not parse is routed to a
 * custom-type handler.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.GenericsEnumManager;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Common.Resources;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZalvoLio.PubBusiness.Dict
{
    /// <summary>
    /// 业务层：字典管理
    /// </summary>
    public class EnumManager : EnumManagerGenerics<EnumType>
    {
        /// <summary>
        /// Holds the raw type name given to ChangeEnumType(string) when it does not parse as an
        /// EnumType, and is empty after any successful change. SelectEnumDatabaseInfo reads it only
        /// in the CustomType_0 case, where it is handed to onCustomTypeDbInfoHandler, so it must be
        /// set before any query on a custom type.
        /// </summary>
        private string _enumType_str=string.Empty;
        /// <summary>
        /// 字典管理
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <param name="m_LoginUserInfo">登录</param>
        public EnumManager(EnumType enumType, LoginUserInfo m_LoginUserInfo)
            : base(enumType, m_LoginUserInfo)
        {
        }

        /// <summary>
        /// 字典管理(当前网页登录用户)
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        public EnumManager(EnumType enumType)
            : this(enumType, ZalvoLio.Common.Web.WebCurrentUserInfo.CurrentUserInfo)
        {
        }

        /// <summary>
        /// 管理员查询：员工类型按是否外部员工样式筛选(null 全部)
        /// </summary>
        public ListAndTotalCount<EnumItemInfo<EnumType>> GetListByAdmin(bool? isOutEmployeeStyle)
        {
            // Passes true for IsAdmin whoever is logged in, so the per-user AnnexQueryFilter
            // branches in SelectEnumDatabaseInfo (EmployStyle, SalesTaskStyle) take their
            // unfiltered form here. The current user's TypeID is still passed for types that
            // filter by creator.
            DynamicEnumDatabaseInfo dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, true);
            // Adds the employee-style scope condition to the descriptor before the query runs.
            // isOutEmployeeStyle is passed through unchanged, and per the summary null asks for
            // every item.
            CRMGetEnum.AppendScopeFilter(dbinfo, _enumType, isOutEmployeeStyle, null);
            List<EnumItemInfo<EnumType>> ret = new List<EnumItemInfo<EnumType>>();
            // Each row of the returned table becomes one item, constructed from the row and the
            // same descriptor that produced the query.
            foreach (DataRow dr in _dal.SelectList(dbinfo).Rows)
            {
                // Type comes from the manager's current _enumType, not from the row, so every item
                // in the result carries the active type.
                ret.Add(new EnumItemInfo<EnumType>(dr, dbinfo) { Type = _enumType });
            }
            // No paging is applied and TotalCount is simply the number of rows loaded. For
            // example, 7 rows give TotalCount 7 and a 7-item List, and an empty table gives 0 and
            // an empty list.
            return new ListAndTotalCount<EnumItemInfo<EnumType>>() { TotalCount = ret.Count, List = ret };
        }

        /// <summary>
        /// 转换枚举类型
        /// </summary>
        /// <param name="enumType"></param>
        public override void ChangeEnumType(string enumType)
        {
            // Enum.Parse is case-sensitive here and also accepts a numeric string. So "Fax"
            // selects EnumType.Fax, while "fax", an unknown name or a null argument throws and
            // lands in the catch block.
            try
            {
                _enumType = (EnumType)Enum.Parse(typeof(EnumType), enumType);
                // Clearing the stored name after a successful parse keeps a name from an earlier
                // failed parse from being reused by a later CustomType_0 lookup.
                _enumType_str = string.Empty;
            }
            catch
            {
                // Any parse failure selects the catch-all CustomType_0 and keeps the original
                // text. The unknown name is then resolved later through onCustomTypeDbInfoHandler
                // instead of failing here.
                _enumType = EnumType.CustomType_0;
                _enumType_str = enumType;
            }
        }

        /// <summary>
        /// Sets the active type directly and clears the custom name. The typed overload therefore
        /// never reuses an old custom name; if CustomType_0 itself is passed, the handler receives
        /// an empty string.
        /// </summary>
        public override void ChangeEnumType(EnumType enumType)
        {
            _enumType = enumType;
            _enumType_str = string.Empty;
        }

        /// <summary>
        /// 新增一条记录(如联系人类型信息)
        /// </summary>
        /// <param name="o">添加的信息</param>
        public override void Add(EnumItemInfo<EnumType> o)
        {
            // The descriptor is chosen from the manager's current type, not from o.Type, so the
            // item is written to whichever table the active type maps to. IsAdmin only matters for
            // types whose filter depends on it.
            DynamicEnumDatabaseInfo dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
            // Duplicate names are rejected before anything is written. CheckRepeat returns true
            // when any row already has this name, and also when the data layer returns no table at
            // all.
            if (CheckRepeat(o.Name, dbinfo, false, string.Empty))
                throw new BusinessException(UILang.Base.ENUMITEM_ISEXIST);

            // The extra column values are chosen from the item's own Type, which may differ from
            // the manager's active type used for the descriptor and the log.
            switch (o.Type)
            {
                case EnumType.FeeStyle:
                case EnumType.ActivityStyle:
                    // Params may arrive null, so a dictionary is created before the fixed ParentID
                    // value is added for FeeStyle and ActivityStyle rows.
                    if (o.Params == null)
                        o.Params = new Dictionary<string, string>();
                    // Dictionary.Add throws ArgumentException if the caller already supplied a
                    // ParentID key, so an item of these two types must not carry one when passed
                    // in.
                    o.Params.Add("ParentID", "00001");
                    break;
                case EnumType.ScheduleType:
                    if (o.Params == null)
                        o.Params = new Dictionary<string, string>();
                    // The creator's TypeID stamped here matches the CreatorTypeID filter in the
                    // ScheduleType descriptor, so a user's later queries find the items that user
                    // added. As with ParentID, a CreatorTypeID key already present in Params makes
                    // Add throw.
                    o.Params.Add("CreatorTypeID", CurrentUserInfo.TypeID);
                    break;
            }
            // The insert runs only after the duplicate check and the parameter setup. The
            // descriptor, with any TypeIDSql or UserParamFieldNames it carries, goes to the data
            // layer together with the item.
            _dal.Insert(dbinfo, o);

            ///写操作记录日志
            if (WriteLog(_enumType))
            {
                // Logging comes after the insert, so a failed insert or a rejected duplicate
                // leaves no log entry. WriteLog has already screened out every type the action
                // mapper would throw on.
                LogAction action = GetAddLogAction(_enumType);

                // The message is the action's display name, then the log's Seg separator, then the
                // new value in brackets. For a new item named VIP the tail reads 值【VIP】.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                    action, GetBizObjectType(_enumType), EnumNameConvert.GetNamedEnumItemDisplayName(action) + LogInfoManager.Singleton.Seg + "值【" + o.Name + "】");
            }
        }

        /// <summary>
        /// 编辑一条记录(如联系人类型)
        /// </summary>
        /// <param name="o">要修改的信息</param>
        public override void Edit(EnumItemInfo<EnumType> o)
        {
            // Uses the same descriptor selection as Add, and the descriptor serves both the
            // duplicate check and the update.
            DynamicEnumDatabaseInfo dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
            // The stored item is loaded before the update so its old name is still available for
            // the duplicate check and for the log message. Read after _dal.Update, it would
            // already show the new name.
            EnumItemInfo<EnumType> thisone = GetItem(o.ID);

            switch (_enumType)
            {
                default:
                    // The switch has only a default branch, so every type gets the same check.
                    // CheckRepeat is called with excludeSelf true and the old name, so the lookup
                    // leaves that name out. Renaming an item to its current name is the case this
                    // exclusion covers.
                    if (CheckRepeat(o.Name, dbinfo, true, thisone.Name))
                        throw new BusinessException(UILang.Base.ENUMITEM_ISEXIST);
                    break;
            }

            // o is written as given. o.Type is not consulted on this path.
            _dal.Update(dbinfo, o);

            ///写操作记录日志
            if (WriteLog(_enumType))
            {
                // As in Add, only types that pass WriteLog are logged, and GetEditLogAction has a
                // case for each of them.
                LogAction action = GetEditLogAction(_enumType);

                // The message records both names. For example, renaming A to B logs 将原值：【A】更新为：【B】
                // after the action name and separator.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                    action, GetBizObjectType(_enumType), EnumNameConvert.GetNamedEnumItemDisplayName(action) + LogInfoManager.Singleton.Seg + "将原值：【" + thisone.Name + "】更新为：【" + o.Name + "】");
            }
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="enumIds">ids</param>
        /// <param name="enumNames">names</param>
        public override void Remove(List<string> enumIds, List<string> enumNames)
        {
            // An empty id list does nothing at all: no descriptor lookup, no delete and no log.
            // Even an unset type does not throw in that case.
            if (enumIds.Count > 0)
            {
                // The descriptor is looked up only when there is something to delete. An unset or
                // unknown type throws a BusinessException here, before any delete.
                DynamicEnumDatabaseInfo dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
                switch (_enumType)
                {
                    default:
                        // All listed ids go to the data layer in one call. For EmployStyle and
                        // MeetRoomFacility the descriptor also carries RemoveRelationAction
                        // statements.
                        _dal.DeleteItemById(dbinfo, enumIds);
                        break;
                }

                ///写操作记录日志
                if (WriteLog(_enumType) && enumNames.Count > 0)
                {
                    // The log is skipped when enumNames is empty even though the delete has
                    // already run. Callers that want an audit entry must pass the names alongside
                    // the ids, and the two lists are not checked against each other.
                    LogAction action = GetDelLogAction(_enumType);

                    // Names are joined with commas, so deleting items named A and B logs
                    // 将值：【A,B】删除.
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                        action, GetBizObjectType(_enumType), EnumNameConvert.GetNamedEnumItemDisplayName(action) + LogInfoManager.Singleton.Seg + "将值：【" + string.Join(",", enumNames.ToArray()) + "】删除");
                }
            }
        }

        /// <summary>
        /// 保存排序数据
        /// </summary>
        /// <param name="sortdata">排序数据 形式"ID1:ID2:ID3:ID4:ID5:ID6:ID7"</param>
        public override void SaveSortData(string sortdata)
        {
            // sortdata has no guard here. It goes unchanged to the data layer in the ID list
            // format described in the summary.
            DynamicEnumDatabaseInfo dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
            switch (_enumType)
            {
                default:
                    _dal.UpdateSortData(dbinfo, sortdata);
                    break;
            }

            ///写操作记录日志
            if (WriteLog(_enumType))
            {
                // The sort log carries only the action's display name, with no separator and no
                // values, so the new order itself is not recorded.
                LogAction action = GetSortLogAction(_enumType);

                LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                    action, GetBizObjectType(_enumType), EnumNameConvert.GetNamedEnumItemDisplayName(action));
            }
        }
#region 私有方法
        /// <summary>
        /// 获取是否写入日志
        /// </summary>
        public bool WriteLog(EnumType type)
        {
            // This list and the five mappers below (GetBizObjectType and the four action mappers)
            // cover the same 26 types. The mappers are only called after WriteLog returns true,
            // which is why they can throw on anything else. Adding a type here without a case in
            // every mapper would make Add, Edit, Remove or SaveSortData throw after their data
            // change has already been made.
            switch (type)
            {
                case EnumType.EmployStyle:
                case EnumType.DutyTable:
                case EnumType.MyTaskResualt:
                case EnumType.ServiceProcessClass1:
                case EnumType.ActivityStyle:
                case EnumType.ContractClassfication1:
                case EnumType.FeeStyle:
                case EnumType.FeeClassification1:
                case EnumType.ActivityClassification1:
                case EnumType.ActivityClassification2:
                case EnumType.ServiceManageClass1:
                case EnumType.SalesTaskClassification1:
                case EnumType.ContractClassfication2:
                case EnumType.ProvidePriceClassfication:
                case EnumType.ServiceNoticeType:
                case EnumType.ServiceManageQuality:
                case EnumType.ServiceManageCombox1:
                case EnumType.ServiceManageCombox2:
                case EnumType.ProvidePriceCombox1:
                case EnumType.ProvidePriceCombox2:
                case EnumType.ContractManageCombox1:
                case EnumType.ContractManageCombox2:
                case EnumType.ScheduleLevel:
                case EnumType.ServiceType:
                case EnumType.ServiceUrgent:
                case EnumType.ScheduleStyle:
                    return true;
                default:
                    // Types not listed, such as KpiTemplete, ScheduleType or the message template
                    // types, are changed without any log entry.
                    return false;
            }
        }
        /// <summary>
        /// 获取日志操作对象类型
        /// </summary>
        private CrmBizObjectType GetBizObjectType(EnumType type)
        {

            // Files each logged type under a business object for the log. For example, all service
            // list types share Service_Manage, and ScheduleLevel and ScheduleStyle share
            // Setting_Schedule.
            switch (type)
            {
                case EnumType.ScheduleLevel:
                case EnumType.ScheduleStyle:
                    return CrmBizObjectType.Setting_Schedule;
                case EnumType.MyTaskResualt:
                    return CrmBizObjectType.MyTask;
                case EnumType.SalesTaskClassification1:
                    return CrmBizObjectType.Employee;
                case EnumType.ServiceProcessClass1:
                case EnumType.ServiceManageClass1:
                case EnumType.ServiceNoticeType:
                case EnumType.ServiceManageQuality:
                case EnumType.ServiceManageCombox1:
                case EnumType.ServiceManageCombox2:
                case EnumType.ServiceType:
                case EnumType.ServiceUrgent:
                    return CrmBizObjectType.Service_Manage;
                case EnumType.ActivityStyle:
                case EnumType.ActivityClassification1:
                case EnumType.ActivityClassification2:
                    return CrmBizObjectType.Activity;
                case EnumType.FeeStyle:
                case EnumType.FeeClassification1:
                    return CrmBizObjectType.FeeManage;
                case EnumType.ProvidePriceClassfication:
                case EnumType.ProvidePriceCombox1:
                case EnumType.ProvidePriceCombox2:
                    return CrmBizObjectType.Provide_Price;
                case EnumType.ContractClassfication1:
                case EnumType.ContractClassfication2:
                case EnumType.ContractManageCombox1:
                case EnumType.ContractManageCombox2:
                    return CrmBizObjectType.Contract;
                case EnumType.EmployStyle:
                case EnumType.DutyTable:
                    return CrmBizObjectType.Setting_System;
                default:
                    // Reaching this default means a type passed WriteLog without being listed
                    // here, and the generic Exception then surfaces after the data change.
                    throw new Exception("未知对象。");
            }
        }
        /// <summary>
        /// 获取操作日志动作 增加
        /// </summary>
        private LogAction GetAddLogAction(EnumType type)
        {

            // Maps each logged type to its insert action. The edit, delete and sort mappers below
            // use the same case set in the same order, each with its own action prefix.
            switch (type)
            {
                case EnumType.ScheduleStyle:
                    return LogAction.Insert_Setting_ScheduleStyle;

                case EnumType.ScheduleLevel:
                    return LogAction.Insert_Setting_ScheduleLevel;

                case EnumType.MyTaskResualt:
                    return LogAction.Insert_Setting_MyTaskResualt;

                case EnumType.SalesTaskClassification1:
                    return LogAction.Insert_Setting_SalesTaskClassification1;

                case EnumType.ServiceType:
                    return LogAction.Insert_ServiceManage_ServiceType;

                case EnumType.ServiceNoticeType:
                    return LogAction.Insert_ServiceManage_Type;

                case EnumType.ServiceManageQuality:
                    return LogAction.Insert_ServiceManage_Quality;

                case EnumType.ServiceManageClass1:
                    return LogAction.Insert_ServiceManage_Class1;

                case EnumType.ServiceProcessClass1:
                    return LogAction.Insert_Setting_ServiceProcess1;

                case EnumType.ServiceUrgent:
                    return LogAction.Insert_ServiceManage_Urgent;

                case EnumType.ServiceManageCombox1:
                    return LogAction.Insert_ServiceManage_Combox1;

                case EnumType.ServiceManageCombox2:
                    return LogAction.Insert_ServiceManage_Combox2;

                case EnumType.ActivityStyle:
                    return LogAction.Insert_Setting_ActionStyle;

                case EnumType.ActivityClassification1:
                    return LogAction.Insert_Activity_Classification1;

                case EnumType.ActivityClassification2:
                    return LogAction.Insert_Activity_Classification2;

                case EnumType.FeeStyle:
                    return LogAction.Insert_Setting_FeeStyle;

                case EnumType.FeeClassification1:
                    return LogAction.Insert_FeeClassfication;

                case EnumType.ProvidePriceClassfication:
                    return LogAction.Insert_ProvidePrice_Classification;

                case EnumType.ProvidePriceCombox1:
                    return LogAction.Insert_ProvidePrice_Combox;

                case EnumType.ProvidePriceCombox2:
                    return LogAction.Insert_ProvidePrice_Combox2;

                case EnumType.ContractClassfication1:
                    return LogAction.Insert_Setting_ContractClassfication1;

                case EnumType.ContractClassfication2:
                    return LogAction.Insert_Setting_ContractClassfication2;

                case EnumType.ContractManageCombox1:
                    return LogAction.Insert_Contract_Combox;

                case EnumType.ContractManageCombox2:
                    return LogAction.Insert_Contract_Combox2;

                case EnumType.DutyTable:
                    return LogAction.Insert_Setting_DutyTable;

                case EnumType.EmployStyle:
                    return LogAction.Insert_Setting_ViewScope;
                default:
                    // Unreachable for types WriteLog accepts, as long as the two lists stay in
                    // step.
                    throw new Exception("未知对象。");
            }
        }
        /// <summary>
        /// 获取操作日志动作 编辑
        /// </summary>
        private LogAction GetEditLogAction(EnumType type)
        {

            // Same case set as GetAddLogAction, returning the Update_ counterpart. For example,
            // FeeStyle gives Update_Setting_FeeStyle.
            switch (type)
            {
                case EnumType.ScheduleStyle:
                    return LogAction.Update_Setting_ScheduleStyle;

                case EnumType.ScheduleLevel:
                    return LogAction.Update_Setting_ScheduleLevel;

                case EnumType.MyTaskResualt:
                    return LogAction.Update_Setting_MyTaskResualt;

                case EnumType.SalesTaskClassification1:
                    return LogAction.Update_Setting_SalesTaskClassification1;

                case EnumType.ServiceType:
                    return LogAction.Update_ServiceManage_ServiceType;

                case EnumType.ServiceNoticeType:
                    return LogAction.Update_ServiceManage_Type;

                case EnumType.ServiceManageQuality:
                    return LogAction.Update_ServiceManage_Quality;

                case EnumType.ServiceManageClass1:
                    return LogAction.Update_ServiceManage_Class1;

                case EnumType.ServiceProcessClass1:
                    return LogAction.Update_Setting_ServiceProcess1;

                case EnumType.ServiceUrgent:
                    return LogAction.Update_ServiceManage_Urgent;

                case EnumType.ServiceManageCombox1:
                    return LogAction.Update_ServiceManage_Combox1;

                case EnumType.ServiceManageCombox2:
                    return LogAction.Update_ServiceManage_Combox2;

                case EnumType.ActivityStyle:
                    return LogAction.Update_Setting_ActionStyle;

                case EnumType.ActivityClassification1:
                    return LogAction.Update_Activity_Classification1;

                case EnumType.ActivityClassification2:
                    return LogAction.Update_Activity_Classification2;

                case EnumType.FeeStyle:
                    return LogAction.Update_Setting_FeeStyle;

                case EnumType.FeeClassification1:
                    return LogAction.Update_FeeClassfication;

                case EnumType.ProvidePriceClassfication:
                    return LogAction.Update_ProvidePrice_Classification;

                case EnumType.ProvidePriceCombox1:
                    return LogAction.Update_ProvidePrice_Combox;

                case EnumType.ProvidePriceCombox2:
                    return LogAction.Update_ProvidePrice_Combox2;

                case EnumType.ContractClassfication1:
                    return LogAction.Update_Setting_ContractClassfication1;

                case EnumType.ContractClassfication2:
                    return LogAction.Update_Setting_ContractClassfication2;

                case EnumType.ContractManageCombox1:
                    return LogAction.Update_Contract_Combox;

                case EnumType.ContractManageCombox2:
                    return LogAction.Update_Contract_Combox2;

                case EnumType.DutyTable:
                    return LogAction.Update_Setting_DutyTable;

                case EnumType.EmployStyle:
                    return LogAction.Update_Setting_ViewScope;
                default:
                    throw new Exception("未知对象。");
            }
        }
        /// <summary>
        /// 获取操作日志动作 删除
        /// </summary>
        private LogAction GetDelLogAction(EnumType type)
        {

            // Same case set again, returning the Delete_ counterpart. For example, EmployStyle
            // gives Delete_Setting_ViewScope.
            switch (type)
            {
                case EnumType.ScheduleStyle:
                    return LogAction.Delete_Setting_ScheduleStyle;

                case EnumType.ScheduleLevel:
                    return LogAction.Delete_Setting_ScheduleLevel;

                case EnumType.MyTaskResualt:
                    return LogAction.Delete_Setting_MyTaskResualt;

                case EnumType.SalesTaskClassification1:
                    return LogAction.Delete_Setting_SalesTaskClassification1;

                case EnumType.ServiceType:
                    return LogAction.Delete_ServiceManage_ServiceType;

                case EnumType.ServiceNoticeType:
                    return LogAction.Delete_ServiceManage_Type;

                case EnumType.ServiceManageQuality:
                    return LogAction.Delete_ServiceManage_Quality;

                case EnumType.ServiceManageClass1:
                    return LogAction.Delete_ServiceManage_Class1;

                case EnumType.ServiceProcessClass1:
                    return LogAction.Delete_Setting_ServiceProcess1;

                case EnumType.ServiceUrgent:
                    return LogAction.Delete_ServiceManage_Urgent;

                case EnumType.ServiceManageCombox1:
                    return LogAction.Delete_ServiceManage_Combox1;

                case EnumType.ServiceManageCombox2:
                    return LogAction.Delete_ServiceManage_Combox2;

                case EnumType.ActivityStyle:
                    return LogAction.Delete_Setting_ActionStyle;

                case EnumType.ActivityClassification1:
                    return LogAction.Delete_Activity_Classification1;

                case EnumType.ActivityClassification2:
                    return LogAction.Delete_Activity_Classification2;

                case EnumType.FeeStyle:
                    return LogAction.Delete_Setting_FeeStyle;

                case EnumType.FeeClassification1:
                    return LogAction.Delete_FeeClassfication;

                case EnumType.ProvidePriceClassfication:
                    return LogAction.Delete_ProvidePrice_Classification;

                case EnumType.ProvidePriceCombox1:
                    return LogAction.Delete_ProvidePrice_Combox;

                case EnumType.ProvidePriceCombox2:
                    return LogAction.Delete_ProvidePrice_Combox2;

                case EnumType.ContractClassfication1:
                    return LogAction.Delete_Setting_ContractClassfication1;

                case EnumType.ContractClassfication2:
                    return LogAction.Delete_Setting_ContractClassfication2;

                case EnumType.ContractManageCombox1:
                    return LogAction.Delete_Contract_Combox;

                case EnumType.ContractManageCombox2:
                    return LogAction.Delete_Contract_Combox2;

                case EnumType.DutyTable:
                    return LogAction.Delete_Setting_DutyTable;

                case EnumType.EmployStyle:
                    return LogAction.Delete_Setting_ViewScope;
                default:
                    throw new Exception("未知对象。");
            }
        }
        /// <summary>
        /// 获取操作日志动作 排序
        /// </summary>
        private LogAction GetSortLogAction(EnumType type)
        {

            // Same case set again, returning the Sort_ counterpart. For example, DutyTable gives
            // Sort_Setting_DutyTable.
            switch (type)
            {
                case EnumType.ScheduleStyle:
                    return LogAction.Sort_Setting_ScheduleStyle;

                case EnumType.ScheduleLevel:
                    return LogAction.Sort_Setting_ScheduleLevel;

                case EnumType.MyTaskResualt:
                    return LogAction.Sort_Setting_MyTaskResualt;

                case EnumType.SalesTaskClassification1:
                    return LogAction.Sort_Setting_SalesTaskClassification1;

                case EnumType.ServiceType:
                    return LogAction.Sort_ServiceManage_ServiceType;

                case EnumType.ServiceNoticeType:
                    return LogAction.Sort_ServiceManage_Type;

                case EnumType.ServiceManageQuality:
                    return LogAction.Sort_ServiceManage_Quality;

                case EnumType.ServiceManageClass1:
                    return LogAction.Sort_ServiceManage_Class1;

                case EnumType.ServiceProcessClass1:
                    return LogAction.Sort_Setting_ServiceProcess1;

                case EnumType.ServiceUrgent:
                    return LogAction.Sort_ServiceManage_Urgent;

                case EnumType.ServiceManageCombox1:
                    return LogAction.Sort_ServiceManage_Combox1;

                case EnumType.ServiceManageCombox2:
                    return LogAction.Sort_ServiceManage_Combox2;

                case EnumType.ActivityStyle:
                    return LogAction.Sort_Setting_ActionStyle;

                case EnumType.ActivityClassification1:
                    return LogAction.Sort_Activity_Classification1;

                case EnumType.ActivityClassification2:
                    return LogAction.Sort_Activity_Classification2;

                case EnumType.FeeStyle:
                    return LogAction.Sort_Setting_FeeStyle;

                case EnumType.FeeClassification1:
                    return LogAction.Sort_FeeClassfication;

                case EnumType.ProvidePriceClassfication:
                    return LogAction.Sort_ProvidePrice_Classification;

                case EnumType.ProvidePriceCombox1:
                    return LogAction.Sort_ProvidePrice_Combox;

                case EnumType.ProvidePriceCombox2:
                    return LogAction.Sort_ProvidePrice_Combox2;

                case EnumType.ContractClassfication1:
                    return LogAction.Sort_Setting_ContractClassfication1;

                case EnumType.ContractClassfication2:
                    return LogAction.Sort_Setting_ContractClassfication2;

                case EnumType.ContractManageCombox1:
                    return LogAction.Sort_Contract_Combox;

                case EnumType.ContractManageCombox2:
                    return LogAction.Sort_Contract_Combox2;

                case EnumType.DutyTable:
                    return LogAction.Sort_Setting_DutyTable;

                case EnumType.EmployStyle:
                    return LogAction.Sort_Setting_ViewScope;
                default:
                    throw new Exception("未知对象。");
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal; for
            // example, a'b becomes a''b, and null stays null. The EmployStyle, SalesTaskStyle and
            // Pub_MessageGroupMain filters apply it to the current TypeID.
            return value == null ? null : value.Replace("'", "''");
        }
#endregion
        /// <summary>
        /// 获取相关的数据库信息
        /// </summary>
        protected override DynamicEnumDatabaseInfo SelectEnumDatabaseInfo(string CurrentTypeID, bool IsAdmin)
        {
            // info stays null for any type without a case, and the check after the switch turns
            // that into ENUMTYPE_UNKNOW.
            DynamicEnumDatabaseInfo info = null;
            // The switch reads the base class's CurrentEnumType, while the custom-type case reads
            // this class's _enumType_str.
            switch (CurrentEnumType)  //获取数据库配置信息
            {
                // An unset type fails at once with its own message rather than the generic
                // unknown-type one.
                case EnumType.NotSet:
                    throw new BusinessException(UILang.Base.ENUMTYPE_NOTSET);
                 // Plain cases like this one describe a table with an auto-increment ID key, a
                 // Name column and a SortOrder column, with rows ordered by SortOrder and then
                 // newest ID first. Cases with string keys, extra filters, extra columns or
                 // removal actions are noted where they appear.
                 case EnumType.ActivityClassification2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ActivityClassification2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.ActivityClassification1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ActivityClassification1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                // ActivityStyle uses the string TypeID column as its key. TypeIDSql reads
                // @@Identity, the last identity value generated in the session, so it has to run
                // right after this row's insert on the same connection. It then sets the row's
                // TypeID from a fixed prefix plus dbo.PadLeft applied to that identity with '0'
                // and 5.
                case EnumType.ActivityStyle:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "TypeID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID,
                        TableName = "CRM_ActivityStyle",
                        OrderByString = "Order By SortOrder Asc,ID Desc",
                        TypeIDSql = "declare @aoutID int;select @aoutID=@@Identity;" +
                                    "update CRM_ActivityStyle set TypeID='00001'+dbo.PadLeft(@aoutID,'0',5) where ID=@aoutID;",
                    };
                    break;
                case EnumType.ActivityCombox1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ActivityCombox1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.ActivityCombox2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ActivityCombox2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                // UserParamFieldNames lists extra columns, here IsOutPut and Color, that belong to
                // each item besides the ID, name and sort fields.
                case EnumType.MyTaskResualt:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_MyTaskResualt",
                        OrderByString = "Order By SortOrder Asc,ID Desc",
                        UserParamFieldNames = new List<string> { "IsOutPut", "Color" }
                    };
                    break;
                case EnumType.KpiTemplete:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_KpiTemplete",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.ScheduleStyle:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ScheduleStyle",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.LinkManClassification2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_LinkManClassification1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                // These seven message types share the CRM_Template table, with rows named by
                // Subject and ordered by ID, newest first. The integer value of the current enum
                // member goes into the TemplateType filter, so each type sees only its own rows; a
                // member whose value is 2 would give TemplateType=2.
                case EnumType.Email:
                case EnumType.Short_Message:
                case EnumType.Fax:
                case EnumType.FormLetter:
                case EnumType.Letter:
                case EnumType.Signet:
                case EnumType.Other:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Subject",
                        OrderIndexField = "ID",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_Template",
                        AnnexQueryFilter = "TemplateType=" + ((int)CurrentEnumType),
                        OrderByString = "Order By ID Desc"
                    };
                    break;
                // ScheduleType lists only rows whose CreatorTypeID equals the TypeID passed in,
                // which Add stamps on new rows. The value is appended directly after
                // CreatorTypeID=, and the order has no ID tiebreak.
                case EnumType.ScheduleType:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ScheduleType",
                        AnnexQueryFilter = "CreatorTypeID=" + CurrentTypeID,
                        OrderByString = "Order By SortOrder ASC",
                    };
                    break;
                case EnumType.ContractClassfication2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ContractClassfication2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.ContractClassfication1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ContractClassfication1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                // The three SystemTemplet types share CRM_SystemTemplet, keyed by TempletID and
                // named by TempletName. They are told apart by CobjectType, the database string
                // CrmBizObjectTypeDBMap gives for a business object type; this one uses LinkMan.
                case EnumType.SystemTemplet_Customer:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "TempletID",
                        NameField = "TempletName",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_SystemTemplet",
                        AnnexQueryFilter = string.Format(" CobjectType='{0}'", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.LinkMan)),
                        OrderByString = "Order By SortOrder Asc,TempletID Desc"
                    };
                    break;
                // For non-admins, EmployStyle rows are limited to the IDs returned by
                // dbo.FunCRM_GetEmployeeViewStyle for the escaped TypeID. Admins get an empty
                // filter and see every row.
                case EnumType.EmployStyle:
                    List<string> removerelationaction = new List<string>();
                    // Each RemoveRelationAction entry is a format template with a {0} placeholder.
                    // This one sets Style back to 0 on CRM_Employee rows whose Style equals the
                    // placeholder value.
                    removerelationaction.Add("Update CRM_Employee set Style=0 where Style={0}");
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_EmployeeStyle",
                        OrderByString = "Order By SortOrder Asc,ID Desc",
                        AnnexQueryFilter = IsAdmin ? "" : string.Format(" ID IN(SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle('{0}'))", EscapeSqlValue(CurrentTypeID)),
                        RemoveRelationAction = removerelationaction
                    };
                    break;
                // Like ActivityStyle, DutyTable keys on TypeID and fills it from @@Identity after
                // the insert, but its TypeIDSql uses a different literal prefix.
                case EnumType.DutyTable:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "TypeID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID,
                        TableName = "CRM_DutyTable",
                        OrderByString = "Order By SortOrder Asc,ID Desc",
                        TypeIDSql = "declare @autoID int;select @autoID=@@Identity;" +
                                    "update CRM_DutyTable set TypeID='00000'+dbo.PadLeft(@autoID,'0',5) where ID=@autoID;",
                    };
                    break;
                case EnumType.MyTaskStyle:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_MyTaskStyle",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.FeeClassification1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_FeeClassification1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                // FeeStyle also keys on TypeID, with a TypeIDSql of the same shape. Its ordering
                // uses SortOrder alone.
                case EnumType.FeeStyle:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "TypeID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID,
                        TableName = "CRM_FeeStyle",
                        OrderByString = "Order By SortOrder Asc",
                        TypeIDSql = "declare @autoID int;select @autoID=@@Identity;" +
                                    "update CRM_FeeStyle set TypeID='00001'+dbo.PadLeft(@autoID,'0',5) where ID=@autoID;",
                    };
                    break;
                case EnumType.ProvidePriceClassfication:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ProvidePriceClassfication",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.CommodityClassification2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_CommodityClassification2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.CommodityClassification3:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_CommodityClassification3",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.CommodityClassification1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_CommodityClassification1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                // SalesTaskStyle keys on the string TypeID but has no TypeIDSql. For non-admins it
                // keeps rows whose TypeID starts with a StyleTypeID returned by
                // dbo.fn_getUserStyleRight for the escaped user TypeID. The LEFT(A.TYPEID,
                // LEN(B.StyleTypeID)) = B.StyleTypeID test is a prefix match, so a StyleTypeID of
                // AB admits AB and AB01 but not A1.
                case EnumType.SalesTaskStyle:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "TypeID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID,
                        TableName = "CRM_SalesTaskStyle",
                        OrderByString = "Order By SortOrder Asc",
                        AnnexQueryFilter = IsAdmin ? string.Empty : string.Format(
                        "TypeID IN(SELECT A.TYPEID FROM CRM_SalesTaskStyle A INNER JOIN dbo.fn_getUserStyleRight('{0}','sale',0) B ON LEFT(A.TYPEID,LEN(B.StyleTypeID))=B.StyleTypeID)", EscapeSqlValue(CurrentTypeID))
                    };
                    break;
                // Uses the same shared table as SystemTemplet_Customer, with CobjectType taken
                // from Service_Manage.
                case EnumType.SystemTemplet_Contract:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "TempletID",
                        NameField = "TempletName",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_SystemTemplet",
                        AnnexQueryFilter = string.Format(" CobjectType='{0}'", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Service_Manage)),
                        OrderByString = "Order By SortOrder Asc,TempletID Desc"
                    };
                    break;
                // Uses the same shared table again, with CobjectType taken from Employee.
                case EnumType.SystemTemplet_Employee:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "TempletID",
                        NameField = "TempletName",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_SystemTemplet",
                        AnnexQueryFilter = string.Format(" CobjectType='{0}'", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Employee)),
                        OrderByString = "Order By SortOrder Asc,TempletID Desc"
                    };
                    break;
                case EnumType.SalesTaskClassification1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_SalesTaskClassification1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.ServiceProcessClass1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceProcessClass1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.ServiceManageClass1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceManageClass1",
                        OrderByString = "Order By SortOrder Asc,ID Desc",
                        UserParamFieldNames = new List<string> { "Color", "IsAutoFinish" }
                    };
                    // ServiceManageClass1 carries Color and IsAutoFinish as extra item columns.
                    break;
                case EnumType.ServiceNoticeType:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceNoticeType",
                        OrderByString = "Order By SortOrder Asc",
                    };
                    break;
                case EnumType.ServiceNoticeClass2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceNoticeClass2",
                        OrderByString = "Order By SortOrder Asc",
                    };
                    break;
                case EnumType.LinkManClassification1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_LinkManClassification1",
                        OrderByString = "Order By SortOrder Asc",
                    };
                    break;
                // CustomHtml always applies the fixed filter Flag=1 and Coobject='Form' and breaks
                // SortOrder ties by ascending ID.
                case EnumType.CustomHtml:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_CustomHtml",
                        OrderByString = "Order by SortOrder Asc, ID ASC",
                        AnnexQueryFilter = "Flag=1 and Coobject='Form'"
                    };
                    break;
                // Message groups are named by GroupName and ordered by ID. They are limited to
                // rows whose CreatorTyepID column equals the escaped current TypeID, placed inside
                // quotes.
                case EnumType.Pub_MessageGroupMain:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "GroupName",
                        OrderIndexField = "ID",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_MessageGroupMain",
                        OrderByString = "Order by ID ASC",
                        AnnexQueryFilter = "CreatorTyepID='" + EscapeSqlValue(CurrentTypeID) + "'"
                    };
                    break;
                case EnumType.ServiceManageQuality:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceManageQuality",
                        OrderByString = "Order by SortOrder ASC",
                    };
                    break;
                case EnumType.ServiceManageCombox1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceManageCombox1",
                        OrderByString = "Order by SortOrder ASC",
                    };
                    break;
                case EnumType.ServiceManageCombox2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceManageCombox2",
                        OrderByString = "Order by SortOrder ASC",
                    };
                    break;
                case EnumType.ServiceType:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceType",
                        OrderByString = "Order by SortOrder ASC",
                    };
                    break;
                case EnumType.ServiceUrgent:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ServiceUrgent",
                        OrderByString = "Order by SortOrder ASC"
                    };
                    break;
                case EnumType.ProvidePriceCombox1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ProvidePriceCombox1",
                        OrderByString = "Order by SortOrder ASC"
                    };
                    break;
                case EnumType.ProvidePriceCombox2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ProvidePriceCombox2",
                        OrderByString = "Order by SortOrder ASC"
                    };
                    break;
                case EnumType.ContractManageCombox1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ContractManageCombox1",
                        OrderByString = "Order by SortOrder ASC"
                    };
                    break;
                case EnumType.ContractManageCombox2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ContractManageCombox2",
                        OrderByString = "Order by SortOrder ASC"
                    };
                    break;
                // Removal here also carries a template that deletes CRM_MeetRoomCoFacility rows
                // whose FacilityID equals the placeholder value.
                case EnumType.MeetRoomFacility:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_MeetRoomFacility",
                        OrderByString = "Order by SortOrder ASC",
                        RemoveRelationAction = new List<string> { "delete CRM_MeetRoomCoFacility where FacilityID={0}" }
                    };
                    break;
                // ScheduleLevel carries Color as an extra item column.
                case EnumType.ScheduleLevel:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ScheduleLevel",
                        OrderByString = "Order by SortOrder ASC",
                        UserParamFieldNames = new List<string> { "Color" }
                    };
                    break;
                case EnumType.CustomType_0:
                    // For an unparsed type name, the descriptor comes from
                    // onCustomTypeDbInfoHandler, given the raw name saved by
                    // ChangeEnumType(string). If the handler returns null, the unknown-type
                    // exception below is thrown.
                    info = onCustomTypeDbInfoHandler(_enumType_str);
                    break;
                case EnumType.WorkAttendanceLeaveType:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "T_ZalvoLioPliugin_WorkAttendanceLeaveType",
                        OrderByString = "Order by SortOrder ASC"
                    };
                    break;
                case EnumType.InterunitProduct1:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_InterunitProductComBox1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                case EnumType.InterunitProduct2:
                    info = new DynamicEnumDatabaseInfo
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_InterunitProductComBox2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
            }
            // Only a built descriptor is returned, and every path that leaves info null ends in
            // ENUMTYPE_UNKNOW, so callers never receive null.
            if (info != null)
                return info;
            throw new BusinessException(UILang.Base.ENUMTYPE_UNKNOW);
        }

        /// <summary>
        /// 检查是否重复
        /// </summary>
        private bool CheckRepeat(string enumname, DynamicEnumDatabaseInfo dbinfo, bool excludeSelf, string oldName)
        {
            // A true result means the name is taken, and both callers throw ENUMITEM_ISEXIST on
            // true.
            DataTable result = null;
            // Edit sets excludeSelf and passes the old name so the lookup can leave the edited
            // item out; Add uses the plain name lookup.
            if (excludeSelf)
            {
                result = _dal.SelectItemByNameAndExcludeSelf(dbinfo, enumname, oldName);
            }
            else
            {
                result = _dal.SelectItemByName(dbinfo, enumname);
            }
            // A null table counts as a duplicate, so Add and Edit refuse the name rather than
            // proceed when the lookup yields nothing.
            if (result == null)
                return true;
            // Even a single matching row means the name is already in use.
            return result.Rows.Count > 0;
        }
    }
}
