/*
 * MVC controller for the favorites area of the application. The page actions only put the current
 * user's TypeID into ViewBag and return their views. The JSON actions each create a new
 * FavoriteManager, call it, and return the result through CrmJson. Any exception is caught and
 * passed to CrmJson as well, so callers get a JSON response instead of an error page.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 收藏管理部分的视图控制器（收藏的客户、联系人、、服务商基本信息、员工列表、收藏的商品、收藏的知识、收藏的资源）
    /// </summary>
    [HandleError]
    public class FavoriteController : CrmBaseController
    {
        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index()
        {
            // Views read this value from ViewBag.CurrentUserTypeID. The four actions that follow
            // set it the same way.
            ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;
            return View();
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FavoriteCustomer()
        {
            ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;
            return View();
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FavoriteLinkman()
        {
            ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;
            return View();
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FavoriteEmployee()
        {
            ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;
            return View();
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FavoriteCommodity()
        {
            ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;
            return View();
        }

        /// <summary>
        /// 获得收藏列表
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="keyWords">搜索关键字</param>
        /// <param name="favoriteType">收藏类型</param>
        /// <returns>json格式最终处理结果</returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetFavoriteList(string pageIndex, string keyWords, FavoriteType favoriteType)
        {
            try
            {
                FavoriteManager manager = new FavoriteManager();
                // The list is scoped to the current user's TypeID. A missing or non-numeric
                // pageIndex makes int.Parse throw. The catch below returns that exception as JSON.
                return CrmJson(manager.GetFavoriteList(favoriteType, CurrentUserInfo.TypeID, int.Parse(pageIndex), keyWords));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 移除收藏
        /// </summary>
        /// <param name="typeID">被收藏对象的ID</param>
        /// <returns>json格式最终处理结果</returns>
        public ActionResult RemoveFavorite(string typeID)
        {
            try
            {
                FavoriteManager manager = new FavoriteManager();
                manager.RemoveFavorite(typeID);
                // Returns true once RemoveFavorite has returned without throwing.
                return CrmJson(true);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 添加收藏
        /// </summary>
        /// <param name="favoriteType">收藏的类型</param>
        /// <param name="objectTypeID">被收藏对象的ID</param>
        /// <returns></returns>
        public ActionResult AddFavorite(FavoriteType favoriteType, string objectTypeID)
        {
            try
            {
                FavoriteManager manager = new FavoriteManager();
                var model = manager.AddFavorite(favoriteType, objectTypeID);
                // The model returned by FavoriteManager.AddFavorite is sent back to the client as
                // JSON.
                return CrmJson(model);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
    }
}
