/*
 * Logs a user in from the mobile client. It reads the device details, rejects accounts whose
 * MobileLanded flag is false, and runs hardware binding and login-limit checks through an external
 * plugin when that plugin is present. It then authenticates with UserLoginProcess.AppUserLogin.
 * Next it builds the list of module names the client may open: each comes from licensed modules in
 * ModuleValidateManager combined with view and special rights from RightManager. It returns one
 * User entity with identity, cache key, modules and photo URL. Any exception along the way ends in
 * a failed FetchResult carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.Frame.Const;
using ZalvoLio.Business.UserHome;

namespace ZalvoLio.Mobile.Bll
{
    public class UserLogin : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<CmdLight>(cmdJson);

                // Defaults to "1" when the key is missing or blank. A value that is not a string
                // becomes null through the as cast, and then matches no case in the device mapping
                // further down.
                string deviceType = "1";//（1=安卓 2=苹果手机 3=pad）
                if (cmd.Parameters.ContainsKey("deviceType") && !string.IsNullOrWhiteSpace(cmd.Parameters["deviceType"].ToString()))
                {
                    deviceType = cmd.Parameters["deviceType"] as string;
                }
                // Stays empty unless supplied, and is passed on to AppUserLogin.
                string deviceId = "";//mac 地址
                if (cmd.Parameters.ContainsKey("deviceId") && !string.IsNullOrWhiteSpace(cmd.Parameters["deviceId"].ToString()))
                {
                    deviceId = cmd.Parameters["deviceId"] as string;
                }
                UserManagerDAL uMdal = new UserManagerDAL();
                // Only an existing row whose MobileLanded is false blocks the login; when no row
                // comes back, the check is skipped.
                var dr = uMdal.SelectUserMobileLanded(cmd.Token.Id);
                if (dr != null)
                {
                    var mobileLanded = Convert.ToBoolean(dr["MobileLanded"]);
                    if (!mobileLanded)
                    {
                        throw new Exception("您的账号已被禁止手机登陆，请联系管理员。");
                    }
                }
                // The hardware steps run only when the binding plugin service is registered. They
                // also need a row for the account, since the plugin works with its
                // InnerObjectTypeID rather than the account name.
                if (ZalvoLio.OutSidePlugInterfaceManager.Manager.Instance.CheckServiceExists(typeof(ZalvoLio.OutSidePlugInterface.IPlugin_BindHardwareInfo)))
                {
                    //动态库存在
                    //根据id获取占有的typeid
                    var ueNode = uMdal.SelectUserTypeID(cmd.Token.Id);
                    if (ueNode != null)
                    {
                        var inPowerTypeID = ueNode["InnerObjectTypeID"].ToString();
                        // When the token carries new hardware, Login runs first and AddMac then
                        // binds cmd.Token.Hardware to that TypeID. A null password is sent as an
                        // empty string.
                        if(cmd.Token.HasAddHardware)
                        {
                            bool isLogined;
                            ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance.Login(cmd.Token.Id, cmd.Token.Password ?? "", out isLogined);//验证账号密码后才绑定
                            ZalvoLio.OutSidePlugInterfaceManager.Manager.Instance.BindHardwareInfoPlug.AddMac(inPowerTypeID, cmd.Token.Hardware, 2);//2为手机登陆
                        }
                        //为 inpowertypdID进行判断是否有登陆权限
                        var validateResult = ZalvoLio.OutSidePlugInterfaceManager.Manager.Instance.BindHardwareInfoPlug.CheckLoginLimit(inPowerTypeID, new ZalvoLio.Business.MyTask.ExceptionTimeManager(new LoginUserInfo { TypeID = inPowerTypeID }).CheckWorkday(DateTime.Today, inPowerTypeID), true, cmd.Token.Hardware);
                        if (validateResult != null)
                        {
                            if ("1" != validateResult["code"].ToString())
                            {
                                throw new Exception(validateResult["error"].ToString());
                            }
                        }
                    }
                
                }
                //检查是否允许多设备登录
                LoginStyle loginStyle = LoginStyle.NULL;
                // Device "1" maps to Android and "3" maps to APP. Any other value, including "2",
                // leaves LoginStyle.NULL.
                if (deviceType == "1")
                {
                    loginStyle = LoginStyle.Android;
                }
                else if (deviceType == "3")
                {
                    loginStyle = LoginStyle.APP;
                }
                string outmsg;
                // The outmsg filled in here is sent back as Msg when the login succeeds.
                var user = UserLoginProcess.AppUserLogin(new LoginModel { AccountName = cmd.Token.Id, Password = cmd.Token.Password }, loginStyle, deviceId, out outmsg);

                // Licensed modules for this user. Most entries added below also need a view right,
                // but Chat and Evaluate need only the licence.
                var softmodule = ModuleValidateManager.Instance.ModulesOfHasRight(user.TypeID);
                bool isCrmEnabled = softmodule.Contains(SoftWareMoudle.Crm);
                bool isRmaEnabled = softmodule.Contains(SoftWareMoudle.Rma);
                bool isSrmEnabled = softmodule.Contains(SoftWareMoudle.Srm);
                bool isProEnabled = softmodule.Contains(SoftWareMoudle.Product);
                bool isErpEnabled = softmodule.Contains(SoftWareMoudle.Erp);
                bool isBIEnabled = softmodule.Contains(SoftWareMoudle.BI);
                bool isOAEnabled = softmodule.Contains(SoftWareMoudle.Oa);
                bool isContacterEnabled = softmodule.Contains(SoftWareMoudle.Contacter);
                bool isBulletinEnabled = softmodule.Contains(SoftWareMoudle.Bulletin);
                bool isMyTaskEnabled = softmodule.Contains(SoftWareMoudle.MyTask);
                bool isWorkAttendanceEnabled = softmodule.Contains(SoftWareMoudle.WorkAttendance);
                bool isChatEnabled = softmodule.Contains(SoftWareMoudle.Chat);
                bool isEvaluateEnabled = softmodule.Contains(SoftWareMoudle.Evaluate);

                RightManager rightManager = new RightManager(user);
                // Keys are RightModuleViewType names and values are cast straight to bool. A
                // module is added only when it is licensed, its key is present and the value is
                // true.
                var rights = rightManager.GetAllModuleViewRights2();
                var specialRight = rightManager.GetAllSpecialRights();
                List<string> modules = new List<string>();
                if (isCrmEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Crm.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Crm.ToString()])
                        {
                            modules.Add(SoftWareMoudle.Crm.ToString());
                        }
                    }
                }
                //任务
                var myTaskButton = RightModuleViewType.Btn_MyTask.ToString();
                if (rights.ContainsKey(myTaskButton) && ((bool)rights[myTaskButton]))
                {
                    modules.Add(myTaskButton);
                }

                if (isRmaEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Rma.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Rma.ToString()])
                        {
                            modules.Add(SoftWareMoudle.Rma.ToString());
                        }
                    }
                }
                if (isSrmEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Srm.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Srm.ToString()])
                        {
                            modules.Add(SoftWareMoudle.Srm.ToString());
                        }
                    }
                }
                if (isProEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Product.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Product.ToString()])
                        {
                            modules.Add(SoftWareMoudle.Product.ToString());
                        }
                    }
                }
                if (isErpEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Erp.ToString()))
                    {
                        // ERP also needs the SetPrice special right set to Yes, so a view right
                        // alone does not add it.
                        if ((bool)rights[RightModuleViewType.Btn_Erp.ToString()] && rightManager.GetSpecialRight(RightModuleSpecialType.SetPrice) == SpecialRightType.Yes)
                        {
                            modules.Add(SoftWareMoudle.Erp.ToString());
                        }
                    }
                }
                if (isBIEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_BI.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_BI.ToString()])
                        {
                            modules.Add(SoftWareMoudle.BI.ToString());
                        }
                    }
                }
                // The Oa entry is governed by the Btn_Customer view right.
                if(isOAEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Customer.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Customer.ToString()])
                        {
                            modules.Add(SoftWareMoudle.Oa.ToString());
                        }
                    }
                }
                // The literal "Contacter" is added when Oa is licensed and Btn_Contacter is
                // granted. The Contacter module entry below uses Btn_Contact instead.
                if (isOAEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Contacter.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Contacter.ToString()])
                        {
                            modules.Add("Contacter");
                        }
                    }
                }
                if (isContacterEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Contact.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Contact.ToString()])
                        {
                            modules.Add(SoftWareMoudle.Contacter.ToString());
                        }
                    }
                }
                if (isBulletinEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Notice.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Notice.ToString()])
                        {
                            modules.Add(SoftWareMoudle.Bulletin.ToString());
                        }
                    }
                }
                if (isMyTaskEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_Schedule.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_Schedule.ToString()])
                        {
                            modules.Add(SoftWareMoudle.MyTask.ToString());
                        }
                    }
                }
                if (isWorkAttendanceEnabled)
                {
                    if (rights.ContainsKey(RightModuleViewType.Btn_WorkAttendance.ToString()))
                    {
                        if ((bool)rights[RightModuleViewType.Btn_WorkAttendance.ToString()])
                        {
                            //判断是否有销售任务解析权限
                            modules.Add(SoftWareMoudle.WorkAttendance.ToString());
                            //销售任务分析
                            if (user.IsAdmin || (specialRight.ContainsKey(RightModuleSpecialType.ViewSalesTaskAnalyze.ToString()) && (bool)specialRight[RightModuleSpecialType.ViewSalesTaskAnalyze.ToString()])) {
                                // SalesTaskAnalyze is checked only after WorkAttendance has been
                                // added. Admins get it outright; other users need the
                                // ViewSalesTaskAnalyze special right set to true.
                                modules.Add("SalesTaskAnalyze");
                            }
                        }
                    }
                }
                if (isChatEnabled)
                {
                    modules.Add(SoftWareMoudle.Chat.ToString());
                }
                if (isEvaluateEnabled)
                {
                    modules.Add(SoftWareMoudle.Evaluate.ToString());
                }
                // "MDWL" is added when the partner lookup returns entities and the first one is
                // enabled.
                var partnerCorps = GetPartnerCorp.GetCorps("MDWL");
                if (partnerCorps.Entities != null && ((PartnerCorp)partnerCorps.Entities[0]).Enable)
                {
                    modules.Add("MDWL");
                }
                PersonalManager pm = new PersonalManager(user);
                string headPhotoUrl = pm.GetEmployeePhoto(user.TypeID);
                if (String.IsNullOrWhiteSpace(headPhotoUrl))
                { 
                    // Users without an employee photo get this default image path.
                    headPhotoUrl= "/Resources/imgs/crm90/welcome/no-photo.jpg";
                }

                return new FetchResult()
                {
                    IsSuccess = true,
                    Entities = new List<object>() 
                    { 
                        new User()
                        { 
                            // Uhash carries the user's CacheKey, and Modules lists the names
                            // gathered above in the order they were added.
                            Id = user.UserID.ToString(), 
                            TypeId = user.TypeID,
                            Name = user.Name,
                            DepartmentTypeId=user.DepartmentTypeId,
                            DepartmentName = user.DepartmentName,
                            SerialNumber=user.SerialNumber,
                            IsAdmin = user.IsAdmin,
                            Uhash = user.CacheKey,
                            Modules=modules,
                            HeadPicture= headPhotoUrl
                        }
                    },
                    Msg = outmsg
                };
            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }

        /// <summary>
        /// Checks licence state for non-trial installs. An expired licence throws. An unregistered
        /// dog gets 30 days from StartUseDate: after that it throws, and before that error receives
        /// a notice with the days left.
        /// </summary>
        private void ValidateSoftwareDog(out string error)
        {
            error = null;
            //获取产品加密狗信息
            if (!Configuration.Instance.isTrialVer)
            {
                if (Configuration.Instance.Expired)
                {
                    throw new Exception(UILang.Login.LOGIN_Expired_ERROR);
                }
                if (!Configuration.Instance.isDogRegistered)
                {
                    //如果当天小于（开始使用日期+30）则只提示，否则拒绝登陆
                    DateTime today = DateTime.Today;
                    DateTime startUseDate = Convert.ToDateTime(Configuration.Instance.StartUseDate);

                    if ((today - startUseDate) > TimeSpan.FromDays(30))
                    {
                        throw new Exception(UILang.Login.LOGIN_DOGREISTER_ERROR);
                    }
                    // For example, a start date 10 days before today gives 30 - 10 = 20 days left.
                    // Exactly 30 days is not greater than the limit, so it gives 0 and still only
                    // warns.
                    error = String.Format(UILang.Login.LOGIN_DOGREISTER_INFO, 30 - (today - startUseDate).Days);
                }
            }
        }

        /// <summary>
        /// 模块过期验证
        /// </summary>
        /// <param name="userInfo"></param>
        private void ValidateModuleUserCountLimit(LoginUserInfo userInfo)
        {
            //模块注册验证
            string error = String.Empty;
            // When the user-count check fails, the error text from ValidateModulesUserCount is
            // thrown.
            if (!ModuleValidateManager.Instance.ValidateModulesUserCount(userInfo.TypeID, out error))
            {
                throw new Exception(error);
            }
        }
    }
}
