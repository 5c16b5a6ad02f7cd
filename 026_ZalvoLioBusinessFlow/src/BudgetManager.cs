/*
 * Runs the business rules for annual budgets and for budget adjustments on top of a single
 * BudgetManagerDAL instance. Both save methods flatten the record's item lines into an XML string.
 * They then stamp workflow and ownership fields and insert or update through the DAL, and when the
 * DAL reports 0 they bind the record's related people through FlowCoEmployeeManager. Detail reads
 * load one header row and then its item rows. List reads stamp the current user's id onto the
 * search filter, map rows to BudgetInfo and read TotalCount back from that filter. Every public
 * method shares one error pattern: CrmCustomException passes through unchanged, and anything else
 * is logged and rewrapped as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// Inherits the logged-in user (CurrentUserInfo) and Logger from CrmBllBase; every identity
    /// stamp written here comes from that user, never from the incoming data.
    /// </summary>
    public class BudgetManager : CrmBllBase
    {
        /// <summary>
        /// Data access object shared by every method of this instance; it is created once in the
        /// constructor, so it is never null after construction.
        /// </summary>
        private BudgetManagerDAL dal;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">操作用户</param>
        public BudgetManager(LoginUserInfo user)
            : base(user)
        {
            // The base constructor runs first and stores the user, so CurrentUserInfo is already
            // set before any method can use this DAL.
            dal = new BudgetManagerDAL();
        }

        #region 计划管理

        /// <summary>
        /// 保存计划
        /// </summary>
        /// <param name="budgetInfo">计划信息</param>
        /// <param name="relationInfo">绑定关系</param>
        public void SaveBudget(BudgetInfo budgetInfo, RelationInfo relationInfo)
        {
            // The catch order below matters: CrmCustomException is caught first and rethrown as
            // is. Only other exceptions reach the generic handler that logs and wraps them.
            try
            {
                // Created before any database work and scoped to the Budget object type, so the
                // relation binding further down is recorded against budgets rather than
                // adjustments.
                FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.Budget, this.CurrentUserInfo);

                //准备子明细数据
                StringBuilder sb = new StringBuilder();
                // When BudgetItem is null or empty the builder stays empty and the DAL receives an
                // empty string instead of a "<Root>" document.
                if (budgetInfo.BudgetItem != null && budgetInfo.BudgetItem.Count > 0)
                {
                    // Item elements are written side by side under one Root element, in the order
                    // they appear in BudgetItem.
                    sb.Append("<Root>");
                    foreach (BudgetItemInfo item in budgetInfo.BudgetItem)
                    {
                        // Each item is built as a list of fragments and joined once, so any
                        // attribute whose value is null is left out entirely rather than written
                        // as an empty attribute.
                        List<string> lstNode = new List<string>();
                        lstNode.Add("<Item ");
                        // FeeStyleTypeID is always written, even when it is null or empty; in that
                        // case the attribute appears with an empty value.
                        lstNode.Add(string.Format(" FeeStyleTypeID=\"{0}\" ", item.FeeStyleTypeID));
                        // Values are formatted by string.Format with no format provider, so number
                        // text follows the current thread culture.
                        if (item.Q1.HasValue) { lstNode.Add(string.Format(" Q1=\"{0}\" ", item.Q1.Value)); }
                        if (item.Q2.HasValue) { lstNode.Add(string.Format(" Q2=\"{0}\" ", item.Q2.Value)); }
                        if (item.Q3.HasValue) { lstNode.Add(string.Format(" Q3=\"{0}\" ", item.Q3.Value)); }
                        if (item.Q4.HasValue) { lstNode.Add(string.Format(" Q4=\"{0}\" ", item.Q4.Value)); }
                        if (item.M1.HasValue) { lstNode.Add(string.Format(" M1=\"{0}\" ", item.M1.Value)); }
                        if (item.M2.HasValue) { lstNode.Add(string.Format(" M2=\"{0}\" ", item.M2.Value)); }
                        if (item.M3.HasValue) { lstNode.Add(string.Format(" M3=\"{0}\" ", item.M3.Value)); }
                        if (item.M4.HasValue) { lstNode.Add(string.Format(" M4=\"{0}\" ", item.M4.Value)); }
                        if (item.M5.HasValue) { lstNode.Add(string.Format(" M5=\"{0}\" ", item.M5.Value)); }
                        if (item.M6.HasValue) { lstNode.Add(string.Format(" M6=\"{0}\" ", item.M6.Value)); }
                        if (item.M7.HasValue) { lstNode.Add(string.Format(" M7=\"{0}\" ", item.M7.Value)); }
                        if (item.M8.HasValue) { lstNode.Add(string.Format(" M8=\"{0}\" ", item.M8.Value)); }
                        if (item.M9.HasValue) { lstNode.Add(string.Format(" M9=\"{0}\" ", item.M9.Value)); }
                        if (item.M10.HasValue) { lstNode.Add(string.Format(" M10=\"{0}\" ", item.M10.Value)); }
                        if (item.M11.HasValue) { lstNode.Add(string.Format(" M11=\"{0}\" ", item.M11.Value)); }
                        if (item.M12.HasValue) { lstNode.Add(string.Format(" M12=\"{0}\" ", item.M12.Value)); }
                        // Total is copied as supplied and is not computed from the quarter or
                        // month values. A Total of 100 is written as 100 even when Q1 to Q4 are
                        // all null.
                        if (item.Total.HasValue) { lstNode.Add(string.Format(" Total=\"{0}\" ", item.Total.Value)); }
                        // With FeeStyleTypeID "F1", Q1 = 100, Total = 100 and every other value
                        // null, the joined element is <Item  FeeStyleTypeID="F1"  Q1="100"
                        // Total="100"  ></Item>. The doubled spaces come from the padded
                        // fragments.
                        lstNode.Add(" ></Item>");
                        sb.Append(string.Join("", lstNode));
                    }
                    sb.Append("</Root>");
                }

                // A blank TypeID, meaning null, empty or whitespace, is the signal for a new
                // record. Any other value is treated as an existing budget to update.
                if (string.IsNullOrWhiteSpace(budgetInfo.TypeID))
                {
                    // A new budget always starts in the pre-check and pre-sign states, whatever
                    // states the caller sent. Creator and department come from the logged-in user,
                    // not from the input.
                    budgetInfo.CheckState = CheckStateType.CheckBefore;
                    budgetInfo.SignState = SignStateType.SignBefore;
                    budgetInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                    budgetInfo.Department = this.CurrentUserInfo.DepartmentTypeId;
                    // Relation binding runs only when the insert returns 0; any other return value
                    // skips it silently with no exception. The binding reads budgetInfo.TypeID
                    // after the insert, so it uses whatever id the object holds at that point.
                    if (dal.InsertBudget(budgetInfo, sb.ToString()) == 0)
                    {
                        flowCoEmployeeManager.RelationObject(relationInfo, budgetInfo.TypeID);
                    }
                }
                else
                {
                    // On update only the editor is stamped. Check and sign states are passed
                    // through exactly as the caller supplied them.
                    budgetInfo.EditorTypeID = CurrentUserInfo.TypeID;
                    // Same rule as for insert: only a 0 result from UpdateBudget triggers
                    // rebinding of the related people.
                    if (dal.UpdateBudget(budgetInfo, sb.ToString()) == 0)
                    {
                        flowCoEmployeeManager.RelationObject(relationInfo, budgetInfo.TypeID);
                    }
                    // Runs after the update whatever its return value, removing any pending
                    // budget-audit message that refers to this budget id.
                    MessageManager.Instance.Remove(MessageSourceType.BudgetAudit, budgetInfo.TypeID);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of custom exceptions.
                throw;
            }
            catch (Exception e)
            {
                // Only unexpected exceptions are logged here, with the full exception text. The
                // caller gets a ProgramException that carries just the message, not the inner
                // exception.
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取计划详情
        /// </summary>
        /// <param name="typeId">计划编号</param>
        /// <returns>计划信息</returns>
        public BudgetInfo GetBudgetDetail(string typeId)
        {
            try
            {
                // The header is read first; a null table or zero rows means the budget does not
                // exist.
                DataTable dt = dal.SelectBudgetDetails(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used, so if the query ever returns more than one
                    // header row the extras are ignored.
                    BudgetInfo budgetInfo = new BudgetInfo(dt.Rows[0]);
                    //预算单明细
                    dt = dal.SelectBudgetItems(typeId);
                    // BudgetItem is always a non-null list on return, and it is empty when the
                    // budget has no item rows.
                    budgetInfo.BudgetItem = new List<BudgetItemInfo>();
                    foreach (DataRow row in dt.Rows)
                    {
                        budgetInfo.BudgetItem.Add(new BudgetItemInfo(row));
                    }
                    return budgetInfo;
                }
                else
                {
                    // This exception is thrown inside the try block, so whether it passes through
                    // unchanged or is wrapped by the generic handler depends on its type.
                    throw new BusinessException("对不起，没有找到此编制信息，它可能已被删除。");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除编制
        /// </summary>
        /// <param name="typeId">编制编号</param>
        public void DelBudget(string typeId)
        {
            try
            {
                // No existence check is made first; what happens for an unknown id is up to the
                // DAL.
                dal.DeleteBudget(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取我的年度预算列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>列表</returns>
        public ListAndTotalCount<BudgetInfo> GetBudgetListMine(BudgetSearchFilter filter)
        {
            try
            {
                // The caller's filter is overwritten with the logged-in user's id, so a caller
                // cannot ask for another user's list by presetting this value.
                filter.CurrentUserTypeID = this.CurrentUserInfo.TypeID;
                // The DAL call must run before TotalCount is read on the next line. The count
                // comes from the filter object after the query, not from the number of rows mapped
                // here.
                List<BudgetInfo> tempList = dal.SelectMyBudgetList(filter).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                // TotalCount is taken from the filter, so with paging the list can hold fewer
                // entries than the count, for example 20 rows against a total of 135.
                var list = new ListAndTotalCount<BudgetInfo> { TotalCount = filter.TotalCount, List = tempList };
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取审核年度预算列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>列表</returns>
        public ListAndTotalCount<BudgetInfo> GetBudgetListCheck(BudgetSearchFilter filter)
        {
            try
            {
                // Both the checker id and the current-user id are set to the logged-in user, which
                // limits the result to budgets this user is meant to review.
                filter.CheckorTypeID = this.CurrentUserInfo.TypeID;
                filter.CurrentUserTypeID = this.CurrentUserInfo.TypeID;
                List<BudgetInfo> tempList = dal.SelectCheckBudgetList(filter).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                var list = new ListAndTotalCount<BudgetInfo> { TotalCount = filter.TotalCount, List = tempList };
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取批准年度预算列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>列表</returns>
        public ListAndTotalCount<BudgetInfo> GetBudgetListSign(BudgetSearchFilter filter)
        {
            try
            {
                // The signer id is set to the logged-in user, so the result covers the budgets
                // that user is meant to sign.
                filter.SignorTypeID = this.CurrentUserInfo.TypeID;
                filter.CurrentUserTypeID = this.CurrentUserInfo.TypeID;
                List<BudgetInfo> tempList = dal.SelectBudgetReceiveList(filter).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                var list = new ListAndTotalCount<BudgetInfo> { TotalCount = filter.TotalCount, List = tempList };
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取所有年度预算列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>列表</returns>
        public ListAndTotalCount<BudgetInfo> GetBudgetListAll(BudgetSearchFilter filter)
        {
            try
            {
                // Only CurrentUserTypeID is stamped here; no checker or signer restriction is set
                // by this method.
                filter.CurrentUserTypeID = this.CurrentUserInfo.TypeID;
                List<BudgetInfo> tempList = dal.SelectAllBudgetList(filter).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                var list = new ListAndTotalCount<BudgetInfo> { TotalCount = filter.TotalCount, List = tempList };
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 预算变更

        /// <summary>
        /// 获取历次预算变更单列表
        /// </summary>
        /// <param name="typeId">预算编号</param>
        public List<BudgetInfo> GetBudgetLog(string typeId)
        {
            try
            {
                //获取变更主信息
                List<BudgetInfo> tempList = dal.SelectLog(typeId).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                //为每一条变更记录检索变更明细项目
                foreach (BudgetInfo budget in tempList)
                {
                    // Runs one query per history entry, so n entries cost n + 1 database calls.
                    // Items are looked up with the adjustment-item query, keyed by each entry's
                    // own TypeID.
                    DataTable dt = dal.SelectBudgetAdjustItems(budget.TypeID);
                    budget.BudgetItem = dt.Rows.Cast<DataRow>().Select(row => new BudgetItemInfo(row)).ToList();
                }

                // An empty history yields an empty list, not null.
                return tempList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 保存预算调整
        /// </summary>
        /// <param name="budgetAdjustInfo">预算调整信息</param>
        /// <param name="relationInfo">绑定关系</param>
        public void SaveBudgetAdjust(BudgetInfo budgetAdjustInfo, RelationInfo relationInfo)
        {
            try
            {
                // Scoped to BudgetAdjust, so relation bindings for adjustments are kept apart from
                // those for the budgets themselves.
                FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust, this.CurrentUserInfo);

                //准备子明细数据
                StringBuilder sb = new StringBuilder();
                // Builds the same XML item format as SaveBudget, so the same rules apply: an empty
                // string when there are no items, and null values left out.
                if (budgetAdjustInfo.BudgetItem != null && budgetAdjustInfo.BudgetItem.Count > 0)
                {
                    sb.Append("<Root>");
                    foreach (BudgetItemInfo item in budgetAdjustInfo.BudgetItem)
                    {
                        List<string> lstNode = new List<string>();
                        lstNode.Add("<Item ");
                        lstNode.Add(string.Format(" FeeStyleTypeID=\"{0}\" ", item.FeeStyleTypeID));
                        if (item.Q1.HasValue) { lstNode.Add(string.Format(" Q1=\"{0}\" ", item.Q1.Value)); }
                        if (item.Q2.HasValue) { lstNode.Add(string.Format(" Q2=\"{0}\" ", item.Q2.Value)); }
                        if (item.Q3.HasValue) { lstNode.Add(string.Format(" Q3=\"{0}\" ", item.Q3.Value)); }
                        if (item.Q4.HasValue) { lstNode.Add(string.Format(" Q4=\"{0}\" ", item.Q4.Value)); }
                        if (item.M1.HasValue) { lstNode.Add(string.Format(" M1=\"{0}\" ", item.M1.Value)); }
                        if (item.M2.HasValue) { lstNode.Add(string.Format(" M2=\"{0}\" ", item.M2.Value)); }
                        if (item.M3.HasValue) { lstNode.Add(string.Format(" M3=\"{0}\" ", item.M3.Value)); }
                        if (item.M4.HasValue) { lstNode.Add(string.Format(" M4=\"{0}\" ", item.M4.Value)); }
                        if (item.M5.HasValue) { lstNode.Add(string.Format(" M5=\"{0}\" ", item.M5.Value)); }
                        if (item.M6.HasValue) { lstNode.Add(string.Format(" M6=\"{0}\" ", item.M6.Value)); }
                        if (item.M7.HasValue) { lstNode.Add(string.Format(" M7=\"{0}\" ", item.M7.Value)); }
                        if (item.M8.HasValue) { lstNode.Add(string.Format(" M8=\"{0}\" ", item.M8.Value)); }
                        if (item.M9.HasValue) { lstNode.Add(string.Format(" M9=\"{0}\" ", item.M9.Value)); }
                        if (item.M10.HasValue) { lstNode.Add(string.Format(" M10=\"{0}\" ", item.M10.Value)); }
                        if (item.M11.HasValue) { lstNode.Add(string.Format(" M11=\"{0}\" ", item.M11.Value)); }
                        if (item.M12.HasValue) { lstNode.Add(string.Format(" M12=\"{0}\" ", item.M12.Value)); }
                        if (item.Total.HasValue) { lstNode.Add(string.Format(" Total=\"{0}\" ", item.Total.Value)); }
                        // Each item element closes with a padded " ></Item>" fragment, matching
                        // the element format used when saving a budget.
                        lstNode.Add(" ></Item>");
                        sb.Append(string.Join("", lstNode));
                    }
                    sb.Append("</Root>");
                }

                // A blank TypeID means a new adjustment; any other value means an update of an
                // existing one.
                if (string.IsNullOrWhiteSpace(budgetAdjustInfo.TypeID))
                {
                    // A new adjustment starts in the pre-check and pre-sign states, whatever
                    // states the caller supplied, and creator and department come from the
                    // logged-in user.
                    budgetAdjustInfo.CheckState = CheckStateType.CheckBefore;
                    budgetAdjustInfo.SignState = SignStateType.SignBefore;
                    budgetAdjustInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                    budgetAdjustInfo.Department = this.CurrentUserInfo.DepartmentTypeId;
                    // Relations are bound only when the insert returns 0, using the TypeID the
                    // object holds after the call.
                    if (dal.InsertBudgetAdjust(budgetAdjustInfo, sb.ToString()) == 0)
                    {
                        flowCoEmployeeManager.RelationObject(relationInfo, budgetAdjustInfo.TypeID);
                    }
                }
                else
                {
                    // On update only the editor id is stamped from the current user.
                    budgetAdjustInfo.EditorTypeID = this.CurrentUserInfo.TypeID;
                    // Any nonzero result skips the relation update without raising an error.
                    if (dal.UpdateBudgetAdjust(budgetAdjustInfo, sb.ToString()) == 0)
                    {
                        flowCoEmployeeManager.RelationObject(relationInfo, budgetAdjustInfo.TypeID);
                    }
                    // Removes pending adjustment-audit messages for this id, not the budget-audit
                    // kind removed by SaveBudget.
                    MessageManager.Instance.Remove(MessageSourceType.BudgetAdjustAudit, budgetAdjustInfo.TypeID);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取预算调整详情
        /// </summary>
        /// <param name="typeId">预算调整编号</param>
        /// <returns>预算调整信息</returns>
        public BudgetInfo GetBudgetAdjustDetail(string typeId)
        {
            try
            {
                // Reads from the adjustment tables, not the budget tables, so a budget id passed
                // here will not match.
                DataTable dt = dal.SelectBudgetAdjustDetails(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The BudgetInfo type is reused for adjustments; only the first header row is
                    // mapped.
                    BudgetInfo budgetAdjustInfo = new BudgetInfo(dt.Rows[0]);
                    //预算调整单明细
                    dt = dal.SelectBudgetAdjustItems(typeId);
                    // The item list is always created, so callers get an empty list rather than
                    // null when there are no adjustment items.
                    budgetAdjustInfo.BudgetItem = new List<BudgetItemInfo>();
                    foreach (DataRow row in dt.Rows)
                    {
                        budgetAdjustInfo.BudgetItem.Add(new BudgetItemInfo(row));
                    }
                    return budgetAdjustInfo;
                }
                else
                {
                    // Raised when the adjustment header is missing, for example after another user
                    // deleted it.
                    throw new BusinessException("对不起，没有找到此编制调整信息，它可能已被删除。");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除编制调整
        /// </summary>
        /// <param name="typeId">编制调整编号</param>
        public void DelBudgetAdjust(string typeId)
        {
            try
            {
                // Deletes an adjustment only; the budget it belongs to is not touched by this
                // call.
                dal.DeleteBudgetAdjust(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取我的年度预算调整列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>列表</returns>
        public ListAndTotalCount<BudgetInfo> GetBudgetAdjustListMine(BudgetSearchFilter filter)
        {
            try
            {
                // The user id is forced from the logged-in user before the query, as in the budget
                // list reads.
                filter.CurrentUserTypeID = this.CurrentUserInfo.TypeID;
                // The total count must be read after this call, because it comes from the filter
                // rather than from the rows.
                List<BudgetInfo> tempList = dal.SelectMyBudgetAdjustList(filter).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                var list = new ListAndTotalCount<BudgetInfo> { TotalCount = filter.TotalCount, List = tempList };
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取审核年度预算调整列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>列表</returns>
        public ListAndTotalCount<BudgetInfo> GetBudgetAdjustListCheck(BudgetSearchFilter filter)
        {
            try
            {
                // Both the checker and current-user fields are set to the logged-in user before
                // the review-list query.
                filter.CheckorTypeID = this.CurrentUserInfo.TypeID;
                filter.CurrentUserTypeID = this.CurrentUserInfo.TypeID;
                List<BudgetInfo> tempList = dal.SelectCheckBudgetAdjustList(filter).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                var list = new ListAndTotalCount<BudgetInfo> { TotalCount = filter.TotalCount, List = tempList };
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取批准年度预算调整列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>列表</returns>
        public ListAndTotalCount<BudgetInfo> GetBudgetAdjustListSign(BudgetSearchFilter filter)
        {
            try
            {
                // The signer field is set to the logged-in user for the approval list.
                filter.SignorTypeID = this.CurrentUserInfo.TypeID;
                filter.CurrentUserTypeID = this.CurrentUserInfo.TypeID;
                List<BudgetInfo> tempList = dal.SelectBudgetAdjustReceiveList(filter).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                var list = new ListAndTotalCount<BudgetInfo> { TotalCount = filter.TotalCount, List = tempList };
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取所有年度预算调整列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>列表</returns>
        public ListAndTotalCount<BudgetInfo> GetBudgetAdjustListAll(BudgetSearchFilter filter)
        {
            try
            {
                // Only the current-user id is stamped; what "all" covers is decided by the DAL
                // query.
                filter.CurrentUserTypeID = this.CurrentUserInfo.TypeID;
                List<BudgetInfo> tempList = dal.SelectAllBudgetAdjustList(filter).Rows.Cast<DataRow>().Select(row => new BudgetInfo(row)).ToList();
                var list = new ListAndTotalCount<BudgetInfo> { TotalCount = filter.TotalCount, List = tempList };
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 预算执行情况

        /// <summary>
        /// 获取预算执行情况
        /// </summary>
        /// <param name="typeId">预算编号</param>
        public DataTable GetBudgetExecute(string typeId)
        {
            try
            {
                // Returns the DAL table unchanged, with no mapping to model objects, so callers
                // depend directly on its column layout.
                return dal.SelectBudgetExecute(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion
    }
}
