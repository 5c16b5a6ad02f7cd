/*
 * Wraps the inspection data-access object so callers get typed models instead of raw tables: list
 * queries become a list plus a total count, a single inspection is loaded together with its reply
 * list, and save, check and operation calls pass straight through. One DAL instance, created in
 * the constructor, is shared by every method. Except for RemoveRevert, each method uses the same
 * error policy: a CrmCustomException is rethrown unchanged, and any other exception is logged with
 * the generic unknown-error text and replaced by a ProgramException that carries only the original
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.BehindTask;


namespace ZalvoLio.BLL
{
    /// <summary>
    /// 检查功能管理器
    /// </summary>
    public class InspectManager : CrmBllBase
    {
        /// <summary>
        /// Shared by every method of this manager and assigned once in the constructor, so the
        /// methods have no other state between calls.
        /// </summary>
        private InspectManagerDAL DAL;
        /// <summary>
        /// 构造方法
        /// </summary>
        public InspectManager()
        {
            DAL = new InspectManagerDAL();
        }
         /// <summary>
        /// 获取待检查列表和已检查列表
        /// </summary>
        /// <param name="filter">检查查询过滤条件</param>
        /// <returns>待检查列表和已检查列表总数</returns>
        public ListAndTotalCount<InspectNoticeInfo> GetInspectNoticeList(InspectNoticeFilter filter)
        {
            try
            {
                List<InspectNoticeInfo> list = new List<InspectNoticeInfo>();
                int totalRecordCount = 0;
                // The DAL reports the total number of matching records through the out parameter,
                // separately from the rows of the requested page.
                DataTable dt = DAL.SelectInspectNoticeList(filter, out totalRecordCount);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new InspectNoticeInfo(dr));
                }
                return new ListAndTotalCount<InspectNoticeInfo> { TotalCount = totalRecordCount, List = list };
            }
            catch (CrmCustomException)
            {
                // Bare throw keeps the original stack trace so business errors reach the caller
                // untouched.
                throw;
            }
            catch (Exception ex)
            {
                // Only the message text survives in the ProgramException, so the full exception,
                // stack trace included, is kept only in this log entry.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取待检查列表和已检查列表
        /// </summary>
        /// <param name="filter">检查结果查询过滤条件</param>
        /// <returns>待检查列表和已检查列表总数</returns>
        public ListAndTotalCount<InspectResultInfo> GetInspectResultList(InspectResultFilter filter)
        {
            try
            {
                List<InspectResultInfo> list = new List<InspectResultInfo>();
                // Unlike the notice query, this query has no out parameter, so the total has to
                // come from the returned rows themselves.
                DataTable dt = DAL.SelectInspectResultList(filter);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new InspectResultInfo(dr));
                }

                // The total is read from a RecordCount column on the first row; for example, three
                // rows that each carry RecordCount 42 give TotalCount 42 with a list of three,
                // while an empty table or a missing column gives 0.
                return new ListAndTotalCount<InspectResultInfo>
                {
                    TotalCount = (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")) ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 保存检查信息
        /// </summary>
        /// <param name="InspectInfo"></param>
        public void IUDInspectInfo(InspectInfo InspectInfo)
        {
            try
            {
                // Inserting, updating or deleting is all left to the DAL, which decides from the
                // InspectInfo passed in.
                DAL.IUDInspectInfo(InspectInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 检查
        /// </summary>
        /// <param name="InspectInfo"></param>
        public void CheckInspectInfo(InspectInfo InspectInfo)
        {
            try
            {
                // Runs the check step on the given inspection in the DAL; nothing is returned and
                // no state is kept here.
                DAL.CheckInspectInfo(InspectInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取检查信息
        /// </summary>
        /// <param name="objecttype"></param>
        /// <param name="objecttypeid"></param>
        /// <returns></returns>
        public InspectInfo GetInspectInfo(CrmBizObjectType objecttype, string objecttypeid)
        {
            try
            {
                DataTable dt = DAL.SelectInspectInfo(objecttype, objecttypeid);
                // Only the first row is used when several match the object type and id.
                if (dt != null && dt.Rows.Count>0)
                {
                    InspectInfo info = new InspectInfo(dt.Rows[0]);
                    // The row must carry an ID, because its value is used to load the replies in a
                    // second query through GetReverts, which has its own error handling.
                    info.Reverts = GetReverts(info.ID.Value);
                    return info;
                }
                // No matching inspection gives null rather than an exception, so callers must
                // check for it.
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 执行询问
        /// </summary>
        /// <param name="optype"></param>
        public void ExecInspect(InspectOperationType optype,InspectInfo info)
        {
            try
            {
                // The operation type and the inspection are both handed to the DAL, which chooses
                // what to run from the operation type.
                DAL.ExecInspect(optype,info);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取检查审批回复列表
        /// </summary>
        /// <param name="inspectid"></param>
        /// <returns></returns>
        public List<InspectRevertInfo> GetReverts(int inspectid)
        {
            try
            {
                List<InspectRevertInfo> list = new List<InspectRevertInfo>();
                // Each reply row becomes one InspectRevertInfo; no rows give an empty list, not
                // null.
                DataTable dt = DAL.SelectReverts(inspectid);
                foreach(DataRow dr in dt.Rows)
                {
                    list.Add(new InspectRevertInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取检查审批回复
        /// </summary>
        /// <param name="revertid"></param>
        /// <returns></returns>
        public InspectRevertInfo GetRevert(int revertid)
        {
            try
            {
                DataRow dr = DAL.SelectRevert(revertid);
                // A missing reply is reported as null, not as an exception.
                return dr == null ? null : new InspectRevertInfo(dr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除检查审批回复
        /// </summary>
        /// <param name="revertid"></param>
        public void RemoveRevert(int revertid)
        {
            // No try/catch here, so any DAL exception reaches the caller unlogged and unwrapped.
            DAL.DeleteRevert(revertid);
        }
    }
}
