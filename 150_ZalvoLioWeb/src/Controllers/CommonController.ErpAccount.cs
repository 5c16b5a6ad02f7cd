/*
 * Serves the CRM pages for ERP account statements between the company and a business unit, plus
 * bill detail pages for A8 and HH products. CoErpAccountList reads the configured product type and
 * picks V3DataManager or HHDataManager. It loads statement rows for a unit and date range and
 * builds a model object from each DataRow. It then fills in display names from voucher-type and
 * account lookup lists and keeps a running balance, seeded with the opening balance that the query
 * returns. The GET actions put header and grid data into ViewBag for their views. Failures in
 * views go to RedirectToErrorPage, while failures in the JSON action go back through CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using ZalvoLio.Model;
using ZalvoLio.BLL;

using System.IO;
using System.Data;
using System.Web;

using Newtonsoft;
using Newtonsoft.Json;


namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {

        #region 上下游来往查询

        /// <summary>
        /// Loads no data: it only hands btypeId and bname to the view through ViewBag.
        /// </summary>
        [HttpGet]
        public ActionResult CoErpAccount(string btypeId,string bname)
        {
            try
            {
                ViewBag.btypeId = btypeId;
                ViewBag.bname = bname;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult CoErpAccountList(string bname, string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The configuration is read on each call, and the product type chooses both the
                // data manager and the row model; any value other than V3 or HH ends at the throw
                // below.
                ZalvoLio.Model.GraspProductType productType = ZalvoLio.BLL.ConfigBuilder.Create<ZalvoLio.Model.SystemConfigInfo>(true).GraspProductType;
                if (productType == ZalvoLio.Model.GraspProductType.V3)
                {
                    ZalvoLio.BLL.IERPDataManager erpMg = new ZalvoLio.BLL.V3DataManager();
                    List<ZalvoLio.Model.V3VerificationOfAccount> verAccountList = new List<ZalvoLio.Model.V3VerificationOfAccount>();

                    decimal yingshouqian;
                    // The out parameter returns the opening balance, which seeds the running
                    // balance for every row that follows.
                    System.Data.DataTable dataTable = erpMg.SelectErpVerificationOfAccount(btypeId, startDate, endDate, out yingshouqian);
                    ViewBag.PreRowYingshouYuTotal = yingshouqian; //合计行 合计月初应收余额（期初余额）
                    // An empty table leaves the list empty, so the closing balance in ZeroTotal
                    // equals the opening balance.
                    if (dataTable.Rows.Count > 0)
                    {
                        foreach(System.Data.DataRow row in dataTable.Rows)
                        {
                            verAccountList.Add(new ZalvoLio.Model.V3VerificationOfAccount(row));
                        }
                    }

                    //对单据类型进行转换
                    ZalvoLio.BLL.V3DataManager v3DataMg = new ZalvoLio.BLL.V3DataManager();
                    // The voucher types are fetched once, before the loop, so each row's BillType
                    // lookup is an in-memory search; a row with no match keeps its BillName as the
                    // row constructor set it.
                    List<GraspVchType> vchList = v3DataMg.SelectListVchType();

                    //应收增加
                    decimal arAdd = 0;
                    //应收减少
                    decimal arReduce = 0;
                    //付款增加
                    decimal apAdd = 0;
                    //付款减少
                    decimal apReduce = 0;

                    // The balance is cumulative, so table order matters. For example, an opening
                    // balance of 100, then a row with ArAdd 50 and ArReduce 20, gives 130; a next
                    // row with ArAdd null and ArReduce 30 gives 100.
                    foreach (V3VerificationOfAccount verOfAccount in verAccountList)
                    {
                        //列名变换                        
                        ZalvoLio.Model.GraspVchType vchType = vchList.FirstOrDefault(p => p.Vchtype == verOfAccount.BillType);
                        if (vchType != null)
                        {
                            verOfAccount.BillName = vchType.Vname;
                        }

                        // IsClient is called for each row with the same btypeId. When it returns
                        // false the receivable columns (ArAdd/ArReduce) drive the balance; when it
                        // returns true the payable columns (Apadd/Apreduce) do.
                        if (!v3DataMg.IsClient(btypeId))
                        {
                            // A null amount counts as zero for the balance, but YingShouZeng and
                            // YingShouJian below copy the nullable values as they are, so they can
                            // stay null.
                            if (verOfAccount.ArAdd.HasValue)
                            {
                                arAdd = verOfAccount.ArAdd.Value;
                            }
                            else
                            {
                                arAdd = 0;

                            }
                            if (verOfAccount.ArReduce.HasValue)
                            {
                                arReduce = verOfAccount.ArReduce.Value;
                            }
                            else
                            {
                                arReduce = 0;
                            }

                            yingshouqian = yingshouqian + arAdd - arReduce;

                            verOfAccount.YingShouZeng = verOfAccount.ArAdd;//计算应收增发生额
                            verOfAccount.YingShouJian = verOfAccount.ArReduce;//计算应收减少发生额
                        }
                        else
                        {
                            // This branch mirrors the receivable one: null payable amounts count
                            // as zero, and the payable values are stored in the same
                            // YingShouZeng/YingShouJian fields.
                            if (verOfAccount.Apadd.HasValue)
                            {
                                apAdd = verOfAccount.Apadd.Value;
                            }
                            else
                            {
                                apAdd = 0;

                            }
                            if (verOfAccount.Apreduce.HasValue)
                            {
                                apReduce = verOfAccount.Apreduce.Value;
                            }
                            else
                            {
                                apReduce = 0;
                            }

                            yingshouqian = yingshouqian + apAdd - apReduce;

                            verOfAccount.YingShouZeng = verOfAccount.Apadd;//计算应收增发生额
                            verOfAccount.YingShouJian = verOfAccount.Apreduce;//计算应收减少发生额
                        }

                        //余额
                        verOfAccount.YingshouYu = yingshouqian;

                    } //for应收 循环结束

                    // TotalCount is the full row count, because no paging is applied here;
                    // ZeroTotal carries the balance after the last row.
                    ListAndTotalCountMore<ZalvoLio.Model.V3VerificationOfAccount> result = new ListAndTotalCountMore<ZalvoLio.Model.V3VerificationOfAccount>();
                    result.TotalCount = verAccountList.Count;
                    result.List = verAccountList;
                    result.ZeroTotal = yingshouqian; //最后一行 合计月末应收余额
                    return CrmJson(result);
                }
                else if (productType == ZalvoLio.Model.GraspProductType.HH)
                {
                    ZalvoLio.BLL.IERPDataManager erpMg = new ZalvoLio.BLL.HHDataManager();
                    List<ZalvoLio.Model.HHVerificationOfAccount> verAccountList = new List<ZalvoLio.Model.HHVerificationOfAccount>();

                    decimal yingshouqian;
                    // As in the V3 branch, the out value is the opening balance and seeds the
                    // accumulator.
                    System.Data.DataTable dataTable = erpMg.SelectErpVerificationOfAccount(btypeId, startDate, endDate, out yingshouqian);
                    ViewBag.PreRowYingshouYuTotal = yingshouqian; //合计行 合计月初应收余额（期初余额）
                    if (dataTable.Rows.Count > 0)
                    {
                        foreach(System.Data.DataRow dr in dataTable.Rows)
                        {
                            verAccountList.Add(new ZalvoLio.Model.HHVerificationOfAccount(dr));
                        }
                        
                    }
                    // A separate HHDataManager instance supplies the lookup lists and the per-row
                    // amount rules used below.
                    ZalvoLio.BLL.HHDataManager hhDataMg = new ZalvoLio.BLL.HHDataManager();
                    // Names are filled in only when JudgeVerIsHHII returns true; otherwise VchName
                    // and AfullName keep whatever the row constructor gave them.
                    if (hhDataMg.JudgeVerIsHHII())
                    {
                        List<ZalvoLio.Model.GraspAtype> atypeList = hhDataMg.SelectListAtype();
                        List<ZalvoLio.Model.GraspVchType> vchList = hhDataMg.SelectListVchType();
                        foreach (HHVerificationOfAccount verOfAccount in verAccountList)
                        {
                            //列名变换
                            ZalvoLio.Model.GraspVchType vchType = vchList.FirstOrDefault(p => p.Vchtype == verOfAccount.Vchtype);
                            if (vchType != null)
                            {
                                verOfAccount.VchName = vchType.Vname;
                            }
                            ZalvoLio.Model.GraspAtype atype = atypeList.FirstOrDefault(p => p.ATypeId == verOfAccount.AtypeId);
                            if (atype != null)
                            {
                                verOfAccount.AfullName = atype.AFullName;
                            }
                        }
                    }
                    //应收余额进行计算
                    foreach (HHVerificationOfAccount verOfAccount in verAccountList)
                    {
                        // Each getter is evaluated twice when its result is positive. A zero or
                        // negative result leaves YingShouZeng or YingShouJian unset, so these show
                        // only positive movements.
                        if (hhDataMg.GetYingShouAddTotal(verOfAccount.Total, verOfAccount.Vchtype) > 0)
                        {
                            verOfAccount.YingShouZeng = hhDataMg.GetYingShouAddTotal(verOfAccount.Total, verOfAccount.Vchtype);//计算应收增发生额
                        }
                        if (hhDataMg.GetYingShouReduceTotal(verOfAccount.Total, verOfAccount.Vchtype) > 0)
                        {
                            verOfAccount.YingShouJian = hhDataMg.GetYingShouReduceTotal(verOfAccount.Total, verOfAccount.Vchtype);//计算应收减少发生额
                        }
                        // The balance change comes from GetYingShouYueTotal using Total, Vchtype
                        // and AtypeId. It is worked out on its own, apart from the two movement
                        // values set just above.
                        yingshouqian += hhDataMg.GetYingShouYueTotal(verOfAccount.Total, verOfAccount.Vchtype, verOfAccount.AtypeId); //本身 累加器
                        verOfAccount.Yingshou = yingshouqian;  // 余额计算 累加器算法               
                    }

                    ListAndTotalCountMore<ZalvoLio.Model.HHVerificationOfAccount> result = new ListAndTotalCountMore<ZalvoLio.Model.HHVerificationOfAccount>();
                    result.TotalCount = verAccountList.Count;
                    result.List = verAccountList;
                    result.ZeroTotal = yingshouqian; //最后一行 合计月末应收余额
                    return CrmJson(result);
                }
                else
                {
                    // Thrown inside the try, so the catch below returns this message as JSON
                    // instead of letting it escape the action.
                    throw new Exception("未知账务软件版本");
                }
            }
            catch (Exception ex)
            {
                // This POST action reports errors as a JSON payload through CrmJson, unlike the
                // GET actions, which redirect.
                return CrmJson(ex);
            }
        }
        #endregion

        #region 来往结算明细
        [HttpGet]
        public ActionResult CoErpAccountDetail(string interunit)
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 刷新往来结算明细   日志信息
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="erpMg"></param>
        [NonAction]
        private void GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, IERPDataManager erpMg)
        {

        }

        /// <summary>
        /// 进行内部单位数据来往账查询 设置ViewBag
        /// </summary>
        /// <param name="interunitName">往来单位</param>
        /// <param name="erpMg">接口统一化</param>
        [NonAction]
        private void GetDataByInterunit(string interunitName, IERPDataManager erpMg)
        {
            try
            {
                // The result goes into ViewBag, so the calling action must invoke this before
                // returning its view. The catch rethrows with the original stack and adds no
                // handling.
                ViewBag.ERPYsYfInfo = erpMg.SelectListByInterunitName(interunitName);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        [HttpGet]
        public ActionResult CoErpCourseDetailA8Sell(A8BillType billType, string billNumberId)
        {
            try
            {
                // The header comes from the bill number alone, while billType also decides which
                // grid SelectBillGrid returns.
                A8DataManager dataMg = new A8DataManager();
                ViewBag.Info = dataMg.SelectBillInfo(billNumberId);
                ViewBag.DataGrid = dataMg.SelectBillGrid(billType, billNumberId);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoErpCourseDetailHH4(string vchtype, string vchcode, string dtype)
        {
            try
            {
                HHDataManager dataMg = new HHDataManager();
                // Convert.ToInt32 turns a null vchtype into 0 and throws FormatException for
                // non-numeric text; that exception is caught below and redirected.
                ViewBag.Info = dataMg.SelectBillInfo(vchcode, Convert.ToInt32(vchtype));
                List<HHBillIncomeGv1> dataGridUp = dataMg.SelectBillGridIncome(vchcode);
                List<ZalvoLio.Model.GraspAtype>  atypeList = dataMg.SelectListAtype();
                foreach (HHBillIncomeGv1 dgu in dataGridUp)
                {
                    // Rows whose AtypeId has no match in the account list keep AfullName and
                    // Ausercode as loaded.
                    ZalvoLio.Model.GraspAtype atype = atypeList.FirstOrDefault(p => p.ATypeId == dgu.AtypeId);
                    if (atype != null)
                    {
                        dgu.AfullName = atype.AFullName;
                        dgu.Ausercode = atype.AUserCode;
                    }
                }
                ViewBag.DataGridUp = dataGridUp;

                // A new HHDataManager is created for the lower grid, which is loaded by the same
                // vchcode.
                List<HHBillIncomeGv2> dataGridDown = new HHDataManager().SelectBillGridJie(vchcode);

                ViewBag.DataGridDown = dataGridDown;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoErpCourseDetailHH6(string vchtype, string vchcode, string dtype)
        {
            try
            {
                HHDataManager dataMg = new HHDataManager();
                ViewBag.Info = dataMg.SelectBillInfo(vchcode, Convert.ToInt32(vchtype));
                List<HHBillReturnedSell> dataGrid = dataMg.SelectBillGridReturnedSell(vchcode, HHBillType.ReturnedSell);
                List<ZalvoLio.Model.GraspPtype> ptypeList = dataMg.SelectListPtype();
                foreach (HHBillReturnedSell dg in dataGrid)
                {
                    // Product names come from the full product list fetched once above; a row with
                    // no match keeps its Pfullname.
                    ZalvoLio.Model.GraspPtype ptypeInfo = ptypeList.FirstOrDefault(p => p.PTypeId == dg.PtypeId);
                    if (ptypeInfo != null)
                    {
                        dg.Pfullname = ptypeInfo.PFullName;
                    }

                    // Normalises the status for display: "1" or an existing "赠品" becomes "赠品", and
                    // any other value, including null, becomes an empty string.
                    if (dg.Pstutas == "1" || dg.Pstutas == "赠品")
                    {
                        dg.Pstutas = "赠品";
                    }
                    else
                    {
                        dg.Pstutas = "";
                    }
                }
                ViewBag.DataGrid = dataGrid;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
