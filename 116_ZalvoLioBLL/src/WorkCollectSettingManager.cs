/*
 * Supplies the options for work-report settings and stores the chosen settings through
 * WorkCollectSettingManageDAL. Before reading, GetCanViewItems and GetItems make sure the stored
 * settings exist by initialising them on first use. GetCanViewItems then hides each item whose
 * product module the current user has no right to, and maps the rest to localized display names.
 * Errors follow the shared pattern of rethrowing custom exceptions and logging and wrapping all
 * others.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 工作汇报参数设置
    /// </summary>
    public class WorkCollectSettingManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object created in the constructor and used by all three methods.
        /// </summary>
        private WorkCollectSettingManageDAL DAL;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkCollectSettingManager()
        {
            DAL = new WorkCollectSettingManageDAL();
        }

        /// <summary>
        /// 获取系统可选项的所有信息集合
        /// </summary>
        /// <returns>信息集合：字段名：字段显示名</returns>
        public Dictionary<string, string> GetCanViewItems()
        {
            try
            {
                // The settings are initialised on first use, so a read never meets an empty
                // configuration. SaveSetting skips this check.
                if (!DAL.IsInit())
                {
                    DAL.InitSetting();
                }
                DataTable dt = DAL.SelectCanViewItems();
                Dictionary<string, string> dict = new Dictionary<string, string>();
                //软件模块开通情况
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);
                // Each row's DataType is a case-sensitive key. A key with a module check is
                // dropped when the user lacks that module, and keys with no check below are never
                // hidden by module.
                foreach (DataRow dr in dt.Rows)
                {
                    string key = dr["DataType"].ToString();
                    #region 判断该项是否可见
                    // Customer, contact and telephone items all depend on the customer-management
                    // module.
                    if (key == "interunit" || key == "linkman" || key == "tel")
                    {
                        if (!modules.Contains(SoftWareMoudle.客户管理))
                        {
                            continue;
                        }
                    }
                    if (key == "Schedule")
                    {
                        if (!modules.Contains(SoftWareMoudle.日程管理))
                        {
                            continue;
                        }
                    }
                    if (key == "mytask")
                    {
                        if (!modules.Contains(SoftWareMoudle.项目管理))
                        {
                            continue;
                        }
                    }
                    if (key == "Activity")
                    {
                        if (!modules.Contains(SoftWareMoudle.市场活动))
                        {
                            continue;
                        }
                    }
                    if (key == "ProPrice" || key == "Price")
                    {
                        if (!modules.Contains(SoftWareMoudle.报价管理))
                        {
                            continue;
                        }
                    }
                    if (key == "Fee")
                    {
                        if (!modules.Contains(SoftWareMoudle.回款管理))
                        {
                            continue;
                        }
                    }
                    if (key == "Contract")
                    {
                        if (!modules.Contains(SoftWareMoudle.销售合同))
                        {
                            continue;
                        }
                    }
                    if (key == "allcanreport")
                    {
                        if (!modules.Contains(SoftWareMoudle.分析报表))
                        {
                            continue;
                        }
                    }
                    // The three sales-task items depend on the 提醒备忘 module, not on a sales module.
                    if (key == "SalesTask" || key == "SaleTaskRecord" || key == "SalesRegister")
                    {
                        if (!modules.Contains(SoftWareMoudle.提醒备忘))
                        {
                            continue;
                        }
                    }
                    if (key == "Service")
                    {
                        if (!modules.Contains(SoftWareMoudle.服务管理))
                        {
                            continue;
                        }
                    }

                    if (key == "bbs")
                    {
                        if (!modules.Contains(SoftWareMoudle.论坛管理))
                        {
                            continue;
                        }
                    }
                    #endregion

                    // Only keys that have a localized label are returned, so a database item
                    // without a label is left out. A DataType repeated in the table would make Add
                    // throw, and that error comes back as ProgramException.
                    if (UILang.ActionManage.WorkCollectSetting_Items.ContainsKey(key))
                    {
                        dict.Add(key, UILang.ActionManage.WorkCollectSetting_Items[key]);
                    }
                }
                return dict;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }


        /// <summary>
        /// 获取项目DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable GetItems()
        {
            try
            {
                if (!DAL.IsInit())
                {
                    DAL.InitSetting();
                }
                // The raw table is returned with no module filtering, unlike GetCanViewItems.
                return DAL.SelectItems();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="settingXML">设置xml</param>
        public void SaveSetting(string settingXML)
        {
            try
            {
                // The XML string goes to the DAL as it is; nothing here checks its format.
                DAL.SaveSetting(settingXML);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
    }
}
