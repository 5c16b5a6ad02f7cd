/*
 * Maps each dictionary kind in EnumType to a DynamicEnumDatabaseInfo and reads that kind's items
 * as a list. The descriptor names the table, the ID and name columns, the sort order and an
 * optional row filter. GetList first gets a newly built descriptor from SelectEnumDatabaseInfo,
 * then AppendScopeFilter narrows its AnnexQueryFilter, and then EnumManagerGenericsDAL.SelectList
 * runs and each row is wrapped as an EnumItemInfo. Several descriptors depend on the logged-in
 * user: some limit non-admins to rows a database function grants them, others keep only rows tied
 * to the user's TypeID. A few descriptors also carry SQL text, either a script that writes a
 * string TypeID from the new row's identity or statements with a {0} placeholder that reset or
 * delete rows in other tables.
 */
using System.Collections.Generic;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.GenericsEnumManager;

namespace ZalvoLio.PubBusiness.Dict
{   
    #region Class
    /// <summary>
    /// 数据字典名称.
    /// </summary>
    public class CRMGetEnum : GetEnumGenerics<EnumType>
    {
        #region GetList(scoped)
        /// <summary>
        /// 按外部员工样式与模板范围取枚举列表
        /// </summary>
        /// <param name="isOutEmployeeStyle">员工类型：true 只取外部员工样式，false 只取内部员工样式，null 全部</param>
        /// <param name="coTemplateId">模板ID：大于0时只取该模板的项</param>
        public ListAndTotalCount<EnumItemInfo<EnumType>> GetList(LoginUserInfo CurrentUserInfo, EnumType CurrentEnumType, bool? isOutEmployeeStyle, int? coTemplateId)
        {
            // A new descriptor is built on every call, so the filter added on the next line
            // changes only this request's copy. EnumType.None, or a kind with no case, throws
            // BusinessException here before any query runs.
            var dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo, CurrentEnumType);
            // This must run after the descriptor is built and before it goes to SelectList,
            // because it rewrites AnnexQueryFilter in place. With a null isOutEmployeeStyle and a
            // null or non-positive coTemplateId, only the existing filter is kept, now wrapped in
            // parentheses.
            AppendScopeFilter(dbinfo, CurrentEnumType, isOutEmployeeStyle, coTemplateId);
            // Items are collected in the order SelectList returns the rows, which follows the
            // descriptor's OrderByString.
            List<EnumItemInfo<EnumType>> ret = new List<EnumItemInfo<EnumType>>();
            // Each DataRow becomes exactly one item, and the same descriptor goes with every row.
            foreach (System.Data.DataRow dr in new EnumManagerGenericsDAL<EnumType>().SelectList(dbinfo).Rows)
            {
                // Type is set on every item, so callers can tell which kind an item came from,
                // including kinds that share one table, such as the template and system-template
                // kinds.
                ret.Add(new EnumItemInfo<EnumType>(dr, dbinfo) { Type = CurrentEnumType });
            }
            // The whole filtered set is read in one query with no paging, so TotalCount equals the
            // number of rows returned. An empty result gives TotalCount 0 and an empty, non-null
            // List.
            return new ListAndTotalCount<EnumItemInfo<EnumType>>() { TotalCount = ret.Count, List = ret };
        }

        /// <summary>
        /// 员工类型按是否外部员工样式(IsOutEmployeeStyle)筛选；有模板ID时按模板(CoTemplateID)筛选
        /// </summary>
        public static void AppendScopeFilter(DynamicEnumDatabaseInfo dbinfo, EnumType enumType, bool? isOutEmployeeStyle, int? coTemplateId)
        {
            // Conditions are collected here and then joined with "and", always in the same order:
            // the existing filter, then the employee-style condition, then the template condition.
            List<string> filters = new List<string>();
            // The existing filter is put in parentheses so that any "or" inside it stays grouped
            // once more conditions follow. A null or empty filter is skipped, so an admin's
            // EmployStyle descriptor, whose filter is string.Empty, ends up with only the new
            // conditions.
            if (!string.IsNullOrEmpty(dbinfo.AnnexQueryFilter))
                filters.Add("(" + dbinfo.AnnexQueryFilter + ")");
            // Applies only to EmployStyle; for any other kind isOutEmployeeStyle is ignored.
            // ISNULL counts a NULL column as 0, so rows with no value are included when
            // isOutEmployeeStyle is false and left out when it is true.
            if (enumType == EnumType.EmployStyle && isOutEmployeeStyle.HasValue)
                filters.Add("ISNULL(IsOutEmployeeStyle,0)=" + (isOutEmployeeStyle.Value ? 1 : 0));
            // A template ID of zero or less is treated the same as null, so no template condition
            // is added.
            if (coTemplateId.HasValue && coTemplateId.Value > 0)
                filters.Add("CoTemplateID=" + coTemplateId.Value);
            // Example: a non-admin EmployStyle descriptor with isOutEmployeeStyle true and
            // coTemplateId 7 ends as "( ID IN(...)) and ISNULL(IsOutEmployeeStyle,0)=1 and
            // CoTemplateID=7". With nothing to add and no prior filter, the result is an empty
            // string, even if it was null before. Calling this twice on one descriptor wraps the
            // filter again and repeats the conditions.
            dbinfo.AnnexQueryFilter = string.Join(" and ", filters);
        }
        #endregion

