/*
 * Holds one user group's permission settings and builds them from a multi-table DataSet. The
 * parameterless constructor gives every list and dictionary an empty instance. The DataSet
 * constructor chains to it, then fills the group row, the module bit masks, three style lists, the
 * customer department list, the advanced customer-style masks and the workflow rights, each from a
 * fixed table position. Any table that is absent is skipped. The two-argument constructor runs
 * that same fill first and only afterwards checks that a group row was present. Collections the
 * DataSet constructor never touches stay empty for callers to fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 权限模板（用户组）的权限设置
    /// </summary>
    [Serializable]
    public class UserGroupRightConfigInfo
    {
        public UserGroupRightConfigInfo()
        {
            // Every collection starts as an empty instance rather than null. This lets the DataSet
            // constructor add to them straight away, and callers can enumerate the ones it never
            // fills, such as CanUseCustomReports or most department lists, without a null check.
            this.RightSetting = new Dictionary<string, long>();
            this.CanViewInterunitStyles = new List<string>();
            this.CanViewInterunitOfMoreDepartments = new List<string>();
            this.CanViewEmployeeStyleIDs = new List<int>();
            this.InterunitStyleAdvancedRightSetting = new Dictionary<string, long>();
            this.CanViewSaleTaskStyles = new List<string>();
            this.CanViewServiceStyles = new List<string>();
            this.WorkFlowRightSetting = new List<WorkFlowRightInfo>();
            this.CanUseCustomReports = new List<string>();
            this.CanViewSalesTaskOfMoreDepartments = new List<string>();
            this.CanViewSalesRegisterOfMoreDepartments = new List<string>();
            this.CanViewServiceOfMoreDepartments = new List<string>();
            this.CanViewServiceFeeOfMoreDepartments = new List<string>();
            this.CanViewServiceRequestOfMoreDepartments = new List<string>();
            this.CanViewActivityOfMoreDepartments = new List<string>();
            this.CanViewFeeOfMoreDepartments = new List<string>();
            this.CanViewBudgetOfMoreDepartments = new List<string>();
            this.CanViewPriceOfMoreDepartments = new List<string>();
            this.CanViewContractOfMoreDepartments = new List<string>();
            this.CanViewGatherContractOfMoreDepartments = new List<string>();
            this.CanViewScheduleOfMoreDepartments = new List<string>();
            this.CanViewMyTaskOfMoreDepartments = new List<string>();
            this.CanViewWorkTraceOfMoreDepartments = new List<string>();
            this.CanViewCarUseApplyOfMoreDepartments = new List<string>();
            this.CanViewCarMaintainOfMoreDepartments = new List<string>();
            this.CanViewStorageInOfMoreDepartments = new List<string>();
            this.CanViewStorageOutOfMoreDepartments = new List<string>();
            this.CanViewAttendanceOfMoreDepartments = new List<string>();
            this.CanViewEmployeeOfMoreDepartments = new List<string>();
            this.CanViewCommodityOfMoreDepartments = new List<string>();
            this.CanViewEmployeeSelectOfMoreDepartments = new List<string>();
            this.CanViewCommoditySelectOfMoreDepartments = new List<string>();
            this.CanViewGatherOfMoreDepartments = new List<string>();
            this.InterunitStyleAdvancedViewRightSetting = new Dictionary<string, long>();
            this.InterunitStyleAdvancedMoreDepSetting = new Dictionary<string, List<string>>();
            this.WorkFlowMoreDepSetting = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Builds the settings from the group query's result sets, as the one-argument constructor
        /// does; with mustExist true the group row must be there (a setting being modified), and a
        /// missing one is an error.
        /// </summary>
        public UserGroupRightConfigInfo(DataSet ds, bool mustExist)
            : this(ds)
        {
            // This runs after the chained constructor has already read whatever the DataSet holds.
            // A null DataSet, a DataSet without tables or an empty first table all raise the
            // business exception when mustExist is true. With false, the same input gives an
            // object with ID null and empty collections.
            if (mustExist && (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0))
            {
                throw new ZalvoLio.Common.Exception.BusinessException("权限设置不存在。");
            }
        }

        /// <summary>
        /// Builds the settings of one group from the result sets of the group query, by position:
        /// group row, module rights, customer styles, sale styles, service styles, departments,
        /// advanced customer-style rights, workflow rights.
        /// </summary>
        public UserGroupRightConfigInfo(DataSet ds)
            : this()
        {
            // With no DataSet or no tables, the object keeps the parameterless defaults: ID and
            // EmployeeTypeID null, MsgCount 0, every collection empty.
            if (ds == null || ds.Tables.Count == 0)
            {
                return;
            }
            // Only the first row of table 0 is read and any further rows are ignored. If table 0
            // has no rows, the later tables are still read.
            if (ds.Tables[0].Rows.Count > 0)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(ds.Tables[0].Rows[0]);
                // ReadInt yields a nullable int, so a group row without an ID value leaves ID
                // null, while a null MsgCount below becomes 0.
                this.ID = reader.ReadInt("ID");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.MsgCount = reader.ReadInt("MsgCount") ?? 0;
                string styles = reader.ReadString("CanViewEmployeeStyles");
                // The column is comma-separated text, and duplicates are kept. For example, "3,
                // x,,7" splits into "3", " x" and "7". Trimmed " x" fails to parse and is dropped,
                // giving [3, 7], while "1,1" would give [1, 1].
                if (!string.IsNullOrWhiteSpace(styles))
                {
                    foreach (string s in styles.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int id;
                        // TryParse also rejects numbers outside the int range, so such entries are
                        // dropped without an error.
                        if (int.TryParse(s.Trim(), out id))
                        {
                            this.CanViewEmployeeStyleIDs.Add(id);
                        }
                    }
                }
            }
            if (ds.Tables.Count > 1)
            {
                // Table 1 holds module rights as FunName and FunLimit columns.
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    // A module listed twice keeps the bits of both rows.
                    string name = dr["FunName"].ToString();
                    // A DBNull FunLimit makes Convert.ToInt64 throw, which aborts the whole
                    // construction.
                    long right = Convert.ToInt64(dr["FunLimit"]);
                    // For example, rows (A, 1) and (A, 4) give RightSetting[A] = 1 | 4 = 5. A
                    // module's first row is stored as read.
                    this.RightSetting[name] = this.RightSetting.ContainsKey(name) ? this.RightSetting[name] | right : right;
                }
            }
            // Tables 2 to 5 each contribute their TypeID column. These positions must match the
            // order of the query's result sets, so adding a result set before them would shift
            // every list that follows.
            FillTypeIds(ds, 2, this.CanViewInterunitStyles);
            FillTypeIds(ds, 3, this.CanViewSaleTaskStyles);
            FillTypeIds(ds, 4, this.CanViewServiceStyles);
            FillTypeIds(ds, 5, this.CanViewInterunitOfMoreDepartments);
            // Table 6 merges masks per customer style the same way as the module rights, keyed by
            // InterUnitStyleTypeID.
            if (ds.Tables.Count > 6)
            {
                foreach (DataRow dr in ds.Tables[6].Rows)
                {
                    string style = dr["InterUnitStyleTypeID"].ToString();
                    long right = Convert.ToInt64(dr["FunLimit"]);
                    // For example, rows (S, 2) and (S, 8) give
                    // InterunitStyleAdvancedRightSetting[S] = 10.
                    this.InterunitStyleAdvancedRightSetting[style] = this.InterunitStyleAdvancedRightSetting.ContainsKey(style) ? this.InterunitStyleAdvancedRightSetting[style] | right : right;
                }
            }
            // Each row of table 7 becomes one WorkFlowRightInfo, in row order, with no merging or
            // deduplication.
            if (ds.Tables.Count > 7)
            {
                foreach (DataRow dr in ds.Tables[7].Rows)
                {
                    // Column reading for each row is left to WorkFlowRightInfo's own DataRow
                    // constructor.
                    this.WorkFlowRightSetting.Add(new WorkFlowRightInfo(dr));
                }
            }
        }

        /// <summary>
        /// Appends the TypeID values of the table at position index to list, and does nothing when
        /// the DataSet has no such table.
        /// </summary>
        private static void FillTypeIds(DataSet ds, int index, List<string> list)
        {
            if (ds.Tables.Count > index)
            {
                // Distinct removes repeats within this one table, comparing strings
                // case-sensitively, so "a" and "A" both stay. Each list starts empty and receives
                // one table, so the result has no repeats.
                list.AddRange(ds.Tables[index].Rows.Cast<DataRow>().Select(dr => dr["TypeID"].ToString()).Distinct());
            }
        }

        /// <summary>
        /// 权限组编号（为空表示尚未保存的个人权限）
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 职员编号（个人权限）
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 短信条数
        /// </summary>
        public int MsgCount { get; set; }

        /// <summary>
        /// 模块权限（模块名，权限位）
        /// </summary>
        public Dictionary<string, long> RightSetting { get; set; }

        /// <summary>
        /// 可查看的客户主分类
        /// </summary>
        public List<string> CanViewInterunitStyles { get; set; }

        /// <summary>
        /// 可查看客户的更多部门
        /// </summary>
        public List<string> CanViewInterunitOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看的职员类型
        /// </summary>
        public List<int> CanViewEmployeeStyleIDs { get; set; }

        /// <summary>
        /// 客户主分类高级权限（主分类编码，权限位）
        /// </summary>
        public Dictionary<string, long> InterunitStyleAdvancedRightSetting { get; set; }

        /// <summary>
        /// 可查看的跟单主分类
        /// </summary>
        public List<string> CanViewSaleTaskStyles { get; set; }

        /// <summary>
        /// 可查看的服务主分类
        /// </summary>
        public List<string> CanViewServiceStyles { get; set; }

        /// <summary>
        /// 工作流分类权限
        /// </summary>
        public List<WorkFlowRightInfo> WorkFlowRightSetting { get; set; }

        /// <summary>
        /// 可使用的自定义报表
        /// </summary>
        public List<string> CanUseCustomReports { get; set; }

        /// <summary>
        /// 可查看跟单的更多部门
        /// </summary>
        public List<string> CanViewSalesTaskOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看销售登记的更多部门
        /// </summary>
        public List<string> CanViewSalesRegisterOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看服务的更多部门
        /// </summary>
        public List<string> CanViewServiceOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看服务费用的更多部门
        /// </summary>
        public List<string> CanViewServiceFeeOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看服务请求的更多部门
        /// </summary>
        public List<string> CanViewServiceRequestOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看活动的更多部门
        /// </summary>
        public List<string> CanViewActivityOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看费用的更多部门
        /// </summary>
        public List<string> CanViewFeeOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看预算的更多部门
        /// </summary>
        public List<string> CanViewBudgetOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看报价的更多部门
        /// </summary>
        public List<string> CanViewPriceOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看合同的更多部门
        /// </summary>
        public List<string> CanViewContractOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看收款合同的更多部门
        /// </summary>
        public List<string> CanViewGatherContractOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看日程的更多部门
        /// </summary>
        public List<string> CanViewScheduleOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看任务的更多部门
        /// </summary>
        public List<string> CanViewMyTaskOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看工作跟踪的更多部门
        /// </summary>
        public List<string> CanViewWorkTraceOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看用车申请的更多部门
        /// </summary>
        public List<string> CanViewCarUseApplyOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看车辆维护的更多部门
        /// </summary>
        public List<string> CanViewCarMaintainOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看入库的更多部门
        /// </summary>
        public List<string> CanViewStorageInOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看出库的更多部门
        /// </summary>
        public List<string> CanViewStorageOutOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看考勤的更多部门
        /// </summary>
        public List<string> CanViewAttendanceOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看职员的更多部门
        /// </summary>
        public List<string> CanViewEmployeeOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看产品的更多部门
        /// </summary>
        public List<string> CanViewCommodityOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看职员选择的更多部门
        /// </summary>
        public List<string> CanViewEmployeeSelectOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看产品选择的更多部门
        /// </summary>
        public List<string> CanViewCommoditySelectOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看收款的更多部门
        /// </summary>
        public List<string> CanViewGatherOfMoreDepartments { get; set; }

        /// <summary>
        /// 客户主分类高级查看权限（主分类编码，权限位）
        /// </summary>
        public Dictionary<string, long> InterunitStyleAdvancedViewRightSetting { get; set; }

        /// <summary>
        /// 客户主分类高级权限的更多部门（主分类编码，部门）
        /// </summary>
        public Dictionary<string, List<string>> InterunitStyleAdvancedMoreDepSetting { get; set; }

        /// <summary>
        /// 工作流分类的更多部门（分类编码，部门）
        /// </summary>
        public Dictionary<string, List<string>> WorkFlowMoreDepSetting { get; set; }
    }
}
