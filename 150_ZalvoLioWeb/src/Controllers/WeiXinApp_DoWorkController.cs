/*
 * Serves the WeChat app's to-do pages: two GET actions render their views only when UserExists
 * succeeds, and a POST action returns one page of the current user's to-do items through a shared
 * list view. Any exception in these actions goes to RedirectToErrorPage with its message.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Business.UserHome;

namespace ZalvoLio.Web.Controllers
{
    public class WeiXinApp_DoWorkController : CRMWeiXinAppBaseController
    {
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
        }
         
        public ActionResult Index()
        {
            return Content(string.Empty);
        }

        [HttpGet]
        public ActionResult PendingIndex()
        {
            try
            {
                if (!UserExists())
                {
                    // MVC treats a null result as empty, so when UserExists fails the response has
                    // no view and no body.
                    return null;
                } 
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult SignIndex()
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                } 
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        public ActionResult CheckOrSignDataList(int toDoType,int pageIndex, int pageSize)
        {
            try
            {
                // The paging values go to the view as well as to the query, so the shared list
                // view receives them too.
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;

                ViewBag.ShowCheckTitle = true;  // 控制view是否显示title

                PersonalManager manager = new PersonalManager(CurrentUserInfo);
                var tasks = manager.GetTODOList(CurrentUserInfo.TypeID, toDoType, pageIndex, pageSize,true,true, null);

                return View("~/Views/WeiXinApp_Common/WeiXinDoDataList.cshtml", tasks);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
