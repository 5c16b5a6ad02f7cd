using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.BaseClass;
using ZalvoLio.Common.Exception;
using System.Data.Common;
using ZalvoLio.Plugin.LorleVik;
using Dapper;
using ZalvoLio.Model;
using Dapper.FluentColumnMapping;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Plugin.QYHInterunitCircleCommunity
{
    /// <summary>
    /// Declares no fields, so each method depends only on its arguments, DbInstance and Logger; no
    /// method calls another, so any ordering between calls such as an insert followed by a link-man
    /// update is left to the caller.
    /// </summary>
    public class CommunityManageDAL : CrmDapperDalBase
    {
        /// <summary>
        /// 获取退办原因列表
        /// </summary>
        public IEnumerable<RefuseReasonInfo> SelectRefuseReasonList(RefuseReasonFilter filter)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                // PageIndex and PageSize pass through without range checks, so whether paging
                // starts at zero or one and what happens on a zero page size is decided by the
                // procedure.
                dynamicParams.Add("@PageIndex", filter.PageIndex, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@PageSize", filter.PageSize, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@TotalCount", null, DbType.Int32, ParameterDirection.Output, null, null, null);

                // No custom column map is registered for RefuseReasonInfo here, so Dapper fills
                // its properties by matching column names to property names.
                return DbInstance.Query<RefuseReasonInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectRefuseReasonList", dynamicParams, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // A DbException means the provider failed, for example on a missing procedure or a
                // rejected statement; the full exception with its stack trace goes to the log, and
                // the caller sees only its message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Anything else, such as a conversion or mapping error, is logged under the
                // unknown-error text; ProgramException is given only the message, so the log is
                // the one place the original exception type and stack survive.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新增退办原因
        /// </summary>
        public int InsertRefuseReason(RefuseReasonInfo reason)
        {

            try
            {
                // Dapper names the parameters after the anonymous properties, so the procedure
                // receives Title and Reason; the int returned is the first column of the first row
                // the procedure produces.
                return DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_InsertRefuseReason", new { reason.Title,reason.Reason}, null, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除退办原因
        /// </summary>
        public void DeleteRefuseReason(int reasonId)
        {
            try
            {
                // The parameter name comes from the variable name, so renaming the C# argument
                // also renames the parameter the procedure receives.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_DeleteRefuseReason", new { reasonId }, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

   
        /// <summary>
        /// 获取小区栏位
        /// </summary>
        public IEnumerable<CommunityColumnInfo> SelectCommunityColumnList(bool includeReadOnly)
        {
            try
            {
                // includeReadOnly is sent as a parameter of the same name; which columns it adds
                // or removes is decided inside the procedure.
                return DbInstance.Query<CommunityColumnInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectCommunityColumnList", new { includeReadOnly }, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新小区设置
        /// </summary>
        public void UpdateCommunityColumn(string bbsTypeIdStr,string readOnlyStr)
        {
            try
            {
                // Both settings are sent as plain strings with no parsing or validation here, so
                // their format is defined entirely by what the procedure accepts.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_UpdateCommunityColumn", new { bbsTypeIdStr,readOnlyStr }, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取小区话题列表
        /// </summary>
        public IEnumerable<BbsTopicInfo> SelectCommunityList(CommunityFilter filter)
        {
            try
            {
                // The map is rebuilt on every call and pairs BbsTopicInfo properties with the
                // differently named columns the procedure returns, for example EmotionIndex is
                // filled from Emotion, IsElite from Level and ReplayCount from ReplyNumber.
                var columnMap = new ColumnMappingCollection();
                columnMap.RegisterType<BbsTopicInfo>()
                    .MapProperty(x => x.CreatorIP).ToColumn("CreateIP")
                    .MapProperty(x => x.DogNumber).ToColumn("DogNum")
                    .MapProperty(x => x.DescriptionLength).ToColumn("Descriptionlen")
                    .MapProperty(x => x.EmotionIndex).ToColumn("Emotion")
                    .MapProperty(x => x.IsElite).ToColumn("Level")
                    .MapProperty(x => x.TodayRelayCount).ToColumn("TodayNumber")
                    .MapProperty(x => x.IsVote).ToColumn("CountVote")
                    .MapProperty(x => x.CheckStatus).ToColumn("Status")
                    .MapProperty(x => x.CheckType).ToColumn("OrderOfSign")
                    .MapProperty(x => x.AnnexCount).ToColumn("AnnexNumber")
                    .MapProperty(x => x.ReplayCount).ToColumn("ReplyNumber")
                    .MapProperty(x => x.PraiseCount).ToColumn("PraiseNumber")
                    .MapProperty(x => x.ClickCount).ToColumn("ClickNumber");
                // RegisterWithDapper installs the map in Dapper's type-map registry, which is
                // static, so it governs every later Dapper query that builds BbsTopicInfo;
                // SelectSearchCommunityList registers an identical map, and the two must stay in
                // step or whichever ran last decides the mapping.
                columnMap.RegisterWithDapper();

                DynamicParameters dynamicParams = new DynamicParameters();
                // The current employee type id and the column style id both go as strings;
                // together with the page values they select which topics the procedure returns.
                dynamicParams.Add("@CurrEmployeeTypeID", filter.CurrEmployeeTypeID, DbType.String, null, null, null, null);
                dynamicParams.Add("@ColumnStyleID", filter.ColumnStyleID, DbType.String, null, null, null, null);
                dynamicParams.Add("@PageIndex", filter.PageIndex, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@PageSize", filter.PageSize, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@TotalCount", null, DbType.Int32, ParameterDirection.Output, null, null, null);

                // The query runs after registration, so properties such as ClickCount receive the
                // ClickNumber column; if no map had been registered for BbsTopicInfo yet, those
                // renamed properties would stay at their defaults.
                var result = DbInstance.Query<BbsTopicInfo>("P_ZalvoLioPlugin_InterunitCircle_CommunityList", dynamicParams, null, true, CommandType.StoredProcedure);
                // The output is read right after Query returns and copied into the caller's
                // filter; if the procedure leaves @TotalCount NULL, Get<int> cannot convert it and
                // the general handler turns the failure into a ProgramException.
                filter.TotalCount = dynamicParams.Get<int>("@TotalCount");
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 搜索小区话题
        /// </summary>
        public IEnumerable<BbsTopicInfo> SelectSearchCommunityList(CommunityFilter filter)
        {
            try
            {
                // Same property-to-column pairs as in SelectCommunityList; since Dapper keeps one
                // map per type, a change here must be mirrored there.
                var columnMap = new ColumnMappingCollection();
                columnMap.RegisterType<BbsTopicInfo>()
                    .MapProperty(x => x.CreatorIP).ToColumn("CreateIP")
                    .MapProperty(x => x.DogNumber).ToColumn("DogNum")
                    .MapProperty(x => x.DescriptionLength).ToColumn("Descriptionlen")
                    .MapProperty(x => x.EmotionIndex).ToColumn("Emotion")
                    .MapProperty(x => x.IsElite).ToColumn("Level")
                    .MapProperty(x => x.TodayRelayCount).ToColumn("TodayNumber")
                    .MapProperty(x => x.IsVote).ToColumn("CountVote")
                    .MapProperty(x => x.CheckStatus).ToColumn("Status")
                    .MapProperty(x => x.CheckType).ToColumn("OrderOfSign")
                    .MapProperty(x => x.AnnexCount).ToColumn("AnnexNumber")
                    .MapProperty(x => x.ReplayCount).ToColumn("ReplyNumber")
                    .MapProperty(x => x.PraiseCount).ToColumn("PraiseNumber")
                    .MapProperty(x => x.ClickCount).ToColumn("ClickNumber");
                columnMap.RegisterWithDapper();

                DynamicParameters dynamicParams = new DynamicParameters();
                // Keywords goes to the procedure as is, null or empty included; how it is matched
                // against topics is decided in the procedure.
                dynamicParams.Add("@Keywords", filter.Keywords, DbType.String, null, null, null, null);
                // The parameter names differ from SelectCommunityList even though the values come
                // from the same filter fields: the employee id goes as @CurrEmployeeTypeId and
                // ColumnStyleID goes as @ColumnTypeID.
                dynamicParams.Add("@CurrEmployeeTypeId", filter.CurrEmployeeTypeID, DbType.String, null, null, null, null);
                dynamicParams.Add("@ColumnTypeID", filter.ColumnStyleID, DbType.String, null, null, null, null);
                dynamicParams.Add("@PageIndex", filter.PageIndex, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@PageSize", filter.PageSize, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@TotalCount", null, DbType.Int32, ParameterDirection.Output, null, null, null);
                // A different procedure from the plain list, but the same row type, the same map
                // and the same output handling.
                var result = DbInstance.Query<BbsTopicInfo>("P_ZalvoLioPlugin_InterunitCircle_ColumnFullIndex", dynamicParams, null, true, CommandType.StoredProcedure);
                // As in the list query, the output total is copied into filter.TotalCount after
                // the rows are fetched, so the filter the caller passed in is changed by this
                // call.
                filter.TotalCount = dynamicParams.Get<int>("@TotalCount");
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取小区直通车注册列表
        /// </summary>
        public IEnumerable<CommunityInterunitRegisterInfo> SelectCommunityRegisterList(CommunityRegisterFilter filter)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                // filter.Checked is nullable: null is sent as a database NULL, otherwise the value
                // is cast to int, for example a status whose underlying value is 2 arrives as
                // @CheckedStatusType = 2.
                dynamicParams.Add("@CheckedStatusType", filter.Checked == null ? (int?)null : (int)filter.Checked, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@IncludeMember", filter.IncludeMember, DbType.String, null, null, null, null);
                dynamicParams.Add("@SuggestTypeID", filter.SuggestEmployeeTypeID, DbType.String, null, null, null, null);
                dynamicParams.Add("@InterunitStyle", filter.InterunitStyle, DbType.String, null, null, null, null);
                dynamicParams.Add("@Keywords", filter.Keywords, DbType.String, null, null, null, null);
                dynamicParams.Add("@PageIndex", filter.PageIndex, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@PageSize", filter.PageSize, DbType.Int32, null, null, null, null);
                // Besides the status and the page settings, EmployeeStyle is the only value bound
                // as Int32; the other filter values are bound as strings.
                dynamicParams.Add("@EmployeeStyle",filter.EmployeeStyle,DbType.Int32,null, null, null, null);
                dynamicParams.Add("@TotalCount", null, DbType.Int32, ParameterDirection.Output, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRegisterInfo>("P_ZalvoLioPlugin_InterunitCircle_CommunityRegisterList", dynamicParams, null, true, CommandType.StoredProcedure);
                // The total count goes back into the filter the same way as in the topic queries.
                filter.TotalCount = dynamicParams.Get<int>("@TotalCount");
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据电话、微信查询记录
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByPhone(CommunityRegisterFilter filter)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                dynamicParams.Add("@LinkManMobilePhone", filter.LinkManMobilePhone, DbType.String, null, null, null, null);
                dynamicParams.Add("@WeiXinNumber", filter.WeiXinNumber, DbType.String, null, null, null, null);
                // Both the mobile phone and WeiXinNumber are sent; whether a match needs one of
                // them or both is decided by the procedure.
                var result = DbInstance.Query<CommunityInterunitRegisterInfo>("P_ZalvoLioPlugin_InterunitCircle_CommunityByPhone", dynamicParams, null, true, CommandType.StoredProcedure);
                // Count() reads the result once and Take(1).Single() reads it again; Take(1) keeps
                // Single from throwing when several rows match. Example: two matching rows give
                // the first one, zero rows give null, so callers must check for null.
                return result.Count() > 0 ? result.Take(1).Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据电话查询小区注册历史记录
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterCheckPhone(CommunityRegisterFilter filter)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                dynamicParams.Add("@LinkManMobilePhone", filter.LinkManMobilePhone, DbType.String, null, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRegisterInfo>("P_ZalvoLioPlugin_InterunitCircle_CommunityCheckPhone", dynamicParams, null, true, CommandType.StoredProcedure);
                // Same first-row-or-null rule as SelectCommunityRegisterByPhone, but only the
                // mobile phone is sent.
                return result.Count() > 0 ? result.Take(1).Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据员工TypeId查询记录
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByEmployeeTypeId(CommunityRegisterFilter filter)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                // The lookup key is filter.OutSideEmployeeTypeID, not the SuggestEmployeeTypeID
                // field also carried by the filter, and it goes under the lower-case name
                // @employeeTypeId.
                dynamicParams.Add("@employeeTypeId", filter.OutSideEmployeeTypeID, DbType.String, null, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRegisterInfo>("P_ZalvoLioPlugin_InterunitCircle_CommunityByEmployeeTypeId", dynamicParams, null, true, CommandType.StoredProcedure);
                // Several matches give the first row and none gives null, as in the phone lookups.
                return result.Count() > 0 ? result.Take(1).Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据ID查询小区注册信息
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByID(CommunityRegisterFilter filter)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                dynamicParams.Add("@ID", filter.ID, DbType.Int32, null, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRegisterInfo>("P_ZalvoLioPlugin_InterunitCircle_CommunityByID", dynamicParams, null, true, CommandType.StoredProcedure);
                // Unlike the phone lookups there is no Take(1): zero rows give null, one row is
                // returned, and two or more make Single throw InvalidOperationException, which the
                // general handler logs and rethrows as ProgramException.
                return result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据联系人TypeId查询小区注册信息
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByLinkmanTypeID(string linkmantypeid)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                dynamicParams.Add("@LinkmanTypeID", linkmantypeid, DbType.String, null, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRegisterInfo>("P_ZalvoLioPlugin_InterunitCircle_CommunityByLinkmanTypeID", dynamicParams, null, true, CommandType.StoredProcedure);
                // Same at-most-one-row rule as SelectCommunityRegisterByID, so a link-man type id
                // matching more than one row surfaces as a ProgramException rather than one row
                // being picked.
                return result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据TypeId查询小区注册审核信息
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterChecked(string typeId)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                dynamicParams.Add("@TypeID", typeId, DbType.String, null, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRegisterInfo>("P_ZalvoLioPlugin_InterunitCircle_CommunityChecked", dynamicParams, null, true, CommandType.StoredProcedure);
                // At most one row is accepted here too; the type id goes as @TypeID.
                return result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 新增小区直通车注册
        /// </summary>
        public int InsertCommunityInterunitRegister(CommunityInterunitRegisterInfo registerInfo)
        {
            try
            {
                // Seeding DynamicParameters with the anonymous object turns each property into an
                // input parameter named after it, for example LinkManName; null property values
                // are sent as database NULL.
                DynamicParameters dynamicParams = new DynamicParameters(new
                {
                    registerInfo.SuggestEmployeeTypeID,
                    registerInfo.LinkManName,
                    registerInfo.LinkManJob,
                    registerInfo.LinkManSex,
                    registerInfo.LinkManBirthDay,
                    registerInfo.LinkManMobilePhone,
                    registerInfo.InterunitName,
                    registerInfo.InterunitPhone,
                    registerInfo.Checked,
                    registerInfo.WXH
                });
                // The output is declared as maxId but read below as @maxId; DynamicParameters
                // strips a leading @ when it stores a name, so both refer to the same parameter.
                dynamicParams.Add("maxId", null, DbType.Int32, ParameterDirection.Output, null, null, null);
                // Execute's affected-row count is ignored; the only result this method uses is the
                // output parameter.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_InsertCommunity", dynamicParams, null, true, CommandType.StoredProcedure);
                // Returns the value the procedure put in maxId; if the procedure leaves it NULL,
                // Get<int> cannot convert it and the call ends in a ProgramException.
                return dynamicParams.Get<int>("@maxId");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新小区直通车注册
        /// </summary>
        public void UpdateCommunityInterunitRegister(CommunityInterunitRegisterInfo registerInfo)
        {
            try
            {
                // ID is sent along with the edited contact fields; SuggestEmployeeTypeID and
                // Checked, which the insert sends, are not passed here, so this call cannot change
                // them through its parameters.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_UpdateCommunity", new
                {
                    registerInfo.LinkManName,
                    registerInfo.LinkManJob,
                    registerInfo.LinkManSex,
                    registerInfo.LinkManBirthDay,
                    registerInfo.LinkManMobilePhone,
                    registerInfo.InterunitName,
                    registerInfo.InterunitPhone,
                    registerInfo.WXH,
                    registerInfo.ID
                }, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 更新crm联系人中间人记录
        /// </summary>
        public void UpdateCommunityInterunitRegisterCoLinkMan(string interunitTypeId, string linkManTypeId,string EmpTypeId, CheckedStatusType check, int id)
        {
            try
            {
                // Each anonymous property is bound under its own name, so the procedure must
                // declare linkManTypeId, interunitTypeId, check, id and EmpTypeId; property order
                // does not matter, but renaming a C# parameter renames the database parameter.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_UpdateRegisterCoLinkMan", new
                {
                    linkManTypeId,
                    interunitTypeId,
                    check,
                    id
                    ,EmpTypeId
                }, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新员工转换表联系人信息
        /// </summary>
        public void UpdateOutEmployeeTrans(string employeeTypeId,string interunitTypeId,string linkManTypeId, CheckedStatusType check, int id,int employStyleId)
        {
            try
            {
                // Carries the same link-man, interunit, status and id values as
                // UpdateCommunityInterunitRegisterCoLinkMan, plus employStyleId and the employee
                // type id; the two updates are separate calls, and neither method calls the other.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_UpdateOutEmployeeTrans", new
                {
                    employeeTypeId,
                    linkManTypeId,
                    interunitTypeId,
                    check,
                    employStyleId,
                    id
                }, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新小区直通车注册审核状态
        /// </summary>
        public void UpdateCommunityInterunitRegisterCheckStatus(CheckedStatusType status, int id,string checkMessage="")
        {
            try
            {
                // checkMessage defaults to an empty string, so a caller that leaves it out sends
                // '' rather than NULL.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_UpdateCommunityCheckStatus", new
                {
                    status,
                    id,
                    checkMessage
                }, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据联系人typeid查询记录
        /// </summary>
        public CommunityInterunitRegisterInfo SelectCommunityRegisterByLinkManTypeId(string typeId)
        {
            try
            {
                DynamicParameters dynamicParams = new DynamicParameters();
                dynamicParams.Add("@LinkManTypeId", typeId, DbType.String, null, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRegisterInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectRegisterByLinkManTypeId", dynamicParams, null, true, CommandType.StoredProcedure);
                // Another procedure than SelectCommunityRegisterByLinkmanTypeID for the same kind
                // of key; zero rows give null and more than one make Single throw, which ends in a
                // ProgramException.
                return result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询进销存员工信息
        /// </summary>
        public int SelectEmployeeByMobilePhoneOrWeiXin(string mobilePhone, string weixin)
        {
            try
            {
                // mobilePhone and weixin become input parameters named after the C# arguments, and
                // error is added as an int output.
                DynamicParameters dynamicParams = new DynamicParameters(new { mobilePhone, weixin });
                dynamicParams.Add("error", null, DbType.Int32, ParameterDirection.Output, null, null, null);
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_SelectEmployeeInfo", dynamicParams, null, true, CommandType.StoredProcedure);
                // The method returns the error output itself rather than any row; its meaning is
                // set by the procedure, and a NULL there ends in a ProgramException because
                // Get<int> cannot hold it.
                return dynamicParams.Get<int>("@error");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 小区注册-搜索员工
        /// </summary>
        public IEnumerable<EmployeeInfo> SelectEmployeeInfo(string currUserTypeId, int pageIndex, int pageSize, string keywords, string deptment, out int rowCount)
        {
            try
            {
                // rowCount is an out parameter, so it must be assigned before any normal return; 0
                // is what callers see when nothing matches.
                rowCount = 0;
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@intPageIndex", pageIndex, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@intPageSize", pageSize, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@txtKeyWords", keywords, DbType.String, null, null, null, null);
                dynamicParams.Add("@deptment", deptment, DbType.String, null, null, null, null);
                // The search text and the department are passed unchanged, and the current user's
                // type id goes under the name @EmployeeTypeId.
                dynamicParams.Add("@EmployeeTypeId", currUserTypeId, DbType.String, null, null, null, null);
                dynamicParams.Add("@intRowCount", 8, DbType.Int32, ParameterDirection.Output, null, null, null);
     
                var result = DbInstance.Query<EmployeeInfo>("P_ZalvoLioPlugin_InterunitCircle_Employee_Select", dynamicParams, null, true, CommandType.StoredProcedure);
                // An empty result returns null rather than an empty sequence and leaves rowCount
                // at 0; the count output is read only when at least one row came back. Example:
                // keywords that match nothing give null and 0, while a matching page gives its
                // rows and the procedure's count.
                if (result != null && result.Count() > 0)
                {
                    rowCount = dynamicParams.Get<int>("@intRowCount");
                    return result;
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        
        /// <summary>
        /// 新增或者更新权限
        /// </summary>
        public void InsertOrUpdateRight(CommunityInterunitRightInfo info)
        {
            try
            {
                // ID and the right flags are bound under their property names, and RightType is
                // cast to int and given the explicit name RightType, so the procedure receives a
                // number under that name.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_InsertRight", new
                {
                   info.ID,
                   info.ObjectTypeID,
                   info.AttentionManager,
                   info.Add,
                   info.EditSelf,
                   info.EditAll,
                   info.DeleteSelf,
                   info.DeleteAll,
                   RightType = (int)info.RightType
                }, null, true, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询权限
        /// </summary>
        public IEnumerable<CommunityInterunitRightInfo> SelectManagerRight(string objectTypeID, InterunitCircleRightObjectType rightType)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                // rightType is cast to int and sent as @ObjectType, while objectTypeID goes as
                // @ObjectTypeID; the sequence returned may be empty.
                dynamicParams.Add("@ObjectType", (int)rightType, DbType.Int32, null, null, null, null);
                dynamicParams.Add("@ObjectTypeID", objectTypeID, DbType.String, null, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRightInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectRightInfo", dynamicParams, null, true, CommandType.StoredProcedure);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 当前登录用户的权限
        /// </summary>
        public IEnumerable<CommunityInterunitRightInfo> SelectRight(string currUserTypeId, bool isAdmin)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                // The current user's type id is sent as @currEmployee and isAdmin as a boolean;
                // the rights rows come back as a sequence that may be empty.
                dynamicParams.Add("@currEmployee", currUserTypeId, DbType.String, null, null, null, null);
                dynamicParams.Add("@isAdmin", isAdmin, DbType.Boolean, null, null, null, null);
                var result = DbInstance.Query<CommunityInterunitRightInfo>("P_ZalvoLioPlugin_InterunitCircle_OutRight", dynamicParams, null, true, CommandType.StoredProcedure);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询crm表的联系人和单位信息
        /// </summary>
        public IEnumerable<CommunityCoLinkMan> GetCrmLinkManAndInterunit(string linkManTypeIdStr)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                // linkManTypeIdStr is sent as one string parameter; any structure inside it is
                // read by the procedure, not here.
                dynamicParams.Add("@linkManTypeIdStr", linkManTypeIdStr, DbType.String, null, null, null, null);
                var result = DbInstance.Query<CommunityCoLinkMan>("P_ZalvoLioPlugin_InterunitCircle_GetCrmLinkMan", dynamicParams, null, true, CommandType.StoredProcedure);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据手机号查询联系人
        /// </summary>
        public IEnumerable<CommunityCoLinkMan> SelectCrmLinkManByPhone(string phone)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@phone", phone, DbType.String, null, null, null, null);
                // The phone number is sent as is, without trimming or normalising, so differences
                // in formatting have to be handled by the procedure or the caller.
                var result = DbInstance.Query<CommunityCoLinkMan>("P_ZalvoLioPlugin_InterunitCircle_SelectCrmLinkManByPhone", dynamicParams, null, true, CommandType.StoredProcedure);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 验证crm系统的联系人
        /// </summary>
        public int CheckCrmLink(string linkManTypeId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@LinkManTypeId", linkManTypeId, DbType.String, null, null, null, null);
                // Returns the first column of the first row the procedure yields, as an int; what
                // the number means is defined by the procedure.
                return DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_CheckCrmLink", dynamicParams, null, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除注册记录
        /// </summary>
        public void DeleteRegister(string employeeTypeId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@EmployeeTypeId", employeeTypeId, DbType.String, null, null, null, null);
                // The scalar result is discarded and the method returns nothing, so a failure
                // reaches the caller only as an exception.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_DeleteRegister", dynamicParams, null, CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 从crm获取联系人信息
        /// </summary>
        public IEnumerable<CommunityCoLinkMan> GetCrmLinkManAndInterunitByTypeID(string linkManTypeId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@LinkManTypeID", linkManTypeId, DbType.String, null, null, null, null);
                // Takes a single link-man type id, unlike GetCrmLinkManAndInterunit whose argument
                // is a string named linkManTypeIdStr; both return CommunityCoLinkMan rows.
                var result = DbInstance.Query<CommunityCoLinkMan>("P_ZalvoLioPlugin_InterunitCircle_GetLinkManByTypeID", dynamicParams, null, true, CommandType.StoredProcedure);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


    }
}
