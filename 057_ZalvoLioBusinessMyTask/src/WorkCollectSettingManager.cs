/*
 * Applies work summary settings to the logged-in user's role, taken from CurrentUserInfo.TypeID,
 * on top of WorkCollectSettingManageDAL. Both read methods first call IsInit and seed the role
 * with InitSetting when it reports false, so they always read a complete set. GetCanViewItems
 * further drops items whose software module the role lacks rights to, and items missing from the
 * resource dictionary, then returns DataType-to-title pairs. SaveSetting passes the submitted XML
 * through unchanged. Custom exceptions are rethrown, and any other exception is logged and wrapped
 * in ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.ProductModules;
namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 工作汇总设置管理
    /// </summary>
    public class WorkCollectSettingManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and used for every call on this manager.
        /// </summary>
        private WorkCollectSettingManageDAL DAL;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">登录用户信息</param>
        public WorkCollectSettingManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new WorkCollectSettingManageDAL();
        }
        /// <summary>
        /// 获取员工可以查看的项
        /// </summary>
        /// <returns>Key为DataType,Value为标题</returns>
        public Dictionary<string, string> GetCanViewItems()
        {
            try
            {
                // A missing or partial settings set is rebuilt before reading, so a role's first
                // visit sees every item as visible.
                if (!DAL.IsInit(CurrentUserInfo.TypeID))
                {
                    DAL.InitSetting(CurrentUserInfo.TypeID);
                }
                DataTable dt = DAL.SelectCanViewItems(CurrentUserInfo.TypeID);
                Dictionary<string, string> items = new Dictionary<string, string>();
                // The set of software modules the role has rights to, used to filter the rows
                // below.
                HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                foreach (DataRow dr in dt.Rows)
                {
                    string datatype = dr["DataType"].ToString();
                    // Each branch ties one or more data types to a module and skips the row when
                    // the role lacks that module. Data types not named in any branch pass without
                    // a module check.
                    if (datatype == "interunit" || datatype == "linkman" || datatype == "tel")
                    {
                        if (!modules.Contains(SoftWareMoudle.Contacts))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "Schedule" || datatype == "MobileSign")
                    {
                        if (!modules.Contains(SoftWareMoudle.Schedule))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "mytask")
                    {
                        if (!modules.Contains(SoftWareMoudle.MyTask))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "Activity")
                    {
                        if (!modules.Contains(SoftWareMoudle.Activity))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "ProPrice" || datatype == "Price")
                    {
                        if (!modules.Contains(SoftWareMoudle.ManagePrice))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "Fee")
                    {
                        if (!modules.Contains(SoftWareMoudle.ManageFee))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "Contract")
                    {
                        if (!modules.Contains(SoftWareMoudle.Contract))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "allcanreport")
                    {
                        if (!modules.Contains(SoftWareMoudle.Report))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "SalesTask" || datatype == "SaleTaskRecord" || datatype == "SalesRegister")
                    {
                        if (!modules.Contains(SoftWareMoudle.Sales))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "Service")
                    {
                        if (!modules.Contains(SoftWareMoudle.Service))
                        {
                            continue;
                        }
                    }
                    else if (datatype == "bbs")
                    {
                        if (!modules.Contains(SoftWareMoudle.论坛管理))
                        {
                            continue;
                        }
                    }
                    // Rows whose DataType is no longer a key in the resource dictionary are
                    // skipped. The title shown is always taken from the dictionary.
                    if (!UILang.ActionManage.WorkCollectSetting_Items.ContainsKey(datatype))
                    {
                        continue;
                    }
                    // Rows arrive in ascending SortOrder. A DataType appearing twice would make
                    // Add throw, and that exception is wrapped into ProgramException below.
                    items.Add(datatype, UILang.ActionManage.WorkCollectSetting_Items[datatype]);
                }
                return items;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取工作汇总设置项
        /// </summary>
        /// <returns></returns>
        public DataTable GetItems()
        {
            try
            {
                if (!DAL.IsInit(CurrentUserInfo.TypeID))
                {
                    DAL.InitSetting(CurrentUserInfo.TypeID);
                }
                return DAL.SelectItems(CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="settingXML">设置XML</param>
        /// WorkType varchar(50) ,
        /// IsShow int,
        /// SortOrder int
        public void SaveSetting(string settingXML)
        {
            // The XML must carry Setting elements with WorkType, IsShow and SortOrder attributes
            // under Root, as the DAL's OPENXML mapping reads them.
            try
            {
                this.DAL.SaveSetting(CurrentUserInfo.TypeID, settingXML);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
