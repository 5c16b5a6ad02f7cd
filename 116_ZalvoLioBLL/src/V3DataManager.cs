/*
 * Wraps V3ManagerDAL queries against ERP data for the business layer. Tree lists, the day book and
 * the account reconciliation come back as raw DataTables, while dropdown sources and bill details
 * become typed lists built one row at a time. Every method creates its own V3ManagerDAL, so no
 * state survives between calls. CrmCustomException is rethrown as caught. Any other exception is
 * written to Logger with UNKNOWN_ERROR and replaced by a ProgramException that carries only its
 * message. SelectListByInterunitName combines up to three queries into one ERPInterunitYsYfInfo.
 */
using ZalvoLio.ERP.Model;
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
namespace ZalvoLio.BLL
{
    /// <summary>
    /// Implements IERPDataManager, so code holding that interface reaches these methods. The class
    /// has no fields.
    /// </summary>
    public class V3DataManager : CrmBllBase, IERPDataManager
    {
        #region 数据查询
        /// <summary>
        /// The DataTable is returned exactly as the DAL builds it for typeInfo. Its columns are
        /// whatever V3ManagerDAL.SelectList produces.
        /// </summary>
        public DataTable SelectList(TreeTypeInfo typeInfo)
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                return dal.SelectList(typeInfo);
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                // The full exception text, with its stack, goes only to the log. The
                // ProgramException thrown next carries the message alone.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Same wrapper as SelectList. SelectListByCommodity, SelectListByDepartment and
        /// SelectListByEmployee differ only in which DAL method they call.
        /// </summary>
        public DataTable SelectListByCommodity(TreeTypeInfo typeInfo)
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                return dal.SelectListByCommodity(typeInfo);
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public DataTable SelectListByDepartment(TreeTypeInfo typeInfo)
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                return dal.SelectListByDepartment(typeInfo);
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public DataTable SelectListByEmployee(TreeTypeInfo typeInfo)
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                return dal.SelectListByEmployee(typeInfo);
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public ERPInterunitYsYfInfo SelectListByInterunitName(string name)
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                ERPInterunitYsYfInfo info = new ERPInterunitYsYfInfo();
                info.Name = name;
                // The name is first resolved to a TypeId. If that TypeId is null or empty, both
                // balance queries are skipped, so the result carries only Name and leaves Yingshou
                // and Yingfu at their defaults.
                info.TypeId = dal.SelectTypeIdBy(name);
                if (!string.IsNullOrEmpty(info.TypeId))
                {
                    DataTable dt = dal.SelectYingshou(info.TypeId);
                    // Only the first row's qmTotal is read. The unboxing cast needs a non-null
                    // decimal, so DBNull or another column type throws InvalidCastException, which
                    // surfaces as ProgramException.
                    if (dt.Rows.Count > 0)
                        info.Yingshou = (decimal)dt.Rows[0]["qmTotal"];

                    // dt is reused for the second query, and each balance is set on its own. For
                    // example, a TypeId with rows for Yingshou but none for Yingfu gets Yingshou
                    // filled and Yingfu left at its default.
                    dt = dal.SelectYingfu(info.TypeId);
                    if (dt.Rows.Count > 0)
                        info.Yingfu = (decimal)dt.Rows[0]["qmTotal"];
                }
                return info;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询溯源日志
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // btypeId and both dates go to the DAL unchanged, and its DataTable comes back as
                // is.
                return new V3ManagerDAL().SelectErpDayBook(btypeId, startDate, endDate);
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public System.Data.DataTable SelectErpVerificationOfAccount(string btypeId, System.DateTime startDate, System.DateTime endDate, out decimal yingShouTotal)
        {
            try
            {
                yingShouTotal = 0;
                V3ManagerDAL dal = new V3ManagerDAL();
                // The total and the returned table come from two separate queries on the same
                // btypeId and date range, with the total fetched first. The out value is set only
                // when both succeed, because any failure throws instead.
                yingShouTotal = dal.SelectYingShouTotal(btypeId, startDate, endDate);
                return dal.SelectErpVerificationOfAccount(btypeId, startDate, endDate);
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 数据绑定下拉列表
        /// <summary>
        /// Each department row becomes a GraspDepartment in table order, and an empty table gives
        /// an empty list rather than null.
        /// </summary>
        public List<GraspDepartment> SelectListDepartment()
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                List<GraspDepartment> list = new List<GraspDepartment>();
                DataTable dt = dal.SelectListDepartment();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                        list.Add(new GraspDepartment(dr));
                }
                return list;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Same row-to-model mapping as SelectListDepartment, building GraspVchType from
        /// SelectListVchType.
        /// </summary>
        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                List<GraspVchType> list = new List<GraspVchType>();
                DataTable dt = dal.SelectListVchType();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                        list.Add(new GraspVchType(dr));
                }
                return list;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Same mapping again, building GraspBtype from SelectListBtype rows.
        /// </summary>
        public List<GraspBtype> SelectListBtype()
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                List<GraspBtype> list = new List<GraspBtype>();
                DataTable dt = dal.SelectListBtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                        list.Add(new GraspBtype(dr));
                }
                return list;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// The method name ends in Etype, but it builds GraspEmployee objects from SelectListEtype
        /// rows.
        /// </summary>
        public List<GraspEmployee> SelectListEtype()
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                List<GraspEmployee> list = new List<GraspEmployee>();
                DataTable dt = dal.SelectListEtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                        list.Add(new GraspEmployee(dr));
                }
                return list;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Same mapping, building GraspAtype from SelectListAtype rows.
        /// </summary>
        public List<GraspAtype> SelectListAtype()
        {
            try
            {
                ZalvoLio.DAL.V3ManagerDAL dal = new V3ManagerDAL();
                List<GraspAtype> list = new List<GraspAtype>();
                DataTable dt = dal.SelectListAtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                        list.Add(new GraspAtype(dr));
                }
                return list;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 收入
        /// <summary>
        /// 绑定主表
        /// </summary>
        /// <param name="billNumberId">订单编号</param>
        /// <returns></returns>
        public V3BillInfo SelectBillInfo(string billNumberId)
        {
            try
            {
                // Rows[0] is read without a count check. If the DAL returns no rows,
                // IndexOutOfRangeException surfaces as ProgramException, not as a not-found
                // business error.
                return new V3BillInfo(new ZalvoLio.DAL.V3ManagerDAL().SelectBillInfo(billNumberId).Rows[0]);
            }
            catch (CrmCustomException err) { throw err; }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message);
            }
        }

        /// <summary>
        /// 绑定明细 取出客户名称
        /// </summary>
        /// <param name="billNumberId">订单编号</param>
        /// <returns></returns>
        public List<V3BillIncome> SelectBillGridInCome(V3BillType billType, string billNumberId)
        {
            try
            {
                List<V3BillIncome> list = new List<V3BillIncome>();
                // Detail rows come from SelectBillGridIncome, which takes only billNumberId. Each
                // row becomes one V3BillIncome, and an empty table gives an empty list.
                DataTable dt = new V3ManagerDAL().SelectBillGridIncome(billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                        list.Add(new V3BillIncome(dr));
                }
                return list;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        public bool IsClient(string btypeId)
        {
            try
            {
                // The answer comes straight from the DAL for the given btypeId. A failed query
                // throws ProgramException rather than returning false.
                return new V3ManagerDAL().IsClient(btypeId);
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 绑定明细
        /// </summary>
        /// <returns></returns>
        public List<V3BillSell> SelectBillGridSell(V3BillType billType, string billNumberId)
        {
            try
            {
                List<V3BillSell> list = new List<V3BillSell>();
                // Here billType goes to SelectBillGrid along with the bill number. Each row
                // becomes one V3BillSell, and an empty table gives an empty list.
                DataTable dt = new ZalvoLio.DAL.V3ManagerDAL().SelectBillGrid(billType, billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                        list.Add(new V3BillSell(dr));
                }
                return list;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
