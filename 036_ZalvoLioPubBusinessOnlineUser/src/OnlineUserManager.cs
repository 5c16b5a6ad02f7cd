/*
 * Tracks logged-in users in a process-wide in-memory cache and reports why a session ended. Each
 * online user takes two entries: a dependency entry keyed by the MD5 of the user's TypeID plus
 * "_Depend", holding the user's cache key, and a user entry keyed by that cache key, holding the
 * LoginUserInfo. The user entry watches its dependency entry through a change monitor, so
 * replacing or removing the dependency evicts the user. The removal callback stores a reason
 * message under the evicted cache key, which the next Get on that key returns once as an
 * exception. The callback also clears the user's config and marks the user offline through the
 * data layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Runtime.Caching;
using System.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;

using ZalvoLio.Model;

using ZalvoLio.PubBusiness.Configuration;
using UILang = ZalvoLio.Common.Resources.UILang;


namespace ZalvoLio.PubBusiness.OnlineUser
{
    /// <summary>
    /// 维护登录用户
    /// </summary>
    public class OnlineUserManager
    {
        #region 属性定义
        /// <summary>
        /// One cache holds both the dependency entries and the user entries; queries tell them
        /// apart only by the "_Depend" key suffix.
        /// </summary>
        private ObjectCache _onlineusercache { get; set; }
        private CrmLogger _logger { get; set; }
        protected CrmLogger Logger
        {
            get { return _logger; }
        }
        #region 单件模型注入
        /// <summary>
        /// Lazily created singleton; the constructor is private, so Instance is the only way to get
        /// the manager.
        /// </summary>
        private static OnlineUserManager _instance = null;
        private static object s_lock = new object();

        public static OnlineUserManager Instance
        {
            get
            {
                // Double-checked lock: the outer test avoids locking once the instance exists, and
                // the inner test stops two threads that both passed the outer test from each
                // creating one.
                if (_instance == null)
                {
                    lock (s_lock)
                    {
                        if (_instance == null)
                        {
                            OnlineUserManager temp = new OnlineUserManager();
                            // The instance is built fully in a local first, then published
                            // atomically, so no thread sees a half-built manager.
                            Interlocked.Exchange(ref _instance, temp);
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion
        #endregion
        #region 系统事件定义
        public event CacheUserNotifyeHandler CacheUserRemove;
        public event CacheUserNotifyeHandler CacheUserAdd;

        protected virtual void onCacheUserRemove(LoginUserInfo user)
        {
            // The handler is copied to a local first, so a handler unsubscribing between the null
            // test and the call cannot cause a null invocation.
            CacheUserNotifyeHandler eve = CacheUserRemove;
            if (eve != null)
            {
                CacheUserNotifyEventArgs args = new CacheUserNotifyEventArgs(user);
                eve(this, args);
            }

        }

        protected virtual void onCacheUserAdd(LoginUserInfo user)
        {
            CacheUserNotifyeHandler eve = CacheUserAdd;
            if (eve != null)
            {
                CacheUserNotifyEventArgs args = new CacheUserNotifyEventArgs(user);
                eve(this, args);
            }

        }

        #endregion
        #region 成员变量定义
        const string conCacheOnlineUserReginName = "OnLineUser";
        const string conCacheOnlineUserDependReginName = "OnLineUserDepend";
        const string conDependKey = "_Depend";
        OnlineUserManagerDAL DAL = null;
        /// <summary>
        /// Maps a user cache key to the reason its entry left the cache; Get returns each reason
        /// once and then deletes it, and Add purges reasons older than two hours. The Hashtable is
        /// synchronized because the cache raises removal callbacks outside the caller's request.
        /// </summary>
        private Hashtable m_RemovedUserInfo = Hashtable.Synchronized(new Hashtable());
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        private OnlineUserManager()
        {

            // Uses its own named MemoryCache instead of MemoryCache.Default, so Clear and the
            // queries see only this manager's entries.
            this._onlineusercache = new MemoryCache("rwxcrm");
            _logger = new CrmLogger();
            DAL = new OnlineUserManagerDAL();
        }


        #region 缓存移除事件函数定义

        /// <summary>
        /// One recorded removal: the message later shown to the evicted session, and the time used
        /// by the two-hour purge in Add.
        /// </summary>
        class RemovedReason
        {
            public string ReasonMsg { set; get; }
            public DateTime CreateTime { set; get; }
        }

        /// <summary>
        /// Registered as the RemovedCallback on every user entry, never on dependency entries. It
        /// runs whenever a user entry leaves the cache, whether by expiry, eviction, a replaced
        /// dependency or an explicit Remove.
        /// </summary>
        private void CacheEntryRemovedCallback(CacheEntryRemovedArguments arguments)
        {
            LoginUserInfo removeUser = (LoginUserInfo)arguments.CacheItem.Value;
            // Rebuilt from the TypeID in the same way as in AddUserToCache, so it names this
            // user's dependency entry.
            string dependkey = StringExt.GetMd5HashCode(removeUser.TypeID) + conDependKey;
            switch (arguments.RemovedReason)
            {
                case CacheEntryRemovedReason.Expired:
                    //移除报告
                    m_RemovedUserInfo.Add(arguments.CacheItem.Key, new RemovedReason { ReasonMsg = "用户信息过期", CreateTime = DateTime.Now });
                    // Removing the dependency makes IsLogined false and lets a later Add take the
                    // "not present" path.
                    _onlineusercache.Remove(dependkey);
                    break;
                // The dependency was replaced or removed, so another login took over this TypeID
                // (or Clear ran); the dependency entry is left alone here.
                case CacheEntryRemovedReason.ChangeMonitorChanged:
                    //移除报告
                    m_RemovedUserInfo.Add(arguments.CacheItem.Key, new RemovedReason { ReasonMsg = "该帐号已经被再次登录，你无法继续使用该帐号", CreateTime = DateTime.Now });
                    break;
                case CacheEntryRemovedReason.Removed:

                    // A logout flagged with isLoginOut ends quietly; any other explicit removal,
                    // such as Remove(typeid), is reported as cleared by an administrator.
                    if (!removeUser.isLoginOut)
                    {
                        //移除报告
                        m_RemovedUserInfo.Add(arguments.CacheItem.Key, new RemovedReason { ReasonMsg = "您的登录信息已被系统管理员清除，无法继续使用系统，请重新登陆", CreateTime = DateTime.Now });
                    }

                    _onlineusercache.Remove(dependkey);

                    break;
                case CacheEntryRemovedReason.Evicted:
                    m_RemovedUserInfo.Add(arguments.CacheItem.Key, new RemovedReason { ReasonMsg = "服务器内存不足，用户信息被系统自动清除", CreateTime = DateTime.Now });
                    _onlineusercache.Remove(dependkey);
                    break;
                case CacheEntryRemovedReason.CacheSpecificEviction:
                    m_RemovedUserInfo.Add(arguments.CacheItem.Key, new RemovedReason { ReasonMsg = "发生未知错误，用户信息被系统自动清除", CreateTime = DateTime.Now });
                    _onlineusercache.Remove(dependkey);
                    break;
            }

            // After the reason is recorded, the user's config is dropped, subscribers are told,
            // and the database marks the TypeID offline with style 0, for every removal reason.
            if (removeUser != null)
            {
                if (removeUser.Config != null)
                {
                    removeUser.Config.ClearConfig();
                    removeUser.Config = null;
                }
                onCacheUserRemove(removeUser);
                DAL.UpdateOnlineState(false, 0, new string[] { removeUser.TypeID });
            }
            removeUser = null;
        }
        #endregion

        /// <summary>
        /// 添加用户到缓存
        /// </summary>
        /// <param name="user"></param>
        private void AddUserToCache(LoginUserInfo user)
        {
            // A TypeID can hold only one dependency entry. Removing an existing one first evicts
            // the previous user entry with reason ChangeMonitorChanged, so that session gets the
            // "logged in again" message.
            string dependkey = StringExt.GetMd5HashCode(user.TypeID) + conDependKey;
            if (_onlineusercache.Contains(dependkey))
            {
                _onlineusercache.Remove(dependkey);
            }


            //添加缓存依赖
            _onlineusercache.Add(new CacheItem(dependkey, user.CacheKey), new CacheItemPolicy { Priority = CacheItemPriority.NotRemovable });


            // The monitor must be created after the dependency entry exists and before the user
            // entry is added, so later changes to that key remove the user.
            CacheEntryChangeMonitor monitor = _onlineusercache.CreateCacheEntryChangeMonitor(new string[] { dependkey });

            //添加用户的缓存项
            CacheItemPolicy itempolicy = new CacheItemPolicy();
            itempolicy.ChangeMonitors.Add(monitor);
            itempolicy.Priority = CacheItemPriority.Default;
            //滑动过期
            if (user.LoginStyle == LoginStyle.APP)
            {
                //因为APP没有长连接，用户监控无法在线，所以150秒要大于app的检测心跳时间
                itempolicy.SlidingExpiration = TimeSpan.FromSeconds(150);

            }
            else
            {
                // Non-APP logins expire at a fixed five days from login, however active they are.
                itempolicy.AbsoluteExpiration = DateTime.Now.AddDays(5);
            }
            itempolicy.RemovedCallback = new CacheEntryRemovedCallback(CacheEntryRemovedCallback);
            // The user entry is added after its policy is complete, so it never exists without the
            // monitor or the removal callback.
            _onlineusercache.Add(new CacheItem(user.CacheKey, user), itempolicy);
            onCacheUserAdd(user);

        }



        #region 公共方法


        /// <summary>
        /// 将用户直接添加到缓存
        /// </summary>
        /// <param name="user"></param>
        /// <param name="curLoginStyle"></param>
        /// <param name="Err"></param>
        /// <returns></returns>
        public bool Add(LoginUserInfo user, LoginStyle curLoginStyle, out string Err)
        {
            // Caches a user after Login, or merges a further terminal into an existing session.
            // Err carries the session's cache key on success and the refusal text on failure; any
            // exception is logged and rethrown as ProgramException.
            try
            {

                    LoginStyle loginStyle = curLoginStyle;
                    Err = user.CacheKey;
                    //如果用户存在，如果只是在线状态停止，另外判断2次登录开关
                    SystemConfigInfo SystemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                    // Online means the TypeID's dependency entry exists, not that a user entry is
                    // present.
                    if (_onlineusercache.Contains(StringExt.GetMd5HashCode(user.TypeID) + conDependKey))
                    {
                        LoginUserInfo cachedUser = GetUserByTypeID(user.TypeID);
                        bool repeatLogined = false;
                        // Bitwise test: true only when every bit of curLoginStyle is already set
                        // on the cached user, so a second login from the same kind of terminal is
                        // detected.
                        if ((cachedUser.LoginStyle & curLoginStyle) == curLoginStyle)//已经登录
                        {
                            // Only these three terminal kinds can take a separate session. A
                            // repeat from any other kind falls through and reuses the cached
                            // session.
                            if (curLoginStyle == LoginStyle.APP || curLoginStyle == LoginStyle.PublicInWindows || curLoginStyle == LoginStyle.PhoneInWindows)
                            {
                                if (SystemConfig.RepeatLogin)
                                {
                                    user.LoginStyle = curLoginStyle;
                                    user.MsgReceiveMethod = SystemConfig.MsgReceiveMethod;
                                    // A fresh key forces AddUserToCache to replace the dependency,
                                    // which evicts the old session. The old client then gets the
                                    // "logged in again" message on its next Get.
                                    user.CacheKey = StringExt.GetMd5HashCode(Guid.NewGuid().ToString());
                                    Err = user.CacheKey;
                                    AddUserToCache(user);
                                    UserConfigManager.LoadConfig(user);
                                    repeatLogined = true;
                                }
                                else
                                {
                                    Err = "该账号已经登陆，无法再次登陆";
                                    return false;
                                }
                            }

                        }
                        // Merge path: the passed-in user object is not cached; the caller is
                        // handed the existing key in Err. For example, a cached PCClient user
                        // adding APP keeps one entry whose style becomes PCClient | APP.
                        if (!repeatLogined)
                        {
                            Err = cachedUser.CacheKey;
                            cachedUser.LoginStyle = cachedUser.LoginStyle | curLoginStyle;//添加终端类别

                            loginStyle = cachedUser.LoginStyle;
                        }
                    }

                    else//不存在
                    {
                        user.LoginStyle = curLoginStyle;
                        user.MsgReceiveMethod = SystemConfig.MsgReceiveMethod;
                        AddUserToCache(user);
                        UserConfigManager.LoadConfig(user);
                    }

                    // The stored online state gets the merged style on the merge path and
                    // curLoginStyle otherwise.
                    DAL.UpdateOnlineState(true, loginStyle, new string[] { user.TypeID });
         
                
               
                //移除过期的临时记录
                foreach (string key in new ArrayList(m_RemovedUserInfo.Keys))
                {
                    RemovedReason rr = (RemovedReason)m_RemovedUserInfo[key];
                    if (rr != null && (DateTime.Now - rr.CreateTime) > TimeSpan.FromHours(2))
                    {
                        m_RemovedUserInfo.Remove(key);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新当前用户的最后连接时间，影响自动退出参数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="now"></param>
        public void UpdateLastConnectTimeOfCurrentUser(string key, DateTime now)
        {
            // Refreshes a session's last-contact time and adds the elapsed minutes to the database
            // counter.
            try
            {
                LoginUserInfo currentUser = (LoginUserInfo)_onlineusercache.Get(key);
                // Reading through Get counts as an access, which renews the sliding expiration of
                // APP entries. An unknown key or a null LatestConnectTime raises an exception,
                // which is rethrown as ProgramException.
                TimeSpan ts = now - currentUser.LatestConnectTime.Value;

                currentUser.LatestConnectTime = now;
                int minutes = 0;
                // ts.Minutes is the minutes part of the gap, not the total. A 90-second gap gives
                // 1, a 30-second gap gives 1 through the seconds branch, a 5-second gap gives 0,
                // and a gap of 1 h 5 min gives 5.
                if (ts.Minutes >= 1)
                {
                    minutes = ts.Minutes;
                }
                else if (ts.Seconds>10)
                {
                    minutes = 1;
                }
                DAL.UpdateLastConnectTimeOfCurrentUser(currentUser.TypeID, minutes);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除用户，只有超级管理员节点才能使用
        /// </summary>
        /// <param name="typeid"></param>
        public void Remove(string typeid)
        {
            // Removes by TypeID. The user entry is removed and its callback removes the dependency
            // and marks the user offline; if the user is not cached, the database is marked
            // offline directly.
            string dependkey = StringExt.GetMd5HashCode(typeid) + conDependKey;
            if (_onlineusercache.Contains(dependkey))
            {
                string userkey = _onlineusercache[dependkey].ToString();
                _onlineusercache.Remove(userkey);
            }
            else
            {
                DAL.UpdateOnlineState(false, 0, new string[] { typeid });
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="loginstyle"></param>
        public void LoginOut(string typeid, LoginStyle loginstyle)
        {
            // Clears only the given terminal bits. The session is removed only when no terminal
            // remains; for example PCClient | APP logging out APP keeps PCClient online.
            string dependkey = StringExt.GetMd5HashCode(typeid) + conDependKey;
            if (_onlineusercache.Contains(dependkey))
            {
                string userkey = _onlineusercache[dependkey].ToString();
                bool shouldRemove = false;
                if (_onlineusercache[userkey] != null)
                {
                    ((LoginUserInfo)_onlineusercache[userkey]).LoginStyle = ((LoginUserInfo)_onlineusercache[userkey]).LoginStyle & ~loginstyle;
                    if (((LoginUserInfo)_onlineusercache[userkey]).LoginStyle == 0)
                    {
                        shouldRemove = true;
                    }
                }
                if (shouldRemove)
                {
                    _onlineusercache.Remove(userkey);
                }
            }


        }

        /// <summary>
        /// 获取在线用户数量
        /// </summary>
        /// <returns></returns>
        public long GetOnlineUserCount(bool includeOutSideEmployee = false)
        {
            // Skips dependency entries. With includeOutSideEmployee false, only users whose
            // IsInSide is true are counted.
            return (from cacheitem in _onlineusercache
                    where !cacheitem.Key.EndsWith(conDependKey) && (includeOutSideEmployee || ((LoginUserInfo)cacheitem.Value) != null && ((LoginUserInfo)cacheitem.Value).IsInSide)
                    select cacheitem
                  ).Count();
        }

        /// <summary>
        /// 判断用户是否已经缓存
        /// </summary>
        /// <param name="typed"></param>
        /// <returns></returns>
        public bool IsLogined(string typed)
        {
            return _onlineusercache.Contains(StringExt.GetMd5HashCode(typed) + conDependKey);
        }

        /// <summary>
        /// 根据key获取用户
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public LoginUserInfo Get(string key, bool throwNotLoginException = true)
        {
            // An empty key means no session. Depending on throwNotLoginException, this raises the
            // session-lost error or returns null.
            if (string.IsNullOrWhiteSpace(key))
            {
                if (throwNotLoginException)
                    throw new BusinessException(UILang.Base.USER_SESSION_LOST);
                else
                    return null;
            }
            // A recorded reason takes priority and is thrown even when throwNotLoginException is
            // false. It is deleted first, so a second call with the same key reports only session
            // lost.
            if (m_RemovedUserInfo.ContainsKey(key))
            {
                RemovedReason removedMsg = (RemovedReason)m_RemovedUserInfo[key];
                m_RemovedUserInfo.Remove(key);//临时信息使用后，立即移除
                throw new BusinessException(removedMsg.ReasonMsg);
            }
            else
            {
                object o = _onlineusercache.Get(key);

                if (o != null)
                    return o as LoginUserInfo;
                else if (throwNotLoginException)
                    throw new BusinessException(UILang.Base.USER_SESSION_LOST);
                else
                    return null;
            }
        }

        /// <summary>
        /// 根据用户主键和终端类别获取用户
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="loginstyle"></param>
        /// <returns></returns>
        public LoginUserInfo GetUserByTypeID(string typeid, LoginStyle loginstyle = LoginStyle.ALL)
        {
            // Without a dependency entry the key stays empty, and Get(key, false) then returns
            // null.
            string key = string.Empty;

            if (_onlineusercache.Contains(StringExt.GetMd5HashCode(typeid) + conDependKey))
            {
                key = (string)_onlineusercache.Get(StringExt.GetMd5HashCode(typeid) + conDependKey);
            }

            LoginUserInfo user = this.Get(key, false);
            if (user == null)
            {
                return null;
            }
            else
            {
                // With a specific style, the user is returned only if all of its bits are set. ALL
                // skips the check.
                if (loginstyle != LoginStyle.ALL)
                {
                    if ((user.LoginStyle & loginstyle) == loginstyle)
                    {
                        return user;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return user;
                }
            }
        }

        /// <summary>
        /// Lists the LoginUserInfo values of all user entries, leaving out dependency entries.
        /// </summary>
        public List<LoginUserInfo> GetAllOnlineUser()
        {
            return (from cacheitem in _onlineusercache.AsQueryable()
                    where !cacheitem.Key.EndsWith(conDependKey)
                    select (LoginUserInfo)cacheitem.Value).ToList<LoginUserInfo>();
        }

        /// <summary>
        /// 用户身份验证
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <param name="isLogined"></param>
        /// <returns></returns>
        public LoginUserInfo Login(string account, string password,out bool isLogined)
        {
            // Checks credentials and returns either the already cached user (isLogined true) or a
            // new, uncached LoginUserInfo with a fresh random cache key. The caller must pass the
            // new user to Add to put it online.
            try
            {
                isLogined = false; 
                DataRow userInfo;
                UserAuthenticationResultInfo result = DAL.AuthenticationUser(account, password, out userInfo);
                if (null != result.Error)
                {
                    // Each listed error type becomes a localized BusinessException.
                    // CrmCustomException passes through unchanged; any other exception is logged
                    // and wrapped in ProgramException.
                    switch (result.Error)
                    {
                        case UserAuthenticationErrorType.NoEmployee:
                            throw new BusinessException(UILang.Login.NOT_FIND_OPERATOR);
                        case UserAuthenticationErrorType.PasswordError:
                            throw new BusinessException(UILang.Login.ACCOUNTORPASSWRD_ERROR);
                        case UserAuthenticationErrorType.Lock:
                            throw new BusinessException(UILang.Login.ISLOCKLOGIN_ERROR);
                    }
                }

                // An existing session is returned instead of a new user, so the caller can reuse
                // its cache key.
                if (IsLogined(userInfo["Typeid"].ToString()))
                {
                    isLogined = true;
                    return Instance.GetUserByTypeID(userInfo["Typeid"].ToString());
                }

                LoginUserInfo newuser = new LoginUserInfo(userInfo);
                newuser.CacheKey = StringExt.GetMd5HashCode(Guid.NewGuid().ToString());
                return newuser; 
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 用户身份验证
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public LoginUserInfo Login(string userid, out bool isLogined)
        {
            // Same flow as the password overload, but the user is authenticated by user id alone.
            // GetWeiXinAuth uses this after it has already resolved the TypeID.
            try
            {
                isLogined = false;
                DataRow userInfo;
                UserAuthenticationResultInfo result = DAL.AuthenticationUser(userid, out userInfo);
                if (null != result.Error)
                {
                    switch (result.Error)
                    {
                        case UserAuthenticationErrorType.NoEmployee:
                            throw new BusinessException(UILang.Login.NOT_FIND_OPERATOR);
                        case UserAuthenticationErrorType.PasswordError:
                            throw new BusinessException(UILang.Login.ACCOUNTORPASSWRD_ERROR);
                        case UserAuthenticationErrorType.Lock:
                            throw new BusinessException(UILang.Login.ISLOCKLOGIN_ERROR);
                    }
                }

                if (IsLogined(userInfo["Typeid"].ToString()))
                {
                    isLogined = true;
                    return Instance.GetUserByTypeID(userInfo["Typeid"].ToString());
                }
                LoginUserInfo newuser = new LoginUserInfo(userInfo);
                newuser.CacheKey = StringExt.GetMd5HashCode(Guid.NewGuid().ToString());
                return newuser;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 清除所有用户的权限缓存
        /// </summary>
        public void ClearAllUserConfig()
        {
            // Every cached user's Config is cleared and set to null.
            IQueryable<KeyValuePair<string, object>> allUser = _onlineusercache.AsQueryable().Where(cacheitem => !cacheitem.Key.EndsWith(conDependKey));
            foreach (KeyValuePair<string, object> user in allUser)
            {
                ((LoginUserInfo)user.Value).Config.ClearConfig();
                ((LoginUserInfo)user.Value).Config = null;
            }
        }

        /// <summary>
        /// 清除指定用户的权限缓存
        /// </summary>
        /// <param name="Key">用户Key</param>
        public void ClearUserConfig(string Key)
        {
            // Takes a user cache key, not a TypeID; an unknown key is ignored.
            if (_onlineusercache.Contains(Key))
            {
                ((LoginUserInfo)_onlineusercache[Key]).Config.ClearConfig();
                ((LoginUserInfo)_onlineusercache[Key]).Config = null;
            }
        }

        /// <summary>
        /// 获取所有在线用户
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllOnlineUserTypeID()
        {
            // Lists the TypeID of every user entry; dependency entries are left out.
            return (from cacheitem in _onlineusercache.AsQueryable()
                    where !cacheitem.Key.EndsWith(conDependKey)
                    select ((LoginUserInfo)cacheitem.Value).TypeID).ToList<string>();
        }

        /// <summary>
        /// 获取所有pc终端登录
        /// </summary>
        /// <returns></returns>
        public string[] GetAllPcLoginedUserTypeID()
        {
            // Bitwise test: keeps users whose style includes the PCClient bit, whatever other
            // terminals they also have.
            return (from cacheitem in _onlineusercache.AsQueryable()
                    where !cacheitem.Key.EndsWith(conDependKey) && ((((LoginUserInfo)cacheitem.Value).LoginStyle & LoginStyle.PCClient) == LoginStyle.PCClient)
                    select ((LoginUserInfo)cacheitem.Value).TypeID).ToArray();
        }

        /// <summary>
        /// 清除所有在线用户
        /// </summary>
        public void Clear()
        {
            // Only dependency entries are removed. Their change monitors evict the user entries,
            // each raising the removal callback. The key list is built before removing so the
            // cache is not enumerated while it changes.
            foreach (string key in _onlineusercache.AsQueryable().Where(cacheitem => cacheitem.Key.EndsWith(conDependKey)).Select(item => item.Key).ToList())
            {
                _onlineusercache.Remove(key);
            }

            // Emptied after the dependencies are removed, dropping the reasons recorded here so
            // far.
            m_RemovedUserInfo.Clear();
        }

        /// <summary>
        /// 设置用户在特定应用程序域的ConnectionID 
        /// </summary>
        /// <param name="UserCacheKey"></param>
        /// <param name="ConnectionId"></param>
        public void SetUserConnectionId(string UserCacheKey, string ConnectionId)
        {
            // Get throws the session-lost error when the key is empty or not cached, so the
            // ConnectionID is set only on a live session.
            Instance.Get(UserCacheKey).ConnectionID = ConnectionId;
        }

        #region 微信Wap门户验证
        /// <summary>
        /// 保存微信Wap门户验证信息
        /// </summary>
        /// <param name="Auth"></param>
        /// <param name="userid"></param>
        public void SaveWeiXinAuthInfo(string Auth, string userid)
        {
            // Stores the mapping from a portal auth code to a user, which GetWeiXinAuth later
            // reads.
            DAL.SaveWeiXinAuth(Auth, userid);
        }

        /// <summary>
        /// 获取微信Wap/Mui门户验证
        /// </summary>
        /// <param name="Auth">门户认证码</param>
        /// <param name="userKey">用户缓存关键字</param>
        /// <returns></returns>
        public LoginUserInfo GetWeiXinAuth(string Auth, out string userKey)
        {
            //验证身份
            userKey = null;
            // Resolves the portal auth code to a TypeID; an unknown code ends with an exception.
            string typeid = DAL.GetWeiXinAuth(Auth);
            if (typeid == null)
            {
                throw new Exception("指定身份验证信息不存在");
            }
            LoginUserInfo user = GetUserByTypeID(typeid);
            //主动添加登录员工
            if (user == null)
            {
                bool isLogined;
                // A user who is not online is logged in by id and cached as WeiXinApp. Add writes
                // the session cache key into userKey on success.
                user = Login(typeid, out isLogined);
                user.LoginStyle = LoginStyle.WeiXinApp;
                if (!Add(user, LoginStyle.WeiXinApp, out userKey))
                {
                    throw new Exception("无法缓存身份验证信息");
                }
            }
            else
            {
                // An online user keeps the existing session, and its key is returned unchanged.
                userKey = user.CacheKey;
            }

            return user;
        }
        #endregion

        #region App门户
        /// <summary>
        /// 获取App在线用户
        /// </summary>
        /// <param name="AccessToken"></param>
        /// <returns></returns>
        public LoginUserInfo GetAppUser(string AccessToken)
        {
            // The access token is the user's cache key, so this is a throwing Get: an empty,
            // unknown or removed session raises BusinessException.
            return Get(AccessToken);
        }

        #endregion

        #endregion



    }
}
