/*
 * Wraps HHManagerDAL queries for the IERPDataManager interface and turns the DataTables they
 * return into model objects, enriched tables or single amounts. Each query method creates its own
 * HHManagerDAL and follows one error pattern: CrmCustomException is rethrown unchanged, and any
 * other exception is logged and rethrown as a ProgramException carrying its message. The
 * single-record lookups take the first row of their result. SelectBillInfo chains these lookups to
 * fill in display names, and SelectErpDayBook calls GetSbName for each row to add name columns.
 * The three GetYingShou methods need no DAL; they split one signed total into addition, reduction
 * and balance amounts depending on vchType.
 */
using ZalvoLio.ERP.Model;
using System;
using System.Data;
using System.Collections.Generic;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class HHDataManager : CrmBllBase, IERPDataManager
    {
        /// <summary>
        /// Passes typeInfo straight to the DAL and returns its table unchanged.
        /// </summary>
        public DataTable SelectList(TreeTypeInfo typeInfo)
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                return manage.SelectList(typeInfo);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<GraspDepartment> SelectListDepartment()
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                List<GraspDepartment> list = new List<GraspDepartment>();
                GraspDepartment department;
                // An empty table gives an empty list, never null; each row becomes one
                // GraspDepartment through its DataRow constructor.
                DataTable dt = manage.SelectListDepartment();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        department = new GraspDepartment(dr);
                        list.Add(department);
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public GraspDepartment SelectDepartmentBy(string dtypeId)
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                DataTable dt = manage.SelectDepartmentBy(dtypeId);
                // Only the first row is used. When no row matches, Rows[0] throws, and the generic
                // catch logs that and turns it into a ProgramException.
                GraspDepartment department = new GraspDepartment(dt.Rows[0]);
                return department;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public GraspBtype SelectBtypeBy(string btypeId)
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                DataTable dt = manage.SelectBtypeBy(btypeId);
                // Same first-row rule as SelectDepartmentBy: no matching row means a
                // ProgramException, not null.
                GraspBtype department = new GraspBtype(dt.Rows[0]);
                return department;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public GraspKtype SelectKtypeBy(string btypeId)
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                // The id passed in is forwarded to the DAL's SelectKtypeBy; the first row becomes
                // the GraspKtype, and an empty result throws.
                DataTable dt = manage.SelectKtypeBy(btypeId);
                GraspKtype department = new GraspKtype(dt.Rows[0]);
                return department;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public GraspEmployee SelectEmployeeBy(string etypeId)
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                // Also called by SelectBillInfo, so a missing employee row fails that whole call.
                DataTable dt = manage.SelectEmployeeBy(etypeId);
                GraspEmployee department = new GraspEmployee(dt.Rows[0]);
                return department;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                List<GraspVchType> list = new List<GraspVchType>();
                GraspVchType department;
                // Each row maps to one GraspVchType; no rows gives an empty list.
                DataTable dt = manage.SelectListVchType();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        department = new GraspVchType(dr);
                        list.Add(department);
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<GraspPtype> SelectListPtype()
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                List<GraspPtype> list = new List<GraspPtype>();
                GraspPtype department;
                // The DAL method is SelectListPType; the rows become GraspPtype objects in table
                // order.
                DataTable dt = manage.SelectListPType();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        department = new GraspPtype(dr);
                        list.Add(department);
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<GraspAtype> SelectListAtype()
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                List<GraspAtype> list = new List<GraspAtype>();
                GraspAtype department;
                // Each row maps to one GraspAtype; no rows gives an empty list.
                DataTable dt = manage.SelectListAtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        department = new GraspAtype(dr);
                        list.Add(department);
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<GraspEmployee> SelectListEtype()
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                List<GraspEmployee> list = new List<GraspEmployee>();
                GraspEmployee employee;
                // Uses the same GraspEmployee row constructor as SelectEmployeeBy, so the list and
                // the single lookup build identical objects.
                DataTable dt = manage.SelectListEmployee();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        employee = new GraspEmployee(dr);
                        list.Add(employee);
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public ERPInterunitYsYfInfo SelectListByInterunitName(string name)
        {
            try
            {
                // Starts from a default-constructed info, so an unmatched name returns that empty
                // object rather than null; only the first matching row is used.
                ERPInterunitYsYfInfo info = new ERPInterunitYsYfInfo();
                HHManagerDAL manage = new HHManagerDAL();
                DataTable dt = manage.SelectYsYfInfo(name);
                if (dt.Rows.Count > 0)
                {
                    info = new ERPInterunitYsYfInfo(dt.Rows[0]);
                }
                return info;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                DataTable dt = manage.SelectErpDayBook(btypeId, startDate, endDate);
                if (dt.Rows.Count > 0)
                {
                    try
                    {
                        // Reading InputName1 from the first row throws when the column is absent,
                        // and that exception is what triggers adding the name columns. Only
                        // InputName1 is probed, so when it exists nothing is added, whether or not
                        // PostName exists.
                        dt.Rows[0]["InputName1"].ToString();
                    }
                    catch (Exception)
                    {
                        DataColumn dc1 = new DataColumn("InputName1", typeof(System.String));
                        DataColumn dc2 = new DataColumn("PostName", typeof(System.String));
                        // Both columns are added as strings before any row is written, because a
                        // DataRow cannot be assigned to a column that does not exist yet.
                        dt.Columns.Add(dc1);
                        dt.Columns.Add(dc2);
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Each row costs two GetSbName calls, one per id column, so n rows
                            // mean 2n extra DAL queries. InputNo and PostNo must both exist, or
                            // the column lookup throws.
                            dt.Rows[i]["InputName1"] = GetSbName(dt.Rows[i]["InputNo"].ToString());
                            dt.Rows[i]["PostName"] = GetSbName(dt.Rows[i]["PostNo"].ToString());
                        }
                    }
                }
                return dt;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate,out decimal yingShouTotal)
        {
            try
            {
                yingShouTotal = 0;
                HHManagerDAL manage = new HHManagerDAL();
                // The total comes from its own DAL query over the same btypeId and date range as
                // the table read on the next line, so two queries run for one call.
                yingShouTotal = manage.SelectYingShouTotal(btypeId,startDate,endDate);
                DataTable dt = manage.SelectErpVerificationOfAccount(btypeId, startDate, endDate);
                return dt;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// vchType must parse as an integer or int.Parse throws FormatException, which is not
        /// caught here. A negative total counts as an addition for types other than 28, and so does
        /// a positive one for type 28. For example, -50 of another type gives 50, and 30 of type 28
        /// gives 30.
        /// </summary>
        public decimal GetYingShouAddTotal(decimal total,string vchType)
        {
            // A zero total, or a positive total of a type other than 28, leaves the amount at 0.
            // For any non-zero total, exactly one of this method and GetYingShouReduceTotal
            // returns a non-zero amount.
            decimal amount = 0;
            int VchType = int.Parse(vchType);
            if (VchType != 28 && total < 0)
            {
                amount = Math.Abs(total);
            }
            if (VchType == 28 && total >0)
            {
                amount = Math.Abs(total);
            }
            return amount;
        }

        /// <summary>
        /// The mirror of GetYingShouAddTotal: for type 28 a negative total gives its magnitude, and
        /// for any other type a positive total is returned as is; everything else gives 0. For
        /// example, -30 of type 28 gives 30, 40 of type 5 gives 40, and 30 of type 28 gives 0.
        /// vchType must parse as an integer, or int.Parse throws, uncaught here.
        /// </summary>
        public decimal GetYingShouReduceTotal(decimal total, string vchType)
        {
            decimal amount = 0;
            int VchType = int.Parse(vchType);
            if (VchType == 28)
            {
                if (total < 0)
                {
                    amount = -total;
                }
            }
            else
            {
                if (total > 0)
                {
                    amount = total;
                }
            }
            return amount;
        }

        /// <summary>
        /// Before the atypeId check the result equals GetYingShouAddTotal minus
        /// GetYingShouReduceTotal: type 28 keeps the signed total, and other types negate it. For
        /// example, -25 of type 28 gives -25, while 40 of type 5 gives -40. int.Parse throws on a
        /// non-integer vchtype, uncaught here.
        /// </summary>
        public decimal GetYingShouYueTotal(decimal total, string vchtype,string atypeId)
        {
            decimal amount = 0;
            int VchType = int.Parse(vchtype);
            if (VchType == 28)
            {
                if (total > 0)
                {
                    amount = Math.Abs(total);
                }
                else if (total < 0)
                {
                    amount = total;
                }
            }
            else
            {
                if (total > 0)
                {
                    amount = -Math.Abs(total);
                }
                else if (total < 0)
                {
                    amount = Math.Abs(total);
                }
            }

            // Three fixed atypeId and VchType pairs flip the sign once more. For example, a total
            // of 20 with VchType 115 and the first atypeId becomes -20 in the step above, then 20
            // here. Any other pair keeps the earlier result, and a null atypeId simply matches
            // none of them.
            if (atypeId == "0000100005" && VchType == 115)
            {
                amount = -amount;
            }
            else if (atypeId == "0000100005" && VchType == 116)
            {
                amount = -amount;
            }
            else if (atypeId == "000030000300002" && VchType == 93)
            {
                amount = -amount;
            }
            return amount;
        }

        /// <summary>
        /// 获得退货单或销售单的grid8单据中的明细，以供实发数，销售量修改使用。
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public List<HHBillReturnedSell> SelectBillGridReturnedSell(string vchcode, HHBillType vchType)
        {
            try
            {
                List<HHBillReturnedSell> returnedSells = new List<HHBillReturnedSell>();
                HHManagerDAL manage = new HHManagerDAL();
                // The same SelectBillGrid query serves both bill kinds, chosen by vchType.
                DataTable dt = manage.SelectBillGrid(vchcode, vchType);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Rows with an empty ptypeid are skipped; a DBNull value also gives an
                        // empty string from ToString, so those rows are skipped too.
                        if (!string.IsNullOrEmpty(dr["ptypeid"].ToString()))
                        {
                            returnedSells.Add(new HHBillReturnedSell(dr));
                        }
                    }
                }
                return returnedSells;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        public List<HHBillIncomeGv1> SelectBillGridIncome(string vchcode)
        {
            try
            {
                List<HHBillIncomeGv1> incomeGv1List = new List<HHBillIncomeGv1>();
                HHManagerDAL manage = new HHManagerDAL();
                // The bill type here is always HHBillType.Exchequer, whatever vchcode refers to.
                DataTable dt = manage.SelectBillGrid(vchcode, HHBillType.Exchequer);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Only rows whose usedType text is exactly "1" are kept, compared as a
                        // string.
                        if (dr["usedType"].ToString() == "1")
                        {
                            incomeGv1List.Add(new HHBillIncomeGv1(dr));
                        }
                    }
                }
                return incomeGv1List;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<HHBillIncomeGv2> SelectBillGridJie(string vchcode)
        {
            try
            {
                List<HHBillIncomeGv2> jieList = new List<HHBillIncomeGv2>();
                HHManagerDAL manage = new HHManagerDAL();
                DataTable dt = manage.SelectBillGridJie(vchcode);
                // The JudgeVerIsHH366 result is read once before the loop, while JudgeVerIsHHII is
                // called again inside it, creating a new HHManagerDAL each time.
                bool isHHV = manage.JudgeVerIsHH366();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        HHBillIncomeGv2 gv2 = new HHBillIncomeGv2(dr);
                        if (isHHV)
                        {
                            gv2.Jietotal = gv2.Jietotal;
                        }
                        else if (!this.JudgeVerIsHHII())
                        {                            
                            gv2.Jietotal = -gv2.Jietotal;
                        }
                        else if (this.JudgeVerIsHHII())
                        {
                            gv2.Jietotal = gv2.Jietotal;
                        }
                        jieList.Add(gv2);
                    }
                }
                return jieList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        public HHBillIncomeInfo SelectBillInfo(string vchcode, int vchtype)
        {
            try
            {
                HHManagerDAL manage = new HHManagerDAL();
                // Only the first row is used; an empty result makes Rows[0] throw, which surfaces
                // as a ProgramException.
                HHBillIncomeInfo incomeInfo = new HHBillIncomeInfo(manage.SelectBillInfo(vchcode, vchtype).Rows[0]);

                #region
                // Each non-empty id below triggers one lookup. The short name is used when
                // present, and the full name when the short name is null or empty. A lookup that
                // finds no row throws and fails the whole call.
                if (!string.IsNullOrEmpty(incomeInfo.EtypeId))
                {
                    GraspEmployee employee = SelectEmployeeBy(incomeInfo.EtypeId);
                    if (string.IsNullOrEmpty(employee.EName))
                    {
                        incomeInfo.Ename = employee.EFullName;
                    }
                    else
                    {
                        incomeInfo.Ename = employee.EName;
                    }
                }
                #endregion

                #region
                if (!string.IsNullOrEmpty(incomeInfo.DtypeId))
                {
                    GraspDepartment department = SelectDepartmentBy(incomeInfo.DtypeId);
                    if (string.IsNullOrEmpty(department.DName))
                    {
                        incomeInfo.Dname = department.DFullName;
                    }
                    else
                    {
                        incomeInfo.Dname = department.DName;
                    }
                }
                #endregion

                #region
                // Same pattern as above: for the btype the short BName wins, with BFullName as the
                // fallback.
                if (!string.IsNullOrEmpty(incomeInfo.BtypeId))
                {
                    GraspBtype btype = SelectBtypeBy(incomeInfo.BtypeId);
                    if (string.IsNullOrEmpty(btype.BName))
                    {
                        incomeInfo.Bname = btype.BFullName;
                    }
                    else
                    {

                        incomeInfo.Bname = btype.BName;
                    }
                }
                #endregion

                #region
                // The ktype lookup goes through SelectKtypeBy, so a missing ktype row also fails
                // the whole bill read.
                if (!string.IsNullOrEmpty(incomeInfo.KtypeId))
                {
                    GraspKtype ktype = SelectKtypeBy(incomeInfo.KtypeId);
                    if (string.IsNullOrEmpty(ktype.KName))
                    {
                        incomeInfo.Kname = ktype.KFullName;
                    }
                    else
                    {
                        incomeInfo.Kname = ktype.KName;
                    }
                }
                #endregion
                return incomeInfo;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        public bool JudgeVerIsHHII()
        {
            try
            {
                 HHManagerDAL manage = new HHManagerDAL();
                 // Reads IsHH from a newly created HHManagerDAL, so each call builds its own DAL
                 // object.
                 return manage.IsHH;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }           

        }

        public string GetSbName(string typeid)
        {
            try
            {
                string str = string.Empty;
                HHManagerDAL manage = new HHManagerDAL();
                // Returns efullname from the first row, or an empty string when no row matches.
                // SelectErpDayBook relies on this to fill its name columns without failing on
                // unknown ids.
                DataTable dt = manage.GetSbName(typeid);
                if (dt.Rows.Count > 0)
                {
                    str = dt.Rows[0]["efullname"].ToString();
                }
                return str;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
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
    }
}
