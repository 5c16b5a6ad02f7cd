/*
 * Reads ERP data for the CRM through GMManagerDAL: warehouse and counterparty lookups, day-book
 * entries, bill headers, bill line grids, and lists of counterparties, employees, departments and
 * warehouses. Each method creates its own GMManagerDAL, runs one query, and either returns the
 * DataTable as is or maps its rows into model objects. No state is held between calls, so the
 * methods can be called in any order. Most methods pass CrmCustomException up unchanged, and log
 * any other exception before rethrowing it as ProgramException. SelectBillGridJie has no such
 * handling, and the four interface members this system cannot serve throw NotImplementedException.
 */
using ZalvoLio.ERP.Model;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Data;
namespace ZalvoLio.BLL
{
   /// <summary>
   /// Implements IERPDataManager for this accounting system. The logger used in the catch blocks is
   /// reached through this.Logger on CrmBllBase.
   /// </summary>
   public class GMDataManager:CrmBllBase,IERPDataManager
    {
        /// <summary>
        /// 仓库
        /// </summary>
       public DataTable SelectList(TreeTypeInfo typeInfo)
       {
           try
           {
               // A new DAL object is made on every call, so nothing is shared or cached between
               // methods.
               GMManagerDAL dal = new GMManagerDAL();
               return dal.SelectList(typeInfo);
           }
           catch (CrmCustomException ex)
           {
               // Application exceptions skip logging and wrapping, so callers still receive their
               // own error type.
               throw ex;
           }
           catch (Exception ex)
           {
               // Any other exception is logged with the localized unknown-error text and its full
               // ToString(), which includes type and stack. The ProgramException thrown next
               // carries only ex.Message, so the log is the only place the detail is kept.
               this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
               throw new ProgramException(ex.Message);
           }
       }
       /// <summary>
       /// 往来单位
       /// </summary>
       public ERPInterunitYsYfInfo SelectListByInterunitName(string name)
       {
           try
           {
               ERPInterunitYsYfInfo crmModel = new ERPInterunitYsYfInfo();
               // Only the first matching row is used. If the name matches three rows, the values
               // come from row 0; if it matches none, a default-constructed ERPInterunitYsYfInfo
               // is returned, not null.
               DataTable dtYs = (new GMManagerDAL()).SelectYsYfInfo(name);
               if (dtYs.Rows.Count > 0)
               {
                   crmModel = new ERPInterunitYsYfInfo(dtYs.Rows[0]);
               }
               return crmModel;
           }
           catch (CrmCustomException ex)
           {
               throw ex;
           }
           catch (Exception ex)
           {
               this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
               throw new ProgramException(ex.Message);
           }
       }
     
       #region 单据日记账
       /// <summary>
       /// 查询单据日记
       /// </summary>
       public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
       {
           try
           {
               GMManagerDAL dal = new GMManagerDAL();
              // The DAL table is returned without filtering or mapping; the id and both dates are
              // passed through unchanged.
              return  dal.SelectErpDayBook(btypeId,startDate,endDate);
           }
           catch (CrmCustomException ex)
           {
               throw ex;
           }
           catch (Exception ex)
           {
               this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
               throw new ProgramException(ex.Message);
           }
       }
       #endregion

       #region 收（付）款单管理

