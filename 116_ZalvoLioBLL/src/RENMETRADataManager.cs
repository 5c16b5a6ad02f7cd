/*
 * Reads accounting data for the CRM by handing each request to a new RENMETRAManagerDAL. Each
 * method either maps the returned rows into model objects or passes the DataTable straight back.
 * Most list methods map every row of one table one to one. The sell-bill detail method also loads
 * the full warehouse and product lists and uses them to fill names missing from a row. The
 * income-bill method keeps only rows whose usedType is set for the two payment bill types. Four
 * methods throw NotImplementedException; other failures are logged and rethrown as
 * ProgramException, while CrmCustomException passes through.
 */
using ZalvoLio.ERP.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// ERP数据中心类数据处理类
    /// </summary>
    public class RENMETRADataManager : CrmBllBase,IERPDataManager
    {
        /// <summary>
        /// 获取列表概要数据
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public DataTable SelectList(Model.TreeTypeInfo typeInfo)
        {
            try
            {
                // A new DAL object per call, here and in every other method, means no state is
                // kept on the manager between calls.
                RENMETRAManagerDAL dal = new RENMETRAManagerDAL();
                // The tree node is passed on as is, and the DataTable comes back untouched, so its
                // columns are set entirely by the DAL query.
                return dal.SelectList(typeInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 按往来单位名称查询往来应收应付信息
        /// </summary>
        /// <param name="name">往来单位名称</param>
        /// <returns></returns>
        public ERPInterunitYsYfInfo SelectListByInterunitName(string name)
        {
            try
            {
                // With no matching row the caller gets this default-constructed object rather than
                // null; when several rows match, only the first is used.
                ERPInterunitYsYfInfo info = new ERPInterunitYsYfInfo();
                DataTable dt = new RENMETRAManagerDAL().SelectYsYfInfo(name);
                if (dt.Rows.Count > 0)
                {
                    info = new ERPInterunitYsYfInfo(dt.Rows[0]);
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }

        }

        /// <summary>
        /// 获取往来单位的往来日记账信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Both dates are forwarded unchanged, so whether the end date's own day is
                // included is decided by the DAL query.
                return new RENMETRAManagerDAL().SelectErpDayBook(btypeId, startDate, endDate);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 获取ERP单据类型
        /// </summary>
        /// <returns></returns>
        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                RENMETRAManagerDAL renmetraDAL = new RENMETRAManagerDAL();
                List<GraspVchType> list = new List<GraspVchType>();
                DataTable dt = renmetraDAL.SelectListVchType();
                // The count check only skips the loop; an empty table yields an empty list either
                // way.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new GraspVchType(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberId">单据ID</param>
        /// <returns></returns>
        public RENMETRABillInfo SelectBillInfo(string billNumberId)
        {
            try
            {
                RENMETRAManagerDAL renmetraDAL = new RENMETRAManagerDAL();
                // Rows[0] on an empty result throws IndexOutOfRangeException, which the general
                // catch logs and turns into a ProgramException. An unknown bill id therefore
                // surfaces as a program error rather than as null.
                return new RENMETRABillInfo(renmetraDAL.SelectBillInfo(billNumberId).Rows[0]);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }

        }

        /// <summary>
        /// 获取出库入库(退货)单据的单据明细
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public List<RENMETRABillSell> SelectBillGridSell(RENMETRABillType billType, string billNumberId)
        {
            try
            {
                List<RENMETRABillSell> list = new List<RENMETRABillSell>();
                DataTable dt = new RENMETRAManagerDAL().SelectBillGrid(billType, billNumberId);
                // Both reference lists are read in full before the loop on every call, even when
                // the bill has no rows. Each row then looks up its names in memory instead of
                // querying again.
                var ktypeList = SelectListKtype();
                var ptypeList = SelectListPtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        //ERP中编辑单据中选货品时数据不完整，需要后续在处理
                        //查询@DataRow数据可能存在仓库和商品整条记录为空的情况
                        //这时需要取到仓库和商品数据信息
                        var model = new RENMETRABillSell(dr);
                        // Names are filled in only when the warehouse name is blank but its id is
                        // present. A row with a blank name and no warehouse id, or with a name
                        // already set, keeps its values as read.
                        if (string.IsNullOrEmpty(model.Kfullname) && !string.IsNullOrEmpty(model.KtypeId))//仓库名称为空,且有仓库ID
                        {
                            // FirstOrDefault takes the first entry with an equal id; with no match
                            // the row keeps its blank name and code.
                            var ktype = ktypeList.FirstOrDefault(p => p.KTypeId == model.KtypeId);
                            if (ktype != null)
                            {
                                model.Kfullname = ktype.KFullName;
                                model.Kusercode = ktype.KUserCode;
                            }
                            // The product lookup sits inside the warehouse condition, so product
                            // name and code are filled only for rows that also lacked a warehouse
                            // name. For example, a row with warehouse id "K1", a blank warehouse
                            // name and product id "P1" gets both sets filled. A row that has a
                            // warehouse name but a blank product name does not.
                            var ptype = ptypeList.FirstOrDefault(p => p.PTypeId == model.PtypeId);
                            if (ptype != null)
                            {
                                model.Pfullname = ptype.PFullName;
                                model.Pusercode = ptype.PUserCode;
                            }
                        }
                        // Every row is added whether or not the lookups found anything, so the
                        // result has one entry per grid row.
                        list.Add(model);
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 获取收入收款单据的单据明细
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public List<RENMETRAPaymentBill> SelectBillGridIncome(RENMETRABillType billType, string billNumberId)
        {
            try
            {
                List<RENMETRAPaymentBill> list = new List<RENMETRAPaymentBill>();
                DataTable dt = new RENMETRAManagerDAL().SelectBillGrid(billType, billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A row is kept only when usedType is non-empty and billType is SK or SR.
                        // DBNull converts to an empty string, so rows with no usedType are
                        // dropped, and any other bill type yields an empty list. A table without a
                        // usedType column throws here, and the error surfaces as a
                        // ProgramException.
                        if (!string.IsNullOrEmpty(dr["usedType"].ToString()) && billType == RENMETRABillType.SK)//收款表在usedType=0或1
                        {
                            list.Add(new RENMETRAPaymentBill(dr));
                        }
                        else if (!string.IsNullOrEmpty(dr["usedType"].ToString()) && billType == RENMETRABillType.SR)//收入单表只有usedType=1
                        {
                            list.Add(new RENMETRAPaymentBill(dr));
                        }
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询Erp往来单位档案信息
        /// </summary>
        /// <returns></returns>
        public List<GraspBtype> SelectListBtype()
        {
            try
            {
                RENMETRAManagerDAL renmetraDAL = new RENMETRAManagerDAL();
                List<GraspBtype> list = new List<GraspBtype>();
                // Each row becomes one GraspBtype in table order; no filtering or sorting is
                // applied here.
                DataTable dt = renmetraDAL.SelectListBtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new GraspBtype(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询Erp员工
        /// </summary>
        /// <returns></returns>
        public List<GraspEmployee> SelectListEtype()
        {
            try
            {
                RENMETRAManagerDAL renmetraDAL = new RENMETRAManagerDAL();
                List<GraspEmployee> list = new List<GraspEmployee>();
                // Employees, departments and the two lists below follow the same row-to-object
                // mapping. A failure on any row abandons the whole list rather than returning the
                // rows built so far.
                DataTable dt = renmetraDAL.SelectListEtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new GraspEmployee(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询Erp部门信息
        /// </summary>
        /// <returns></returns>
        public List<GraspDepartment> SelectListDtype()
        {
            try
            {
                RENMETRAManagerDAL renmetraDAL = new RENMETRAManagerDAL();
                List<GraspDepartment> list = new List<GraspDepartment>();
                // Department rows map to GraspDepartment; SelectDepartmentName below takes an
                // employee id and goes to the DAL separately, not through this list.
                DataTable dt = renmetraDAL.SelectListDtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new GraspDepartment(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询Erp仓库
        /// </summary>
        /// <returns></returns>
        public List<GraspKtype> SelectListKtype()
        {
            try
            {
                RENMETRAManagerDAL renmetraDAL = new RENMETRAManagerDAL();
                List<GraspKtype> list = new List<GraspKtype>();
                // SelectBillGridSell calls this and SelectListPtype once per bill, so the whole
                // warehouse table is read each time a sell-bill detail is loaded.
                DataTable dt = renmetraDAL.SelectListKtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new GraspKtype(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询Erp货品信息
        /// </summary>
        /// <returns></returns>
        public List<GraspPtype> SelectListPtype()
        {
            try
            {
                RENMETRAManagerDAL renmetraDAL = new RENMETRAManagerDAL();
                List<GraspPtype> list = new List<GraspPtype>();
                // SelectBillGridSell matches entries by PTypeId; if an id occurs twice, the first
                // row in this list supplies the name.
                DataTable dt = renmetraDAL.SelectListPtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new GraspPtype(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        public string SelectDepartmentName(string etypeId)
        {
            try
            {
                // The DAL's string is returned as is; this method adds only the error handling, so
                // what comes back for an unknown employee id is up to the DAL.
                return new RENMETRAManagerDAL().SelectDepartmentName(etypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }


        /// <summary>
        /// 查询关联单据（ERP货品出入库单据为接健ID）
        /// </summary>
        /// <param name="billNumber"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public List<RENMETRABillJie> SelectBillGridJie(string billNumber, RENMETRABillType billtype)
        {
            try
            {
                RENMETRAManagerDAL renmetraDAL = new RENMETRAManagerDAL();
                List<RENMETRABillJie> list = new List<RENMETRABillJie>();
                // billtype is not sent to the query, which selects by bill number alone; it only
                // reaches each row's constructor below.
                DataTable dt = renmetraDAL.SelectBillGridJie(billNumber);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new RENMETRABillJie(dr,billtype));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }

        }

        /// <summary>
        /// 获取仓库信息
        /// </summary>
        /// <param name="ktypeId"></param>
        /// <returns></returns>
        public string GetKtypeInfoBy(string ktypeId)
        {
            try
            {
                return "";
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }


        /// <summary>
        /// This accounting system offers no commodity list to the CRM.
        /// </summary>
        public DataTable SelectListByCommodity(TreeTypeInfo typeInfo)
        {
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
            throw new NotImplementedException();
        }
    }
}
