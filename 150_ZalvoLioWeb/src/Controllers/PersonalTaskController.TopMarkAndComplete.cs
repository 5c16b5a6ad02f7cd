/*
 * Two POST actions let a client pin or unpin a task and set its completion state, each through a
 * new MyTaskManager, answering CrmJson(true) on success or CrmJson with the caught exception. A
 * GET action shows the whole personal task list through PersonalTaskList(null), and on an
 * exception it sends the user to an error page with the exception's message.
 */
namespace ZalvoLio.Web.Controllers
{
    using System;
    using System.Web.Mvc;
    using ZalvoLio.BLL;
    using ZalvoLio.Frame.Configuration;
    using ZalvoLio.Model;

    public partial class PersonalTaskController : MyTaskBaseController
    {
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult ChangeTopMrak(string typeid, bool istop)
        {
            try
            {
                var myTaskManager = new MyTaskManager();
                myTaskManager.ChangeTopMark(typeid, istop);
                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                // The exception is turned into a JSON reply here rather than thrown on.
                return this.CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult SetMyTaskComplete(string typeid, TaskCompleteStateType state)
        {
            try
            {                
                var myTaskManager = new MyTaskManager();
                // The third argument is passed as an empty string, so no extra text goes with the
                // state change.
                myTaskManager.SetComplete(typeid, state, "");
                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult All()
        {
            try
            {
                return this.PersonalTaskList(null);
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }
    }
}
