/*
 * Looks up a single activity detail and the approver of the next node, each from the first row the
 * data layer returns. Both follow the class's error pattern: CrmCustomException passes through
 * unchanged, and any other exception is logged with the unknown-error text and rethrown as
 * ProgramException carrying only its message.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.Flow
{
    public partial class ActivityManager
    {
        /// <summary>
        /// 取得活动详细
        /// </summary>
        public ActivityDetail GetActivityDetail(string typeId)
        {
            try
            {
                DataTable dt = Dal.SelectActivityDetail(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new ActivityDetail(dt.Rows[0]);
                }
                // A null or empty table means the type ID matched nothing.
                throw new BusinessException(UILang.FlowManage.ACTIVITY_NOTFOUND);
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
                    // A DBNull value gives an empty string here, while no row at all gives null.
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
