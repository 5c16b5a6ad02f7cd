/*
 * Serves the car-use application bill pages. Four GET index actions each put a list range on
 * ViewBag for their view. A POST action returns the bill list for a posted range and the current
 * user. A GET/POST pair loads and saves a single bill, and a POST action deletes bills.
 * RightManager permission calls run before each load, save or delete. Failures in POST actions
 * come back as JSON through CrmJson, while failures in GET actions redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.ProductModules;
using ZalvoLio.OA;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    public partial class CarController : OABaseController
    {


        [CrmHandleError, HttpPost]
        public ActionResult CarUseApplyListData(ListDataRange range, CarUseApplyBillFilter_ForSign filter)
        {
            try
            {
                // The list is limited by the posted range and filter and by the current user's id,
                // so the same filter can return different rows for different users.
                return CrmJson(new CarUseManager().GetBillList(range, filter,CurrentUserInfo.TypeID));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }

        [HttpGet]
        public ActionResult MyUseApplyIndex()
        {
            try
            {
                OperationRightType right = new RightManager().GetOperationRight(RightModuleOpType.CarApplyOper, "");

                // Add is one bit of the flag value, so masking it shows the create option only
                // when that bit is set, whatever other rights are present.
                ViewBag.Add = ((right & OperationRightType.Add) == OperationRightType.Add);
                // Each index action differs only in the range it hands its view; this one is for
                // bills the user created.
                ViewBag.Range = ListDataRange.MyCreate;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CheckUseApplyIndex()
        {
            ViewBag.Range = ListDataRange.Check;
            return View();
        }

        [HttpGet]
        public ActionResult SignUseApplyIndex()
        {
            ViewBag.Range = ListDataRange.Sign;
            return View();
        }

        [HttpGet]
        public ActionResult AllUseApplyIndex()
        {
            ViewBag.Range = ListDataRange.All;
            return View();

        }

        [HttpGet]
        public ActionResult UseApplyBillOperation(int? typeId, DateTime? dateTime, int? carId)
        {
            try
            {
                RightManager rm = new RightManager();
                CarUseApplyBill model;

                // A positive typeId opens an existing bill for editing, while a missing, zero or
                // negative one starts a new bill that needs the Add right instead.
                if (typeId.HasValue && typeId.Value > 0)
                {
                    rm.HasSingleRecordEditRight(CrmBizObjectType.CarUseApplyBill, RightModuleOpType.CarApplyOper, RightModuleViewType.CarApplyView, typeId.Value.ToString());
                    model = new CarUseManager().GetBillInfo(typeId.Value);
                    ViewBag.CarName = string.Empty;

                    // When the car is found, its plate and current driver details overwrite the
                    // driver fields loaded with the bill.
                    Car car = new CarManager().GetDetail(model.CarID);
                    if (car != null)
                    {
                        ViewBag.CarName = car.PlateNumber;
                        model.DriverTypeID = car.DriverTypeId;
                        model.DriverName = car.DriverName;
                        model.DriverPhone = car.Phone;
                    }
                }
                else
                {
                    rm.HasOperationRight(RightModuleOpType.CarApplyOper, OperationRightType.Add);

                    model = new CarUseApplyBill();
                    model.ID = null;
                    if (dateTime.HasValue)
                    {
                        // The start time is rounded up to the next half hour with seconds kept:
                        // 9:00 stays 9:00, 9:10 becomes 9:30 (30 - 10 = 20 minutes added), 9:30
                        // stays 9:30, and 9:45 becomes 10:00 (60 - 45 = 15 minutes added).
                        if (dateTime.Value.Minute == 0)
                        {
                            model.StartUseDate = dateTime.Value;
                        }
                        else if (dateTime.Value.Minute <= 30)
                        {
                            model.StartUseDate = dateTime.Value.AddMinutes(30 - dateTime.Value.Minute);
                        }
                        else if (dateTime.Value.Minute > 30)
                        {
                            model.StartUseDate = dateTime.Value.AddMinutes(60 - dateTime.Value.Minute);
                        }
                    }
                    else
                    {
                        //取当前时间开始后的半小时。
                        model.StartUseDate = DateTime.Now.AddMinutes(30);
                    }
                   
                    // The plate name stays empty unless a carId is given and that car is found.
                    ViewBag.CarName = string.Empty;

                    if (carId.HasValue)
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

                    // Every branch above sets StartUseDate, so Value is present here; the return
                    // date defaults to one day later, for example 9:30 today gives 9:30 tomorrow.
                    model.PredictReturnDate = model.StartUseDate.Value.AddDays(1);

                    // A new bill's applicant defaults to the current user, with the phone taken
                    // from the employee record.
                    model.ApplicantTypeID = CurrentUserInfo.TypeID;
                    model.ApplicantName = CurrentUserInfo.Name;
                    model.ApplicantDeptTypeID = CurrentUserInfo.DepartmentTypeId;
                    model.ApplicantDeptName = CurrentUserInfo.DepartmentName;
                    model.ApplicantPhone = new EmployeeManager().GetEmployeeMobilePhone(CurrentUserInfo.TypeID);
                }

                ViewBag.EnabledKH = ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CLHYSBGYP_Moudle, CurrentUserInfo.TypeID);

                // For a new bill typeId may be null and is passed on as it is.
                BuildCoObjects(CrmBizObjectType.CarUseApplyBill, typeId);

                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        [CrmHandleError, HttpPost]
        public ActionResult UseApplyBillOperation(CarUseApplyBill model, string checkor, string signPerson,string interunitstr)
        {
            try
            {
                // The creator is always taken from the session, on edit as well as add, and
                // replaces any posted value.
                model.CreatorTypeID = CurrentUserInfo.TypeID;

                CarUseManager cum = new CarUseManager();

                List<string> checkorIds = new List<string>();
                List<string> signIds = new List<string>();
                List<string> interunitIds = new List<string>();
                // Blank strings give empty lists, and Split keeps empty entries, so "3,,5" yields
                // three items, one of them empty.
                if (!string.IsNullOrWhiteSpace(checkor))
                {
                    checkorIds = checkor.Split(new char[] { ',' }).ToList();
                }
                if (!string.IsNullOrWhiteSpace(signPerson))
                {
                    signIds = signPerson.Split(new char[] { ',' }).ToList();
                }
                if (!string.IsNullOrWhiteSpace(interunitstr))
                {
                    interunitIds = interunitstr.Split(new char[] { ',' }).ToList();
                }
                // Only an ID above zero is edited; a null, zero or negative ID falls through to
                // the Add path and its right check.
                if (model.ID.HasValue)
                {
                    if (model.ID.Value > 0)
                    {
                        new RightManager().HasSingleRecordEditRight(CrmBizObjectType.CarUseApplyBill, RightModuleOpType.CarApplyOper, RightModuleViewType.CarApplyView, model.ID.Value.ToString());
                        cum.Edit(model, checkorIds, signIds, interunitIds, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                        return CrmJson(true);
                    }
                }
                new RightManager().HasOperationRight(RightModuleOpType.CarApplyOper, OperationRightType.Add);
                cum.Add(model, checkorIds, signIds, interunitIds, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [CrmHandleError, HttpPost]
        public ActionResult RemoveUseApplyBill(string ids)
        {
            try
            {
                // A blank ids string deletes nothing and still reports success.
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    CarUseManager cum = new CarUseManager();
                    string[] arrary = ids.Split(new char[] { ',' });
                    RightManager rm = new RightManager();
                    // A non-administrator needs delete right on every id; Any stops at the first
                    // failing id, and the whole request is rejected before Remove is called.
                    if (!CurrentUserInfo.IsAdmin && arrary.Any(id => !rm.CheckSingleRecordDelRight(CrmBizObjectType.CarUseApplyBill, RightModuleOpType.CarApplyOper, RightModuleViewType.CarApplyView, id)))
                        throw new ZalvoLio.Common.Exception.CrmRightException("对不起，您没有权限。");
                    // A non-numeric id makes Convert.ToInt32 throw, and the catch returns that as
                    // a JSON error.
                    cum.Remove(arrary.Select(id => Convert.ToInt32(id)));
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


    }
}
