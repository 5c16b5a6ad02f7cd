/*
 * Provides static helpers for the mobile business layer. Three paged pickers look up employees,
 * business-partner contacts and products by calling stored procedures through CmdHelper and
 * DbContext, and each reports its total row count under the out-parameter name "@TotalCount". A
 * set of schedule readers runs inline SQL, or one shared related-object procedure, keyed by the
 * schedule TypeID and copies the returned entities into typed lists. The remaining members award
 * forum points for posts and replies, extend DateTime with day-boundary and Sunday calculations,
 * and list attachments. The class keeps no state: every call builds its own command or manager, so
 * calls can happen in any order.
 */
namespace ZalvoLio.Mobile.Bll
{
    using System;
    using System.Collections.Generic;
    using ZalvoLio.Business.BBS;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Frame.Configuration;
    using ZalvoLio.Mobile.Map;
    using ZalvoLio.Mobile.Model;
    using ZalvoLio.Model;
    using ZalvoLio.PubBusiness.CheckAndSign;
    using ZalvoLio.PubBusiness.CommonBusiness;
    using ZalvoLio.PubBusiness.Configuration;
    using ZalvoLio.PubBusiness.Integral;
    using ScheduleBaseInfo = ZalvoLio.Mobile.Model.ScheduleBaseInfo;
    using LinkManInfo = ZalvoLio.Mobile.Model.LinkManInfo;
    using EmployeeSearchFilter = ZalvoLio.Mobile.Model.EmployeeSearchFilter;

    /// <summary>
    /// 工具类
    /// </summary>
    public static class UtilityManager
    {
        #region 选取通讯录及时间处理，过程处理

