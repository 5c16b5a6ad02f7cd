/*
 * Manages the WeChat enterprise-account side of the CRM: it saves corp and app settings, checks
 * with the WeChat server which apps are installed, builds nested menu trees from menu rows, and
 * handles batch-task callbacks and sign-in scan events. Instance methods mostly forward to the
 * data-access object held in dal. GetCompanyInfo and the static methods create their own
 * data-access object instead. GetMenuList starts at rows whose MenuParentID is 0 and calls
 * CreateMenuItem, which recurses through child rows. AsyncTaskFinishedNotify loads and deletes the
 * stored task, queries the job result, updates sync times and sends an internal message to the
 * task's creator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using ZalvoLio.Common;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.QRCode;

namespace ZalvoLio.Business.WeiXinManage
{
    public class CRMWeixin : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and shared by all instance methods of this object;
        /// static methods do not use it.
        /// </summary>
        private CRMWeixinDal dal;
        //微信内部地址正则表达式
        const string httpcheck = @"((http|https)://)(([a-zA-Z0-9\._-]+\.[a-zA-Z]{2,6})|([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}))(:[0-9]{1,4})*(/[a-zA-Z0-9\&%_\./-~-]*)?";
        public CRMWeixin(LoginUserInfo curUser)
            : base(curUser)
        {
            dal = new CRMWeixinDal();
        }

        /// <summary>
        /// 清除企业号配置数据。
        /// </summary>
        public void ClearConfig()
        {
            this.dal.ClearConfig();
        }

        /// <summary>
        /// 保存企业号配置数据
        /// </summary>
        /// <param name="model"></param>
        public void AddOrEditCompany(CRMWeiXinCompanyInfo model)
        {
            // A return of -1 is treated as a missing CorpID and raised as an exception; every
            // other return value counts as success.
            var row = this.dal.InsertOrUpdateCompany(model);
            if (row == -1)
            {
                throw new Exception("企业CorpID不能为空。");
            }
        }

        /// <summary>
        /// 修改是否显示企业微信
        /// </summary>
        public void UpdateCompanyQyWeiXinSet(bool isQyWeiXin)
        {
            this.dal.UpdateCompanyQyWeiXinSet(isQyWeiXin);
        }

        /// <summary>
        /// 查询企业号信息
        /// </summary>
        /// <returns></returns>
        public CRMWeiXinCompanyInfo GetCompanyInfo()
        {
            // Uses a new data-access instance rather than dal and reads only the first row. It
            // returns null when there are no rows, and GetAppList checks for that null.
            var dt = new CRMWeixinDal().SelectCompanyInfo();
            if (dt != null && dt.Rows.Count > 0)
                return new CRMWeiXinCompanyInfo(dt.Rows[0]);
            return null;
        }

        /// <summary>
        /// 保存应用信息
        /// </summary>
        /// <param name="model"></param>
        public void AddOrEditApp(CRMWeiXinAppInfo model)
        {
            // Unlike AddOrEditCompany, any non-zero return counts as failure, so the data layer
            // must return 0 on success.
            var row = this.dal.InsertOrUpdateApp(model);
            if (row != 0)
            {
                throw new Exception("应用Key不能为空。");
            }
        }

        /// <summary>
        /// 检查是否安装应用
        /// </summary>
        /// <returns></returns>
        public bool GetNoSetAppList()
        {
            // Returns true only when the query yields no rows (null or empty table); it returns a
            // flag, not a list.
            var dt = this.dal.SelectNoSetAppList();
            if (dt != null && dt.Rows.Count > 0) return false;
            return true;
        }

        /// <summary>
        /// 修改任务状态
        /// </summary>
        public void EditAppReleaseMenu(string Controller, string callBackAction)
        {
            this.dal.UpdateAppReleaseMenu(Controller, callBackAction);
        }

        /// <summary>
        /// 获取应用
        /// </summary>
        /// <returns></returns>
        public CRMWeiXinAppInfo GetCRMWeiXinAppInfo(string Controller, string callBackController)
        {
            // Throws when no row matches. A blank AES key or token is filled with a generated
            // value on the returned model only; nothing here writes it back to the database.
            var dt = this.dal.SelectAppInfo(Controller, callBackController);
            if (dt != null && dt.Rows.Count > 0)
            {
                var model = new CRMWeiXinAppInfo(dt.Rows[0]);
                if (string.IsNullOrEmpty(model.WeiXinAppEncodingAESKey))
                    model.WeiXinAppEncodingAESKey = WeiXinUtil.GetAppAESKey();
                if (string.IsNullOrEmpty(model.WeiXinAppToken))
                    model.WeiXinAppToken = WeiXinUtil.GetAppToken();
                return model;
            }
            else
            {
                throw new Exception("应用不存在。");
            }
        }

        /// <summary>
        /// 查询企业号CRM应用列表
        /// 2014-04-21 修改为从微信服务端读取应用安装状态
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<CRMWeiXinAppInfo> GetAppList(bool checkinstalled = true)
        {
            // All apps are loaded first; InstallStatus is filled in only when checkinstalled is
            // true, otherwise it stays as loaded from the row.
            var ltemp = new List<CRMWeiXinAppInfo>();

            var dt = this.dal.SelectAppList();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ltemp.Add(new CRMWeiXinAppInfo(dr));
                }
            }
            if (checkinstalled)
            {
                var companyInfo = GetCompanyInfo();
                // In this branch each app is checked with its own server call. In the other branch
                // one app list, fetched with the address-book token, covers all apps.
                if (companyInfo != null && companyInfo.isQyWeiXin)
                {
                    ltemp.ForEach(item =>
                                      {
                                          // An app ID of 0 means the app was never bound to a
                                          // server agent, so it is reported as not installed
                                          // without any server call.
                                          if (item.WeiXinAppID == 0)
                                          {
                                              item.InstallStatus = "未安装";
                                              return;
                                          }
                                          //查询相应应用是否安装在服务端：安装不代表激活 
                                          var at = CRMWeixinAppManager.Instance.GetApp(item.WeiXinAppKey).AccessToken;
                                          var re = WeiXinAppManager.GetQyWeiXinApp(at.Access_Token,
                                                                                     item.WeiXinAppID);
                                          item.InstallStatus = re.errcode == 0 ? "已安装" : "未知";
                                      });
                }
                else
                {
                    // Status per app: ID 0 gives "未安装"; a failed list call gives "未知"; otherwise
                    // the app is "已安装" only if some agentid string equals the ID. Example: ID 5
                    // with agentid "5" in agentlist gives "已安装", and a missing or null agentlist
                    // gives "未安装".
                    var re =
                        WeiXinAppManager.GetWeiXinServerAppList(
                            CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token);
                    ltemp.ForEach(
                        item =>
                        {
                            item.InstallStatus = item.WeiXinAppID == 0
                                                     ? "未安装"
                                                     : re.errcode == 0
                                                           ? re.errcode == 0 && re.agentlist != null &&
                                                             re.agentlist.Find(
                                                                 app =>
                                                                 app.agentid == item.WeiXinAppID.ToString()) != null
                                                                 ? "已安装"
                                                                 : "未安装"
                                                           : "未知";
                        });

                }

            }
            // No paging is done, so TotalCount always equals the number of loaded apps.
            return new ListAndTotalCount<CRMWeiXinAppInfo>()
                       {
                           List = ltemp,
                           TotalCount = ltemp.Count
                       };
        }

        /// <summary>
        /// 获取所有的企业员工列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllCRMEmployeeList()
        {
            return this.dal.SelectAllCRMEmployeeList();
        }


        /// <summary>
        /// 获取增量的企业员工列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetIncrementalCRMEmployeeList(string departmentTypeId, string txtKeywords, string style,
                                                       bool IncludeChildDepartment, bool onlySelSyncData)
        {
            // All filter arguments are forwarded unchanged to the data layer.
            return this.dal.SelectIncrementalCRMEmployeeList(departmentTypeId, txtKeywords, style,
                                                             IncludeChildDepartment, onlySelSyncData);
        }

        /// <summary>
        /// 根据职员TypeID获取增量的企业员工列表
        /// </summary>
        ///  <param name="employeeTypeId">职员TypeID</param>
        /// <returns></returns>
        public DataTable GetIncrementalCRMEmployeeByTypeID(string employeeTypeId)
        {
            return this.dal.SelectIncrementalCRMEmployeeByTypeID(employeeTypeId);
        }


        /// <summary>
        /// 修改企业员工同步时间为Null
        /// </summary>
        /// <param name="lst"></param>
        public void UpdateCRMEmployeeSyncTimeToNull(List<string> lst)
        {
            this.dal.UpdateCRMEmployeeSyncTimeToNull(lst);
        }

        /// <summary>
        /// 检查是否同步部门
        /// </summary>
        /// <returns></returns>
        public bool GetNoSyncDeptList()
        {
            // Same pattern as GetNoSetAppList: true only when no rows come back.
            var dt = this.dal.SelectNoSyncDeptList();
            if (dt != null && dt.Rows.Count > 0) return false;
            return true;
        }

        /// <summary>
        /// 保存任务
        /// </summary>
        /// <param name="model"></param>
        public void SaveAsyncTask(CRMWeiXinAsyncTask model)
        {
            // The creator is set from the current user before insert. AsyncTaskFinishedNotify
            // later reads TaskCreator as the receiver of the result message. Any non-zero insert
            // result raises an exception.
            model.TaskCreator = CurrentUserInfo.TypeID;
            var row = this.dal.InsertAsyncTask(model);
            if (row != 0)
            {
                throw new Exception("任务ID不能为空。");
            }
        }

        /// <summary>
        /// 创建菜单项
        /// </summary>
        WeiXinMenu CreateMenuItem(DataTable dt, DataRow item, string webFullPath)
        {
            string tempurl;
            // Child rows are found by matching MenuParentID against this row's MenuID in the same
            // table. The filter text is built by concatenating the value.
            var drrows = dt.Select(" MenuParentID=" + item["MenuID"]);
            var m = new WeiXinMenu
                {
                    name = item["MenuName"].ToString()
                };
            // A row with no children becomes a leaf with a type plus a url or key. A row with
            // children gets only its name and sub_button, with no type.
            if (drrows == null || drrows.Length == 0)
            {
                // Menu type names that do not parse fall back to click.
                m.type = GetWeiXinMenuType(item["MenuType"].ToString());
                tempurl = item["MenuKey"].ToString();
                switch (m.type)
                {
                    case WeiXinMenuType.view:
                        //微信内部地址
                        if (!Regex.IsMatch(tempurl, httpcheck))
                        {
                            //appKey的前后都去掉"/"
                            string appKey = item["AppKey"].ToString().TrimStart('/').TrimEnd('/');
                            if (!tempurl.StartsWith("/"))
                                tempurl = "/" + tempurl;
                            tempurl = appKey + tempurl;
                            if (!tempurl.StartsWith("/"))
                                tempurl = "/" + tempurl;
                            tempurl = webFullPath + tempurl;
                        }
                        m.url = tempurl;
                        break;
                    //向CRM服务器激活异步通知事件
                    case WeiXinMenuType.click:
                    case WeiXinMenuType.scancode_push:
                        m.key = tempurl;
                        break;
                    // These event types carry the key plus an empty sub_button list.
                    case WeiXinMenuType.scancode_waitmsg:
                    case WeiXinMenuType.pic_sysphoto:
                    case WeiXinMenuType.pic_photo_or_album:
                    case WeiXinMenuType.pic_weixin:
                    case WeiXinMenuType.location_select:
                        m.key = tempurl;
                        m.sub_button = new List<WeiXinMenu>();
                        break;
                }
            }
            else
            {
                var mitems = new List<WeiXinMenu>();
                // Children are built recursively in the order dt.Select returns them. Each child
                // can itself be a leaf or a parent.
                foreach (DataRow childItem in drrows)
                {
                    var childm = CreateMenuItem(dt, childItem, webFullPath);
                    mitems.Add(childm);
                }
                m.sub_button = mitems;
            }
            return m;
        }

        /// <summary>
        /// 获取菜单列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<WeiXinMenu> GetMenuList(string appKey, string appDefaultCallBackAction)
        {
            var dt = this.dal.SelectMenuList(appKey, appDefaultCallBackAction);
            var lst = new List<WeiXinMenu>();
            if (dt != null && dt.Rows.Count > 0)
            {
                //回调基地址
                string webFullPath = CRMWeixinAppManager.Instance.WeiXinCallBackBaseUrl;
                // "mp" is appended with no separator, so the base URL must already end the way the
                // menu URLs expect.
                webFullPath += "mp";
                // Only rows whose MenuParentID is 0 start a tree, so rows whose parent ID matches
                // no row are never reached.
                var rootnodes = dt.Select(" MenuParentID=0");
                foreach (var item in rootnodes)
                {
                    var m = CreateMenuItem(dt, item, webFullPath);
                    lst.Add(m);
                }
            }
            return lst;
        }

        WeiXinMenuType GetWeiXinMenuType(string mName)
        {
            WeiXinMenuType menuType;
            // Uses the case-sensitive TryParse overload, so "Click" or an empty string falls back
            // to click. A numeric string parses to that enum value even when no member is defined
            // for it.
            return Enum.TryParse(mName, out menuType) ? menuType : WeiXinMenuType.click;
        }

        /// <summary>
        /// 企业号异步任务执行完成回调方法
        /// </summary>
        public static void AsyncTaskFinishedNotify(string acesstoken, WeiXinAsyncEventMessage message)
        {
            // Static, so it creates its own data-access object. The task is read before it is
            // deleted so its type and creator are still at hand. The delete runs whether or not
            // the task was found.
            var dal = new CRMWeixinDal();
            var task = dal.QueryAsyncTask(message.BatchJob.JobId);
            //删除任务
            dal.DeleteAsyncTask(message.BatchJob.JobId);
            StringBuilder msgContent = new StringBuilder();
            if (task != null)
            {
                // Each task type queries the job result with its matching error-result type. Task
                // types not listed add nothing to the message.
                switch (task.WeiXinAsyncTaskType)
                {
                    case WeiXinAsyncTaskType.BatchDep://更改通讯录
                        var dmr = WeiXinAsyncTaskQueryManager<WeiXinAsyncDepErrResult>.QueryAsyncTaskResult(acesstoken,
                                                                                                            message.
                                                                                                                BatchJob.
                                                                                                                JobId);
                        if (dmr.errcode == 0)
                        {
                            // Status 1, 2 and 3 each add one line; any other status adds nothing.
                            switch (dmr.status)
                            {
                                case 1:
                                    msgContent.AppendLine("微信企业号同步组织结构任务开始执行。");
                                    break;
                                case 2:
                                    msgContent.AppendLine("微信企业号同步组织结构任务进行中。");
                                    break;
                                case 3:
                                    msgContent.AppendLine("微信企业号同步组织结构任务执行完成。");
                                    //更新同步状态
                                    var lstsucc = new List<int>();
                                    var lsterr = new List<int>();
                                    // Each partyid is converted to int, and a non-numeric ID
                                    // throws out of this callback. Failed departments are also
                                    // written into the message text, and each list updates its
                                    // sync time through a separate call.
                                    if (dmr.result.Count > 0)
                                    {
                                        foreach (var item in dmr.result)
                                        {
                                            if (item.errcode != 0)
                                            {
                                                msgContent.AppendLine("部门ID：" + item.partyid + "，错误消息：" + item.errmsg);
                                                lsterr.Add(Convert.ToInt32(item.partyid));
                                            }
                                            else
                                            {
                                                lstsucc.Add(Convert.ToInt32(item.partyid));
                                            }
                                        }
                                    }
                                    if (lstsucc.Count > 0)
                                    {
                                        dal.UpdateSuccCRMDepartmentSyncTime(lstsucc);
                                    }
                                    if (lsterr.Count > 0)
                                    {
                                        dal.UpdateErrCRMDepartmentSyncTime(lsterr);
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            msgContent.AppendLine("微信企业号查询任务失败：" + dmr.errmsg);
                        }
                        break;
                    case WeiXinAsyncTaskType.BatchCallAttention://通知关注
                        var rmr = WeiXinAsyncTaskQueryManager<WeiXinInviteuserErrResult>.QueryAsyncTaskResult(acesstoken,
                                                                                                              message.
                                                                                                                  BatchJob
                                                                                                                  .JobId);
                        if (rmr.errcode == 0)
                        {
                            // Status lines only; this task type changes no sync data.
                            switch (rmr.status)
                            {
                                case 1:
                                    msgContent.AppendLine("微信企业号要求成员关注任务开始执行");
                                    break;
                                case 2:
                                    msgContent.AppendLine("微信企业号要求成员关注任务进行中");
                                    break;
                                case 3:
                                    msgContent.AppendLine("微信企业号要求成员关注任务执行完成");
                                    break;
                            }
                        }
                        else
                        {
                            msgContent.AppendLine("微信企业号查询任务失败：" + rmr.errmsg);
                        }
                        break;
                    case WeiXinAsyncTaskType.BatchUser://批量职员
                        var umr = WeiXinAsyncTaskQueryManager<WeiXinAsyncUserErrResult>.QueryAsyncTaskResult(acesstoken,
                                                                                                            message.
                                                                                                                BatchJob.
                                                                                                                JobId);
                        if (umr.errcode == 0)
                        {
                            switch (umr.status)
                            {
                                case 1:
                                    msgContent.AppendLine("微信企业号同步职员任务开始执行");
                                    break;
                                case 2:
                                    msgContent.AppendLine("微信企业号同步职员任务进行中");
                                    break;
                                case 3:
                                    msgContent.AppendLine("微信企业号同步职员任务执行完成");
                                    //更新同步状态
                                    var lstsucc = new List<string>();
                                    // Only successful user IDs have their sync time updated.
                                    // Failures appear only in the message text.
                                    if (umr.result.Count > 0)
                                    {
                                        foreach (var item in umr.result)
                                        {
                                            if (item.errcode != 0)
                                            {
                                                msgContent.AppendLine("职员TypeID：" + item.userid + "，错误消息：" + item.errmsg);
                                            }
                                            else
                                            {
                                                lstsucc.Add(item.userid);
                                            }
                                        }
                                    }
                                    if (lstsucc.Count > 0)
                                    {
                                        dal.UpdateSuccCRMEmployeeSyncTime(lstsucc);
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            msgContent.AppendLine("微信企业号查询任务失败：" + umr.errmsg);
                        }
                        break;
                }
                // A message is sent only when some text was collected, so an unknown task type or
                // status sends nothing. The sender is the fixed admin ID, the receiver is the task
                // creator, and the JobId links the message to the job.
                if (msgContent.Length > 0)
                {
                    var msgManagerDal = new MessageManagerDAL();
                    var model = new CrmImMessageInfo
                                    {
                                        BeginSendTime = DateTime.Now,
                                        Content = msgContent.ToString(),
                                        CreateTime = DateTime.Now,
                                        SenderTypeID = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID,
                                        SenderName = "管理员",
                                        ReceiverTypeID = task.TaskCreator,
                                        ReceiverName = task.TaskCreatorName,
                                        IsRead = false,
                                        MsgType = MessageType.Normal,
                                        SourceType = MessageSourceType.WeiXinAsyncTaskFinishedNotify,
                                        SourceTypeID = message.BatchJob.JobId
                                    };
                    // The recipient list holds only the task creator.
                    msgManagerDal.InsertMessage(model, new List<string> {task.TaskCreator});
                }
            }
        }

        /// <summary>
        /// 签到扫码事件
        /// </summary>
        /// <param name="message"></param>
        public static bool SaveSignScanCodeEventMessage(WeiXinMenuScanCodeEventMessage message, out string ErrMsg)
        {
            // ErrMsg stays empty on success.
            ErrMsg = "";
            try
            {
                CrmBizObjectType objectType;
                string objectTypeId;
                DateTime? signDateTime;
                // Splits the scanned text into object type, object ID and optional sign time.
                QRCodeManager.GetQrCodeValue(message.ScanCodeInfo.ScanResult, out objectType, out objectTypeId,
                                             out signDateTime);
                //插入到系统数据库
                var dal = new CRMWeixinDal();
                // Stores the scanning user, the WeChat creation time converted to a .NET DateTime,
                // the parsed values and the raw scan text.
                dal.InsertSignScanCodeResult(message.FromUserName, objectType, objectTypeId, WeiXinUtil.ConvertWeiXinDateTime2Net(message.CreateTime), signDateTime, message.ScanCodeInfo.ScanResult);
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = string.Format("保存微信菜单签到扫码结果失败:{0}", ex);
                CrmLogger.Write(string.Format("保存微信菜单签到扫码结果失败:{0}", ex));
                return false;
            }

        }

        /// <summary>
        /// 下发安装、修改完菜单
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="AppWhere"></param>
        public void ExecWeiXinMenu(string sql,string AppWhere)
        {
            // Empty or whitespace scripts are rejected before any server call is made.
            if (string.IsNullOrWhiteSpace(sql))
            {
                throw new Exception("微信菜单脚本不能为空。");
            }
            //删除服务器菜单
            var dt = this.dal.SelectDelApp(AppWhere);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var app = CRMWeixinAppManager.Instance.GetApp(dr["AppKey"].ToString());
                    if (app != null)
                        WeiXinMenuManger.DelMenu(app.AccessToken.Access_Token, app.AppInfo.WeiXinAppID.ToString());
                }
            }
            //写入数据库最新菜单，由下次同步菜单触发程序调用微信相关方法
            this.dal.InsertWeiXinMenu(sql);
        }


    }
}
