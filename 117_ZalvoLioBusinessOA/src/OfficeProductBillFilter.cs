/*
 * Declares the paged filter for office-supply bill queries and two report rows read from DataRows.
 * The first report row is a per-applicant, per-product total, and the second adds the bill it came
 * from. The filter's nullable fields, such as CheckState, SignState and the creation-time bounds,
 * can be left null; what null means is up to the query code. OfficeProductApplicantDetailInfo
 * chains to the summary's DataRow constructor. That constructor applies the summary defaults and
 * columns first, then init() sets the detail defaults and the bill columns are read from the same
 * row.
 */
using System;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 【办公用品管理系统】单据过滤器基类
    /// </summary>
    public class OfficeProductBillFilter : FilterBaseWithPager
    {
        #region 属性集

        #region 审核状态
        /// <summary>
        /// 审核状态
        /// </summary>
        public CheckStateType? CheckState { get; set; }
        #endregion

        #region 签收状态
        /// <summary>
        /// 签收状态
        /// </summary>
        public SignActionType? SignState { get; set; }
        #endregion

        #region 单据创建人
        /// <summary>
        /// 单据创建人
        /// </summary>
        public string CreatorTypeID { get; set; }
        #endregion


        #region 单据创建时间 起始时间
        /// <summary>
        /// 单据创建时间 起始时间
        /// </summary>
        public DateTime? StartCreateTime { get; set; }
        #endregion

        #region 单据创建时间 截止时间
        /// <summary>
        /// 单据创建时间 截止时间
        /// </summary>
        public DateTime? EndCreateTime { get; set; }
        #endregion

        #region 物品ID
        /// <summary>
        /// 物品ID
        /// </summary>
        public string ProductTypeID { get; set; }
        #endregion

        #region 领用部门
        /// <summary>
        /// 领用部门
        /// </summary>
        public string DepartmentTypeID { get; set; }
        #endregion

        #region  当前用户的ID，用于辅助计算相关权限
        /// <summary>
        /// 当前用户的ID，用于辅助计算相关权限
        /// </summary>
        public string CurrentUserTypeID { get; set; }
        #endregion

        #region 物品品种(办公用品、低值易耗品）
        /// <summary>
        /// 物品品种(办公用品、低值易耗品）
        /// </summary>
        public string ProductStyle { get; set; }
        #endregion

        #endregion
    }
    /// <summary>
    /// 办公用品申领统计信息
    /// </summary>
    public class OfficeProductApplicantDetailInfo : OfficeProductApplicantSumInfo
    {

        #region 申领单据ID
        /// <summary>
        /// 申领单据ID
        /// </summary>
        public int BillID { get; set; }
        #endregion

        #region 申领单据主题
        /// <summary>
        /// 申领单据主题
        /// </summary>
        public string BillSubject { get; set; }
        #endregion

        #region 申领日期
        /// <summary>
        /// 申领日期
        /// </summary>
        public DateTime ApplicantTime { get; set; }
        #endregion

        #region CRM申领时间
        /// <summary>
        /// A plain auto-property: it is not derived from ApplicantTime, and no constructor here
        /// sets it, so it stays null until assigned.
        /// </summary>
        public string CRMApplicantTime { get; set; }

        #endregion

        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        private void init()
        {
            // Used by both constructors. It touches only this class's three fields, so the
            // inherited summary values are left intact.
            BillID = 0;
            BillSubject = string.Empty;
            ApplicantTime = DateTime.Now;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public OfficeProductApplicantDetailInfo()
        {
            // The base parameterless constructor runs first, so the summary fields also receive
            // their empty and zero defaults.
            init();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public OfficeProductApplicantDetailInfo(System.Data.DataRow row) : base(row)
        {
            // init() runs after base(row) and resets only the detail fields, so nothing the
            // summary constructor read is lost; the row values below then overwrite these
            // defaults.
            init();

            if (row != null)
            {
                ZalvoLio.Common.DataReader.ISqlDbFieldReader reader = ZalvoLio.Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                // BillID is a non-nullable int and keeps 0 when the column is null, unlike
                // BillBaseInfo.ID, which stays null in that case.
                int? iValue = reader.ReadInt("BillID");
                if (iValue != null)
                {
                    BillID = iValue.Value;
                }

                // BillSubject takes ReadString's result directly, replacing the empty default
                // whatever that result is.
                BillSubject = reader.ReadString("BillSubject");

                // ApplicantTime keeps the current-time default from init() when the column is
                // null.
                DateTime? dt = reader.ReadDateTime("ApplicantTime");

                if (dt != null)
                {
                    ApplicantTime = dt.Value;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 办公用品申领统计信息
    /// </summary>
    public class OfficeProductApplicantSumInfo
    {
        #region 申领人
        /// <summary>
        /// 申领人
        /// </summary>
        public string ApplicantTypeID { get; set; }
        #endregion

        #region 申领人姓名
        /// <summary>
        /// 申领人姓名
        /// </summary>
        public string ApplicantName { get; set; }
        #endregion

        #region 物品ID
        /// <summary>
        /// 物品ID
        /// </summary>
        public string ProductTypeID { get; set; }
        #endregion

        #region 物品名称
        /// <summary>
        /// 物品名称
        /// </summary>
        public string ProductName { get; set; }
        #endregion

        #region 总申领数量
        /// <summary>
        /// 总申领数量
        /// </summary>
        public decimal ApplicantAmount { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public OfficeProductApplicantSumInfo()
        {
            // These defaults apply both to new instances and to rows whose values are null,
            // because the DataRow constructor chains here first.
            ApplicantAmount = 0;
            ApplicantName = string.Empty;
            ApplicantTypeID = string.Empty;
            ProductName = string.Empty;
            ProductTypeID = string.Empty;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public OfficeProductApplicantSumInfo(System.Data.DataRow row)
            : this()
        {
            // A null row leaves all defaults from this() untouched.
            if (row != null)
            {
                ZalvoLio.Common.DataReader.ISqlDbFieldReader reader = ZalvoLio.Common.DataReader.DbFieldReaderFactory.CreateReader(row);

                // ApplicantAmount is a non-nullable decimal and stays 0 for a null column. The
                // four string fields below take ReadString's result as is.
                decimal? dValue = reader.ReadDecimal("ApplicantAmount");

                if (dValue != null)
                {
                    ApplicantAmount = dValue.Value;
                }

                ApplicantName = reader.ReadString("ApplicantName");
                ApplicantTypeID = reader.ReadString("ApplicantTypeID");
                ProductName = reader.ReadString("ProductName");
                ProductTypeID = reader.ReadString("ProductTypeID");
            }
        }
        #endregion
    }
}
