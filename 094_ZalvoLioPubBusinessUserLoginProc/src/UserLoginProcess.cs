/*
 * Turns a login request into a registered online session for the web, mobile web, WeChat, app and
 * third-party entry points. Each entry point first resolves the account through a
 * ValidateAccountAndPwd overload, then runs its own set of license, password-age, IP, lock-key and
 * module seat checks, and only after all of them pass registers the user with OnlineUserManager,
 * records the login hardware and writes a login log entry. A check that fails throws a
 * BusinessException, which stops the login before the session is added. License warnings that
 * should not block the login come back through an out string instead. The class keeps no state of
 * its own and reads settings from SystemConfigManager and FrameConfiguration on each call.
 */
using System;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.PubBusiness.ProductModules;
using FrameConfiguration = ZalvoLio.Frame.Configuration.Configuration;

namespace ZalvoLio.PubBusiness.UserLoginProcess
{
	/// <summary>
	/// 用户登陆
	/// </summary>
	public class UserLoginProcess
	{
        #region 登陆入口方法
        /// <summary>
        /// 普通登陆逻辑
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="isMobile">是否手机</param>
        /// <returns></returns>
        public static LoginUserInfo UserLogin( LoginModel loginInfo, LoginStyle loginstyle, bool isMobile, string ClientIP, string strLockNum, bool isIE, int nUserRank, out string Error)
        {
            Error = null;

            // One security config instance is shared by the verification-code check and the
            // password-age check below.
            KeySecuryConfigInfo securyConfig = SystemConfigManager.Create<KeySecuryConfigInfo>(true);

            // Mobile web logins skip the verification code. Desktop logins check it before the
            // account is looked up, so a wrong code fails without touching credentials.
            if (!isMobile)
            {
                ValidateCodeOverdue(loginInfo, securyConfig);
            }

            bool isLogined;
            LoginUserInfo userInfo = ValidateAccountAndPwd(loginInfo, loginstyle, out isLogined);
            userInfo.LoginIP = ClientIP;

            // A license warning lands in Error while the login continues; only the expired or
            // unregistered-past-grace cases throw.
            ValidateSoftwareDog(userInfo, out Error);
            ValidatePwdOverdue(userInfo, securyConfig);
            ValidateLoginIPLimit(userInfo);
            // The hardware lock-key check exists only on this web entry point; the other entry
            // points never call it.
            CheckKey(userInfo, isMobile, strLockNum, isIE, nUserRank);
            ValidateModuleUserCountLimit(userInfo);

            String newLoginGUID;
            // Registration is the last gate; when Add returns false, the string it hands back
            // becomes the exception message.
            if (!OnlineUserManager.Instance.Add(userInfo, loginstyle, out newLoginGUID))
            {
                throw new Exception(newLoginGUID);
            }

            // Web logins have no device identifier, so an empty id is recorded.
            SaveLoginHandware(userInfo, String.Empty);
            LogInfoManager.Singleton.AddLog(userInfo, LogAction.Login, CrmBizObjectType.Login, isMobile ? "Web手机版登录" : "登陆");

            return userInfo;
        }

        /// <summary>
        /// 微信登录，微信登录没有密码
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="loginstyle"></param>
        /// <param name="ClientIP"></param>
        /// <returns></returns>
        public static LoginUserInfo WeiXinUserLogin(LoginModel loginInfo, LoginStyle loginstyle, string ClientIP)
        {
            String Error;
            bool isLogined;

            // Resolves the user by account name alone: no password, no verification code, no
            // public-employee style rule, and no password-age, IP or lock-key check. The license
            // warning is discarded.
            LoginUserInfo userInfo = ValidateAccountAndPwd(loginInfo.AccountName, out isLogined);
            userInfo.LoginIP = ClientIP;

            ValidateSoftwareDog(userInfo, out Error);
            ValidateModuleUserCountLimit(userInfo);

            String newLoginGUID;
            if (!OnlineUserManager.Instance.Add(userInfo, loginstyle, out newLoginGUID))
            {
                throw new Exception(newLoginGUID);
            }

            SaveLoginHandware(userInfo, String.Empty);
            LogInfoManager.Singleton.AddLog(userInfo, LogAction.Login, CrmBizObjectType.Login, "微信端登录");

            return userInfo;
        }