        #region SelectEnumDatabaseInfo
        /// <summary>
        /// 查找枚举变量的相关信息
        /// </summary>
        /// <returns>返回枚举变量相关信息</returns>
        protected override DynamicEnumDatabaseInfo SelectEnumDatabaseInfo(LoginUserInfo CurrentUserInfo, EnumType CurrentEnumType)
        {
            // This stays null only if no case below matches, and the check after the switch turns
            // that into an exception.
            DynamicEnumDatabaseInfo databaseInfo = null;
            // Every matching case builds its own new descriptor, so changing a returned descriptor
            // never affects another call.
            switch (CurrentEnumType)
            {
                case EnumType.None:
                    // None gets its own message (ENUMTYPE_NOTSET), separate from the unknown-kind
                    // error thrown after the switch.
                    throw new BusinessException(UILang.Base.ENUMTYPE_NOTSET);
                #region  活动分类
                // Most kinds follow this shape: auto-increment ID, Name as the display column,
                // SortOrder as the ordering field, and ties on SortOrder broken by ID Desc, which
                // lists newer rows first.
                case EnumType.GeneralContactStyle1:
                    databaseInfo = new DynamicEnumDatabaseInfo()
                {
                    IDField = "ID",
                    NameField = "Name",
                    OrderIndexField = "SortOrder",
                    IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                    TableName = "CRM_ActivityClassification1",
                    OrderByString = "Order By SortOrder Asc,ID Desc"
                };
                    break;
                #endregion
                #region 活动类型2
                // Same layout as GeneralContactStyle1, reading the second classification table.
                case EnumType.GeneralContactStyle2:
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ActivityClassification2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 活动类别
                // This kind is keyed by a string TypeID instead of the numeric ID, so IDField
                // points at TypeID while OrderByString still uses the numeric ID to break ties.
                case EnumType.FeelingStyle:
                    // TypeIDSql reads @@Identity, which in SQL Server is the last identity value
                    // created in the current session. It must therefore run in the same session
                    // right after this table's insert, before any other insert creates an
                    // identity. It then sets TypeID to a fixed prefix followed by dbo.PadLeft
                    // applied to that ID, '0' and 5.
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "TypeID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID,
                        TableName = "CRM_ActivityStyle",
                        OrderByString = "Order By SortOrder Asc,ID Desc",
                        TypeIDSql = 
                    @"declare @aoutID int;select @aoutID=@@Identity;update CRM_ActivityStyle set TypeID='00001'+dbo.PadLeft(@aoutID,'0',5) where ID=@aoutID;"
                    };
                    break;
                #endregion
                #region 活动参数
                case EnumType.GeneralContactParam1:
                    // GeneralContactParam1 and GeneralContactParam2 read sibling tables with the
                    // same columns and ordering.
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ActivityCombox1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 活动参数2
                case EnumType.GeneralContactParam2:
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ActivityCombox2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 联系人任务结果
                case EnumType.LinkManDemandResult:
                    // ParamNameArrs is declared in this case, but a C# switch block is one scope,
                    // so the ActivityProcessClass case assigns to this same variable. Renaming or
                    // moving this declaration breaks that case.
                    List<string> ParamNameArrs = new List<string>();
                    ParamNameArrs.Add("IsOutPut");
                    ParamNameArrs.Add("Color");

                    // UserParamFieldNames carries two extra column names, IsOutPut and Color, on
                    // top of the ID, name and sort columns.
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_MyTaskResualt",
                        OrderByString = "Order By SortOrder Asc,ID Desc",
                        UserParamFieldNames = ParamNameArrs
                    };
                    break;
                #endregion
                #region 任务安排类别
                // Task schedule categories follow the common shape; the related DateType kind
                // below reads a different table and filters by the creator.
                case EnumType.DateStyle:
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ScheduleStyle",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region KPI模板类别
                // KPI template categories use the common auto-ID layout.
                case EnumType.KPIModelStyle:
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_KpiTemplete",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 联系人类型
                // LinkManStyle and LinkManClassification1 both read CRM_LinkManClassification1.
                // The only difference is ordering: this one breaks SortOrder ties by ID Desc, the
                // other by nothing.
                case EnumType.LinkManStyle:
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_LinkManClassification1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 模板
                // All seven template kinds share CRM_Template and are told apart by TemplateType,
                // which is compared with the enum member's numeric value, so those values must
                // match what is stored. Subject is the display name, and ordering is by ID only,
                // newest first.
                case EnumType.TemplateType_Letter:
                case EnumType.TemplateType_SMS:
                case EnumType.TemplateType_WorkNote:
                case EnumType.TemplateType_Email:
                case EnumType.TemplateType_ServiceNotify:
                case EnumType.TemplateType_MeetRoomNotice:
                case EnumType.TemplateType_EMailValidate:
                    {
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Subject",
                            OrderIndexField = "ID",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_Template",
                            AnnexQueryFilter = "TemplateType=" + ((int)CurrentEnumType),
                            OrderByString = "Order By ID Desc"
                        };
                    }
                    break;
                #endregion
                #region 任务安排类型
                // DateType keeps only rows whose CreatorTypeID equals the current user's TypeID,
                // written into the SQL without quotes. It orders by SortOrder alone, so rows with
                // equal SortOrder have no fixed order.
                case EnumType.DateType:
                    {
                        // CurrentUserInfo is dereferenced here, so a null user throws; the same
                        // holds for EmployStyle, SalesTaskStyle and MessageGroup, while the other
                        // kinds never read it.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ScheduleType",
                            AnnexQueryFilter = "CreatorTypeID=" + CurrentUserInfo.TypeID,
                            OrderByString = "Order By SortOrder ASC"
                        };
                    }
                    break;
                #endregion
                #region 合同类型
                case EnumType.TypeID2:
                    {
                        // Contract-type kind TypeID2 reads the second contract classification
                        // table.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ContractClassfication2",
                            OrderByString = "Order By SortOrder Asc,ID Desc"
                        };
                    }
                    break;
                #endregion
                #region 业务类别
                case EnumType.TypeID1:
                    {
                        // Business-category kind TypeID1 reads the first contract classification
                        // table.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ContractClassfication1",
                            OrderByString = "Order By SortOrder Asc,ID Desc"
                        };
                    }
                    break;
                #endregion
                #region 系统通知模板
                // SystemMsgStyle, SystemTemplet_ShangPinLeiXing and SystemTemplet_HeTongLeiXing
                // all read CRM_SystemTemplet, keyed by TempletID with TempletName as the name.
                // They are separated by CobjectType, whose string comes from
                // CrmBizObjectTypeDBMap.ToDBString for the Message, Commodity or Contract object
                // type.
                case EnumType.SystemMsgStyle:
                    {
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "TempletID",
                            NameField = "TempletName",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_SystemTemplet",
                            AnnexQueryFilter = " CobjectType='" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Message) + "'",
                            OrderByString = "Order By SortOrder Asc,TempletID Desc"
                        };
                    }
                    break;
                #endregion
                #region 员工类型
                case EnumType.EmployStyle:
                    {

                        // Holds a statement with a {0} placeholder that sets Style back to 0 on
                        // CRM_Employee rows carrying a given style value. Unlike
                        // MeetRoomFacility's removal statement, referring rows are reset rather
                        // than deleted.
                        List<string> removeRelationAction = new List<string>();
                        removeRelationAction.Add("Update CRM_Employee set Style=0 where Style={0}");
                        string filter = string.Empty;
                        // Admins get an empty filter and see every style. Other users see only IDs
                        // returned by FunCRM_GetEmployeeViewStyle for their TypeID, which is
                        // passed as a quoted string. GetList may then add the IsOutEmployeeStyle
                        // condition on top of either case.
                        if (!CurrentUserInfo.IsAdmin)
                        {
                            filter = string.Format(" ID IN(SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle('{0}'))", CurrentUserInfo.TypeID);
                        }

                        // This is the only kind that AppendScopeFilter's employee-style condition
                        // applies to, so the IsOutEmployeeStyle column must exist in this table.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_EmployeeStyle",
                            OrderByString = "Order By SortOrder Asc,ID Desc",
                            AnnexQueryFilter = filter,
                            RemoveRelationAction = removeRelationAction
                        };

                    }
                    break;
                #endregion
                #region 职务
                case EnumType.DutyType:
                    {
                        // Same string-TypeID pattern as FeelingStyle, with its own prefix in
                        // TypeIDSql and an update aimed at CRM_DutyTable, where the identity just
                        // created is expected to belong.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "TypeID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID,
                        TableName = "CRM_DutyTable",
                        OrderByString = "Order By SortOrder Asc,ID Desc",
                        TypeIDSql =
                         @"declare @autoID int;select @autoID=@@Identity;update CRM_DutyTable set TypeID='00000'+dbo.PadLeft(@autoID,'0',5) where ID=@autoID;"
                    };
                    }
                    break;
                #endregion
                #region 任务类别
                case EnumType.MyTaskStyle:
                    {
                        // Task categories use the common auto-ID layout and ordering.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_MyTaskStyle",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    }
                    break;
                #endregion
                #region 报销类别一级分类
                case EnumType.FeeClassification1:
                    // Top-level expense categories use the common layout; Classification1 to
                    // Classification3 below follow it the same way for goods.
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_FeeClassification1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 委托报销类别
                case EnumType.FeeStyle:
                    // String-TypeID kind built like FeelingStyle, but ordered by SortOrder alone,
                    // so rows with equal SortOrder come back in no fixed order.
                    databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "TypeID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID,
                            TableName = "CRM_FeeStyle",
                            OrderByString = "Order By SortOrder Asc",
                            TypeIDSql = 
                    @"declare @autoID int;select @autoID=@@Identity;update CRM_FeeStyle set TypeID='00001'+dbo.PadLeft(@autoID,'0',5) where ID=@autoID;"
                        };
                    break;
                #endregion
                #region 服务价目类型
                case EnumType.ServiceProvideMoneyClassification:
                    // Service price categories use the common layout and ordering.
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ProvidePriceClassfication",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 商品二级分类
                case EnumType.Classification2:
                    // Goods categories at levels 2, 3 and 1 read one table per level, with
                    // identical columns and ordering.
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_CommodityClassification2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 商品三级分类
                case EnumType.Classification3:
                    databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_CommodityClassification3",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    break;
                #endregion
                #region 商品一级分类
                case EnumType.Classification1:
                    databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_CommodityClassification1",
                            OrderByString = "Order By SortOrder Asc,ID Desc"
                        };
                    break;
                #endregion
                #region 任务类型
                case EnumType.SalesTaskStyle:
                    // Keyed by string TypeID like FeelingStyle, but no TypeIDSql is set for this
                    // kind.
                    databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "TypeID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID,
                            TableName = "CRM_SalesTaskStyle",
                            OrderByString = "Order By SortOrder Asc",
                            AnnexQueryFilter = CurrentUserInfo.IsAdmin ? string.Empty : string.Format("TypeID IN(SELECT A.TYPEID FROM CRM_SalesTaskStyle A INNER JOIN dbo.fn_getUserStyleRight('{0}','sale',0) B ON LEFT(A.TYPEID,LEN(B.StyleTypeID))=B.StyleTypeID)", CurrentUserInfo.TypeID)
                        };
                    break;
                #endregion
                #region 商品系统模板
                case EnumType.SystemTemplet_ShangPinLeiXing:
                    {

                        // Same table and columns as SystemMsgStyle, but filtered to the Commodity
                        // object type.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "TempletID",
                            NameField = "TempletName",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_SystemTemplet",
                            AnnexQueryFilter = " CobjectType='" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Commodity) + "'",
                            OrderByString = "Order By SortOrder Asc,TempletID Desc"
                        };
                    }
                    break;
                #endregion
                #region 合同系统模板
                case EnumType.SystemTemplet_HeTongLeiXing:
                    {
                        // Same as the commodity case above, filtered to the Contract object type.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "TempletID",
                            NameField = "TempletName",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_SystemTemplet",
                            AnnexQueryFilter = " CobjectType='" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract) + "'",
                            OrderByString = "Order By SortOrder Asc,TempletID Desc"
                        };
                    }
                    break;

                #endregion
                #region 销售任务类别
                case EnumType.SalesTaskClassification1:
                    {
                        // Sales-task categories use the common layout and ordering.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_SalesTaskClassification1",
                            OrderByString = "Order By SortOrder Asc,ID Desc"
                        };
                    }
                    break;
                #endregion
                #region 服务项目类别
                case EnumType.ServiceProcessClass:
                    {
                        // Service-item categories use the common layout and ordering.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ServiceProcessClass1",
                            OrderByString = "Order By SortOrder Asc,ID Desc"
                        };
                    }
                    break;
                #endregion
                #region 活动项目类别
                case EnumType.ActivityProcessClass:
                    {
                        // Assigns to the ParamNameArrs declared in the LinkManDemandResult case.
                        // C# treats that variable as unassigned in this section, so the new list
                        // must be created before use. Color is the only extra column here.
                        ParamNameArrs = new List<string>();
                        ParamNameArrs.Add("Color");
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ServiceManageClass1",
                            OrderByString = "Order By SortOrder Asc,ID Desc",
                            UserParamFieldNames = ParamNameArrs
                        };
                        // Here the break sits inside the braces; the effect is the same as in the
                        // other cases.
                        break;
                    }
                #endregion
                #region 服务公告类型
                case EnumType.ServiceNoticeStyle:
                    {
                        // From here, most service and contract-manage kinds order by SortOrder
                        // only, with no ID tie-break, so equal SortOrder values have no fixed
                        // order.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ServiceNoticeType",
                            OrderByString = "Order By SortOrder Asc"
                        };
                    }
                    break;
                #endregion
                #region 服务公告类别2
                case EnumType.ServiceNoticeClass2:
                    {
                        // Service notice class 2 follows the same SortOrder-only ordering.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ServiceNoticeClass2",
                            OrderByString = "Order By SortOrder Asc"
                        };
                    }
                    break;
                #endregion
                #region 联系人类别
                case EnumType.LinkManClassification1:
                    {
                        // Reads the same table as LinkManStyle, ordered by SortOrder only.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_LinkManClassification1",
                            OrderByString = "Order By SortOrder Asc"
                        };
                    }
                    break;
                #endregion
                #region 表单设计器
                case EnumType.FormDesignClassify:
                    {
                        // Only rows with Flag=1 and Coobject='Form' in CRM_CustomHtml are listed.
                        // Ties on SortOrder are broken by ID ASC, so older rows come first, unlike
                        // the usual ID Desc.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_CustomHtml",
                            OrderByString = "Order by SortOrder Asc, ID ASC",
                            AnnexQueryFilter = "Flag=1 and Coobject='Form'"
                        };
                    }
                    break;
                #endregion
                #region 群发邮件组
                case EnumType.MessageGroup:
                    {
                        // GroupName is the display column, and ordering is by ID only, oldest
                        // first. Rows are limited to groups whose CreatorTyepID equals the current
                        // user's TypeID, written as a quoted string.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "GroupName",
                            OrderIndexField = "ID",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_MessageGroupMain",
                            OrderByString = "Order by ID ASC",
                            AnnexQueryFilter = "CreatorTyepID='" + CurrentUserInfo.TypeID + "'"
                        };
                    }
                    break;
                #endregion
                #region 服务状态
                case EnumType.ServiceState:
                    {
                        // Service states read CRM_ServiceManageQuality and are ordered by
                        // SortOrder only.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ServiceManageQuality",
                            OrderByString = "Order by SortOrder ASC"
                        };
                    }
                    break;

                #endregion
                #region 服务处理意见统计
                case EnumType.ServiceAdvise:
                    {
                        // ServiceAdvise and ServiceRESU read the first and second service-manage
                        // combo tables.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ServiceManageCombox1",
                            OrderByString = "Order by SortOrder ASC"
                        };
                    }
                    break;
                #endregion
                #region 服务过程统计
                case EnumType.ServiceRESU:
                    {
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ServiceManageCombox2",
                            OrderByString = "Order by SortOrder ASC"
                        };
                    }
                    break;
                #endregion
                #region 服务类型
                case EnumType.ServiceType:
                    {
                        // Service types and urgency levels each read their own table, ordered by
                        // SortOrder only.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                         {
                             IDField = "ID",
                             NameField = "Name",
                             OrderIndexField = "SortOrder",
                             IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                             TableName = "CRM_ServiceType",
                             OrderByString = "Order by SortOrder ASC"
                         };
                    }
                    break;
                #endregion
                #region 服务紧急程度
                case EnumType.ServiceUrgent:
                    {
                        databaseInfo = new DynamicEnumDatabaseInfo()
                         {
                             IDField = "ID",
                             NameField = "Name",
                             OrderIndexField = "SortOrder",
                             IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                             TableName = "CRM_ServiceUrgent",
                             OrderByString = "Order by SortOrder ASC"
                         };
                    }
                    break;
                #endregion
                #region 服务价目统计1
                case EnumType.ServiceProvideMoneyClassify_STAT1:
                    {
                        // The two service-price statistics kinds read sibling combo tables,
                        // ordered by SortOrder only.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ProvidePriceCombox1",
                            OrderByString = "Order by SortOrder ASC"
                        };
                    }
                    break;
                #endregion
                #region 服务价目统计2
                case EnumType.ServiceProvideMoneyClassify_STAT2:
                    {
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ProvidePriceCombox2",
                            OrderByString = "Order by SortOrder ASC"
                        };
                    }
                    break;
                #endregion
                #region contract manage
                #region  合同管理1
                case EnumType.ContractManageClassification1:
                    {
                        // The two contract-manage kinds read sibling combo tables, ordered by
                        // SortOrder only.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ContractManageCombox1",
                            OrderByString = "Order by SortOrder ASC"
                        };
                    }
                    break;
                #endregion
                #region 合同管理2
                case EnumType.ContractManageClassification2:
                    {
                        databaseInfo = new DynamicEnumDatabaseInfo()
                        {
                            IDField = "ID",
                            NameField = "Name",
                            OrderIndexField = "SortOrder",
                            IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                            TableName = "CRM_ContractManageCombox2",
                            OrderByString = "Order by SortOrder ASC"
                        };
                    }
                    break;
                #endregion
                #endregion
                #region 会议方案
                #region 会议室设施
                case EnumType.MeetRoomFacility:
                    {
                        // The removal statement deletes CRM_MeetRoomCoFacility rows whose
                        // FacilityID matches the {0} value, so facility links are removed outright
                        // rather than reset.
                        List<string> removeRelationAction = new List<string>();
                        removeRelationAction.Add("delete CRM_MeetRoomCoFacility where FacilityID={0}");
                        databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_MeetRoomFacility",
                        OrderByString = "Order by SortOrder ASC",
                        RemoveRelationAction = removeRelationAction
                    };
                    }
                    break;

                #endregion
                #region 会议级别
                case EnumType.MeetRoomLevel:
                    {
                        // A separate lower-case list inside braces, independent of ParamNameArrs.
                        // Color is the only extra column, and the rows come from
                        // CRM_ScheduleLevel.
                        List<string> paramNameArrs = new List<string>();
                        paramNameArrs.Add("Color");

                        databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_ScheduleLevel",
                        OrderByString = "Order by SortOrder ASC",
                        UserParamFieldNames=paramNameArrs
                    };
                    }
                    break;

                #endregion
                #endregion

                #region 考勤请假类型
                case EnumType.AttendLeaveType:
                    {
                        // Leave types come from a work-attendance table that does not use the CRM_
                        // prefix the other kinds use.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "T_ZalvoLioPliugin_WorkAttendanceLeaveType",
                        OrderByString = "Order by SortOrder ASC"
                    };
                    }
                    break;

                #endregion
                #region 商品定价
                case EnumType.InterunitProductComBox1:
                    {
                        // The two InterunitProductComBox kinds read sibling tables with the common
                        // SortOrder Asc, ID Desc ordering.
                        databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_InterunitProductComBox1",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    }
                    break;
                case EnumType.InterunitProductComBox2:
                    {
                        databaseInfo = new DynamicEnumDatabaseInfo()
                    {
                        IDField = "ID",
                        NameField = "Name",
                        OrderIndexField = "SortOrder",
                        IDFieldDataType = DynamicEnumIDFieldDataType.AutoIncreaseID,
                        TableName = "CRM_InterunitProductComBox2",
                        OrderByString = "Order By SortOrder Asc,ID Desc"
                    };
                    }
                    break;
                    #endregion
            }
            // databaseInfo is null here only when CurrentEnumType matched no case, because every
            // case assigns a new descriptor before its break. Such kinds raise ENUMTYPE_UNKNOW
            // instead of returning null to GetList or other callers.
            if (databaseInfo != null)
            {
                return databaseInfo;
            }
            else
            {
                throw new BusinessException(UILang.Base.ENUMTYPE_UNKNOW);
            }
        }
        #endregion
    }
    #endregion
}
