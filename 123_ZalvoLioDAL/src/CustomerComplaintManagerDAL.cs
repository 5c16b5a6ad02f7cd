/*
 * Adds, lists and deletes rows in CRM_InterUnitAlert. The session user's type ID, from
 * CurrentUserInfo in the base class, is stamped as creator on insert and sent as the viewing
 * employee when listing, so neither value comes from the caller. Listing is paged and filtered by
 * a stored procedure, while insert and delete use inline SQL. Every method turns DbException and
 * other unexpected errors into a logged ProgramException and lets CrmCustomException pass through
 * unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    public class CustomerComplaintManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Inserts one alert row; no ID is returned, so the caller cannot learn the new row's key
        /// from this method.
        /// </summary>
        public void InsertCustomerComplaint(CustomerComplaintInfo complaintInfo)
        {
            try
            {
                string sqlStr = @"INSERT INTO CRM_InterUnitAlert
                                        (   Subject,
                                            InterunitTypeID,
                                            AlertReason,
                                            AlertReasonLen,
                                            CreatorTypeID
                                        )
                                VALUES  (   @Subject,
                                            @InterunitTypeID,
                                            @AlertReason,
                                            @AlertReasonLen,
                                            @CreatorTypeID
                                        )";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // These three texts are stored as returned by ReplaceSqlInjectChar, so the
                    // saved values may differ from what the caller entered even though they are
                    // also bound as parameters. A null property fails here and is wrapped by the
                    // general handler.
                    DbInstance.AddInParameter(cmd, "@Subject", DbType.String, complaintInfo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@InterunitTypeID", DbType.String, complaintInfo.InterunitTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@AlertReason", DbType.String, complaintInfo.AlertReason.ReplaceSqlInjectChar());
                    // Taken from the model as given rather than computed from AlertReason here, so
                    // the caller must keep the two consistent.
                    DbInstance.AddInParameter(cmd, "@AlertReasonLen", DbType.Int64, complaintInfo.AlertReasonLen);
                    // The creator is always the session user; any creator value the caller sets on
                    // the model is not used by this insert.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns one page of alerts; the procedure receives both the session user and the
        /// filter's creator, so what the viewer may see is decided there.
        /// </summary>
        public DataTable SelectCustomerComplaintList(CustomerComplaintFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitAlertList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String,this.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, filter.CreatorTypeID);
                    // The "2" variants of the date limits are the ones sent; the procedure treats
                    // them as lower and upper bounds.
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit2);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit2);
                    // PageIndex is passed unchanged, so whether pages start at 0 or 1 depends on
                    // the procedure.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);                    
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, filter.Flag);
                    // Only the first result set is read; any further sets the procedure returns,
                    // such as totals, are discarded.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public void DeleteComplaint(int id)
        {
            try
            {
                // Deleting an ID that does not exist affects no rows and raises no error, because
                // the affected-row count is ignored.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("DELETE dbo.CRM_InterUnitAlert WHERE ID=@ID"))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