        /// <summary>
        /// App登录
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="loginstyle"></param>
        /// <param name="deviceid"></param>
        /// <returns></returns>
        public static LoginUserInfo AppUserLogin(LoginModel loginInfo, LoginStyle loginstyle, String deviceid, out String Error)
        {
            Error = null;

            KeySecuryConfigInfo securyConfig = SystemConfigManager.Create<KeySecuryConfigInfo>(true);

            bool isLogined;
            // App logins skip the verification code, IP binding and lock-key checks, and the app
            // device id is stored as the hardware id below.
            LoginUserInfo userInfo = ValidateAccountAndPwd(loginInfo, loginstyle, out isLogined);

            ValidateSoftwareDog(userInfo, out Error);
            ValidatePwdOverdue(userInfo, securyConfig);
            ValidateModuleUserCountLimit(userInfo);

            String newLoginGUID;
            if (!OnlineUserManager.Instance.Add(userInfo, loginstyle, out newLoginGUID))
            {
                throw new Exception(newLoginGUID);
            }

            SaveLoginHandware(userInfo, deviceid);
            // Any style other than Android is logged with the Apple app text.
            LogInfoManager.Singleton.AddLog(userInfo, LogAction.Login, CrmBizObjectType.Login, loginstyle==LoginStyle.Android?"安卓版本登录":"苹果版本登录");

            return userInfo;
        }

        /// <summary>
        /// 第三方 ，不登陆验证
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        public static LoginUserInfo UserLogin(LoginModel loginInfo, LoginStyle loginstyle, string ClientIP)
        {
            KeySecuryConfigInfo securyConfig = SystemConfigManager.Create<KeySecuryConfigInfo>(true);

            String error;
            bool isLogined;
            // Runs the same account and password validation as the web path, but with no
            // verification code, IP binding or lock-key check. The license warning is dropped.
            LoginUserInfo userInfo = ValidateAccountAndPwd(loginInfo, loginstyle, out isLogined);
            userInfo.LoginIP = ClientIP;

            ValidateSoftwareDog(userInfo, out error);
            ValidatePwdOverdue(userInfo, securyConfig);
            ValidateModuleUserCountLimit(userInfo);

            String newLoginGUID;
            if (!OnlineUserManager.Instance.Add(userInfo, loginstyle, out newLoginGUID))
            {
                throw new Exception(newLoginGUID);
            }

            SaveLoginHandware(userInfo, String.Empty);
            LogInfoManager.Singleton.AddLog(userInfo, LogAction.Login, CrmBizObjectType.Login, "第三方登陆");

            return userInfo;
        }
        #endregion
        #region 登陆方式

        /// <summary>
        /// 验证加密锁
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="isMobile"></param>
        /// <param name="strLockNum"></param>
        private static void CheckKey(LoginUserInfo userInfo, bool isMobile, String strLockNum, bool isIE, int nUserRank)
        {
            // Applies only when the account has the lock enabled and the request is not mobile;
            // otherwise the method returns without checking anything.
            if (userInfo.OpenLock && !isMobile)
            {
                if (String.IsNullOrWhiteSpace(userInfo.LockNum))
                {
                    throw new BusinessException(UILang.Login.LOCKNUMEMPTY_ERROR);
                }

                if (isIE)
                {
                    // The literal "err" is the client's signal that the lock could not be read, so
                    // the message carries a link to download the driver.
                    if (strLockNum == "err")
                    {
                        throw new BusinessException(UILang.Login.REQUESTLOCKNUM_ERROR + "<a target=\"_blank\" href=\"" + ResourceRef.Url("~/Download/DoubleCheckSetup.zip") + "\">" + "下载驱动" + "</a>");
                    }
                    else if (string.IsNullOrWhiteSpace(strLockNum))
                    {
                        throw new BusinessException(UILang.Login.REQUESTLOCKNUM_EMPTY_ERROR);
                    }
                    else if (userInfo.LockNum != strLockNum)
                    {
                        throw new BusinessException(UILang.Login.LOCKNUM_CHECK_ERROR);
                    }
                    else if (userInfo.UserRank == 1 && nUserRank != 1)
                    {
                        throw new BusinessException(UILang.Login.LOCK_USERRANK_ERROR);
                    }
                }
                else
                {
                    // A lock-enabled account on a non-IE desktop request is always rejected,
                    // because the lock number is only accepted through the IE path.
                    throw new BusinessException(UILang.Login.LOCKANDNOTIE_ERROR);
                }
            }
        }

