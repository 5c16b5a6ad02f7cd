/*
 * Resolves the logged-in user for the current HTTP request from three sources in order: the
 * WeiXinUserSecret cookie, a WeiXin token kept in session, and the CRM_USERINFO session token. A
 * successful WeiXin lookup also stores its returned token under CRM_USERINFO, so later requests
 * can use the last source. CurrentUserInfo returns the user, while IsAuthenticated repeats the
 * same steps and only reports whether one was found. Both need HttpContext.Current and a session.
 */
using System;
using System.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.OnlineUser;

namespace ZalvoLio.Common.Web
{

    /// <summary>
    /// 获取当前会话中的登录用户信息。
    /// </summary>
    public class WebCurrentUserInfo
    {
        public static LoginUserInfo CurrentUserInfo
        {
            get
            { 
                LoginUserInfo ret = null;
                string CurrentToken;
                // A cookie that is present but not accepted by GetWeiXinAuth does not end the
                // search; the session sources are tried next.
                var cookieweixin = System.Web.HttpContext.Current.Request.Cookies.Get("WeiXinUserSecret");
                if (cookieweixin!=null)
                {
                    ret = OnlineUserManager.Instance.GetWeiXinAuth(cookieweixin.Value, out CurrentToken);
                    if (ret != null)
                    {
                        // The token returned by GetWeiXinAuth replaces whatever CRM_USERINFO held,
                        // so each call with a valid cookie writes to session.
                        System.Web.HttpContext.Current.Session["CRM_USERINFO"] = CurrentToken;
                    }
                }


                if (ret == null)
                {
                    var weixinToken = System.Web.HttpContext.Current.Session["CRM_WEIXINUSERINFO"];
                    if (weixinToken != null && !string.IsNullOrWhiteSpace(weixinToken.ToString()))
                    {
                        ret = OnlineUserManager.Instance.GetWeiXinAuth(weixinToken.ToString(), out CurrentToken);
                        if (ret != null)
                        {
                            System.Web.HttpContext.Current.Session["CRM_USERINFO"] = CurrentToken;
                        }
                    }
                }


                if (ret == null)
                {
                    var objtoken = System.Web.HttpContext.Current.Session["CRM_USERINFO"];
                    if (objtoken != null && !string.IsNullOrWhiteSpace(objtoken.ToString()))
                    {
                        // The second argument to Get is true here and in IsAuthenticated; a blank
                        // or missing token returns null without calling the manager.
                        return OnlineUserManager.Instance.Get(objtoken.ToString(), true);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return ret;
                }
                
            }
        }


        /// <summary>
        /// Runs the same lookup, with the same session writes, as CurrentUserInfo, so a change to
        /// one must be made in both.
        /// </summary>
        public static Boolean IsAuthenticated
        {
            get
            {
                LoginUserInfo ret = null;
                string CurrentToken;
                var cookieweixin = System.Web.HttpContext.Current.Request.Cookies.Get("WeiXinUserSecret");
                if (cookieweixin != null)
                {
                    ret = OnlineUserManager.Instance.GetWeiXinAuth(cookieweixin.Value, out CurrentToken);
                    if (ret != null)
                    {
                        System.Web.HttpContext.Current.Session["CRM_USERINFO"] = CurrentToken;
                    }
                }


                if (ret == null)
                {
                    var weixinToken = System.Web.HttpContext.Current.Session["CRM_WEIXINUSERINFO"];
                    if (weixinToken != null && !string.IsNullOrWhiteSpace(weixinToken.ToString()))
                    {
                        ret = OnlineUserManager.Instance.GetWeiXinAuth(weixinToken.ToString(), out CurrentToken);
                        if (ret != null)
                        {
                            System.Web.HttpContext.Current.Session["CRM_USERINFO"] = CurrentToken;
                        }
                    }
                }

                
                if (ret == null)
                {
                    var objtoken=System.Web.HttpContext.Current.Session["CRM_USERINFO"];
                    if (objtoken != null && !string.IsNullOrWhiteSpace(objtoken.ToString()))
                    {
                        ret = OnlineUserManager.Instance.Get(objtoken.ToString(), true);
                    }
                }


                return ret != null;
            }
        }
    }
}
