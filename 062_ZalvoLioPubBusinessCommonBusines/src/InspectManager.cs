/*
 * Business layer for inspections of CRM objects. It lists inspect notices and inspect results,
 * saves inspections through IUDInspectInfo and CheckInspectInfo, runs inspect actions, and reads
 * and deletes the replies attached to an inspection. Every call goes through one InspectManagerDAL
 * created in the constructor. The list, save, check and action calls pass the logged-in user's
 * TypeID along; the lookups by ID and the reply delete do not. Every method except RemoveRevert
 * lets CrmCustomException through and logs any other exception before rethrowing it as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.CoObject;


namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 对象检验的管理
    /// </summary>
	public class InspectManager : CrmBllBase 
	{
        /// <summary>
        /// A single data-access object serves every call of this manager instance and is created
        /// once in the constructor.
        /// </summary>
        private InspectManagerDAL DAL;

        #region 构造函数

        public InspectManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new InspectManagerDAL();
        }
        #endregion

        #region 查询service
        /// <summary>
        /// 获取通知列表
        /// </summary>
        public ListAndTotalCount<InspectNoticeInfo> GetInspectNoticeList(InspectNoticeFilter filter)
        {
            try
            {
                List<InspectNoticeInfo> result = new List<InspectNoticeInfo>();
                int totalCount = 0; ;
                // The total comes back through the out parameter, separately from the returned
                // rows.
                DataTable dt = DAL.SelectInspectNoticeList(CurrentUserInfo.TypeID, filter, out totalCount);
                foreach (DataRow row in dt.Rows)
                {
                    result.Add(new InspectNoticeInfo(row));
                }
                return new ListAndTotalCount<InspectNoticeInfo>() { TotalCount = totalCount, List = result };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取检查结果列表
        /// </summary>
        public ListAndTotalCount<InspectResultInfo> GetInspectResultList(InspectResultFilter filter)
        {
            try
            {
                List<InspectResultInfo> result = new List<InspectResultInfo>();
                DataTable dt = DAL.SelectInspectResultList(CurrentUserInfo.TypeID, filter);
                foreach (DataRow row in dt.Rows)
                {
                    result.Add(new InspectResultInfo(row));
                }

                // The total is read from the RecordCount column of the first row and is 0 when the
                // table is empty or has no such column. A first row with RecordCount 57 gives
                // TotalCount 57, however many rows were returned.
                return new ListAndTotalCount<InspectResultInfo>() { TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount") ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0, List = result };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion


        #region 增删改service

        /// <summary>
        /// Hands the current user's TypeID and the whole InspectInfo to the data layer in one call;
        /// no checks are made here.
        /// </summary>
        public void IUDInspectInfo(InspectInfo InspectInfo)
        {
            try
            {
               DAL.IUDInspectInfo(this.CurrentUserInfo.TypeID, InspectInfo);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Same shape as IUDInspectInfo, but the call goes to DAL.CheckInspectInfo.
        /// </summary>
        public void CheckInspectInfo(InspectInfo InspectInfo)
        {
            try
            {
                DAL.CheckInspectInfo(this.CurrentUserInfo.TypeID, InspectInfo);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 检验查询

        /// <summary>
        /// Only the first matching row is used. Replies are then loaded by a second query through
        /// GetReverts, and null means no inspection was found for this object.
        /// </summary>
        public InspectInfo GetInspectInfo(CrmBizObjectType objecttype, string objecttypeid)
        {
            try
            {
                DataTable dt = DAL.SelectInspectInfo(objecttype, objecttypeid);
                if (dt != null && dt.Rows.Count > 0)
                {
                    InspectInfo info = new InspectInfo(dt.Rows[0]);
                    // The row must supply an ID, because .Value on an empty nullable throws, and
                    // that error would leave this method as ProgramException.
                    info.Reverts = this.GetReverts(info.ID.Value);
                    return info;
                }
                return null;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 对象检验动作

        /// <summary>
        /// optype chooses the action, and the current user's TypeID is passed along with it.
        /// </summary>
        public void ExecInspect(InspectOperationType optype, InspectInfo info)
        {
            try
            {
                DAL.ExecInspect(this.CurrentUserInfo.TypeID, optype, info);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 对象检验回复列表

        public List<InspectRevertInfo> GetReverts(int inspectid)
        {
            try
            {
                List<InspectRevertInfo> result = new List<InspectRevertInfo>();
                // Loads the replies for one inspection ID, one InspectRevertInfo per row. An empty
                // table gives an empty list rather than null.
                DataTable dt = DAL.SelectReverts(inspectid);
                foreach (DataRow row in dt.Rows)
                {
                    result.Add(new InspectRevertInfo(row));
                }
                return result;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 检验对象回复查询
        public InspectRevertInfo GetRevert(int revertid)
        {
            try
            {
                DataRow row = DAL.SelectRevert(revertid);
                // A null row from the data layer means the reply was not found, and null is
                // returned.
                return row == null ? null : new InspectRevertInfo(row);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除回复

        /// <summary>
        /// Unlike the other methods, this one has no try/catch, so whatever DeleteRevert throws
        /// reaches the caller unchanged and is not logged here.
        /// </summary>
        public void RemoveRevert(int revertid)
        {
            DAL.DeleteRevert(revertid);
        }

        #endregion
    }
}
