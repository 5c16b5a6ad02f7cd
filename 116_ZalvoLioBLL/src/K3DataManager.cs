/*
 * Reads customer, supplier and bill data from the K3 ERP database through K3ManagerDAL and turns
 * the returned DataTables into model objects. SelectListByInterunitName resolves a trading-unit
 * name into a K3 id and a client flag. The SelectListBill methods list a unit's receipt, payment,
 * sales-outbound and purchase-inbound bills within a date range. The SelectBill…Info and
 * SelectListGrid methods load one bill's header row and its line rows by bill id. Each call
 * creates its own K3ManagerDAL, and nothing is kept between calls. Most methods rethrow
 * CrmCustomException and log and wrap anything else as a ProgramException, while four interface
 * members only throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.ERP.Model;
using System.Data;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// K3数据操作类
    /// </summary>
    public class K3DataManager : CrmBllBase, IERPDataManager
    {
        /// <summary>
        /// 获得K3元数据表树型目录（仅客户、供应商）
        /// </summary>
        /// <exception cref="ZalvoLio.Common.Exception.CrmCustomException">用户自定义异常</exception>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException">未知异常</exception>
        public DataTable SelectList(TreeTypeInfo typeInfo)
        {
            try
            {
                // Ignores typeInfo and builds the tree in memory without touching the database. It
                // has two rows, t_Organization for customers and t_Supplier for suppliers, and
                // both share ParId 00000, so they sit as siblings under one parent id.
                return new DataTable()
                {
                    Columns = 
                    {
                        {"TypeId", typeof(string)},
                        {"ParId", typeof(string)},
                        {"FullName", typeof(string)}
                    },
                    Rows = 
                    {
                        new object[] {"t_Organization", "00000", "客户"},
                        new object[] {"t_Supplier", "00000", "供应商"}
                    }
                };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                // Rethrows the same exception object. Only non-custom exceptions are logged.
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据产品类别获取数据
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public DataTable SelectListByCommodity(TreeTypeInfo typeInfo)
        {
            // Throws directly, without the logging and wrapping guard, so callers see a
            // NotImplementedException rather than a ProgramException. SelectListByDepartment,
            // SelectListByEmployee and SelectErpVerificationOfAccount do the same.
            throw new NotImplementedException();
        }
        /// <summary>
        /// 根据部门获得数据
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public DataTable SelectListByDepartment(TreeTypeInfo typeInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 根据员工获得数据
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public DataTable SelectListByEmployee(TreeTypeInfo typeInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 根据往来单位名称和收、付款类型，取得往来单位内码和类型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ERPInterunitYsYfInfo SelectListByInterunitName(string name)
        {
            // Returned even when neither lookup matches. Callers must check its fields, such as
            // TypeId, rather than test the result for null.
            ERPInterunitYsYfInfo model = new ERPInterunitYsYfInfo();
            // This method has no try/catch, so DAL exceptions reach the caller unlogged and
            // unwrapped.
            K3ManagerDAL dal = new K3ManagerDAL();
            string typeId;
            // Customers are checked first, and the supplier lookup runs only if the organization
            // lookup fails. A name present in both is therefore resolved as a client, and typeId
            // holds the id from whichever lookup matched.
            if (dal.IsExistsOrganization(name, out typeId))
            {
                model.Name = name;
                model.TypeId = typeId;
                model.IsClient = true;
            }
            else if (dal.IsExistsSupplier(name, out typeId))
            {
                model.Name = name;
                model.TypeId = typeId;
                // IsClient records which lookup matched. False here means the id is a supplier id.
                model.IsClient = false;
            }
            return model;
        }

        /// <summary>
        /// 获得往来单位的来往账目记录
        /// </summary>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The DAL table is returned as is, with no mapping to model objects.
                return new K3ManagerDAL().SelectErpDayBook(btypeId, startDate, endDate);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得往来单位合计账款
        /// </summary>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            // Throws before the out parameter is assigned, so no caller ever receives a
            // yingShouTotal from this class.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获得单位的来往账目记录（收款单明细）
        /// </summary>
        /// <param name="billNumberId">单位K3内码</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public List<K3BillIncome> SelectListBillIncome(string billNumberId, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<K3BillIncome> billList = new List<K3BillIncome>();
                // If the DAL returned null, the Rows access below throws. The general catch then
                // logs it and raises a ProgramException.
                DataTable dt = new K3ManagerDAL().SelectListIncome(billNumberId, startDate, endDate);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Rows whose FBilltype is exactly the sales-outbound bill label 销售出库单 are
                        // dropped here, because SelectListBillSell lists those bills separately.
                        // For example, rows typed receipt, sales-outbound and receipt give a list
                        // of two entries.
                        if (row["FBilltype"].ToString() == "销售出库单")
                        {
                            continue;
                        }
                        else
                        {
                            // Every remaining row becomes a K3BillIncome in the DAL's row order.
                            billList.Add(new K3BillIncome(row));
                        }
                    }
                }
                return billList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获得单位的来往账目记录（付款单明细）
        /// </summary>
        /// <param name="billNumberId">单位K3内码</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public List<K3BillIncome> SelectListBillPayment(string billNumberId, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<K3BillIncome> billList = new List<K3BillIncome>();
                // Unlike SelectListBillIncome, no rows are filtered out. Each payment row is
                // mapped to K3BillIncome, the same model type used for receipts.
                DataTable dt = new K3ManagerDAL().SelectListPayment(billNumberId, startDate, endDate);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        billList.Add(new K3BillIncome(row));
                    }
                }
                return billList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获得单位的来往账目记录（销售出库单明细）
        /// </summary>
        /// <param name="billNumberId">单位K3内码</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public List<K3BillSell> SelectListBillSell(string billNumberId, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<K3BillSell> billList = new List<K3BillSell>();
                // Every row becomes a K3BillSell. The Count check only skips the loop on an empty
                // table, which gives an empty list.
                DataTable dt = new K3ManagerDAL().SelectListSell(billNumberId, startDate, endDate);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        billList.Add(new K3BillSell(row));
                    }
                }
                return billList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获得单位的来往账目记录（采购入库单明细）
        /// </summary>
        /// <param name="billNumberId">单位K3内码</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public List<K3BillPurchase> SelectListBillPurchase(string billNumberId, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<K3BillPurchase> billList = new List<K3BillPurchase>();
                // Same shape as SelectListBillSell, mapping each purchase-inbound row to
                // K3BillPurchase.
                DataTable dt = new K3ManagerDAL().SelectListPurchase(billNumberId, startDate, endDate);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        billList.Add(new K3BillPurchase(row));
                    }
                }
                return billList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得收款单详细信息
        /// </summary>
        /// <param name="billNumberId">收款单K3内码</param>
        /// <returns></returns>
        public K3IncomeInfo SelectBillIncomeInfo(string billNumberId)
        {
            try
            {
                DataTable table = new K3ManagerDAL().SelectBillIncomeInfo(billNumberId);
                // Only the first row is used and any extra rows are ignored. An empty result makes
                // Rows[0] throw, so the caller gets a ProgramException instead of null.
                return new K3IncomeInfo(table.Rows[0]);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得付款单详细信息
        /// </summary>
        /// <param name="billNumberId">付款单K3内码</param>
        /// <returns></returns>
        public K3PaymentInfo SelectBillPaymentInfo(string billNumberId)
        {
            try
            {
                DataTable table = new K3ManagerDAL().SelectBillPaymentInfo(billNumberId);
                // Same first-row rule as SelectBillIncomeInfo: an empty table surfaces as a
                // ProgramException.
                return new K3PaymentInfo(table.Rows[0]);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得销售出库单详细信息
        /// </summary>
        /// <param name="billNumberId">销售出库单K3内码</param>
        /// <returns></returns>
        public K3SellInfo SelectBillSellInfo(string billNumberId)
        {
            try
            {
                DataTable table = new K3ManagerDAL().SelectBillSellInfo(billNumberId);
                // Same first-row rule: only Rows[0] is mapped, and an empty table ends in a
                // ProgramException.
                return new K3SellInfo(table.Rows[0]);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得采购入库单详细信息
        /// </summary>
        /// <param name="billNumberId">采购入库单K3内码</param>
        /// <returns></returns>
        public K3PurchaseInfo SelectBillPurchaseInfo(string billNumberId)
        {
            try
            {
                DataTable table = new K3ManagerDAL().SelectBillPurchaseInfo(billNumberId);
                // Same first-row rule as the other detail lookups.
                return new K3PurchaseInfo(table.Rows[0]);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得 收款单 账目列表
        /// </summary>
        /// <param name="billNumberId">收款单K3内码</param>
        /// <returns></returns>
        public List<K3GridIncome> SelectListGridIncome(string billNumberId)
        {
            try
            {
                List<K3GridIncome> gridList = new List<K3GridIncome>();
                // Each row becomes one grid line in query order, and an empty table gives an empty
                // list rather than null.
                DataTable table = new K3ManagerDAL().SelectListGridIncome(billNumberId);
                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        gridList.Add(new K3GridIncome(row));
                    }
                }
                return gridList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得 付款单 账目列表
        /// </summary>
        /// <param name="billNumberId">付款单K3内码</param>
        /// <returns></returns>
        public List<K3GridPayment> SelectListGridPayment(string billNumberId)
        {
            try
            {
                List<K3GridPayment> gridList = new List<K3GridPayment>();
                // Same mapping as SelectListGridIncome, one K3GridPayment per row.
                DataTable table = new K3ManagerDAL().SelectListGridPayment(billNumberId);
                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        gridList.Add(new K3GridPayment(row));
                    }
                }
                return gridList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得 销售出库单 账目列表
        /// </summary>
        /// <param name="billNumberId">销售出库单K3内码</param>
        /// <returns></returns>
        public List<K3GridSell> SelectListGridSell(string billNumberId)
        {
            try
            {
                List<K3GridSell> gridList = new List<K3GridSell>();
                // One K3GridSell per row, and an empty list when the bill has no lines.
                DataTable table = new K3ManagerDAL().SelectListGridSell(billNumberId);
                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        gridList.Add(new K3GridSell(row));
                    }
                }
                return gridList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得 采购入库单 账目列表
        /// </summary>
        /// <param name="billNumberId">采购入库单K3内码</param>
        /// <returns></returns>
        public List<K3GridPurchase> SelectListGridPurchase(string billNumberId)
        {
            try
            {
                List<K3GridPurchase> gridList = new List<K3GridPurchase>();
                // One K3GridPurchase per row, following the same pattern as the other grid lists.
                DataTable table = new K3ManagerDAL().SelectListGridPurchase(billNumberId);
                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        gridList.Add(new K3GridPurchase(row));
                    }
                }
                return gridList;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
    }
}
