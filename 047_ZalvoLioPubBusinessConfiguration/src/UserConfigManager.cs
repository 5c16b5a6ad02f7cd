/*
 * Attaches a per-employee-type UserConfigInfo to a LoginUserInfo and keeps it in step with the
 * database through UserConfigManageDAL. LoadConfig fetches the configuration when none is attached
 * or a reload is asked for. Each UpdateConfig writes to the database first and changes the
 * in-memory copy only after the write returns.
 */
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System;
using ZalvoLio.Common.Util;
using System.Collections.Concurrent;

namespace ZalvoLio.PubBusiness.Configuration
{
    /// <summary>
    /// 用户配置管理
    /// </summary>
    public class UserConfigManager
    {
        static CrmLogger _logger = new CrmLogger();
        private static UserConfigManageDAL _Dal = new UserConfigManageDAL();

        /// <summary>
        /// 通过登录账户获取用户配置,附于该对象上
        /// </summary>
        /// <param name="loginuser"></param>
        private static void GetUserConfig(LoginUserInfo loginuser)
        {
            try
            {
                // The parameter list comes from UserConfigInfo and the employee type from the
                // login; the loaded values feed a new UserConfigInfo, which replaces Config.
                var configDicts = _Dal.GetUserConfig(UserConfigInfo.GetParameterNames(), loginuser.TypeID);
                var config = new UserConfigInfo(loginuser.TypeID, configDicts);
                loginuser.Config = config;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新用户配置
        /// </summary>
        /// <param name="loginuser"></param>
        /// <param name="newConfig"></param>
        public static void UpdateConfig(LoginUserInfo loginuser, UserConfigInfo newConfig)
        {
            try
            {
                // Because the write comes first, a failed save leaves loginuser.Config unchanged;
                // on success the caller's object itself becomes the login's Config.
                _Dal.UserConfigUpdate(newConfig);
                loginuser.Config = newConfig;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新用户配置
        /// </summary>
        /// <param name="loginuser"></param>
        /// <param name="info"></param>
        public static void UpdateConfig(LoginUserInfo loginuser, ConfigItemInfo info)
        {
            try
            {
                // Config must already be loaded, since the in-memory update runs on it after the
                // database write succeeds.
                _Dal.UserConfigUpdate(loginuser.TypeID, info);
                loginuser.Config.UpdateConfigDicts(info.ParameterName, info);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 用户配置
        /// </summary>
        /// <param name="loginuser"></param>
        /// <param name="Reload"></param>
        public static void LoadConfig(LoginUserInfo loginuser, bool Reload = false)
        {
            // With Reload, the old configuration is cleared and dropped, so the load below always
            // runs.
            if (Reload)
            {
                if (loginuser.Config != null)
                {
                    //原始配置清空，提高内存效率，防止内存泄露。
                    loginuser.Config.ClearConfig();
                }
                loginuser.Config = null;
            }
            // Without Reload, an attached configuration is kept and no query is made.
            if (loginuser.Config != null)
                return;
            GetUserConfig(loginuser);
        }


    }
}
