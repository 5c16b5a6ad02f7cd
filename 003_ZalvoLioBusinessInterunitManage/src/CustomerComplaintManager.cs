/*
 * Serves the business layer for customer complaints. It normalises filter and complaint fields,
 * then passes them with the current user's TypeID to CustomerComplaintManagerDAL. For lists, it
 * turns the returned DataTable rows into CustomerComplaintInfo objects and adds a total count. The
 * list and add methods rethrow CrmCustomException unchanged, and log any other exception before
 * wrapping its message in ProgramException. Remove, handle and the existence check call the DAL
 * directly with no handling of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common;

namespace ZalvoLio.Business.InterunitManage
{
    public class CustomerComplaintManager : CrmBllBase
    {
        CustomerComplaintManagerDAL DAL;

        public CustomerComplaintManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new CustomerComplaintManagerDAL();
        }

        public ListAndTotalCount<CustomerComplaintInfo> GetCustomerComplaintList(CustomerComplaintFilter filter)
        {
            try
            {
                // A null Flag becomes 0 so the stored procedure receives an integer; any other
                // value is kept as it is.
                if (filter.Flag != null) { filter.Flag = filter.Flag; } else { filter.Flag = 0; }
              // A blank or whitespace-only creator filter is sent as an empty string rather than
              // null.
              if (string.IsNullOrWhiteSpace(filter.CreatorTypeID)) { filter.CreatorTypeID = string.Empty; }


                List<CustomerComplaintInfo> list = new List<CustomerComplaintInfo>();
                System.Data.DataTable dt = DAL.SelectCustomerComplaintList(CurrentUserInfo.TypeID, filter);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    list.Add(new CustomerComplaintInfo(dr));
                }

                // TotalCount comes from the first row's RecordCount column. If the page holds 10
                // rows and the first row's RecordCount is 57, List has 10 items and TotalCount is
                // 57. An empty table or a missing column gives 0.
                return new ListAndTotalCount<CustomerComplaintInfo>() { TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount") ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0, List = list };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        public void AddCustomerComplaint(CustomerComplaintInfo complaintInfo)
        {
            try
            {
                complaintInfo.Subject = string.IsNullOrWhiteSpace(complaintInfo.Subject) ? string.Empty : complaintInfo.Subject;
                complaintInfo.AlertReason = string.IsNullOrWhiteSpace(complaintInfo.AlertReason) ? string.Empty : complaintInfo.AlertReason;
                // The length is taken after the reason is normalised, so null or "   " gives 0 and
                // "late" gives 4.
                complaintInfo.AlertReasonLen = string.IsNullOrWhiteSpace(complaintInfo.AlertReason) ? 0 : complaintInfo.AlertReason.Length;

                DAL.InsertCustomerComplaint(CurrentUserInfo.TypeID, complaintInfo);
            }
            catch (CrmCustomException)
            {
             
                throw;
            }
            catch (Exception ex)
            {
             
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除投诉
        /// </summary>
        public void RemoveComplaint(int id)
        {
            DAL.DeleteComplaint(id);
        }

        public void ExcuteComplaint(CustomerComplaintExcute info)
        {
            DAL.InsertExcute(info);
        }

        public bool existsAlter(string typeid)
        {
           System.Data.DataTable dt =  DAL.SelectExcute(typeid);
           if (dt != null && dt.Rows.Count > 0)
           {
               return true;
           }
           return false;
        }

    }
}
