/*
 * Fills ViewBag for mobile views and routes personal tasks. The private helper looks up the
 * current user's check and sign ids on a contract, sorts that contract's co-employees into a check
 * list and a sign list, and flags whether any of them has given an opinion. PersonalTask sends a
 * task to its daily or weekly target page.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.BLL;
    using ZalvoLio.Model;
    using ZalvoLio.Web.Models;
    using System.Collections.Generic;
    using System.Web.Mvc;

    public partial class MobileController : MobileBaseController
    {
        private void GetContractRelationCheckSign(string typeId)
        {
            int checkId;
            int signId;
            // The out values hold the current user's check and sign ids for this contract.
            new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            List<FlowCoEmployeeInfo> coEmployees = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(typeId, null);
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            bool flowIsStart = false;
            // An entry that is neither CO nor APPROVE joins neither list but can still set
            // flowIsStart.
            foreach (FlowCoEmployeeInfo info in coEmployees)
            {
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.CO)
                {
                    checkList.Add(new CheckSignModel { TypeID = info.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion), AnnexInfo = ViewHelper.GetCheckAnndxInfo(info) });
                }
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.APPROVE)
                {
                    signList.Add(new CheckSignModel { TypeID = info.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion), AnnexInfo = ViewHelper.GetSignAnnexInfo(info) });
                }
                // This compares against the literal text "Null", not a null reference, so any
                // other opinion marks the flow as started.
                if (info.Opinion != "Null")
                {
                    flowIsStart = true;
                }
            }
            ViewBag.flowIsStart = flowIsStart;
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }

        public ActionResult PersonalTask(string taskTypeID)
        {
            MyTaskBaseInfo myTask = new MyTaskManager().GetMyTask(taskTypeID);
            TaskType type = myTask.Flag.Value;
            // Each redirect passes taskTypeID on in the query string.
            if (type == TaskType.DailyTarget)
            {
                return Redirect(ResourceRef.Url("~/m/Task/ViewDailyTarget/?taskTypeID=" + taskTypeID));
            }
            if (type == TaskType.WeekTarget)
            {
                return Redirect(ResourceRef.Url("~/m/Task/ViewWeekTarget/?taskTypeID=" + taskTypeID));
            }
            // Any other task type ends on the error page.
            return RedirectToErrorPage("手机暂不支持其他类型目标");
        }
    }
}
