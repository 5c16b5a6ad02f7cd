/*
 * Gathers what the mobile app needs before login and returns it as one InitInfo. That covers the
 * current version record for the requested client type, plus feature flags and IM server settings
 * from system configuration. Any exception inside the try becomes IsSuccess false with the
 * exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using System.Data.SqlClient;
using ZalvoLio.PubBusiness.ProductModules;

using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Model;
using ZalvoLio.OutSidePlugInterface;
using ZalvoLio.OutSidePlugInterfaceManager;
using Newtonsoft.Json;


namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 登录前初始化
    /// </summary>
    public class LoginBeforeInit : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
             // Parsed before the try, so a JSON error here reaches the caller rather than a failed
             // FetchResult.
             string versionType = (JsonConvert.DeserializeObject<CmdLight>(cmdJson).Parameters as IDictionary<string,object>)["versionType"] as string;
            try
            {
                bool hasWorkLeavePlug = false;
                bool hasBindHardware = false;
                // HasWorkLeavePlug is always reported as true; only HasBindHardware depends on a
                // check.
                hasWorkLeavePlug = true;

                // The number is cast to MobileType and its name string, not the number, is bound
                // to @VersionType; TOP 1 with IsCurrent = 1 picks a single current row for that
                // type.
                var cmd = CmdHelper.CommandText<VersionInfo>();
                cmd.Parameters = new List<DbParam>
                {
                    CmdHelper.CreateParam("@VersionType", ((MobileType)Convert.ToInt32(versionType)).ToString())
                };
                cmd.Text = "SELECT TOP 1 * FROM dbo.CRM_MobileVersion WHERE IsCurrent = 1 AND VersionType=@VersionType";
                var versionResult = DbContext.Execute(cmd);

                VersionInfo versionInfo;
                if (versionResult != null && versionResult.Entities.Count > 0)
                {
                    // HTML <br /> tags in Remark become newline characters for the app; a null
                    // Remark would throw and end in the catch.
                    versionResult.Entities.Cast<VersionInfo>().ToList().ForEach(o =>
                    {
                        o.Remark = o.Remark.Replace("<br />", "\n");
                    });

                    versionInfo = (VersionInfo)versionResult.Entities[0];
                }
                else
                {
                    // With no current version row, an empty VersionInfo is returned rather than a
                    // failure.
                    versionInfo = new VersionInfo();
                }

                //是否显示系统知识库
                var bbsInfo = SystemConfigManager.Create<BbsConfigInfo>(true);
                var scheduleInfo = SystemConfigManager.Create<ActionConfigInfo>(true);
                // HasBindHardware is true only when a plugin service for IPlugin_BindHardwareInfo
                // is registered.
                if (OutSidePlugInterfaceManager.Manager.Instance.CheckServiceExists(typeof(IPlugin_BindHardwareInfo)))
                {
                    hasBindHardware = true;
                }

                var isEssenceCRM = ModuleValidateManager.Instance.IsEssenceCRM;

                var systemConfig = SystemConfigManager.Create<SystemConfigInfo>(false);
                return new FetchResult
                {
                    IsSuccess = true,
                    Entities = new List<object>
                    {
                        new InitInfo
                        {
                            // BBSShowDay goes through Convert.ToInt32, so a non-numeric value
                            // throws into the catch.
                            HasWorkLeavePlug = hasWorkLeavePlug,
                            Version =versionInfo, 
                            BbsShowDay = Convert.ToInt32(bbsInfo.BBSShowDay),
                            ShowBBSAnnex =bbsInfo.BBSShowAnnex,
                            ShowScheduleAnnex = scheduleInfo.ScheduleShowAnnex,
                            EnableScore = scheduleInfo.TaskAssessEnable,
                            EnableMonthGoal = scheduleInfo.MonthTaskEnable,
                            IsEssenceCRM = isEssenceCRM,
                            HasBindHardware = hasBindHardware,
                            ImMobilePort = systemConfig.IMMobilePort,
                            ImSeverAddress = systemConfig.ImSeverAddress,
                            EnableImServer=systemConfig.EnableImServer
                        }
                    }
                };

               



            }
            catch (Exception ex)
            {
                return new FetchResult
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }


        }

    }
}