        /// <summary>
        /// 获取用户
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>记录集合</returns>
        public static FetchResult SelectEmployee(EmployeeSearchFilter filter)
        {
            // Each data-access and scoring method in this class wraps its work in the same
            // try/catch, which rethrows to the caller instead of handling the error here.
            try
            {
                // The generic argument sets the entity type that the procedure's rows are mapped
                // into. Those entities come back in the FetchResult unchanged.
                CmdWrapper command = CmdHelper.CommandProc<SelectEmployeeInfo>();
                // The current local time is wrapped in a ChinaDateTime only to take its Year,
                // which is passed below as @ISSLYear.
                ChinaDateTime chinaDate = new ChinaDateTime(DateTime.Now);
                command.Text = "spCRM_EmployeeList_ForCommonSelect";
                // Most inputs come straight from the filter. filter.CurrentUserID is bound to
                // @CurrentUserTypeId. @MyTaskExaminee, @SortField, @isManagePage and @Pinyin are
                // fixed at false or empty, so callers cannot change sorting or page mode through
                // this method.
                command.Parameters = new List<DbParam>
                {
                    CmdHelper.CreateParam("@Keywords", filter.Keywords, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@DepartmentID", filter.DepartmentID, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@CurrentUserTypeId", filter.CurrentUserID, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@EmployeeClassID", filter.EmployeeClassID, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@CommonPersonalGroupType", filter.CommonPersonalGroupType, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@CommonPersonalGroupID", filter.CommonPersonalGroupID, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@OnlyHasCheckRight", filter.OnlyHasCheckRight, ZalvoLio.Mobile.Model.DataType.Boolean, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@CheckRightTypeStr", filter.CheckRightTypeStr, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@OnlyOperator", filter.OnlyOperator, ZalvoLio.Mobile.Model.DataType.Boolean, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@OnlyActive", filter.OnlyActive, ZalvoLio.Mobile.Model.DataType.Boolean, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@ExcludeIds", filter.ExcludeIds, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@MyTaskExaminee", false, ZalvoLio.Mobile.Model.DataType.Boolean, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@SortField", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@PageIndex", filter.PageIndex, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@PageSize", filter.PageSize, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@isManagePage", false, ZalvoLio.Mobile.Model.DataType.Boolean, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@Pinyin", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@ISSLYear", chinaDate.Year, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@TotalCount", 0, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Output, 1)
                };
                // @TotalCount is declared as an Output parameter, so the count goes back under the
                // same name that SelectLinkMan and SelectCommodity publish. The result is returned
                // without any post-processing.
                return DbContext.Execute(command);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取商业伙伴联系人
        /// </summary>
        /// <param name="currentUserInfo">当前登录用户</param>
        /// <param name="keyWords">关键字</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>记录集合</returns>
        public static FetchResult SelectLinkMan(LoginUserInfo currentUserInfo, string keyWords, int pageIndex, int pageSize)
        {
            // Rethrows any failure, following the class's shared pattern.
            try
            {
                // Rows are mapped to LinkManInfo. The cast at the count step below depends on that
                // type.
                CmdWrapper command = CmdHelper.CommandProc<LinkManInfo>();
                command.Text = "spCRM_Interunit_LinkManListAll_2";
                // Only the keywords, the current user's TypeID, the page size and number, and the
                // year vary between calls. Every classification, date and department filter is
                // sent empty or null, @chvDelFlag is fixed at "0" and @returnAll at 0. The
                // keywords pass through ReplaceSqlInjectChar before they are bound.
                command.Parameters = new List<DbParam>
                {
                    CmdHelper.CreateParam("@chvKeywords", keyWords.ReplaceSqlInjectChar(), ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvInterunitStyle", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvSex", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@intClassification1", null, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvInterunitTypeID", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@intInterunitClassification1", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@intInterunitClassification2", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@intInterunitClassification3", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@intInterunitClassification4", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@Inactive", null, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvCreatorTypeID", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@dtmDateLowerLimit", null, ZalvoLio.Mobile.Model.DataType.DateTime, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@dtmDateUpperLimit", null, ZalvoLio.Mobile.Model.DataType.DateTime, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvDepartment", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvEmployeeTypeID", currentUserInfo.TypeID, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@exceludes", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvCustormCondition", string.Empty, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvDelFlag", "0", ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@nPageSize", pageSize, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@chvPageNo", pageIndex, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@ISSLYear", new ChinaDateTime(DateTime.Now).Year, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@returnAll", 0, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1)
                };
                // This procedure declares no count output, so the total has to be built from the
                // rows themselves.
                FetchResult fetchResult = DbContext.Execute(command);
                // Takes the total from the RecordCount of the first returned row, or 0 when
                // Entities is null or empty. For example, a page of 10 rows that each carry
                // RecordCount 57 gives @TotalCount = 57. This matches the output name the other
                // pickers expose.
                fetchResult.OutParams.Add(new OutParam { Name = "@TotalCount", value = fetchResult.Entities == null || fetchResult.Entities.Count == 0 ? 0 : (fetchResult.Entities[0] as LinkManInfo).RecordCount });
                return fetchResult;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// 获取产品
        /// </summary>
        /// <param name="currentUserInfo">当前登录用户</param>
        /// <param name="filter">筛选条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>记录集合</returns>
        public static FetchResult SelectCommodity(LoginUserInfo currentUserInfo, ProductSearchFilter filter, int pageIndex, int pageSize)
        {
            // Rethrows any failure, as the other methods do.
            try
            {
                // Rows are mapped to CommodityInfo. The caller passes the page index and size
                // separately from the filter.
                CmdWrapper command = CmdHelper.CommandProc<CommodityInfo>();
                command.Text = "spCRM_CoCommodityAddList";
                // @RowCount is the procedure's output count and starts as null. The price bounds
                // are sent as Decimal and the classifications as Int32. filter.ExceludeTypeIds is
                // passed unchanged to @exceludes.
                command.Parameters = new List<DbParam>
                {
                    CmdHelper.CreateParam("@StyleTypeId", filter.StyleTypeId, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@ObjectA", filter.CoObjectA, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@ObjectATypeID", filter.CoObjectATypeID, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@Keywords", filter.Keywords, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@MinPrice", filter.MinPrice, ZalvoLio.Mobile.Model.DataType.Decimal, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@MaxPrice", filter.MaxPrice, ZalvoLio.Mobile.Model.DataType.Decimal, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@Classification1", filter.Classification1, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@Classification2", filter.Classification2, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@Classification3", filter.Classification3, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@EmployeeTypeID", currentUserInfo.TypeID, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@exceludes", filter.ExceludeTypeIds, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@PageIndex", pageIndex, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@PageSize", pageSize, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                    CmdHelper.CreateParam("@RowCount", null, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Output, 1),
                    CmdHelper.CreateParam("@SortField", filter.SortFields, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                };
                // Executes the procedure. Its output parameters, @RowCount among them, come back
                // in fetchResult.OutParams.
                FetchResult fetchResult = DbContext.Execute(command);

                // Reads @RowCount from the returned output parameters by name.
                object rowCount = fetchResult.OutParams.Find(item => item.Name == "@RowCount").value;
                // A database NULL count becomes 0. Any other value goes through Convert.ToInt32,
                // so a returned 42 gives totalCount 42.
                int totalCount = Convert.ToInt32(rowCount == DBNull.Value ? 0 : rowCount);
                // Clears the procedure's own output parameters so that callers see exactly one
                // entry, @TotalCount, the same shape that SelectEmployee and SelectLinkMan return.
                fetchResult.OutParams.Clear();
                // Publishes the normalized count under the shared @TotalCount name.
                fetchResult.OutParams.Add(new OutParam { Name = "@TotalCount", value = totalCount });
                return fetchResult;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }
        #endregion

        #region 面板

        #region 获取日程
        /// <summary>
        /// 获取日程详细内容
        /// </summary>
        /// <param name="typeId">日程id</param>
        /// <returns>日程内容</returns>
        public static string GetScheduleContent(string typeId)
        {
            // Rethrows any failure, following the class pattern.
            try
            {
                // Runs as inline SQL text, not a procedure. The three selected columns map into
                // ScheduleBaseInfo.
                CmdWrapper command = CmdHelper.CommandText<ScheduleBaseInfo>();
                command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@typeId", typeId, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1)
                    };
                // Reads only the fields needed to pick which body to show. The schedule TypeID is
                // bound as a parameter.
                command.Text = "SELECT IsSimpleModel,Content,SimpleContent FROM dbo.CRM_Schedule WHERE TypeID = @typeId";
                FetchResult f = DbContext.Execute(command);
                // Only the first row is used. When no schedule matches, execution falls through to
                // the empty-string return.
                if (f != null && f.Entities.Count > 0)
                {
                    // IsSimpleModel decides which body is returned: SimpleContent when true,
                    // otherwise the full Content.
                    if ((f.Entities[0] as ScheduleBaseInfo).IsSimpleModel)
                    {
                        return (f.Entities[0] as ScheduleBaseInfo).SimpleContent;
                    }
                    else
                    {
                        return (f.Entities[0] as ScheduleBaseInfo).Content;
                    }
                }
                // A missing schedule gives string.Empty rather than null.
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// 获取日程结果
        /// </summary>
        /// <param name="typeId">日程id</param>
        /// <returns>日程结果</returns>
        public static List<ResultOrCommentInfo> GetScheduleResult(string typeId)
        {
            // Rethrows any failure.
            try
            {
                // Both halves of the query below map into ResultOrCommentInfo. The column aliases,
                // such as Result AS Content, line them up with that type.
                CmdWrapper command = CmdHelper.CommandText<ResultOrCommentInfo>();
                command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@typeId", typeId, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1)
                    };
                // Combines two sources. Rows from CRM_ScheduleResult keep their real id and
                // EnableEdit = 1. The schedule's own Result column, taken only when it is not
                // NULL, adds a row with id 0 and EnableEdit = 0. The creator Name comes from a
                // LEFT JOIN, so a row whose creator has no employee record still appears, with a
                // null Name. No ORDER BY is applied.
                command.Text = @"
                            SELECT a.id,a.typeid,a.Result AS Content,a.CreateDate,b.Name,CAST(1 AS BIT) as EnableEdit,a.[CreatorTypeID] FROM dbo.CRM_ScheduleResult a LEFT JOIN dbo.CRM_Employee b ON a.CreatorTypeId = b.TypeID WHERE a.typeId=@typeId
                            UNION ALL
                            SELECT 0,a.TypeID,a.Result AS Content,a.CreateDate,b.Name,CAST(0 AS BIT) as EnableEdit,a.[CreatorTypeID] FROM dbo.CRM_Schedule a LEFT JOIN dbo.CRM_Employee b ON a.CreatorTypeID = b.TypeID WHERE a.Result IS NOT NULL AND a.typeId=@typeId
                          ";
                // Executes the combined query.
                FetchResult f = DbContext.Execute(command);
                // The list is empty when nothing matched, never null.
                List<ResultOrCommentInfo> list = new List<ResultOrCommentInfo>();
                if (f != null && f.Entities.Count > 0)
                {
                    // Each returned row is copied into the typed list after its Content is
                    // rewritten.
                    foreach (ResultOrCommentInfo item in f.Entities)
                    {
                        // Turns line feeds into HTML breaks for display. "a\nb" becomes "a<br
                        // />b", and "a\r\nb" becomes "a\r<br />b" because the carriage return is
                        // left in place.
                        item.Content = item.Content.Replace("\n", "<br />");
                        list.Add(item);
                    }
                }
                // Returns results in the order the query produced them.
                return list;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// 获取日程批注
        /// </summary>
        /// <param name="typeId">日程id</param>
        /// <returns>日程批注</returns>
        public static List<ResultOrCommentInfo> GetSchedulePostil(string typeId)
        {
            // Rethrows any failure.
            try
            {
                // Postils map into the same ResultOrCommentInfo shape as results, so one display
                // type serves both.
                CmdWrapper command = CmdHelper.CommandText<ResultOrCommentInfo>();
                command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@typeId", typeId, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1)
                    };
                // CoScheduleTypeID is aliased to typeId and Description to Content. The INNER JOIN
                // to CRM_Schedule drops postils whose schedule no longer exists, while the LEFT
                // JOIN keeps postils with an unknown creator. Rows are ordered newest first.
                command.Text = "SELECT a.id,a.CoScheduleTypeID AS typeId,a.Description AS Content,a.CreateDate,c.Name FROM dbo.CRM_SchedulePostil AS a\r\n                                inner JOIN dbo.CRM_Schedule AS b ON a.CoScheduleTypeID=b.TypeID\r\n                                LEFT JOIN dbo.CRM_Employee AS c ON a.CreatorTypeID=c.TypeID\r\n                                WHERE b.TypeID = @typeId \r\n                                ORDER BY a.CreateDate DESC";
                // Executes the postil query.
                FetchResult f = DbContext.Execute(command);
                // The list is empty, not null, when there are no postils.
                List<ResultOrCommentInfo> list = new List<ResultOrCommentInfo>();
                if (f != null && f.Entities.Count > 0)
                {
                    // Copies the rows unchanged, keeping the newest-first order.
                    foreach (ResultOrCommentInfo item in f.Entities)
                    {
                        list.Add(item);
                    }
                }
                // Returns the list in that order.
                return list;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// 获取日程相关人
        /// </summary>
        /// <param name="typeId">日程id</param>
        /// <returns>日程相关人</returns>
        public static List<LightEmployeeInfo> GetScheduleCoEmployee(string typeId)
        {
            // Rethrows any failure.
            try
            {
                // Related people map into LightEmployeeInfo with only ID, typeid and Name filled
                // in.
                CmdWrapper command = CmdHelper.CommandText<LightEmployeeInfo>();
                command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@typeId", typeId, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1)
                    };
                // Only entries with Style 'Receiver' are returned. The INNER JOIN drops links to
                // missing employees, and rows come back in link ID order.
                command.Text = "SELECT  a.ID,a.ScheduleTypeID AS typeid,b.Name\r\n                                FROM    [CRM_ScheduleCoEmployee] AS a\r\n                                        INNER JOIN [CRM_Employee] AS b ON a.[EmployeeTypeID] = b.[TypeID]\r\n                                WHERE  a.ScheduleTypeID = @typeId AND a.[Style] = 'Receiver' \r\n                                ORDER BY a.[ID]";
                // Executes the related-people query.
                FetchResult f = DbContext.Execute(command);
                // The list is empty when the schedule has no receivers.
                List<LightEmployeeInfo> list = new List<LightEmployeeInfo>();
                if (f != null && f.Entities.Count > 0)
                {
                    // Copies each receiver row into the typed list.
                    foreach (LightEmployeeInfo item in f.Entities)
                    {
                        list.Add(item);
                    }
                }
                // Returns the receivers in link ID order.
                return list;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// 获取日程相关公司
        /// </summary>
        /// <param name="typeId">日程id</param>
        /// <param name="currUserTypeId">当前用户id</param>
        /// <returns>日程相关公司</returns>
        public static List<LightInterunitInfo> GetScheduleCoInterunit(string typeId, string currUserTypeId)
        {
            // Rethrows any failure.
            try
            {
                // Uses the same related-object procedure as GetScheduleCoLinkMan. Only object B
                // and the entity type differ.
                CmdWrapper command = CmdHelper.CommandProc<LightInterunitInfo>();
                // Names the shared related-object procedure.
                command.Text = "spCRM_CoObjectListTop_2";
                // Object A is the schedule and object B is the business-partner type, both
                // converted through CrmBizObjectTypeDBMap. Page 1 with a page size of 1000000 asks
                // for every link in a single page. @isCheckRight is true and the current user's
                // TypeID is sent, so the procedure is given the user whose rights apply.
                command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@chvObjectA", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Schedule), ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@chvObjectATypeID",typeId, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@chvObjectB", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Interunit), ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@chvEmployeeTypeID",currUserTypeId , ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@intMaxRecorderCount", 0, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@pageIndex", 1, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@pageSize", 1000000, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@isCheckRight", true, ZalvoLio.Mobile.Model.DataType.Boolean, ParamDirection.Input, 1)
                    };
                // Executes the related-object procedure.
                FetchResult f = DbContext.Execute(command);
                // The list is empty when nothing is linked.
                List<LightInterunitInfo> list = new List<LightInterunitInfo>();
                if (f != null && f.Entities.Count > 0)
                {
                    // Copies each linked business partner into the typed list.
                    foreach (LightInterunitInfo item in f.Entities)
                    {
                        list.Add(item);
                    }
                }
                // Returns the partners in the order the procedure produced them.
                return list;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// 获取日程相关联系人
        /// </summary>
        /// <param name="typeId">日程id</param>
        /// <param name="currUserTypeId">当前用户id</param>
        /// <returns>日程相关联系人</returns>
        public static List<LinkManBase> GetScheduleCoLinkMan(string typeId, string currUserTypeId)
        {
            // Rethrows any failure.
            try
            {
                // Rows map into LinkManBase. Otherwise this is the same call as
                // GetScheduleCoInterunit.
                CmdWrapper command = CmdHelper.CommandProc<LinkManBase>();
                // Uses the same procedure as the business-partner lookup.
                command.Text = "spCRM_CoObjectListTop_2";
                // Same arguments as the business-partner lookup except that object B is the
                // contact type: single page 1 of size 1000000, with rights checking on for the
                // current user.
                command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@chvObjectA", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Schedule), ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@chvObjectATypeID",typeId, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@chvObjectB", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.LinkMan), ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@chvEmployeeTypeID",currUserTypeId, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@intMaxRecorderCount", 0, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@pageIndex", 1, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@pageSize", 1000000, ZalvoLio.Mobile.Model.DataType.Int32, ParamDirection.Input, 1),
                        CmdHelper.CreateParam("@isCheckRight", true, ZalvoLio.Mobile.Model.DataType.Boolean, ParamDirection.Input, 1)
                    };
                // Executes the related-object procedure.
                FetchResult f = DbContext.Execute(command);
                // The list is empty when the schedule has no linked contacts.
                List<LinkManBase> list = new List<LinkManBase>();
                if (f != null && f.Entities.Count > 0)
                {
                    // Copies each linked contact into the typed list.
                    foreach (LinkManBase item in f.Entities)
                    {
                        list.Add(item);
                    }
                }
                // Returns the contacts in the order the procedure produced them.
                return list;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }
        #endregion

        #region 帖子积分处理方法
        /// <summary>
        /// 积分处理
        /// </summary>
        /// <param name="currentUserInfo">当前用户登录信息</param>
        /// <param name="ColumnTypeID">栏目TypeiD</param>
        /// <param name="typeID">帖子TypeID</param>
        /// <param name="parentTypeID">根帖TypeID</param>
        /// <param name="isReplayTopic">是否回帖子</param>
        /// <param name="topicCreatorTypeID">帖子创建人TypeID</param>
        public static void EmployeeIntegral(LoginUserInfo currentUserInfo, string ColumnTypeID, string typeID, string parentTypeID = "", bool isReplayTopic = false, string topicCreatorTypeID = "")
        {
            // Rethrows any failure from the category lookup or the scoring calls.
            try
            {
                // Loads the category for the column. Its isIntegral flag decides whether posts in
                // it earn any points at all.
                ZalvoLio.Model.BbsCategoryInfo cateInfo = new ZalvoLio.Business.BBS.BBsCategoryManager(currentUserInfo).GetCategoryInfo(ColumnTypeID);
                // Categories without points enabled return before any IntegralManager is created,
                // so nothing is added or recorded.
                if (!cateInfo.isIntegral)
                {
                    return;
                }

                // One manager serves every increase and record call below.
                IntegralManager integralManager = new IntegralManager(currentUserInfo);
                // A reply can score for two people; a new topic scores only for its poster.
                if (isReplayTopic)
                {
                    // Replying to your own topic earns nothing.
                    if (currentUserInfo.TypeID != topicCreatorTypeID)
                    {
                        //防止刷屏统计
                        if (!integralManager.IsExistRecord(currentUserInfo.TypeID, IntegralAction.BBS_ReplyTopic_Author, CrmBizObjectType.BbsTopic, parentTypeID))
                        {
                            //我的帖子被回复积分处理
                            integralManager.Increase(topicCreatorTypeID, IntegralAction.BBS_ReplyTopic_Author);
                            // The author award is recorded under the replier's TypeID and the root
                            // topic. That is the same key the IsExistRecord check above queries,
                            // so once this row exists, a later reply by the same user under the
                            // same root topic skips the whole block. The increase itself goes to
                            // the topic creator.
                            integralManager.IntegralRecordAdd(currentUserInfo.TypeID, IntegralAction.BBS_ReplyTopic_Author, CrmBizObjectType.BbsTopic, parentTypeID, 0);
                            //回复帖子积分处理
                            integralManager.Increase(currentUserInfo.TypeID, IntegralAction.BBS_ReplyTopic_Replyer);
                            // The replier's own award is recorded against this reply's TypeID, not
                            // the root topic. Both awards are written only inside the first-reply
                            // check.
                            integralManager.IntegralRecordAdd(currentUserInfo.TypeID, IntegralAction.BBS_ReplyTopic_Replyer, CrmBizObjectType.BbsTopic, typeID, 0);
                        }
                    }
                }
                else
                {
                    //发帖子积分处理
                    integralManager.Increase(currentUserInfo.TypeID, IntegralAction.BBS_AddTopic);
                    // A new topic adds points to the poster and records the action against the new
                    // topic's TypeID. No duplicate check is made on this path.
                    integralManager.IntegralRecordAdd(currentUserInfo.TypeID, IntegralAction.BBS_AddTopic, CrmBizObjectType.BbsTopic, typeID, 0);
                }
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }
        #endregion

        #region DateTime 扩展方法
        /// <summary>
        /// 返回当前时间的早上
        /// </summary>
        /// <param name="dt">当前时间</param>
        /// <returns>当前时间的早上</returns>
        public static DateTime ToMorning(this DateTime dt)
        {
            // Drops the time of day, so 15:42 on any day becomes 00:00:00.000 on that day. The
            // constructor gives DateTimeKind.Unspecified whatever the input's Kind was.
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
        }

        /// <summary>
        /// 返回当前时间的夜里
        /// </summary>
        /// <param name="dt">当前时间</param>
        /// <returns>当前时间的夜里</returns>
        public static DateTime ToLateNight(this DateTime dt)
        {
            // Returns 23:59:59 with zero milliseconds. A time such as 23:59:59.500 on the same day
            // is therefore later than this end-of-day value. As with ToMorning, the Kind becomes
            // Unspecified.
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
        }

        /// <summary>
        /// 返回当前时间月份的总天数
        /// </summary>
        /// <param name="dt">当前时间</param>
        /// <returns>当前时间月份的总天数</returns>
        public static int DayCount(this DateTime dt)
        {
            // Uses the input's year and month only, so a February date in a leap year gives 29 and
            // otherwise 28.
            return DateTime.DaysInMonth(dt.Year, dt.Month);
        }

        /// <summary>
        /// 返回指定年月的总天数
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <returns>指定年月的总天数</returns>
        public static int DayCount(int year, int month)
        {
            // Builds the first day of the given month and reuses the extension overload. A month
            // outside 1 to 12 makes the DateTime constructor throw ArgumentOutOfRangeException.
            return DayCount(new DateTime(year, month, 1));
        }

        /// <summary>
        /// 返回当前时间的月份的第一个周日
        /// </summary>
        /// <param name="dt">当前时间</param>
        /// <returns>第一个周日</returns>
        public static DateTime FirstSundayDate(this DateTime dt)
        {
            // Starts from midnight on the 1st of the input's month. The input's day and time do
            // not affect the result.
            DateTime firstDay = new DateTime(dt.Year, dt.Month, 1);
            // Steps back to the Sunday on or before the 1st. That date stays on the 1st only when
            // the 1st is itself a Sunday.
            DateTime firstSunDay = SundayDate(firstDay);
            // Checks the year as well as the month, because for January the step back lands in
            // December of the previous year.
            if (firstDay.Year != firstSunDay.Year || firstDay.Month != firstSunDay.Month)
            {
                // Here firstSunDay is a Sunday, so DayOfWeek is 0 and this adds exactly 7 days. If
                // the 1st is a Friday, the step back goes 5 days into the previous month and
                // adding 7 lands on the 3rd.
                firstDay = firstSunDay.AddDays(7 - (int)firstSunDay.DayOfWeek);
            }
            // Returns either the 1st, when it is a Sunday, or the first Sunday after it, always at
            // midnight.
            return firstDay;
        }

        /// <summary>
        /// 返回当前时间的当周的周日
        /// </summary>
        /// <param name="dt">当前时间</param>
        /// <returns>到当前时间的周日</returns>
        public static DateTime SundayDate(this DateTime dt)
        {
            // DayOfWeek counts Sunday as 0 through Saturday as 6, so this steps back that many
            // days. A Wednesday goes back 3 days and a Sunday stays where it is. The time of day
            // is kept.
            return dt.AddDays(-(int)dt.DayOfWeek);
        }
        #endregion

        /// <summary>
        /// 获取附件列表
        /// </summary>
        /// <param name="currUserInfo">当前用户信息</param>
        /// <param name="bizType">业务类型枚举</param>
        /// <param name="typeId">业务id</param>
        /// <returns>附件列表</returns>
        public static List<AnnexInfo> GetAnnexList(LoginUserInfo currUserInfo, CrmBizObjectType bizType, string typeId)
        {
            // Rethrows any failure from the annex lookups.
            try
            {
                // Fetches the attachments linked to the given business object type and TypeID.
                List<AnnexInfo> list = new AnnexManager(currUserInfo)
                    .GetList(new AnnexFilter { CobjectType = bizType, CobjectTypeID = typeId });

                // For calendar items, attachments stored under the vcal object type with the same
                // TypeID are appended after the calendar's own attachments, so both sets come back
                // in one list.
                if (bizType == CrmBizObjectType.Calendar)
                {
                    // A second AnnexManager is created for the vcal lookup, and its results follow
                    // the first set in the list.
                    list.AddRange(new AnnexManager(currUserInfo).GetList(new AnnexFilter { CobjectType = CrmBizObjectType.vcal, CobjectTypeID = typeId }));
                }

                // Returns the combined list for calendar items, otherwise just the first lookup's
                // result.
                return list;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller.
                throw ex;
            }
        }

        #endregion
    }
}
