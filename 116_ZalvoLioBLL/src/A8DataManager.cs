/*
 * Serves ERP lookups for the CRM. Each method opens its own A8ManagerDAL and either returns its
 * DataTable as is or turns each row into a model object through that model's DataRow constructor.
 * Every method inside a try block follows the same error rule: a CrmCustomException is passed up
 * without logging, and any other exception is logged with the UNKNOWN_ERROR text and its full
 * ToString() before being replaced by a ProgramException that carries only its Message. No state
 * is kept between calls, so the methods can be called in any order. The two members that throw
 * NotImplementedException do so outside any try, so that exception reaches the caller unlogged and
 * unwrapped.
 */
using ZalvoLio.ERP.Model;
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// Holds no fields of its own, so every call is independent; the Logger used in the catch
    /// blocks comes from CrmBllBase.
    /// </summary>
    public class A8DataManager : CrmBllBase, IERPDataManager
    {
        public System.Data.DataTable SelectList(TreeTypeInfo typeInfo)
        {
            try
            {
                // A new DAL instance is made on every call rather than kept on the manager.
                A8ManagerDAL dal = new A8ManagerDAL();
                return dal.SelectList(typeInfo);
            }
            catch (CrmCustomException error)
            {
                // Custom CRM exceptions are not logged here, so their own message and type reach
                // the caller as they were raised.
                throw error;
            }
            catch (Exception error)
            {
                // The full exception text, including stack trace and any inner exception, is kept
                // only in this log entry; the ProgramException thrown next carries just the
                // message string.
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        public System.Data.DataTable SelectListByCommodity(TreeTypeInfo typeInfo)
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                return dal.SelectListByCommodity(typeInfo);
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        public System.Data.DataTable SelectListByDepartment(TreeTypeInfo typeInfo)
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                return dal.SelectListByDepartment(typeInfo);
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        #region ERP 往来单位收款
        /// <summary>
        /// Always returns an object with Name set, even when nothing matches. The name is first
        /// resolved to a type ID; only when that ID is non-empty are the two balance queries run,
        /// each filling its field from the qmTotal column of the first row. For example, an unknown
        /// name yields a null or empty TypeId, so Yingshou and Yingfu keep whatever values the new
        /// object started with.
        /// </summary>
        public ERPInterunitYsYfInfo SelectListByInterunitName(string name)
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                ERPInterunitYsYfInfo erpIyyInfo = new ERPInterunitYsYfInfo();
                erpIyyInfo.Name = name;
                erpIyyInfo.TypeId = dal.SelectTypeIdBy(name);
                // Skipping both queries on a null or empty ID means they are never run with an
                // empty key.
                if (!String.IsNullOrEmpty(erpIyyInfo.TypeId))
                {
                    DataTable dt = dal.SelectYingshou(erpIyyInfo.TypeId);
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first row is read and any further rows are ignored. The
                        // unboxing cast needs a non-null decimal value; a DBNull or another
                        // numeric type raises InvalidCastException, which the generic catch below
                        // logs and turns into a ProgramException.
                        erpIyyInfo.Yingshou = (decimal)dt.Rows[0]["qmTotal"];
                    }
                    // The second query does not depend on the first query's result, so Yingfu is
                    // filled even when no Yingshou row came back.
                    dt = dal.SelectYingfu(erpIyyInfo.TypeId);
                    if (dt.Rows.Count > 0)
                    {
                        erpIyyInfo.Yingfu = (decimal)dt.Rows[0]["qmTotal"];
                    }
                }
                return erpIyyInfo;
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }


        #region ERP对账单
        /// <summary>
        /// The type ID and both dates go to the DAL unchanged; this layer does not check that
        /// startDate comes before endDate.
        /// </summary>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                return dal.SelectErpDayBook(btypeId, startDate, endDate);
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        #endregion

        /// <summary>
        /// An empty result table gives an empty list, never null. Each row becomes one
        /// GraspDepartment in table order.
        /// </summary>
        public List<GraspDepartment> SelectListDepartment()
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                List<GraspDepartment> lists = new List<GraspDepartment>();
                DataTable dt = dal.SelectListDepartment();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lists.Add(new GraspDepartment(dr));
                    }
                }
                return lists;
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// Same mapping as the department list: one GraspVchType per row, and an empty list when no
        /// rows come back.
        /// </summary>
        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                List<GraspVchType> lists = new List<GraspVchType>();
                DataTable dt = dal.SelectListVchType();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lists.Add(new GraspVchType(dr));
                    }
                }
                return lists;
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// One GraspBtype per row, in the order the DAL returns them.
        /// </summary>
        public List<GraspBtype> SelectListBtype()
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                List<GraspBtype> lists = new List<GraspBtype>();
                DataTable dt = dal.SelectListBtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lists.Add(new GraspBtype(dr));
                    }
                }
                return lists;
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        /// <summary>
        /// Rows come from the DAL's Etype query and are mapped to GraspEmployee objects, one per
        /// row.
        /// </summary>
        public List<GraspEmployee> SelectListEtype()
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                List<GraspEmployee> lists = new List<GraspEmployee>();
                DataTable dt = dal.SelectListEtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lists.Add(new GraspEmployee(dr));
                    }
                }
                return lists;
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        public A8BillInfo SelectBillInfo(string billNumberId)
        {
            try
            {
                A8ManagerDAL dal = new A8ManagerDAL();
                // Only the first row is used. When the bill number matches nothing, Rows[0] throws
                // an index exception, which is logged and rethrown as a ProgramException rather
                // than returning null.
                A8BillInfo billInfo = new A8BillInfo(dal.SelectBillInfo(billNumberId).Rows[0]);
                return billInfo;
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        /// <summary>
        /// The bill type is passed to the DAL along with the number, but every returned row is
        /// mapped to A8BillSell whatever the bill type is.
        /// </summary>
        public List<A8BillSell> SelectBillGrid(A8BillType billType, string billNumberId)
        {
            try
            {
                List<A8BillSell> lists = new List<A8BillSell>();
                A8ManagerDAL dal = new A8ManagerDAL();
                DataTable dt = dal.SelectBillGrid(billType, billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lists.Add(new A8BillSell(dr));
                    }
                }
                return lists;
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        #endregion

        /// <summary>
        /// This accounting system offers no employee list to the CRM.
        /// </summary>
        public DataTable SelectListByEmployee(TreeTypeInfo typeInfo)
        {
            // Throws on every call, whatever typeInfo holds, and since it is outside a try block
            // it is neither logged nor wrapped.
            throw new NotImplementedException();
        }

        /// <summary>
        /// This accounting system offers no verification statement to the CRM.
        /// </summary>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            // Throws before the out parameter is assigned, so a caller never receives a
            // yingShouTotal value from this class.
            throw new NotImplementedException();
        }
    }
}
