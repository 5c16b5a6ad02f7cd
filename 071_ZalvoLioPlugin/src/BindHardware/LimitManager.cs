/*
 * Business layer between the controller and LimitManageDAL. It creates one DAL object in the
 * constructor and routes every call through it. Each method rethrows CrmCustomException unchanged
 * and wraps any other exception, after logging it, as ProgramException with code -1. GetLimit
 * turns the two result tables from SelectLimitInfo into one LimitInfo with its MAC list.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Plugin.BindHardware
{
    /// <summary>
    /// These numbers are what the MAC table's Device column holds; PluginInfo.AddMac casts a raw
    /// int to this type, so a number other than 1 or 2 is still stored as it is.
    /// </summary>
    public enum DeviceType { PC = 1, Mobile = 2 }

    /// <summary>
    /// 限制管理。
    /// </summary>
    public class LimitManager : CrmBllBase
    {
        private LimitManageDAL DAL;

        /// <summary>
        /// 限制管理。
        /// </summary>
        public LimitManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new LimitManageDAL();
        }

        /// <summary>
        /// 移除限制。
        /// </summary>
        public void Remove(string employeeTypeID)
        {
            try
            {
                DAL.Delete(employeeTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取限制信息。
        /// </summary>
        public LimitInfo GetLimit(string employeeTypeID)
        {
            try
            {
                var ds = DAL.SelectLimitInfo(employeeTypeID);
                // No limit row means no rule, and the method returns null. When a limit row exists
                // but there are no MAC rows, MACList stays null rather than becoming an empty
                // list. Example: one limit row and three MAC rows give a LimitInfo whose MACList
                // has three entries.
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    LimitInfo limit = new LimitInfo(ds.Tables[0].Rows[0]);
                    if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                    {
                        List<MACInfo> macs = new List<MACInfo>();
                        foreach (var macRow in ds.Tables[1].Rows)
                        {
                            // Rows are enumerated as object, so each one is cast back to DataRow
                            // before being passed to the MACInfo constructor.
                            macs.Add(new MACInfo((System.Data.DataRow)macRow));
                        }
                        limit.MACList = macs;
                    }

                    return limit;
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 设置信息。
        /// </summary>
        public void SetLimit(LimitInfo limit, string macXML)
        {
            try
            {
                // macXML is handed to the DAL unchanged, with no parsing or checking at this
                // layer.
                DAL.Update(limit, macXML);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