        /// <summary>
        /// 保存登录硬件
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="deviceid"></param>
        private static void SaveLoginHandware(LoginUserInfo userInfo, string deviceid)
        {
            // Records the user type, the login style already stored on userInfo, and the device id
            // passed in.
            LoginHandwareInfo loginHandware = new LoginHandwareInfo();
            loginHandware.UserTypeId = userInfo.TypeID;
            loginHandware.HardwareType = userInfo.LoginStyle;
            loginHandware.HardwareId = deviceid;

            new LoginHandwareManager(userInfo).Add(loginHandware);
        }
        #endregion
        #region 校验方法

        /// <summary>
        /// 验证加密狗
        /// </summary>
        /// <param name="userInfo"></param>
        private static void ValidateSoftwareDog(LoginUserInfo userInfo, out String error)
        {
            error = null;
            // Trial builds skip all license checks and leave error null.
            if (!FrameConfiguration.Instance.isTrialVer)
            {
                if (FrameConfiguration.Instance.Expired)
                {
                    throw new BusinessException(UILang.Login.LOGIN_Expired_ERROR);
                }

                if (!FrameConfiguration.Instance.isDogRegistered)
                {
                    // Days since first use are measured from the configured start date, converted
                    // with Convert.ToDateTime.
                    DateTime today = DateTime.Today, startDate = Convert.ToDateTime(FrameConfiguration.Instance.StartUseDate);
                    // A grace period applies. Started 30 days ago gives exactly 30 days, which is
                    // not greater, so the login is still in grace with 0 days left; 31 days
                    // exceeds it.
                    if ((today- startDate) > TimeSpan.FromDays(30d))
                    {
                        // Past the grace period only an admin gets through, and only when
                        // CheckHardDog is off; that admin receives a warning in error.
                        if (!userInfo.IsAdmin || FrameConfiguration.Instance.Setting.CheckHardDog)
                        {
                            throw new BusinessException(UILang.Login.LOGIN_DOGREISTER_ERROR);
                        }
                        error = UILang.Login.LOGIN_DOGREISTER_ERROR2;
                    }
                    else
                    {
                        // Within the grace period the message shows the days remaining: started 10
                        // days ago gives 30 - 10 = 20.
                        error = string.Format(UILang.Login.LOGIN_DOGREISTER_INFO2,30-((today - startDate).Days));
                    }
                }
            }
        }

        /// <summary>
        /// 验证IP地址绑定
        /// </summary>
        /// <param name="userInfo"></param>
        private static void ValidateLoginIPLimit(LoginUserInfo userInfo)
        {
            // Only admin accounts are subject to IP binding.
            if (userInfo.IsAdmin)
            {
                SystemConfigInfo systemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                if (systemConfig.AdminAccountIsBindIp
                    && userInfo.LoginIP.Substring(0,3) != "127"
                    && userInfo.LoginIP != systemConfig.AdminAccountIPBindAddress)
                {
                    throw new BusinessException(UILang.Login.ADMINIPADDRESS_ERROR);

                }
            }
        }

        /// <summary>
        /// 验证密码有效期
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="securyConfig"></param>
        private static void ValidatePwdOverdue(LoginUserInfo userInfo, KeySecuryConfigInfo securyConfig)
        { 
            // Admins are exempt. Example with 90 valid days: a password last changed 90 or more
            // days ago throws, one changed 87 to 89 days ago only sets the reminder flag.
            if (securyConfig.IsRegularEditPassword && !userInfo.IsAdmin)
            {
                if (userInfo.LastEditPassWordTime.AddDays(securyConfig.PasswordValidDayCount) <= DateTime.Now)
                {
                    throw new BusinessException(UILang.Login.PASSWORDEXPIRE_ERROR);
                }
                else if (userInfo.LastEditPassWordTime.AddDays(securyConfig.PasswordValidDayCount - 3) <= DateTime.Now)
                {
                    userInfo.IsNoticeEditPassWord = true;
                }
            }
        }

