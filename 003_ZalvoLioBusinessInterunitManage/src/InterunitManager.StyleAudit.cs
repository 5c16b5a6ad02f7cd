/*
 * Checks whether the current user audits a customer style type. One data-layer call returns two
 * tables, and the answer is true only when the style has at least one configured auditor and the
 * current user is among them.
 */
using System;
using System.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 客户风格类型的审核人
    /// </summary>
    public partial class InterunitManager
    {
        /// <summary>
        /// 当前用户是否为该客户风格类型的审核人（直接指定，或属于指定的职务）
        /// </summary>
        /// <param name="styleTypeId">客户风格类型ID</param>
        public bool GetInterunitStyleAudit(string styleTypeId)
        {
            try
            {
                DataSet ds = DAL.SelectInterunitStyleAudit(styleTypeId, this.CurrentUserInfo.TypeID);
                // 第一个表：该风格设置的审核人数；第二个表：当前用户在审核人中时有一行
                return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0 && ds.Tables[1].Rows.Count > 0;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                // Missing tables or rows also end up here, as index errors, and are logged and
                // wrapped in the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
    }
}
