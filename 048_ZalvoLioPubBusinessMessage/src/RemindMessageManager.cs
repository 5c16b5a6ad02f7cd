/*
 * Business layer for remind messages, wrapping a RemindMessageManageDAL that each instance creates
 * for the logged-in user. Writing checks the content, fills in defaults through InitRemindMessage
 * and then calls the DAL, reporting failures in a CrmMsgSendResult instead of throwing. Lookup
 * logs unknown errors and wraps them in ProgramException, and removal calls the DAL with no
 * handling of its own.
 */
using System;
using ZalvoLio.Common;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;
using System.Data;

namespace ZalvoLio.PubBusiness.Message
{
    public class RemindMessageManager : CrmBllBase
    {
        private ZalvoLio.DAL.RemindMessageManageDAL DAL { get; set; }
        public RemindMessageManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            DAL = new ZalvoLio.DAL.RemindMessageManageDAL();
        }

        #region 增

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <returns></returns>
        public CrmMsgSendResult WriteRemindMessage(RemindMessageInfo msg, Boolean uniqueCheck = true)
        {
            CrmMsgSendResult result = new CrmMsgSendResult();
            try
            {
                // Empty or whitespace-only content throws here, and whichever catch below receives
                // it turns it into an entry in result.Errors, so callers must check Errors rather
                // than expect an exception.
                if (string.IsNullOrWhiteSpace(msg.MsgContent))
                {
                    throw new BusinessException(CrmCommonWidgets.REMINDMESSAGE_NOTEMPTY);
                }

                // Changes the caller's msg object in place before it is written.
                InitRemindMessage(msg);

                // The writer is always the current user, and uniqueCheck is passed to the DAL
                // unchanged.
                // 123's DAL writes the session user as the creator
                DAL.WriteRemindMessage(msg, uniqueCheck);
            }
            catch (CrmCustomException ce)
            {
                result.Errors.Add(ce.Message);
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged with full detail; only the message text reaches
                // the caller.
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                result.Errors.Add(ex.Message);
            }
            return result;
        }
        #endregion

        #region 删
        /// <summary>
        /// 删除常规消息
        /// </summary>
        /// <returns></returns>
        public void RemoveRemindMessage(RemindMessageType msgType, string objectTypeId)
        {
            // There is no try/catch here, so DAL exceptions reach the caller unchanged.
            DAL.DeleteRemindMessage(msgType, objectTypeId);
        }
        #endregion

        #region 查
        /// <summary>
        /// 取消息单据, 如果没有定义，返回null
        /// </summary>
        /// <param name="type">关联对象类型</param>
        /// <param name="objectTypeId">关联对象ID</param>
        /// <param name="isSystem">系统级别还是对象级别的定义</param>
        /// <returns></returns>
        public ObjectRemindMessageInfo GetRemindMessage(CrmBizObjectType type, string objectTypeId, Boolean isSystem)
        {
            try
            {

                DataRow dr = DAL.SelectRemindMessage(type, objectTypeId, isSystem);
                // A missing definition yields null rather than an exception.
                return dr == null ? null : new ObjectRemindMessageInfo(dr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                // Only the message is kept; the original exception is not attached.
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 写之前，初始化一些变量
        /// </summary>
        /// <param name="msg"></param>
        private void InitRemindMessage(RemindMessageInfo msg)
        {
            //如果接收方ID为空，则表示为默认接收对象id（发送方id）
            if (string.IsNullOrWhiteSpace(msg.ReciveTypeID))
            {
                // When no receiver is given, the current user's type id is used.
                msg.ReciveTypeID = base.CurrentUserInfo.TypeID;
            }

            // UseRemindType 1 forces the yearly schedule and raises day, month, week spacing and
            // year each to at least 1, so RemindDay 0 becomes 1 while 15 stays 15. Value 2 clears
            // the advance and interval settings. Any other value leaves the schedule fields
            // untouched.
            if (msg.UseRemindType == 1)
            {
                msg.RemindType = RemindType.年;
                msg.RemindWeek = 1;
                msg.IsOverRemind = false;

                msg.RemindDay = msg.RemindDay < 1 ? 1 : msg.RemindDay;
                msg.RemindMonth = msg.RemindMonth < 1 ? 1 : msg.RemindMonth;
                msg.RemindWeekSpace = msg.RemindWeekSpace < 1 ? 1 : msg.RemindWeekSpace;
                msg.RemindYear = msg.RemindYear < 1 ? 1 : msg.RemindYear;
            }
            else if (msg.UseRemindType == 2)
            {
                msg.AdvanceDay = null;
                msg.AdvanceHours = null;
                msg.AdvanceMinute = null;
                msg.IsInterval = false;
                msg.IntervalMinute = null;
            }
        }
    }
}
