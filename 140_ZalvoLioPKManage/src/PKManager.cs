/*
 * Business-layer front for PK records: each public method creates a fresh PKManagerDAL, hands it
 * one database call, and for reads turns the returned DataTable rows into PKDetailInfo objects.
 * All methods follow the same error policy. A CrmCustomException passes through untouched. Any
 * other exception is logged with its full details and rethrown as a ProgramException that carries
 * only the original message. No state is kept between calls beyond the user passed to the base
 * constructor.
 */
using System;
using System.Collections.Generic;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using System.Data;
using System.Data.Common;

namespace ZalvoLio.PKManage
{
    public class PKManager: ZalvoLio.Common.CrmBllBase
    {
        /// <summary>
        /// The login user is handed to CrmBllBase; no method shown here reads it directly.
        /// </summary>
        public PKManager(LoginUserInfo user) : base(user)
        {
        }

        #region "add"
        /// <summary>
        /// Saves the header and all detail rows in one DAL call; pkEndDate and the owning object
        /// (coType, CoTypeID) apply to every item in lst.
        /// </summary>
        public void AddPK(List<PKDetailInfo> lst, CrmBizObjectType coType, string CoTypeID, DateTime pkEndDate)
        {
            try
            {

                PKManagerDAL dal = new PKManagerDAL();
                dal.insert(lst,coType, CoTypeID,pkEndDate);

            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace, so callers see where the custom
                // error arose.
                throw;
            }
            catch (System.Exception ee)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ee));
                // Only the message goes into ProgramException; the full exception text is written
                // to the log on the line before.
                throw new ProgramException(ee.Message);
            }
        }
	    #endregion

        #region "Get"
        /// <summary>
        /// Returns one PKDetailInfo per DataTable row, in the DAL's order (highest completion ratio
        /// first). When nothing matches it returns an empty list, not null.
        /// </summary>
        public List<PKDetailInfo> GetPKDetail(string CoTypeID, CrmBizObjectType CoType)
        {
            try
            {
                List<PKDetailInfo> listret = new List<PKDetailInfo>();
                PKManagerDAL dal = new PKManagerDAL();
                DataTable dt = dal.SelectPKDetail(CoTypeID, CoType);
                foreach (DataRow dr in dt.Rows)
                {
                    listret.Add(new PKDetailInfo(dr));
                }
                return listret;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ee)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ee));
                throw new ProgramException(ee.Message);
            }
        }

        /// <summary>
        /// Returns the first matching row as a PKDetailInfo, or null when the query yields no rows,
        /// so callers must check for null.
        /// </summary>
        public PKDetailInfo GetPKDetailItem(string coTypeId, CrmBizObjectType coType,string pkTypeID,string employeeTypeID)
        {
            try
            {
                PKManagerDAL dal = new PKManagerDAL();
                DataTable dt = dal.SelectPKDetailItem(coTypeId, coType, pkTypeID,employeeTypeID);
                PKDetailInfo info = null;
                if (dt != null && dt.Rows.Count>0)
                {
                    info = new PKDetailInfo(dt.Rows[0]);
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ee)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ee));
                throw new ProgramException(ee.Message);
            }
        }
        #endregion

        #region "Edit"
        /// <summary>
        /// Overwrites, rather than adds to, the completed amount of one employee in one PK; nothing
        /// signals when no row matched.
        /// </summary>
        public void EditCompleteNum(string coTypeId, CrmBizObjectType coType, string pkTypeID, string employeeTypeID,decimal completeNum)
        {
            try
            {
                PKManagerDAL dal = new PKManagerDAL();
                dal.UpdateCompleteNum(coTypeId, coType, pkTypeID, employeeTypeID, completeNum);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ee)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ee));
                throw new ProgramException(ee.Message);
            }
        }
        #endregion
    }
}
