/*
 * Two quote reads through the shared Dal: the detail row of a quote and the next approver. Both
 * pass CrmCustomException through unchanged, and log any other exception before rethrowing its
 * message as ProgramException.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.Flow
{
    public partial class PriceManager
    {
        /// <summary>
        /// 按报价唯一标识取得报价详细（没有此报价时抛出异常）
        /// </summary>
        public PriceDetail GetDetailsInfo(string typeId)
        {
            try
            {
                DataTable dt = Dal.GetDetailBy(typeId);
                // If no row comes back, Rows[0] throws, and the general catch turns that into
                // ProgramException, which is how a missing quote reaches the caller.
                return new PriceDetail(dt.Rows[0]);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取下一节点的审批人
        /// </summary>
        public string GetNextCheck(string typeId)
        {
            try
            {
                DataTable dt = Dal.SelectNextCheck(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row's EmployeeTypeID is used; a null table or no rows gives
                    // null.
                    return dt.Rows[0]["EmployeeTypeID"].ToString();
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
