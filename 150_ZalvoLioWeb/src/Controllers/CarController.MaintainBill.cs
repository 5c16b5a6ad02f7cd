/*
 * Serves the car-use and car-maintenance bill screens. GET actions fill ViewBag or a
 * CarMaintainBill model and return a view. POST actions hand the work to CarUseManager or
 * CarMaintainManager and wrap the result in CrmJson. Every POST catches any exception and returns
 * it through CrmJson(ex). The GET actions MyMaintainIndex and MaintainBillOperation instead
 * redirect to the error page. Each maintenance list page only sets a ListDataRange in ViewBag.
 * CarMaintainListData takes a range and a filter and returns the bills for the current user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using ZalvoLio.Model;
using ZalvoLio.OA;
using ZalvoLio.BLL;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 车辆控制器类
    /// </summary>
    public partial class CarController : OABaseController
    {
        #region 用车申请单

        /// <summary>
        /// 用车申请单详情
        /// </summary>
        /// <returns>返回用车申请单详情页面</returns>
        [HttpGet]
        public ActionResult CoCarUseApplyBillDetail(int typeId)
        {
            return View();
        }

        /// <summary>
        /// 用车归还单
        /// </summary>
        /// <returns>返回用车归还单页面</returns>
        [HttpGet]
        public ActionResult ReturnCar(int typeId)
        {
            // The bill id reaches the view only through ViewBag; the POST overload receives it as
            // typeId.
            ViewBag.TypeID = typeId;
            return View();
        }

        /// <summary>
        /// 用车归还单
        /// </summary>
        /// <returns>返回用车归还单页面</returns>
        [HttpPost]
        [CrmHandleError()]
        public ActionResult ReturnCar(int typeId,decimal ActualDistance)
        {
            try
            {
                // The return time is the server clock at the moment of this request; only the
                // distance comes from the client.
                new CarUseManager().ReturnBack(typeId,DateTime.Now , ActualDistance);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                // Failures come back as a JSON error result rather than an error page, so the
                // caller has to inspect the response.
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 取消申请单
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="typeid">单据ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CarUseApplyBillCancel(CrmBizObjectType billtype, int typeid)
        {
            ViewBag.TypeID = typeid;
            ViewBag.BillType = billtype;
            return View();
        }

        /// <summary>
        /// 取消单据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="typeid">单据编号</param>
        /// <param name="remark">取消备注</param>
        /// <returns>返回是否成功</returns>
        [CrmHandleError()]
        [HttpPost]
        public ActionResult CarUseApplyBillCancel(CrmBizObjectType billtype, int typeid, string remark)
        {
            try
            {
                // Only CarUse and CarMaintain are dispatched; for any other billtype no manager is
                // called and the action still returns true.
                if (billtype == CrmBizObjectType.CarUse)
                {
                    new CarUseManager().Cancel(typeid, remark);
                }
                else if (billtype == CrmBizObjectType.CarMaintain)
                {
                    new CarMaintainManager().Cancel(typeid, remark);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 汽车维修
        /// <summary>
        /// 获取汽车维修维修单列表数据
        /// </summary>
        /// <param name="range">数据范围</param>
        /// <param name="filter">过滤条件</param>
        /// <returns>汽车维修维修单列表数据</returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CarMaintainListData(ListDataRange range, CarMaintainBillFilter_ForSign filter)
        {
            try
            {
                // The query is scoped three ways: by the requested range, by the filter, and by
                // the logged-in user's TypeID.
                return CrmJson(new CarMaintainManager().GetBillList(range, filter, CurrentUserInfo.TypeID));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 我提交的维修单页面
        /// </summary>
        /// <returns>我提交的维修单页面</returns>
        [HttpGet]
        public ActionResult MyMaintainIndex()
        {
            try
            {
                // OperationRightType is used as a bit flag set, so the line below masks out the
                // Add bit to test for it.
                OperationRightType opType = new RightManager().GetOperationRight(RightModuleOpType.CarMaintainOper, "");
                // Example: if opType holds Add together with other flags, the mask leaves exactly
                // Add and the result is true; without Add it is false.
                ViewBag.Add = ((opType & OperationRightType.Add) == OperationRightType.Add);
                ViewBag.Range = ListDataRange.MyCreate;
                return View();
            }
            catch (Exception ex)
            {
                // Any failure, including one from the rights lookup, sends the user to the error
                // page with the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 待我审核的维修单页面
        /// </summary>
        /// <returns>待我审核的维修单页面</returns>
        [HttpGet]
        public ActionResult CheckMaintainIndex()
        {
            // Each index page differs only in the ListDataRange it hands to its view.
            ViewBag.Range = ListDataRange.Check;
            return View();
        }

        /// <summary>
        /// 待我签字的维修单页面
        /// </summary>
        /// <returns>待我签字的维修单页面</returns>
        [HttpGet]
        public ActionResult SignMaintainIndex()
        {
            ViewBag.Range = ListDataRange.Sign;
            return View();
        }

        /// <summary>
        /// 所有的维修单页面
        /// </summary>
        /// <returns>所有的维修单页面</returns>
        [HttpGet]
        public ActionResult AllMaintainIndex()
        {
            ViewBag.Range = ListDataRange.All;
            return View();
        }

        /// <summary>
        /// 维修单操作页面
        /// </summary>
        /// <param name="typeId">维修单单编号</param>
        /// <returns>维修单操作页面</returns>
        [HttpGet]
        public ActionResult MaintainBillOperation(int? typeId, int? carMaintainType, int? carId)
        {
            try
            {
                RightManager rightMgr = new RightManager();
                CarMaintainBill model;
                // A positive typeId opens an existing bill for editing; null, zero or a negative
                // value starts a new bill.
                if (typeId.HasValue && typeId.Value > 0)
                {
                    // The return value of this check is not read; any exception it raises goes to
                    // the catch and the error page.
                    rightMgr.HasSingleRecordEditRight(CrmBizObjectType.CarMaintain, RightModuleOpType.CarMaintainOper, RightModuleViewType.CarMaintainView, typeId.Value.ToString());
                    CarMaintainManager manager = new CarMaintainManager();
                    model = manager.GetBillInfo(typeId.Value);
                    // CarName is set to empty first, so the view still has a value when the car
                    // lookup returns null.
                    ViewBag.CarName = string.Empty;
                    Car car = new CarManager().GetDetail(model.CarID);
                    if (car != null)
                    {
                        ViewBag.CarName = car.PlateNumber;
                        // The driver fields are refreshed from the car's current record and
                        // replace whatever the stored bill held.
                        model.DriverTypeID = car.DriverTypeId;
                        model.DriverName = car.DriverName;
                        model.DriverPhone = car.Phone;
                    }
                }
                else
                {
                    // The return value of this check is not read either; only an exception from it
                    // stops the new bill.
                    rightMgr.HasOperationRight(RightModuleOpType.CarMaintainOper, OperationRightType.Add);
                    model = new CarMaintainBill();
                    model.ID = null;
                    // Any non-null carMaintainType, whatever its value, yields YearDetection; only
                    // null yields Maintain. For example, carMaintainType=0 still gives
                    // YearDetection.
                    model.MaintainType = carMaintainType == null ? CarMaintainType.Maintain : CarMaintainType.YearDetection;
                    ViewBag.CarName = string.Empty;
                    // Without carId the new bill keeps its default CarID and CarName stays empty.
                    if (carId != null)
                    {
                        model.CarID = carId.Value;
                        Car car = new CarManager().GetDetail(model.CarID);
                        if (car != null)
                        {
                            ViewBag.CarName = car.PlateNumber;
                            model.DriverTypeID = car.DriverTypeId;
                            model.DriverName = car.DriverName;
                            model.DriverPhone = car.Phone;
                        }
                    }
                    // The default window starts 30 minutes after now and lasts one day. Example: a
                    // request at 09:00 gives a start of 09:30 and an end of 09:30 the next day.
                    model.MaintainStartDate = DateTime.Now.AddMinutes(30);
                    model.MaintainEndDate = model.MaintainStartDate.Value.AddDays(1);
                    // The new bill names the logged-in user as the handling person, and their
                    // mobile number is looked up by TypeID.
                    model.HandPersonTypeID = CurrentUserInfo.TypeID;
                    model.HandPersonName = CurrentUserInfo.Name;
                    model.HandPersonDeptTypeID = CurrentUserInfo.DepartmentTypeId;
                    model.HandPersonDeptName = CurrentUserInfo.DepartmentName;
                    model.HandPersonPhone = new EmployeeManager().GetEmployeeMobilePhone(model.HandPersonTypeID);

                }
                // typeId is passed on as received, so it is null or non-positive for a new bill.
                BuildCoObjects(CrmBizObjectType.CarMaintain, typeId);
                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存维修单
        /// </summary>
        /// <param name="model">维修单</param>
        /// <param name="checkor">审核人</param>
        /// <param name="signPerson">签字人</param>
        /// <returns>是否成功</returns>
        [CrmHandleError()]
        [HttpPost]
        public ActionResult MaintainBillOperation(CarMaintainBill model, string checkor, string signPerson)
        {
            try
            {
                // Both lists stay empty when their input is blank. Otherwise the input is split on
                // commas without trimming, so "3,5" gives ["3","5"] and "3, 5" gives ["3"," 5"].
                List<string> checkors = new List<string>();
                List<string> checkPersons = new List<string>();
                if (!string.IsNullOrWhiteSpace(checkor))
                {
                    checkors = checkor.Split(',').ToList();
                }
                if (!string.IsNullOrWhiteSpace(signPerson))
                {
                    checkPersons = signPerson.Split(',').ToList();
                }
                // The creator is always taken from the session, for both add and edit, overwriting
                // any posted value.
                model.CreatorTypeID = CurrentUserInfo.TypeID;
                CarMaintainManager manager = new CarMaintainManager();
                // The same positive-ID rule as the GET action picks Edit over Add.
                if (model.ID.HasValue && model.ID.Value > 0)
                {
                    // The current user's name and TypeID are passed separately from the model,
                    // alongside the checker and signer lists.
                    manager.Edit(model, checkors, checkPersons, CurrentUserInfo.Name, CurrentUserInfo.TypeID);
                }
                else
                {
                    manager.Add(model, checkors, checkPersons, CurrentUserInfo.Name, CurrentUserInfo.TypeID);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除维修单
        /// </summary>
        /// <param name="ids">维修单编号</param>
        /// <returns>是否成功</returns>
        [CrmHandleError()]
        [HttpPost]
        public ActionResult RemoveMaintainBill(string  ids)
        {
            try
            {
                // A blank ids value throws here; the catch below turns it into a JSON error
                // instead of calling Remove.
                if (string.IsNullOrWhiteSpace(ids))
                {
                    throw new ArgumentNullException("ids");
                }
                CarMaintainManager manager = new CarMaintainManager();
                string[] typeids = ids.Split(',');
                // Select runs lazily, so each id is converted as Remove enumerates the sequence.
                // Example: "4,7" yields 4 and 7. A non-numeric entry throws a FormatException,
                // which ends up in the catch.
                manager.Remove(typeids.Select(id=>Convert.ToInt32(id)));
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion
    }
}
