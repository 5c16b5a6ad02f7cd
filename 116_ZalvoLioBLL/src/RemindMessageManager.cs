/*
 * Business layer for reminder messages, built on one RemindMessageManageDAL instance.
 * WriteRemindMessage rejects blank content, fills defaults on the message through
 * InitRemindMessage, and then writes it with an optional uniqueness check. GetRemindMessage and
 * RemoveRemindMessage look up or delete a message by message type and object type id. The write
 * and read paths pass CrmCustomException through and log and wrap anything else as
 * ProgramException; the delete path does no wrapping.
 */
using System;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 提示消息管理
    /// </summary>
    public class RemindMessageManager : CrmBllBase
    {

        /// <summary>
        /// 消息DAL
        /// </summary>
        RemindMessageManageDAL DAL { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public RemindMessageManager()
        {
            // One DAL is created per manager and reused by every call.
            DAL = new RemindMessageManageDAL();
        }

        /// <summary>
        /// 写消息
        /// </summary>
        /// <param name="msg">要写入的消息</param>
        public void WriteRemindMessage(RemindMessageInfo msg,bool uniqueCheck = true)
        {
            try
            {
                // Content that is empty or only whitespace is rejected as a BusinessException
                // before any defaults are applied.
                if (string.IsNullOrWhiteSpace(msg.MsgContent))
                {
                    throw new BusinessException(CrmCommonWidgets.REMINDMESSAGE_NOTEMPTY);
                }

                // Defaults are written into the caller's own object, so the caller sees the filled
                // values after the call.
                this.InitRemindMessage(msg);

                // uniqueCheck defaults to true and is handed to the DAL unchanged.
                this.DAL.WriteRemindMessage(msg, uniqueCheck);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="objectTypeId"></param>
        public void RemoveRemindMessage(RemindMessageType msgType,string objectTypeId)
        {
            // There is no try block here, so DAL exceptions reach the caller without being logged
            // or wrapped.
            this.DAL.DeleteRemindMessage(msgType, objectTypeId);
        }

        /// <summary>
        /// 获取消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="objectTypeId"></param>
        /// <returns></returns>
        public RemindMessageInfo GetRemindMessage(RemindMessageType msgType, string objectTypeId)
        {
            try
            {
                var row = this.DAL.SelectRemindMessage(msgType, objectTypeId);
                // When the DAL finds no row, the method returns null instead of throwing.
                return row == null ? null : new RemindMessageInfo(row);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 初始化消息
        /// </summary>
        /// <param name="msg"></param>
        void InitRemindMessage(RemindMessageInfo msg)
        {
            // A blank receiver falls back to the TypeID of the current user from the base class.
            if (string.IsNullOrWhiteSpace(msg.ReciveTypeID))
            {
                msg.ReciveTypeID = this.CurrentUserInfo.TypeID;
            }

            // Each schedule field below 1 is raised to 1, so 0 or -3 becomes 1, and values of 1 or
            // more are kept.
            if (msg.RemindDay < 1)
            {
                msg.RemindDay = 1;
            }

            if (msg.RemindMonth < 1)
            {
                msg.RemindMonth = 1;
            }

            if (msg.RemindWeekSpace < 1)
            {
                msg.RemindWeekSpace = 1;
            }

            if (msg.RemindYear < 1)
            {
                msg.RemindYear = 1;
            }
        }
    }
}