       /// <summary>
       /// 初始化订单信息
       /// </summary>
        public GMbillInfo SelectBillInfo(string billNumberId)
        {
            try
            {
                GMManagerDAL dal = new GMManagerDAL();
                DataTable dtBillInfo = dal.SelectBillInfo(billNumberId);
                // At least one row is expected. On an empty table, Rows[0] throws
                // IndexOutOfRangeException, which falls to the general catch and reaches the
                // caller as ProgramException. Any rows after the first are ignored.
                return new GMbillInfo(dtBillInfo.Rows[0]);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

       /// <summary>
       /// 查询销售单据
       /// </summary>
        public List<GmBillSell> SelectBillGridSell(GMBillType billType, string billNumberId)
        {
            try
            {
                List<GmBillSell> modelList = new List<GmBillSell>();
                GMManagerDAL dal = new GMManagerDAL();
                // SelectBillGridIncome uses the same DAL query; the bill type decides which rows
                // come back.
                DataTable dtProductBill = dal.SelectBillGrid(billType,billNumberId);
                if (dtProductBill.Rows.Count > 0)
                {
                    foreach (DataRow row in dtProductBill.Rows)
                    {
                        GmBillSell model = new GmBillSell(row);
                        // Rows whose mapped PtypeId is null or empty are dropped, so the list can
                        // be shorter than the table. For example, 5 rows with 2 blank PtypeId
                        // values give 3 items.
                        if (!string.IsNullOrEmpty(model.PtypeId))
                        {
                            // The object added is a second GmBillSell built from the same row, not
                            // the instance tested above.
                            modelList.Add(new GmBillSell(row));
                        }
                    }
                }
                return modelList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

       /// <summary>
       /// 查询收支单
       /// </summary>
        public List<GmPaymentBill> SelectBillGridIncome(GMBillType billType, string billNumberId)
        {
            try
            { 
                List<GmPaymentBill> modelList = new List<GmPaymentBill>();
                GMManagerDAL dal = new GMManagerDAL();
                DataTable dtCardBill = dal.SelectBillGrid(billType,billNumberId);
                if (dtCardBill.Rows.Count > 0)
                {
                    foreach (DataRow row in dtCardBill.Rows)
                    {
                        // A row is kept only when its usedType column is non-empty and the bill
                        // type is 收款单 or 付款单. Both branches add the same mapping, so any other
                        // GMBillType returns an empty list whatever the table holds. If the
                        // usedType column is missing, the indexer throws, and that surfaces as
                        // ProgramException.
                        if (!string.IsNullOrEmpty(row["usedType"].ToString()) 
                            && billType == GMBillType.收款单)
                        {
                            modelList.Add(new GmPaymentBill(row));
                        }
                        else if (!string.IsNullOrEmpty(row["usedType"].ToString())
                            && billType == GMBillType.付款单)
                        {
                            modelList.Add(new GmPaymentBill(row));
                        }
                    }
                }
                return modelList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

       /// <summary>
       /// 往来单位
       /// </summary>
        public List<GraspBtype> SelectListBtype()
        {
            try
            {
                GMManagerDAL dal = new GMManagerDAL();
                List<GraspBtype> modelList = new List<GraspBtype>();
                DataTable dtBtype = dal.SelectListBtype();
                // The count check is the only guard, so an empty table gives an empty list, never
                // null. The three list methods below follow the same pattern.
                if (dtBtype.Rows.Count > 0)
                {
                    foreach (DataRow row in dtBtype.Rows)
                    {
                        modelList.Add(new GraspBtype(row));
                    }
                }
                return modelList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

       /// <summary>
       /// 业务员
       /// </summary>
        public List<GraspEmployee> SelectListEtype()
        {
            try
            {
                GMManagerDAL dal = new GMManagerDAL();
                List<GraspEmployee> modelList = new List<GraspEmployee>();
                DataTable dtEtype = dal.SelectListEtype();
                if (dtEtype.Rows.Count > 0)
                {
                    foreach (DataRow row in dtEtype.Rows)
                    {
                        modelList.Add(new GraspEmployee(row));
                    }
                }
                return modelList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

       /// <summary>
       /// 部门
       /// </summary>
        public List<GraspDepartment> SelectListDtype()
        {
            try
            {
                GMManagerDAL dal = new GMManagerDAL();
                List<GraspDepartment> modelList = new List<GraspDepartment>();
                DataTable dtEtype = dal.SelectListDtype();
                if (dtEtype.Rows.Count > 0)
                {
                    foreach (DataRow row in dtEtype.Rows)
                    {
                        modelList.Add(new GraspDepartment(row));
                    }
                }
                return modelList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

       /// <summary>
       /// 仓库
       /// </summary>
        public List<GraspKtype> SelectListKtype()
        {
            try
            {
                GMManagerDAL dal = new GMManagerDAL();
                List<GraspKtype> modelList = new List<GraspKtype>();
                DataTable dtEtype = dal.SelectListKtype();
                if (dtEtype.Rows.Count > 0)
                {
                    foreach (DataRow row in dtEtype.Rows)
                    {
                        modelList.Add(new GraspKtype(row));
                    }
                }
                return modelList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

       /// <summary>
       /// 根据职员所属的部门
       /// </summary>
        public string SelectDepartmentName(string etypeId)
        {
            try
            {
                GMManagerDAL dal = new GMManagerDAL();
                // The string is returned exactly as the DAL gives it; this layer does not check
                // for a missing department.
                return dal.SelectDepartmentName(etypeId);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// This method has no try/catch, so exceptions from the DAL or from the GmBillJie
        /// constructor reach the caller unlogged and unwrapped. Only billNumber goes to the query;
        /// billtype is handed to each row's constructor.
        /// </summary>
        public List<GmBillJie> SelectBillGridJie(string billNumber,GMBillType billtype)
        {
            GMManagerDAL dal = new GMManagerDAL();
            List<GmBillJie> modelList = new List<GmBillJie>();
            DataTable dtBillJie = dal.SelectBillGridJie(billNumber);
            if (dtBillJie.Rows.Count > 0)
            {
                foreach (DataRow row in dtBillJie.Rows)
                {
                    modelList.Add(new GmBillJie(row, billtype));
                }
            }
            return modelList;
        }

        #endregion

        /// <summary>
        /// This accounting system offers no commodity list to the CRM.
        /// </summary>
        public DataTable SelectListByCommodity(TreeTypeInfo typeInfo)
        {
            // Throws on every call, so callers must not route commodity trees to this manager.
            throw new NotImplementedException();
        }

        /// <summary>
        /// This accounting system offers no department list to the CRM.
        /// </summary>
        public DataTable SelectListByDepartment(TreeTypeInfo typeInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This accounting system offers no employee list to the CRM.
        /// </summary>
        public DataTable SelectListByEmployee(TreeTypeInfo typeInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This accounting system offers no verification statement to the CRM.
        /// </summary>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            // The out parameter is never assigned because the method throws first; callers get no
            // total.
            throw new NotImplementedException();
        }
    }
}
