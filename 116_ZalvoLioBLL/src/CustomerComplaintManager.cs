/*
 * Business layer for customer complaints: normalises incoming filter and complaint values, then
 * delegates listing, inserting and deleting to one CustomerComplaintManagerDAL instance created
 * per manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    public class CustomerComplaintManager : CrmBllBase
    {
        CustomerComplaintManagerDAL DAL;
        public CustomerComplaintManager()
        {
            DAL = new CustomerComplaintManagerDAL();
        }
        public ListAndTotalCount<CustomerComplaintInfo> GetCustomerComplaintList(CustomerComplaintFilter filter)
        {
            try
            {
                // Normalises the caller's filter object in place: a null Flag becomes 0 and a null
                // or whitespace CreatorTypeID becomes an empty string before the query.
                filter.Flag = filter.Flag.HasValue ? filter.Flag : 0;
                filter.CreatorTypeID = string.IsNullOrWhiteSpace(filter.CreatorTypeID) ? string.Empty : filter.CreatorTypeID;
                List<CustomerComplaintInfo> clist = new List<CustomerComplaintInfo>();
                DataTable dt = DAL.SelectCustomerComplaintList(filter);
                foreach (DataRow item in dt.Rows)
                {
                    clist.Add(new CustomerComplaintInfo(item));
                }
                // The total comes from the RecordCount column of the first row, so every row of a
                // page is expected to carry the overall count; with no rows or no such column it
                // is 0.
                return new ListAndTotalCount<CustomerComplaintInfo>()
                {
                    TotalCount = (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")) ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = clist
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                // Unexpected errors are logged with the generic unknown-error text and the full
                // exception, then rethrown as ProgramException with just the message.
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void AddCustomerComplaint(CustomerComplaintInfo complaintInfo)
        {
            try
            {
                complaintInfo.Subject = string.IsNullOrWhiteSpace(complaintInfo.Subject) ? string.Empty : complaintInfo.Subject;
                complaintInfo.AlertReason = string.IsNullOrWhiteSpace(complaintInfo.AlertReason) ? string.Empty : complaintInfo.AlertReason;
                // Computed after the line above, so a whitespace-only reason yields length 0,
                // while "late" yields 4.
                complaintInfo.AlertReasonLen = string.IsNullOrWhiteSpace(complaintInfo.AlertReason) ? 0 : complaintInfo.AlertReason.Length;
                this.DAL.InsertCustomerComplaint(complaintInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// No try block here, so DAL exceptions reach the caller without logging or wrapping.
        /// </summary>
        public void RemoveComplaint(int id)
        {
            this.DAL.DeleteComplaint(id);
        }
    }
}
