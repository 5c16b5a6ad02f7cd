namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.BLL;
    using ZalvoLio.Model;
    using ZalvoLio.Web.Models;
    using System.Collections.Generic;
    using System.Web.Mvc;

    public partial class MobileController : MobileBaseController
    {
        /// <summary>
        /// Fills ViewBag for the contract review/sign-off screen: the current user's own check and
        /// sign ids, the two employee lists, and whether any opinion has been recorded.
        /// </summary>
        private void GetContractRelationCheckSign(string typeId)
        {
            int num;
            int num2;
            new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetCoCheckAndSignInfoForEmployee(typeId, base.CurrentUserInfo.TypeID, out num, out num2);
            base.ViewBag.checkId = num;
            base.ViewBag.signId = num2;
            List<FlowCoEmployeeInfo> list = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(typeId, null);
            List<CheckSignModel> list2 = new List<CheckSignModel>();
            List<CheckSignModel> list3 = new List<CheckSignModel>();
            bool flag = false;
            foreach (FlowCoEmployeeInfo info in list)
            {
                // An employee of a type other than CO or APPROVE lands in neither list but can
                // still set the started flag.
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.CO)
                {
                    list2.Add(new CheckSignModel { TypeID = info.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion), AnnexInfo = ViewHelper.GetCheckAnndxInfo(info) });
                }
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.APPROVE)
                {
                    list3.Add(new CheckSignModel { TypeID = info.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion), AnnexInfo = ViewHelper.GetSignAnnexInfo(info) });
                }
                // Any employee with an Opinion other than the literal text "Null" marks the flow
                // as started, whether they are a reviewer, an approver or another type.
                if (info.Opinion != "Null")
                {
                    flag = true;
                }
            }
            base.ViewBag.flowIsStart = flag;
            base.ViewBag.checkList = list2;
            base.ViewBag.signList = list3;
        }

        public ActionResult PersonalTask(string taskTypeID)
        {
            MyTaskBaseInfo myTask = new MyTaskManager().GetMyTask(taskTypeID);
            // Flag is nullable; reading Value throws when the task has no flag.
            TaskType type = myTask.Flag.Value;
            if (type == TaskType.DailyTarget)
            {
                return base.Redirect(ResourceRef.Url("~/m/Task/ViewDailyTarget/?taskTypeID=" + taskTypeID));
            }
            if (type == TaskType.WeekTarget)
            {
                return base.Redirect(ResourceRef.Url("~/m/Task/ViewWeekTarget/?taskTypeID=" + taskTypeID));
            }
            // Every other target type goes to the error page, since only daily and weekly targets
            // have mobile pages.
            return base.RedirectToErrorPage("手机暂不支持其他类型目标");
        }
    }
}