        /// <summary>
        /// 验证验证码
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="securyConfig"></param>
        private static void ValidateCodeOverdue(LoginModel loginInfo, KeySecuryConfigInfo securyConfig) 
        {
            // The code is single-use: it is removed from the code manager on not-found, on expiry
            // and on success.
            if (securyConfig.LoginShowValidateCode)
            {
                if (string.IsNullOrWhiteSpace(loginInfo.ValidateCode))
                {
                    throw new BusinessException(UILang.Login.VALIDATECODE_EMPTY_ERROR);
                }
                IdentifyingCodeManager codeManage = IdentifyingCodeManager.GetInstance();
                IdentifyingCodeInfo cachingInfo = codeManage.GetExistCode(loginInfo.ValidateCode);
                if (cachingInfo == null)
                {
                    codeManage.Remove(loginInfo.ValidateCode);
                    throw new BusinessException(UILang.Login.VALIDATECODE_ERROR);
                }

                if (cachingInfo.IsExpired) //过期时间验证
                {
                    codeManage.Remove(loginInfo.ValidateCode);
                    throw new BusinessException(UILang.Login.VALIDATECODE_EXPIRED_ERROR);
                }

                //验证通过后，移除验证码
                codeManage.Remove(loginInfo.ValidateCode);
            }
        }

        /// <summary>
        /// 验证用户数量有效性
        /// </summary>
        /// <param name="userInfo"></param>
        private static void ValidateModuleUserCountLimit(LoginUserInfo userInfo)
        {
            String error = string.Empty;
            // The module manager supplies the error text, and that text becomes the exception
            // message.
            if(!ModuleValidateManager.Instance.ValidateModulesUserCount(userInfo.TypeID,out error))
            {
                throw new BusinessException(error);
            }
        }

        /// <summary>
        /// 验证账户和密码
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="LoginStyle"></param>
        /// <param name="isLogined"></param>
        /// <returns></returns>
        private static LoginUserInfo ValidateAccountAndPwd(LoginModel loginInfo, LoginStyle LoginStyle, out bool isLogined)
        {
            // A null or whitespace password is passed on as an empty string, so
            // OnlineUserManager.Login always receives a non-null value.
            LoginUserInfo userInfo = OnlineUserManager.Instance.Login(loginInfo.AccountName, string.IsNullOrWhiteSpace(loginInfo.Password) ? "" : loginInfo.Password, out isLogined);
            // Public-style employee accounts may log in only through the enrolment-center style.
            if(userInfo.EmployeeObjectStyle==EmployeeObjectStyle.Pub && LoginStyle!=LoginStyle.EnrolmentCenter)
            {
                throw new BusinessException(UILang.Login.LOGIN_EMPLOYEELOGINSTYLEERR);
            }
            // Seat limits apply only to non-admin users when the build is not module-licensed.
            // Both the online count and the registered total are compared with PersonCount.
            if (!userInfo.IsAdmin
                && !ModuleValidateManager.Instance.IsModuleableVersion
                )
            {
                long count = OnlineUserManager.Instance.GetOnlineUserCount(false);
                int personCount = FrameConfiguration.Instance.PersonCount;
                // With PersonCount 10, an online count of 10 passes and 11 throws, since only a
                // positive difference fails.
                if ((count - personCount) > 0)
                    throw new BusinessException(String.Format(UILang.Login.LOGIN_ONLINEUSEROVER_INFO, count, FrameConfiguration.Instance.PersonCount));

                // The second limit uses the total number of registered users, not the online
                // count.
                count = new UserManager(userInfo).GetUserTotal();
                if ((count - personCount) > 0)
                    throw new BusinessException(String.Format(UILang.Login.LOGIN_USEROVER_INFO, count, FrameConfiguration.Instance.PersonCount));
            }

            return userInfo;
        }

        /// <summary>
        /// 验证账户和密码
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="isLogined"></param>
        /// <returns></returns>
        private static LoginUserInfo ValidateAccountAndPwd(string userid, out bool isLogined)
        {
            // Same seat-limit rules as the password overload, but the login takes only the user id
            // and the public-employee style check is absent.
            var userInfo = OnlineUserManager.Instance.Login(userid, out isLogined);

            if (!userInfo.IsAdmin
                && !ModuleValidateManager.Instance.IsModuleableVersion
                )
            {
                long count = OnlineUserManager.Instance.GetOnlineUserCount(false);
                var personCount = FrameConfiguration.Instance.PersonCount;
                if ((count - personCount) > 0)
                    throw new BusinessException(String.Format(UILang.Login.LOGIN_ONLINEUSEROVER_INFO, count, FrameConfiguration.Instance.PersonCount));

                count = new UserManager(userInfo).GetUserTotal();
                if ((count - personCount) > 0)
                    throw new BusinessException(String.Format(UILang.Login.LOGIN_USEROVER_INFO, count, FrameConfiguration.Instance.PersonCount));
            }

            return userInfo;
        }
        #endregion
	}
}
