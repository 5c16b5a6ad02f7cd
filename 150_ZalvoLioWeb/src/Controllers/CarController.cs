/*
 * Serves car-management pages and JSON endpoints, and records the checkers, signers and interunits
 * for car-use and car-maintenance bills. Most actions that show or change car data first check the
 * CarManage operation right and then create a new CarManager per call. The GET ChangeState and
 * DataList actions skip that check. GET actions turn any exception into a redirect to the error
 * page with its message, while POST actions return the exception through CrmJson. BuildCoObjects
 * prepares ViewBag JSON and flags for a bill's check-and-sign flow, and SaveCoobject saves those
 * participants and then sends their messages.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.BLL;
    using ZalvoLio.CheckAndSign;
    using ZalvoLio.DAL;
    using ZalvoLio.Model;
    using ZalvoLio.OA;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web.Mvc;

    public partial class CarController : OABaseController
    {
        private void BuildCoObjects(CrmBizObjectType billtype, int? billid)
        {
            // These defaults give the view valid empty JSON arrays and false flags when billid is
            // null or not positive, or when a list turns out empty or null.
            base.ViewBag.Checkors = "[]";
            base.ViewBag.SignPersons = "[]";
            base.ViewBag.CoInterunits = "[]";
            base.ViewBag.FlowIsStart = false;
            base.ViewBag.IsCheckor = false;
            base.ViewBag.IsSignPerson = false;
            if (billid.HasValue && (billid > 0))
            {
                DataTable coInterunitTable = new BasicObjectManagerDAL().SelectCoObjectListByObject(billtype, billid.ToString(), CrmBizObjectType.Interunit, 0);
                // Each interunit row becomes an object with AttributeName from the TypeID column
                // and Name from the Name column. A null or empty table yields "[]".
                base.ViewBag.CoInterunits = ((coInterunitTable != null) && (coInterunitTable.Rows.Count > 0)) ? (from row in coInterunitTable.Rows.Cast<DataRow>() select new { AttributeName = row["TypeID"], Name = row["Name"] }).ToList<dynamic>().ToJsonString() : "[]";
                // The manager is keyed by bill type and by the bill id as a string.
                CheckAndSignManager manager = new CheckAndSignManager(billtype, billid.Value.ToString());
                base.ViewBag.FlowIsStart = manager.FlowIsStart();
                CoCheckAndSignList cocsList = manager.GetEmployeeList();
                if (cocsList != null)
                {
                    if ((cocsList.CoCheckList != null) && (cocsList.CoCheckList.Count > 0))
                    {
                        // Each checker becomes EmplyeeTypeId, a display name built by ViewHelper
                        // from the name and check state, and annex info.
                        base.ViewBag.Checkors = (from item in cocsList.CoCheckList select new { EmplyeeTypeId = item.EmplyeeTypeID, EmplyeeName = ViewHelper.GetCoEmployeeNameString(item.EmplyeeName, item.CheckState), annexInfo = ViewHelper.GetCheckAnndxInfo(item) }).ToList<dynamic>().ToJsonString();
                        // True when some checker entry has the current user's TypeID and a
                        // CheckState that is null or CheckBefore. For example, a matching TypeID
                        // with a null state gives true, while other states give false unless
                        // another entry matches.
                        base.ViewBag.IsCheckor = cocsList.CoCheckList.Find(item => (item.EmplyeeTypeID == CurrentUserInfo.TypeID) && ((item.CheckState == null) || (item.CheckState == CheckStateType.CheckBefore))) != null;
                    }
                    if ((cocsList.CoSignList != null) && (cocsList.CoSignList.Count > 0))
                    {
                        base.ViewBag.SignPersons = (from item in cocsList.CoSignList select new { EmplyeeTypeId = item.EmplyeeTypeID, EmplyeeName = ViewHelper.GetCoEmployeeNameString(item.EmplyeeName, item.SignState), annexInfo = ViewHelper.GetSignAnnexInfo(item) }).ToList<dynamic>().ToJsonString();
                        // The signing counterpart of IsCheckor: it matches the current user's
                        // TypeID with a SignState that is null or NotSigned.
                        base.ViewBag.IsSignPerson = cocsList.CoSignList.Find(item => (item.EmplyeeTypeID == CurrentUserInfo.TypeID) && ((item.SignState == null) || (item.SignState == SignActionType.NotSigned))) != null;
                    }
                }
            }
        }

        /// <summary>
        /// The rights check runs before EditCarState, so without the right the car state is never
        /// changed. The thrown rights exception is caught below and returned as JSON like any other
        /// failure.
        /// </summary>
        [CrmHandleError, HttpPost]
        public ActionResult ChangeState(int id, int state)
        {
            try
            {
                if (!new RightManager().HasOperationRight(RightModuleSpecialType.CarManage))
                {
                    throw new CrmRightException("对不起，您没有权限。", null, -1);
                }
                new CarManager().EditCarState(id, state);
                return base.CrmJson("OK");
            }
            catch (Exception exception)
            {
                return base.CrmJson(exception);
            }
        }

        /// <summary>
        /// Has no rights check. It passes the id through ViewBag and the car detail as the model.
        /// </summary>
        [HttpGet]
        public ActionResult ChangeState(int id)
        {
            try
            {
                base.ViewBag.Id = id;
                Car model = new CarManager().GetDetail(id);
                return base.View(model);
            }
            catch (Exception exception)
            {
                return this.RedirectToErrorPage(exception.Message);
            }
        }

        /// <summary>
        /// Hands the filter straight to CarManager.GetList with no rights check, and serializes the
        /// result with CrmJson.
        /// </summary>
        [CrmHandleError, HttpPost]
        public ActionResult DataList(CarFilter filter)
        {
            try
            {
                return base.CrmJson(new CarManager().GetList(filter));
            }
            catch (Exception exception)
            {
                return base.CrmJson(exception);
            }
        }

        [HttpGet]
        public ActionResult ManageIndex()
        {
            try
            {
                // The page itself needs no data, so the rights check is its only gate.
                if (!new RightManager().HasOperationRight(RightModuleSpecialType.CarManage))
                {
                    throw new CrmRightException("对不起，您没有权限。", null, -1);
                }
                return base.View();
            }
            catch (Exception exception)
            {
                return this.RedirectToErrorPage(exception.Message);
            }
        }

        [HttpGet]
        public ActionResult Operation(int? id)
        {
            try
            {
                if (!new RightManager().HasOperationRight(RightModuleSpecialType.CarManage))
                {
                    throw new CrmRightException("对不起，您没有权限。", null, -1);
                }
                // The current user's TypeID and name go to the view as creator info.
                base.ViewBag.CreatorTypeId = CurrentUserInfo.TypeID;
                base.ViewBag.CreatorName = CurrentUserInfo.Name;
                Car model = new Car();
                // Without an id the view gets a blank Car for creation. With an id it gets the
                // car's detail and its annex list, filtered by the Car object type and the id as a
                // string.
                if (id.HasValue)
                {
                    base.ViewBag.carList = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.Car, CobjectTypeID = id.Value.ToString() });
                    model = new CarManager().GetDetail(id.Value);
                }
                return base.View(model);
            }
            catch (Exception exception)
            {
                return this.RedirectToErrorPage(exception.Message);
            }
        }

        [CrmHandleError, HttpPost]
        public ActionResult Operation(Car car, string addAnnexLst, string deletedAnnexLst)
        {
            try
            {
                if (!new RightManager().HasOperationRight(RightModuleSpecialType.CarManage))
                {
                    throw new CrmRightException("对不起，您没有权限。", null, -1);
                }
                if (car != null)
                {
                    // A present Id chooses Edit, otherwise Add. Both return the car id, so annexes
                    // for a new car attach to the id just created.
                    int carId = car.Id.HasValue ? new CarManager().Edit(car, CurrentUserInfo.TypeID, CurrentUserInfo.Name) : new CarManager().Add(car, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    // Annex upload must come after the save because it needs carId. Deletion only
                    // takes the annex list and the Car type.
                    if (!string.IsNullOrEmpty(addAnnexLst))
                    {
                        this.UploadAnnex(addAnnexLst, carId.ToString(), CrmBizObjectType.Car);
                    }
                    if (!string.IsNullOrEmpty(deletedAnnexLst))
                    {
                        this.DeleteAnnex(deletedAnnexLst, CrmBizObjectType.Car);
                    }
                }
                // When car is null nothing is saved, yet "OK" is still returned.
                return base.CrmJson("OK");
            }
            catch (Exception exception)
            {
                return base.CrmJson(exception);
            }
        }

        [CrmHandleError, HttpPost]
        public ActionResult Remove(int id)
        {
            try
            {
                if (!new RightManager().HasOperationRight(RightModuleSpecialType.CarManage))
                {
                    throw new CrmRightException("对不起，您没有权限。", null, -1);
                }
                // Removal happens only after the same CarManage rights check.
                new CarManager().Remove(id);
                return base.CrmJson("OK");
            }
            catch (Exception exception)
            {
                return base.CrmJson(exception);
            }
        }

        [CrmHandleError, HttpPost]
        public ActionResult SaveCoobject(CrmBizObjectType billtype, int billid, string checkor, string signPerson, string interunitstr)
        {
            try
            {
                // Each list stays empty when its string is null or whitespace. Split keeps empty
                // entries, so "1,,2" gives "1", "" and "2".
                List<string> checkorTypeIdLst = new List<string>();
                List<string> signPersonTypeIdLst = new List<string>();
                List<string> interunitTypeIdLst = new List<string>();
                if (!string.IsNullOrWhiteSpace(checkor))
                {
                    checkorTypeIdLst = checkor.Split(new char[] { ',' }).ToList<string>();
                }
                if (!string.IsNullOrWhiteSpace(signPerson))
                {
                    signPersonTypeIdLst = signPerson.Split(new char[] { ',' }).ToList<string>();
                }
                if (!string.IsNullOrWhiteSpace(interunitstr))
                {
                    interunitTypeIdLst = interunitstr.Split(new char[] { ',' }).ToList<string>();
                }
                // For car-use bills, the checkers, signers and interunits are saved before the
                // messages go out.
                if (billtype == CrmBizObjectType.CarUseApplyBill)
                {
                    CarUseManager manager = new CarUseManager();
                    manager.SaveCoObject(billid, checkorTypeIdLst, signPersonTypeIdLst, interunitTypeIdLst);
                    manager.SendCheckAndSignMsg(billid, checkorTypeIdLst, signPersonTypeIdLst, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    return base.CrmJson(true);
                }
                // Maintenance bills save only checkers and signers, and the interunit list is
                // ignored. Any other bill type saves nothing but still returns true.
                if (billtype == CrmBizObjectType.CarMaintainBill)
                {
                    CarMaintainManager maintainManager = new CarMaintainManager();
                    maintainManager.SaveCoObject(billid, checkorTypeIdLst, signPersonTypeIdLst);
                    maintainManager.SendCheckAndSignMsg(billid, checkorTypeIdLst, signPersonTypeIdLst, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                }
                return base.CrmJson(true);
            }
            catch (Exception exception)
            {
                return base.CrmJson(exception);
            }
        }
    }
}
