/*
 * Returns the current mobile app version records as MobileVersionInfo objects. GetMobileVersion
 * reads the table from MobileDownLoadManagerDAL and wraps each row in order. CrmCustomException
 * passes through; any other failure is logged as an unknown error and rethrown as a
 * ProgramException.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using System.Collections.Generic;
using System.Data;
using System;
using ZalvoLio.Model;

namespace ZalvoLio.Business.SystemManage
{
    public class MobileDownLoadManager : CrmBllBase
    {
        private MobileDownLoadManagerDAL DAL;

        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="user">当前登录用户实体</param>
        public MobileDownLoadManager(ZalvoLio.Model.LoginUserInfo user)
            : base(user)
        {
            this.DAL = new MobileDownLoadManagerDAL();
        }

        public List<MobileVersionInfo> GetMobileVersion()
        {
            try
            {
                DataTable versions = DAL.SelectMobileVersion();

                List<MobileVersionInfo> mvs = new List<MobileVersionInfo>();

                // Each returned row becomes one entry, so an empty table gives an empty list and
                // several current rows give several entries.
                foreach (DataRow row in versions.Rows)
                {
                    mvs.Add(new MobileVersionInfo(row));
                }

                return mvs;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
    }
}
