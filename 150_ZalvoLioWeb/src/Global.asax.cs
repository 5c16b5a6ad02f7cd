/*
 * Configures MVC routing at application start and handles two application-wide events.
 * Application_Start clears the route table and registers areas and plug-ins. It then adds a global
 * HandleErrorAttribute, ignore rules, the mobile routes, the named
 * login/logout/main/WeChat/task-management routes and finally the generic controller/action/id
 * route. Routing tries routes in the order they were added, so specific patterns are placed ahead
 * of broader ones. Session_End drops the cached personal configuration for the session's user.
 * Application_Error logs the innermost exception, then answers AJAX requests with a JSON error
 * envelope and all other requests with a transfer to the error page.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Web;
using ZalvoLio.BLL;
using Newtonsoft.Json;

namespace ZalvoLio.Web {
    // 注意: 有关启用 IIS6 或 IIS7 经典模式的说明，
    // 请访问 http://go.microsoft.com/?LinkId=9394801

    public class MvcApplication : System.Web.HttpApplication {

        protected void Application_Start() {
            // 关闭mvc每个请求都会额外发送一个公用的头 X-AspNetMvc-Version: 
            MvcHandler.DisableMvcResponseHeader = true;

            // Clearing first means the table holds only the routes added below, in the order
            // written here.
            RouteTable.Routes.Clear();
            // With RouteExistingFiles set to true, requests for files that exist on disk also go
            // through routing, which is why the IgnoreRoute rules below are needed to pass static
            // files and web-forms pages straight through.
            RouteTable.Routes.RouteExistingFiles = true;//2011-6-27 mvc路由优化处理，请参阅不是http://首页\Views\home\index.aspx/htmls/login.aspx，而是http://首页\htmls\login.aspx了
            // Areas are registered before the routes below, so area routes are tried ahead of all
            // of them.
            AreaRegistration.RegisterAllAreas();
            // The plug-ins that PreApplicationInit loaded register their precompiled views.
            ZalvoLio.Frame.Plugin.PluginBootstrapper.Initialize();

            // Registered globally, so every controller action gets MVC's HandleErrorAttribute
            // behaviour without declaring it.
            GlobalFilters.Filters.Add(new HandleErrorAttribute());

            RouteCollection routes = RouteTable.Routes;

            #region 忽略路由
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");          
            // The constraint must match the whole captured path, so any URL ending in one of these
            // extensions, optionally followed by more segments, skips routing; for example
            // "Htmls/login.aspx" and "a.js/x" are both ignored.
            routes.IgnoreRoute("{*allextfile}", new { allextfile = @".*\.(aspx|asp|dll|php|jsp|jsf|jpg|png|gif|bmp|rar|zip|js|css|pdf|htm|html|swf|txt|xml|ico|icon)(/.*)?" });
            
            
            // Whole folders are passed to the file system or web-forms handlers, whatever file
            // type they contain.
            routes.IgnoreRoute("Resources/{*pathInfo}");
            routes.IgnoreRoute("Download/{*pathInfo}");
            routes.IgnoreRoute("Tests/{*pathInfo}");
            routes.IgnoreRoute("Htmls/{*pathInfo}");
            routes.IgnoreRoute("ASPX/{*pathInfo}");
            routes.IgnoreRoute("Handlers/{*pathInfo}");
            routes.IgnoreRoute("UploadFolder/{*pathInfo}");
            routes.IgnoreRoute("UploadFiles/{*pathInfo}");
            routes.IgnoreRoute("TempFile/{*pathInfo}");
			
			#endregion

            #region Mobile路由
            /* 发布说明：
            发布时，如果iis中/mobile目录，未设置指定 ASP.NET，需要设置一下,否则server error in '/gws'
            */
            routes.MapRoute(
                 "MobileActivityController",
                 "m/Activity/{action}/{id}",
                  new { controller = "Mobile", action = "Activity", id = "Index", area = "", module = "Activity" }
            );
            // Each m/<module> route sends the request to MobileController, and the segment after
            // the module becomes the action. For example, "m/Contract" alone gives action
            // Contract, id Index and module Contract, while "m/Contract/List/5" gives action List,
            // id 5 and module Contract.
            routes.MapRoute(
                 "MobileContractController",
                 "m/Contract/{action}/{id}",
                  new { controller = "Mobile", action = "Contract", id = "Index", area = "", module = "Contract" }
            );
            routes.MapRoute(
                "MobileFeeController",
                "m/Fee/{action}/{id}",
                 new { controller = "Mobile", action = "Fee", id = "Index", area = "", module = "Fee" }
           );
            routes.MapRoute(
                "MobilePriceController",
                "m/Price/{action}/{id}",
                 new { controller = "Mobile", action = "Price", id = "Index", area = "", module = "Price" }
           );

            routes.MapRoute(
                "MobileWorkFlowController",
                "m/WorkFlow/{action}/{id}",
                 new { controller = "Mobile", action = "WorkFlow", id = "Index", area = "", module = "WorkFlow" }
           );
            routes.MapRoute(
                 "MobileCompanyPlatformController",
                 "m/CompanyPlatform/{action}/{id}",
                  new { controller = "Mobile", action = "CompanyPlatform", id = "Index", area = "", module = "CompanyPlatform" }
            );


            routes.MapRoute(
                 "MobileTaskController",
                 "m/Task/{action}/{id}",
                  new { controller = "Mobile", action = "Task", id = "Index", area = "", module = "Task" }
            );

            routes.MapRoute(
                 "MobileCustomerController",
                 "m/Customer/{action}/{id}",
                  new { controller = "Mobile", action = "Customer", id = "Index", area = "", module = "Customer" }
            );

            routes.MapRoute(
                 "MobileOAController",
                 "m/OA/{action}/{id}",
                  new { controller = "Mobile", action = "OA", id = "Index", area = "", module = "OA" }
            );

            routes.MapRoute(
                 "MobileScheduleController",
                 "m/Schedule/{action}/{id}",
                  new { controller = "Mobile", action = "Schedule", id = "Index", area = "", module = "Schedule" }
            );

            // The generic mobile route is added after the module-specific ones, so "m/Task/..." is
            // taken by its own route first. Any other path under m/ takes its action from the
            // first segment and gets module "Public".
            routes.MapRoute(
                  "MobilePublicController",
                  "m/{action}/{id}",
                   new { controller = "Mobile", action = "Public", id = "Index", area = "", module = "Public" }
          );

            // Sends the fixed path to the Public action with the extra route values login =
            // "Login" and module = "Public".
            routes.MapRoute(
                "MobileLogin",
                "m/login",
                 new { controller = "Mobile", action = "Public", login = "Login", module = "Public" }
            );


            #endregion

            #region 系统默认路由

            // "login", "LoginAndRedirect" and "logout" are fixed, parameterless paths to
            // CrmMainFrame actions.
            routes.MapRoute(
                "LoginPage",
                "login",
                new { controller = "CrmMainFrame", action = "Login" }
            );
            routes.MapRoute(
               "LoginPage2",
               "LoginAndRedirect",
               new { controller = "CrmMainFrame", action = "LoginAndRedirect" }
           );

            #region 添加logoput路由 落在login页面了
            routes.MapRoute(
                "LogoutPage",
                "logout",
                new { controller = "CrmMainFrame",action = "LogOut" }
            );
          
            #endregion

            #region Add MainPage Route
            // Under main/, the second segment picks a CrmMainFrame action; a bare "main" falls
            // back to MainPage.
            routes.MapRoute(
                "MainPage",
                "main/{action}",
                new { controller = "CrmMainFrame", action = "MainPage" }
            );
            #endregion
            #region 微信路由
            // The WeChat pages' addresses, "mp/<controller>/<action>/<appname>" (CRMWeiXinAppInfo, the
            // pages' links); CRMWeiXinBaseController reads "appname". It has no default, so only a URL
            // that carries one (the WeChat controllers' Redirect2Action) is built on this route.
            routes.MapRoute(
                "WeiXinApp",
                "mp/{controller}/{action}/{appname}"
            );
            #endregion
            #region 添加任务管理页面路由
            // Maps the bare ActionManage path to ActionManageController.Index.
            routes.MapRoute(
               "ActionManagePage",
               "ActionManage/",
               new { controller = "ActionManage", action = "Index" }
           );
            // The ActionManage sub-routes dispatch on their second segment to separate
            // controllers. They sit before Default, which would otherwise read
            // "ActionManage/Personal" as controller ActionManage with action Personal. For
            // example, "ActionManage/Team/Month/3" reaches TeamTask.Month with val "3", and a bare
            // "ActionManage/Assess" reaches TaskAssess.ParameterSetting.
            routes.MapRoute(
               "ActionManagePage_Personal",
               "ActionManage/Personal/{action}/{val}",
               new { controller = "PersonalTask", action = "Year", val = "" }
           );
            routes.MapRoute(
               "ActionManagePage_Team",
               "ActionManage/Team/{action}/{val}",
               new { controller = "TeamTask", action = "Year", val = "" }
            );
            routes.MapRoute(
               "ActionManagePage_Assess",
               "ActionManage/Assess/{action}/{val}",
               new { controller = "TaskAssess", action = "ParameterSetting", val = "" }
            );
            
            #endregion 

            // Catch-all route added last, so it handles only URLs that no earlier route or ignore
            // rule took; an empty path reaches CrmMainFrame.Index with an empty id.
            routes.MapRoute(
                "Default",                                              // 路由名称
                "{controller}/{action}/{id}",                           // 带有参数的 URL
                new {controller = "CrmMainFrame", action = "Index", id = "" }  // 参数默认值
           );
            #endregion
        }
        /// <summary>
        /// session结束时清除缓存
        /// </summary>
        protected void Session_End( object sender, EventArgs e ) {
            // Any exception from resolving the user or removing the cached configuration is
            // swallowed, so ending a session never raises an error.
            try {
                PersonalManager.RemoveUserConfig( UserHelper.CurrentUser.TypeID );
            }
            catch {
            } 
        }

        /// <summary>
        /// 应用程序错误处理函数。
        /// </summary>
        protected void Application_Error(object sender, EventArgs e) {
            try {
                // GetBaseException follows InnerException to the innermost exception, so the log
                // and the client see the root cause rather than a wrapping exception.
                var exception = Server.GetLastError().GetBaseException();

                //记录异常日志
                ViewHelper.WriteWebErrorToLogFile(Request, exception);
                
                //如果请求来自浏览器，则转到错误页面，如果是异步请求，则直接输出异常资讯。
                if (Request.Headers["X-Requested-With"] == "XMLHttpRequest") {
                    // Discards any output already buffered, so the AJAX caller receives only the
                    // JSON error.
                    Response.ClearContent();
                    // The error envelope carries errorCode 0, the exception message, the
                    // WebAPPError type and a null value, and ToJsonString serializes it.
                    var error = new AjaxRequestResult {
                        error = new AjaxRequestErrorInfo {
                            errorCode = 0,
                            message = exception.Message,
                            errorType = CustomExceptionType.WebAPPError
                        },
                        value = null
                    };
                    Response.Write(error.ToJsonString());
                    // Response.End stops the request here, so nothing further is appended after
                    // the JSON.
                    Response.End();
                }
                else {
                    // Server.Transfer renders Error.aspx within the same request, so the browser's
                    // URL is unchanged; passing false drops the original form and query
                    // collections.
                    Server.Transfer(ResourceRef.Url("~/ASPX/Error.aspx?appError"), false);
                }
            }
            catch { }
        }
    }
}
